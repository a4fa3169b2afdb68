namespace System.Expressions {
    /// <summary>
    /// An expression representing a named parameter of a lambda
    /// </summary>
    public sealed class ParameterExpression : Expression
    {
        string name;

        internal ParameterExpression(Type type, string name)
            : base(ExpressionType.Parameter, type)
        {
            this.name = name;
        }

        /// <summary>
        /// The name of the parameter
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append(this.name);
        }
    }
}
