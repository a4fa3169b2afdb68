using System.Expressions;

/// <summary>
/// A caller's own Funclet subclass.
/// </summary>
public class MyFunclet : Funclet
{
}
