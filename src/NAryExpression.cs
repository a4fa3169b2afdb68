/*
 * Holds the ordered operands of one operator in a StaticList built from the given array, exposes
 * them, and prints them for the Concat kind.
 */
namespace System.Expressions {
    /// <summary>
    /// An expression representing an operation with many arguments
    /// </summary>
    public sealed class NAryExpression : Expression
    {
        StaticList<Expression> expressions;

        internal NAryExpression(ExpressionType eType, Type type, Expression[] expressions)
            : base(eType, type)
        {
            this.expressions = new StaticList<Expression>(expressions);
        }

        /// <summary>
        /// The list of expression operands to the operator
        /// </summary>
        public StaticList<Expression> Expressions
        {
            get { return this.expressions; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            // Only Concat has a printed form; for any other node kind nothing is appended. For
            // example, Concat of the constants "a" and 1 prints Concat("a",1).
            switch (this.NodeType) {
                case ExpressionType.Concat:
                    sb.Append("Concat(");
                    for (int i = 0, n = expressions.Count; i < n; i++) {
                        if (i > 0) sb.Append(",");
                        expressions[i].BuildString(sb);
                    }
                    sb.Append(")");
                    break;
            }
        }
    }
}
