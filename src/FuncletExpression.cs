/*
 * Wraps a Funclet object in an expression node of a type the caller chooses; its text shows only
 * that Funclet's runtime type, as fn(TypeName).
 */
namespace System.Expressions {
    public sealed class FuncletExpression : Expression
    {
        Funclet fun;

        internal FuncletExpression(Funclet fun, Type type)
            : base(ExpressionType.Funclet, type)
        {
            this.fun = fun;
        }

        public Funclet Funclet
        {
            get { return this.fun; }
        }

        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append("fn(");
            sb.Append(this.fun.GetType());
            sb.Append(")");
        }
    }
}
