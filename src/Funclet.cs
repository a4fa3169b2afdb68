namespace System.Expressions {
    /// <summary>
    /// A piece of the caller's code held by a FuncletExpression; callers subclass it, and only its
    /// runtime type is printed.
    /// </summary>
    public abstract class Funclet
    {
    }
}
