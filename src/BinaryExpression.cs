namespace System.Expressions {
    /// <summary>
    /// An expression representing an operator with exactly two arguments
    /// </summary>
    public sealed class BinaryExpression : Expression
    {
        Expression left;
        Expression right;

        /// <summary>
        /// Operands are not checked here; the factory methods on Expression validate them before
        /// constructing.
        /// </summary>
        internal BinaryExpression(ExpressionType nt, Expression left, Expression right, Type type)
            : base(nt, type)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// The left operand of the binary operator
        /// </summary>
        public Expression Left
        {
            get { return this.left; }
        }

        /// <summary>
        /// The right operand of the binary operator
        /// </summary>
        public Expression Right
        {
            get { return this.right; }
        }

        /// <summary>
        /// Prints prefix form, e.g. Add(a, b), recursing into both operands; operands must be
        /// non-null.
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append(this.NodeType);
            sb.Append("(");
            this.left.BuildString(sb);
            sb.Append(", ");
            this.right.BuildString(sb);
            sb.Append(")");
        }
    }
}
