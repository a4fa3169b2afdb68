/// <summary>
/// A caller's class to construct, bind and read members of.
/// </summary>
public class Pt
{
    public int X;

    public Pt()
    {
    }

    public Pt(int x)
    {
        this.X = x;
    }

    public int Y { get; set; }

    public int Sum(int a, int b)
    {
        return a + b;
    }

    public static int First(int[] xs)
    {
        return xs[0];
    }
}
