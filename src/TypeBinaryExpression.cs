namespace System.Expressions {
    /// <summary>
    /// An expression testing an operand against a type, e.g. x is T
    /// </summary>
    public sealed class TypeBinaryExpression : Expression
    {
        Expression expr;
        Type typeOperand;

        internal TypeBinaryExpression(ExpressionType nodeType, Expression expr, Type typeOperand, Type type)
            : base(nodeType, type)
        {
            this.expr = expr;
            this.typeOperand = typeOperand;
        }

        /// <summary>
        /// The operand being tested
        /// </summary>
        public Expression Expression
        {
            get { return this.expr; }
        }

        /// <summary>
        /// The type the operand is tested against
        /// </summary>
        public Type TypeOperand
        {
            get { return this.typeOperand; }
        }

        /// <summary>
        /// Prints prefix form, e.g. Is(x, System.String).
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append(this.NodeType);
            sb.Append("(");
            this.expr.BuildString(sb);
            sb.Append(", ");
            sb.Append(this.typeOperand);
            sb.Append(")");
        }
    }
}
