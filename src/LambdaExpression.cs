namespace System.Expressions {
    /// <summary>
    /// An expression representing a lambda; its type is the delegate type
    /// </summary>
    public class LambdaExpression : Expression
    {
        Expression body;
        StaticList<ParameterExpression> parameters;

        /// <summary>
        /// Constructed only through Expression.Lambda, which checks the parameters against the
        /// delegate type.
        /// </summary>
        internal LambdaExpression(Expression body, Type delegateType, ParameterExpression[] parameters)
            : base(ExpressionType.Lambda, delegateType)
        {
            this.body = body;
            this.parameters = new StaticList<ParameterExpression>(parameters);
        }

        /// <summary>
        /// The body of the lambda
        /// </summary>
        public Expression Body
        {
            get { return this.body; }
        }

        /// <summary>
        /// The parameters of the lambda
        /// </summary>
        public StaticList<ParameterExpression> Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Prints (x, y) => body, or () => body with no parameters.
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append("(");
            for (int i = 0, n = this.parameters.Count; i < n; i++) {
                if (i > 0) sb.Append(", ");
                this.parameters[i].BuildString(sb);
            }
            sb.Append(") => ");
            this.body.BuildString(sb);
        }
    }
}
