using System.Reflection;

namespace System.Expressions {

    
    /// <summary>
    /// An expression representing an operator with a single argument
    /// </summary>
    public sealed class UnaryExpression : Expression
    {
        Expression operand;

        internal UnaryExpression(ExpressionType nt, Expression operand, Type type)
            : base(nt, type)
        {
            this.operand = operand;
        }

        /// <summary>
        /// The lone operand of the unary operator
        /// </summary>
        public Expression Operand
        {
            get { return this.operand; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            switch (this.NodeType) {
                case ExpressionType.Cast:
                    // A cast to a type the operand already converts to (an up-cast, e.g. string to
                    // object) is left implicit in the text; other casts, numeric ones included, are
                    // printed explicitly.
                    if (!this.Type.IsAssignableFrom(this.Operand.Type)) {
                        sb.Append(this.NodeType);
                        sb.Append("(");
                        sb.Append(this.Type);
                        sb.Append(",");
                        this.Operand.BuildString(sb);
                        sb.Append(")");
                    } else {
                        this.Operand.BuildString(sb);
                    }
                    break;
                default:
                    sb.Append(this.NodeType);
                    sb.Append("(");
                    this.operand.BuildString(sb);
                    sb.Append(")");
                    break;
            }
        }
    }
}
