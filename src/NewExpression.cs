using System.Reflection;

namespace System.Expressions {
    /// <summary>
    /// An expression representing the construction of an object, with its member bindings
    /// </summary>
    public sealed class NewExpression : Expression
    {
        ConstructorInfo constructor;
        StaticList<Expression> args;
        StaticList<Binding> bindings;

        /// <summary>
        /// Either array may be null; the factory methods on Expression validate both.
        /// </summary>
        internal NewExpression(Type type, ConstructorInfo constructor, Expression[] args, Binding[] bindings)
            : base(ExpressionType.New, type)
        {
            this.constructor = constructor;
            this.args = new StaticList<Expression>(args);
            this.bindings = new StaticList<Binding>(bindings);
        }

        /// <summary>
        /// The constructor called
        /// </summary>
        public ConstructorInfo Constructor
        {
            get { return this.constructor; }
        }

        /// <summary>
        /// The arguments passed to the constructor
        /// </summary>
        public StaticList<Expression> Args
        {
            get { return this.args; }
        }

        /// <summary>
        /// The fields and properties assigned after construction
        /// </summary>
        public StaticList<Binding> Bindings
        {
            get { return this.bindings; }
        }

        /// <summary>
        /// Prints New(Type, arg, ..., Member=expr, ...).
        /// </summary>
        public override void BuildString(System.Text.StringBuilder sb) {
            sb.Append(this.NodeType);
            sb.Append("(");
            sb.Append(this.Type);
            for (int i = 0, n = this.args.Count; i < n; i++) {
                sb.Append(", ");
                this.args[i].BuildString(sb);
            }
            for (int i = 0, n = this.bindings.Count; i < n; i++) {
                sb.Append(", ");
                sb.Append(this.bindings[i].Member.Name);
                sb.Append("=");
                this.bindings[i].Expression.BuildString(sb);
            }
            sb.Append(")");
        }
    }
}
