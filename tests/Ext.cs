/// <summary>
/// A caller's extension method; compiled here it carries the library's own ExtensionAttribute.
/// </summary>
public static class Ext
{
    public static int Twice(this int x, int times)
    {
        return x * 2 * times;
    }
}
