namespace System.Expressions {
    /// <summary>
    /// An expression creating an array, from its bounds or from its initial elements
    /// </summary>
    public sealed class NewArrayExpression : Expression
    {
        StaticList<Expression> expressions;

        internal NewArrayExpression(ExpressionType nodeType, Type type, Expression[] expressions)
            : base(nodeType, type)
        {
            this.expressions = new StaticList<Expression>(expressions);
        }

        /// <summary>
        /// The bounds or the initial elements, as the node kind says
        /// </summary>
        public StaticList<Expression> Expressions
        {
            get { return this.expressions; }
        }

        /// <summary>
        /// Prints prefix form, e.g. NewArrayInit(System.Int32[], 1, 2).
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append(this.NodeType);
            sb.Append("(");
            sb.Append(this.Type);
            for (int i = 0, n = this.expressions.Count; i < n; i++) {
                sb.Append(", ");
                this.expressions[i].BuildString(sb);
            }
            sb.Append(")");
        }
    }
}
