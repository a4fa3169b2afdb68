namespace System.Expressions {
    /// <summary>
    /// An expression that represents a function application
    /// </summary>
    public class InvocationExpression : Expression
    {
        StaticList<Expression> args;
        LambdaExpression lambda;

        /// <summary>
        /// The node takes the lambda body's type as its result, e.g. a body of type int makes the
        /// invocation int.
        /// </summary>
        internal InvocationExpression(LambdaExpression lambda, Expression[] args)
            : base(ExpressionType.Invoke, lambda.Body.Type)
        {
            this.lambda = lambda;
            this.args = new StaticList<Expression>(args);
        }

        /// <summary>
        /// An expression that represents the function or LambdaExpression to invoke. Usually this is either
        /// a constant LambdaExpression or lexical reference to an expression.
        /// </summary>
        public LambdaExpression Expression
        {
            get { return this.lambda; }
        }

        /// <summary>
        /// The list of expression values that represent the argument values supplied for the invocation.
        /// </summary>
        public StaticList<Expression> Args
        {
            get { return this.args; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append("Invoke(");
            this.lambda.BuildString(sb);
            // Every argument, including the first, is preceded by a comma because the lambda
            // itself is printed first.
            for (int i = 0, n = this.Args.Count; i < n; i++) {
                sb.Append(",");
                this.args[i].BuildString(sb);
            }
            sb.Append(")");
        }
    }
}
