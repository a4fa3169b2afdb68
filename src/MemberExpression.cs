using System.Reflection;

namespace System.Expressions {
    
    /// <summary>
    /// An expression that represents a field or property access
    /// </summary>
    public class MemberExpression : Expression
    {
        Expression expr;
        MemberInfo member;

        internal MemberExpression(Expression expr, MemberInfo member, Type type)
            : base(ExpressionType.MemberAccess, type)
        {
            this.expr = expr;
            this.member = member;
        }

        /// <summary>
        /// The expression representing the object that defines the member
        /// </summary>
        public Expression Expression
        {
            get { return this.expr; }
        }

        /// <summary>
        /// The field or property being bound
        /// </summary>
        public MemberInfo Member
        {
            get { return this.member; }
        }

        /// <summary>
        /// Prints receiver.Name; the receiver is never null here since the factory methods require
        /// it.
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            this.expr.BuildString(sb);
            sb.Append(".");
            sb.Append(this.member.Name);
        }
    }
}
