using System.Reflection;
using System.Text;

namespace System.Expressions {
  
    /// <summary>
    /// An expression representing a method call
    /// </summary>
    public sealed class MethodCallExpression : Expression
    {
        MethodInfo method;
        Expression obj;
        StaticList<Expression> parameters;

        /// <summary>
        /// The node type is the method's return type, so a void method gives a node of type void.
        /// </summary>
        internal MethodCallExpression(MethodInfo method, Expression obj, Expression[] parameters)
            : base(ExpressionType.MethodCall, method.ReturnType)
        {
            this.obj = obj;
            this.method = method;
            this.parameters = new StaticList<Expression>(parameters);
        }

        /// <summary>
        /// The method to call
        /// </summary>
        public MethodInfo Method
        {
            get { return this.method; }
        }

        /// <summary>
        /// The object to invoke the method on (should be null for static methods)
        /// </summary>
        public Expression Object
        {
            get { return this.obj; }
        }

        /// <summary>
        /// The list of parameters for the method invocation.
        /// </summary>
        public StaticList<Expression> Parameters
        {
            get { return this.parameters; }
        }

        public override void BuildString(StringBuilder sb)
        {
            int first = 0;
            Expression thisArg = this.obj;
            // For an extension method the first argument is printed as the receiver, e.g.
            // xs.Where(p) instead of Where(xs, p); such a method must have at least one argument.
            if (System.Attribute.GetCustomAttribute(this.method, typeof(Runtime.CompilerServices.ExtensionAttribute)) != null) {
                first = 1;
                thisArg = this.Parameters[0];
            }
            if (thisArg != null) {
                thisArg.BuildString(sb);
                sb.Append(".");
            }
            sb.Append(this.method.Name);
            sb.Append("(");
            // Starts after the receiver when it was taken from the arguments, so the comma goes
            // only between the remaining ones.
            for (int i = first, n = this.Parameters.Count; i < n; i++) {
                if (i > first) sb.Append(", ");
                this.Parameters[i].BuildString(sb);
            }
            sb.Append(")");
        }

    }
}
