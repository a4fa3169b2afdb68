namespace System.Expressions {
    /// <summary>
    /// A lambda expression whose delegate type is T
    /// </summary>
    public sealed class Expression<T> : LambdaExpression
    {
        internal Expression(Expression body, ParameterExpression[] parameters)
            : base(body, typeof(T), parameters)
        {
        }
    }
}
