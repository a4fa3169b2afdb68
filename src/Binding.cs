using System.Reflection;

namespace System.Expressions {
   
    /// <summary>
    /// A Binding is a pairing of some construction expression (e.g. a NewExpression or LambdaExpression or MemberInitExpress)
    /// and a property or field name
    /// </summary>
    public sealed class Binding 
    {
        Expression expr;
        MemberInfo member;

        /// <summary>
        /// Constructed only through Expression.Bind, which checks the member kind and the type
        /// match.
        /// </summary>
        internal Binding(MemberInfo member, Expression expr) 
        {
            this.expr = expr;
            this.member = member;
        }

        /// <summary>
        /// The text expression that defines the construction
        /// </summary>
        public Expression Expression 
        {
            get { return this.expr; } 
        }

        /// <summary>
        /// The field or property being assigned
        /// </summary>
        public MemberInfo Member
        {
            get { return this.member; }
        }
    }
}
