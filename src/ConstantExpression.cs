/*
 * Holds a fixed value as an expression node and prints it: a string in double quotes, null as
 * null, a value whose ToString text equals its type name as value(...), and any other value by its
 * ToString text.
 */
namespace System.Expressions {
    public sealed class ConstantExpression : Expression
    {
        object value;

        internal ConstantExpression(object value, Type type)
            : base(ExpressionType.Constant, type)
        {
            this.value = value;
        }

        public object Value
        {
            get { return this.value; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            if (this.value != null) {
                if (this.value is string) {
                    sb.Append("\"");
                    sb.Append(this.value);
                    sb.Append("\"");
                } else if (this.value.ToString() == this.value.GetType().ToString()) {
                    // A value that keeps Object's ToString, for example, prints as
                    // value(Namespace.TypeName).
                    sb.Append("value(");
                    sb.Append(this.value);
                    sb.Append(")");
                } else {
                    sb.Append(this.value);
                }
            } else {
                sb.Append("null");
            }
        }
    }
}
