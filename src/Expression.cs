/*
 * Defines the base node that every expression type derives from, which holds a node kind and a
 * result type, and the static factory methods that build nodes. Most factories first check their
 * arguments through the private Validate helpers. A null input throws ArgumentNullException, while
 * type or count mismatches throw ArgumentException, or a plain Exception in a few cases. Only then
 * does the factory construct the node, with a result type derived from the operands. Text output
 * goes through ToString, which calls the virtual BuildString; each node type overrides BuildString
 * and recurses into its children, all appending to one builder.
 */
#pragma warning disable 1522

using System.Reflection;

namespace System.Expressions {

    /// <summary>
    /// Main expression class.
    /// </summary>
    public abstract class Expression
    {
        /// <summary>
        /// Set once by the constructor and read through NodeType; the default BuildString prints it
        /// in square brackets.
        /// </summary>
        ExpressionType nodeType;
        /// <summary>
        /// The node's result type, chosen by the factory that built it; other factories read it to
        /// check operand compatibility.
        /// </summary>
        Type type;

        /// <summary>
        /// Constructor invoked by node subclasses to initialize base portion of the expression.
        /// </summary>
        /// <param name="nodeType">The kind of node the expression is</param>
        /// <param name="type">The expression type</param>
        public Expression(ExpressionType nodeType, Type type)
        {
            this.nodeType = nodeType;
            this.type = type;
        }

        /// <summary>
        /// The kind of node.
        /// </summary>
        public ExpressionType NodeType
        {
            get 
            { 
                return this.nodeType;
            }
        }

        /// <summary>
        /// The type of the expression.
        /// </summary>
        public Type Type
        {
            get 
            { 
                return this.type;
            }
        }

        /// <summary>
        /// Hands one shared builder down the tree, so nested nodes append their text in place
        /// instead of concatenating strings.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            this.BuildString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Fallback for node types without an override: prints only the node kind inside square
        /// brackets.
        /// </summary>
        public virtual void BuildString(System.Text.StringBuilder sb)
        {
            sb.Append("[");
            sb.Append(this.nodeType.ToString());
            sb.Append("]");
        }

        /// <summary>
        /// Arithmetic binary node: x + y
        /// </summary>
        public static BinaryExpression Add(Expression left, Expression right)
        {
            // Both operands must be non-null and numeric (nullable forms allowed), and they must
            // have exactly the same Type. The node takes the left operand's type, so int + int
            // gives int while int + long is rejected.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateNumericArg(left.Type);
            ValidateNumericArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.Add, left, right, left.Type);
        }

        /// <summary>
        /// Boolean binary node: x &amp;&amp; y
        /// </summary>
        public static BinaryExpression And(Expression left, Expression right)
        {
            // ValidateBoolArg accepts only exact bool and rejects bool?, so using left.Type as the
            // result always gives bool.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateBoolArg(left.Type);
            ValidateBoolArg(right.Type);
            return new BinaryExpression(ExpressionType.And, left, right, left.Type);
        }

        /// <summary>
        /// Type conversion node: x as y
        /// </summary>
        public static UnaryExpression As(Expression expr, Type type)
        {
            // Nothing relates the expression's type to the target type; the node's type is simply
            // the target type.
            ValidateNonNullArg(expr);
            ValidateNonNullArg(type);
            return new UnaryExpression(ExpressionType.As, expr, type);
        }

        /// <summary>
        /// Type conversion node: x as y
        /// </summary>
        public static UnaryExpression As(Expression expr, RuntimeTypeHandle typeHandle)
        {
            // Converts the handle to a Type and defers to the Type overload, which repeats the
            // null check on expr.
            ValidateNonNullArg(expr);
            return As(expr, Type.GetTypeFromHandle(typeHandle));
        }

        /// <summary>
        /// Binding node; property-assignment pair.
        /// </summary>
        public static Binding Bind(MemberInfo member, Expression expr)
        {
            // Only fields and properties are accepted. The bound expression's type must equal the
            // member's type exactly, so a string expression cannot bind to an object-typed
            // property. Any other MemberInfo, such as a method, falls through to the
            // ArgumentException.
            ValidateNonNullArg(member);
            ValidateNonNullArg(expr);
            FieldInfo fi = member as FieldInfo;
            if (fi != null) {
                ValidateSameArgTypes(fi.FieldType, expr.Type);
                return new Binding(member, expr);
            }
            PropertyInfo pi = member as PropertyInfo;
            if (pi != null) {
                ValidateSameArgTypes(pi.PropertyType, expr.Type);
                return new Binding(member, expr);
            }
            throw new ArgumentException("Argument must be either a FieldInfo or PropertyInfo");
        }

        /// <summary>
        /// Scans the declaring type's public properties for one whose public get accessor is this
        /// exact method. When no property matches, a plain Exception names the method.
        /// </summary>
        static PropertyInfo GetProperty(MethodInfo mi)
        {
            Type t = mi.DeclaringType;
            PropertyInfo[] props = t.GetProperties();
            foreach (PropertyInfo p in props) {
                if (p.CanRead && p.GetGetMethod() == mi)
                    return p;
            }
            throw new Exception("The method '" + mi.DeclaringType + "." + mi.Name + "' is not a property get accessor");
        }

        /// <summary>
        /// Binding node; property-assignment where property is assigned result of method.
        /// </summary>
        public static Binding Bind(MethodInfo propertyGetter, Expression expr)
        {
            // Maps the getter to its property first, so every check of the MemberInfo overload
            // applies to the resolved property.
            ValidateNonNullArg(propertyGetter);
            return Bind(GetProperty(propertyGetter), expr);
        }

        /// <summary>
        /// Bitwise binary node; x &amp; y.
        /// </summary>
        public static BinaryExpression BitAnd(Expression left, Expression right)
        {
            // Accepts integer types or bool, nullable forms included, and requires identical
            // types. This lets BitAnd serve both int & int and bool & bool, with the left type as
            // the result.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateIntegerOrBoolArg(left.Type);
            ValidateIntegerOrBoolArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.BitwiseAnd, left, right, left.Type);
        }

        /// <summary>
        /// Bitwise Unary node; ~x.
        /// </summary>
        public static UnaryExpression BitNot(Expression expr)
        {
            // Same operand rule as BitAnd; the result keeps the operand's type, so ~x on a byte
            // stays byte.
            ValidateNonNullArg(expr);
            ValidateIntegerOrBoolArg(expr.Type);
            return new UnaryExpression(ExpressionType.BitwiseNot, expr, expr.Type);
        }

        /// <summary>
        /// Bitwise binary node; x | y.
        /// </summary>
        public static BinaryExpression BitOr(Expression left, Expression right)
        {
            // Same checks and result type as BitAnd; only the node kind differs.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateIntegerOrBoolArg(left.Type);
            ValidateIntegerOrBoolArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.BitwiseOr, left, right, left.Type);
        }

        /// <summary>
        /// Bitwise binary node; x ^ y.
        /// </summary>
        public static BinaryExpression BitXor(Expression left, Expression right)
        {
            // Same validation as BitAnd and BitOr; only the node kind differs.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateIntegerOrBoolArg(left.Type);
            ValidateIntegerOrBoolArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.BitwiseXor, left, right, left.Type);
        }

        /// <summary>
        /// Method invocation node: method(obj, arg1, ..., argN).
        /// </summary>
        public static MethodCallExpression Call(MethodInfo method, Expression obj, params Expression[] parameters)
        {
            // A target object is required only for instance methods; for a static method obj may
            // be null, and it is stored as given.
            ValidateNonNullArg(method);
            if (!method.IsStatic) {
                ValidateNonNullArg(obj);
            }
            // The argument count must match the parameter count exactly, and each argument must be
            // non-null and assignable to its parameter. A parameter declared as Expression<T> is
            // compared as T, so Expression<Func<int,bool>> accepts an argument typed
            // Func<int,bool>.
            ParameterInfo[] pis = method.GetParameters();
            if (pis.Length > 0) {
                ValidateNonNullArg(parameters);
                if (pis.Length != parameters.Length) {
                    throw new ArgumentException(String.Format("Incorrect number of arguments supplied for call to method '{0}'", method));
                }
                for (int i = 0, n = pis.Length; i < n; i++) {
                    var arg = parameters[i];
                    var pi = pis[i];
                    ValidateNonNullArg(arg);
                    if (!GetNonLambdaType(pi.ParameterType).IsAssignableFrom(arg.Type)) {
                        throw new ArgumentException(String.Format("Expression of type '{0}' cannot be used for parameter of type '{1}'", arg.Type, pi.ParameterType));
                    }
                }
            } else {
                // For a parameterless method, both null and an empty array are accepted; any
                // supplied argument throws.
                if (parameters != null && parameters.Length > 0) {
                    throw new ArgumentException(String.Format("Incorrect number of arguments supplied for call to method '{0}'", method));
                }
            }
            return new MethodCallExpression(method, obj, parameters);
        }

        /// <summary>
        /// Unary type conversion node: (type)x
        /// </summary>
        public static UnaryExpression Cast(Expression expr, Type type)
        {
            // As with As, the pair of types is not checked here; the node's type is the target
            // type.
            ValidateNonNullArg(expr);
            ValidateNonNullArg(type);
            return new UnaryExpression(ExpressionType.Cast, expr, type);
        }

        /// <summary>
        /// Binary node: x where (x is not null) x : y where (x is null)
        /// </summary>
        public static BinaryExpression Coalesce(Expression left, Expression right)
        {
            // Operand types are compared after stripping Nullable, so int? ?? int passes. The
            // result takes the right operand's type, which is int in that example.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateSameArgTypes(GetNonNullType(left.Type), GetNonNullType(right.Type));
            return new BinaryExpression(ExpressionType.Coalesce, left, right, right.Type);
        }

        /// <summary>
        /// String concatenating node: expr0 + expr1 + ... + exprN
        /// </summary>
        public static NAryExpression Concat(params Expression[] expressions)
        {
            // No checks are made here; a null array prints as Concat(), while null items are kept
            // as given and printing such a node would fail.
            return new NAryExpression(ExpressionType.Concat, typeof(string), expressions);
        }

        /// <summary>
        /// Constant node.
        /// </summary>
        public static ConstantExpression Constant(object value)
        {
            // A null value has no runtime type, so it is typed as object. Otherwise the node's
            // type is the value's exact runtime type, so 5 gives Int32 rather than any declared
            // base type.
            Type t = value != null ? value.GetType() : typeof(object);
            return new ConstantExpression(value, t);
        }

        /// <summary>
        /// Constant of a particular type (e.g to force a constant to be a particular type of IEnumerable)
        /// </summary>
        public static ConstantExpression Constant(object value, Type type)
        {
            // Neither argument is checked, and the value need not be of the given type; the type
            // is used as is.
            return new ConstantExpression(value, type);
        }

        /// <summary>
        /// Binary arithmetic divide node: x / y
        /// </summary>
        public static BinaryExpression Divide(Expression left, Expression right)
        {
            // Same numeric and same-type checks as Add, with the left type as the result; only a
            // tree is built, so nothing inspects a zero divisor.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateNumericArg(left.Type);
            ValidateNumericArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.Divide, left, right, left.Type);
        }

        /// <summary>
        /// Binary equals node: x == y
        /// </summary>
        public static BinaryExpression EQ(Expression left, Expression right)
        {
            // A null constant on either side skips the type-match check, so x == Constant(null)
            // builds for any x even though that constant is typed object. Otherwise both types
            // must be equal. The result is always bool.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            if (!IsNullConstant(left) && !IsNullConstant(right)) {
                ValidateSameArgTypes(left.Type, right.Type);
            }
            return new BinaryExpression(ExpressionType.EQ, left, right, typeof(bool));
        }

        /// <summary>
        /// Field node: expr.field
        /// </summary>
        public static MemberExpression Field(Expression expr, FieldInfo field)
        {
            // The field's declaring type must be assignable from the expression's type, so a
            // base-class field can be read through a derived-typed expression; the node takes the
            // field's type.
            ValidateNonNullArg(expr);
            ValidateNonNullArg(field);
            if (!field.DeclaringType.IsAssignableFrom(expr.Type)) {
                throw new ArgumentException(String.Format("Field '{0}' is not defined for type '{1}'", field, expr.Type));
            }
            return new MemberExpression(expr, field, field.FieldType);
        }

        /// <summary>
        /// Field node: expr.fieldName
        /// </summary>
        public static MemberExpression Field(Expression expr, RuntimeFieldHandle field)
        {
            // Resolves the handle to a FieldInfo and defers to the FieldInfo overload for all
            // checks.
            return Field(expr, FieldInfo.GetFieldFromHandle(field));
        }

        /// <summary>
        /// Funclet node.
        /// </summary>
        public static FuncletExpression Funclet(Funclet fun, Type type)
        {
            // The node's type is whatever the caller passes; nothing ties it to the funclet
            // object.
            ValidateNonNullArg(fun);
            ValidateNonNullArg(type);
            return new FuncletExpression(fun, type);
        }

        /// <summary>
        /// Funclet node.
        /// </summary>
        public static FuncletExpression Funclet(Funclet fun, RuntimeTypeHandle typeHandle)
        {
            // Converts the handle and defers to the Type overload, which null-checks both values.
            return Funclet(fun, Type.GetTypeFromHandle(typeHandle));
        }

        /// <summary>
        /// Binary greater-or-equal node: x >=y
        /// </summary>
        public static BinaryExpression GE(Expression left, Expression right)
        {
            // Both types must implement IComparable once Nullable is removed, and they must also
            // be identical. So int? >= int is rejected even though each type passes on its own.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateComparableArg(left.Type);
            ValidateComparableArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.GE, left, right, typeof(bool));
        }

        /// <summary>
        /// Binary greater-than node: x &gt; y
        /// </summary>
        public static BinaryExpression GT(Expression left, Expression right)
        {
            // Same checks as GE; only the node kind differs.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateComparableArg(left.Type);
            ValidateComparableArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.GT, left, right, typeof(bool));
        }

        /// <summary>
        /// Array indexing node: array[index]
        /// </summary>
        public static BinaryExpression Index(Expression array, Expression index)
        {
            // The index must be integer-typed and the array expression's static type must be an
            // Array. The node's type is the element type, so indexing int[] yields int.
            ValidateNonNullArg(array);
            ValidateNonNullArg(index);
            ValidateIntegerArg(index.Type);
            if (!typeof(Array).IsAssignableFrom(array.Type)) {
                throw new ArgumentException("Argument must be array");
            }
            return new BinaryExpression(ExpressionType.Index, array, index, array.Type.GetElementType());
        }

        /// <summary>
        /// Invocation node: expr(arg0, arg1, ..., argN)
        /// </summary>
        public static InvocationExpression Invoke(LambdaExpression lambda, params Expression[] args)
        {
            // Applies Call's argument rules to the lambda's declared parameters, including the
            // Expression<T> unwrapping. A count mismatch throws a plain Exception here.
            ValidateNonNullArg(lambda);
            if (lambda.Parameters.Count > 0) {
                ValidateNonNullArg(args);
                if (args.Length != lambda.Parameters.Count) {
                    throw new Exception("Incorrect number of arguments supplied for lambda invocation");
                }
                for (int i = 0, n = args.Length; i < n; i++) {
                    var arg = args[i];
                    var pi = lambda.Parameters[i];
                    ValidateNonNullArg(arg);
                    if (!GetNonLambdaType(pi.Type).IsAssignableFrom(arg.Type)) {
                        throw new ArgumentException(String.Format("Expression of type '{0}' cannot be used for parameter of type '{1}'", arg.Type, pi.Type));
                    }
                }
            } else {
                if (args != null && args.Length > 0) {
                    throw new Exception("Incorrect number of arguments supplied for lambda invocation");
                }
            }
            // The InvocationExpression constructor takes the node's type from the lambda body's
            // type.
            return new InvocationExpression(lambda, args);
        }

        /// <summary>
        /// Type testing node: x is y
        /// </summary>
        public static TypeBinaryExpression Is(Expression expr, Type type)
        {
            // No relation between the expression's type and the tested type is checked; the result
            // is bool.
            ValidateNonNullArg(expr);
            ValidateNonNullArg(type);
            return new TypeBinaryExpression(ExpressionType.Is, expr, type, typeof(bool));
        }

        /// <summary>
        /// Lambda node: Expression&lt;T&gt;
        /// </summary>
        public static Expression<T> Lambda<T>(Expression body, params ParameterExpression[] parameters)
        {
            // T must be a delegate type, and the parameters are matched against T's Invoke
            // signature before the typed node is built.
            ValidateLambdaArgs(typeof(T), body, parameters);
            return new Expression<T>(body, parameters);
        }

        /// <summary>
        /// Lambda node: Expression&lt;T&gt;
        /// </summary>
        public static Expression<T> Lambda<T>(Expression body, ParameterExpression parameter)
        {
            // Wraps the single parameter in an array. If T's Invoke takes parameters, a null
            // parameter fails the per-element null check; if it takes none, the one-element array
            // fails the count check.
            return Lambda<T>(body, new ParameterExpression [] { parameter });
        }

        /// <summary>
        /// Lambda node of the given delegate type.
        /// </summary>
        public static LambdaExpression Lambda(Type delegateType, Expression body, params ParameterExpression [] ps)
        {
            // Untyped variant: same validation against delegateType, returning a LambdaExpression
            // that records the delegate type.
            ValidateLambdaArgs(delegateType, body, ps);
            return new LambdaExpression(body, delegateType, ps);
        }

        private static void ValidateLambdaArgs(Type delegateType, Expression body, params ParameterExpression[] ps)
        {
            ValidateNonNullArg(body);
            // Rejects non-delegate types and System.Delegate itself, which has no specific Invoke
            // to read a signature from. A null delegateType also fails IsAssignableFrom and is
            // rejected here.
            if (!typeof(Delegate).IsAssignableFrom(delegateType) || delegateType == typeof(Delegate)) {
                throw new ArgumentException("Lambda type parameter must be derived from System.Delegate");
            }
            // Each ParameterExpression's type must be assignable to the matching Invoke parameter,
            // so Func<int,bool> needs exactly one parameter of type int.
            MethodInfo mi = delegateType.GetMethod("Invoke");
            ParameterInfo[] pis = mi.GetParameters();
            if (pis.Length > 0) {
                ValidateNonNullArg(ps);
                if (pis.Length != ps.Length) {
                    throw new ArgumentException("Incorrect number of parameters supplied for lambda declaration");
                }
                for (int i = 0, n = pis.Length; i < n; i++) {
                    var p = ps[i];
                    var pi = pis[i];
                    ValidateNonNullArg(p);
                    if (!GetNonLambdaType(pi.ParameterType).IsAssignableFrom(p.Type)) {
                        throw new ArgumentException(String.Format("ParameterExpression of type '{0}' cannot be used for delegate parameter of type '{1}'", p.Type, pi.ParameterType));
                    }
                }
            } else {
                if (ps != null && ps.Length > 0) {
                    throw new ArgumentException("Incorrect number of parameters supplied for lambda declaration");
                }
            }
        }

        /// <summary>
        /// Binary less-or-equal node: x &lt;= y
        /// </summary>
        public static BinaryExpression LE(Expression left, Expression right)
        {
            // Same comparable and same-type checks as GE and GT.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateComparableArg(left.Type);
            ValidateComparableArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.LE, left, right, typeof(bool));
        }

        /// <summary>
        /// Length-of-array node: array.Length
        /// </summary>
        public static UnaryExpression Len(Expression array)
        {
            // Requires an array-typed operand; the length node is always typed int.
            ValidateNonNullArg(array);
            if (!typeof(Array).IsAssignableFrom(array.Type)) {
                throw new ArgumentException("Argument must be array");
            }
            return new UnaryExpression(ExpressionType.Len, array, typeof(int));
        }

        /// <summary>
        /// Binary left-shift node: x &lt;&lt; y
        /// </summary>
        public static BinaryExpression LShift(Expression left, Expression right)
        {
            // Both operands must be integers but, unlike Add, they need not share a type, so long
            // << int is accepted; the result takes the left type.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateIntegerArg(left.Type);
            ValidateIntegerArg(right.Type);
            return new BinaryExpression(ExpressionType.LShift, left, right, left.Type);
        }

        /// <summary>
        /// Binary less-than node: x &lt; y
        /// </summary>
        public static BinaryExpression LT(Expression left, Expression right)
        {
            // Same checks as the other ordering comparisons.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateComparableArg(left.Type);
            ValidateComparableArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.LT, left, right, typeof(bool));
        }

        /// <summary>
        /// Binary modulus node: x % y
        /// </summary>
        public static BinaryExpression Modulo(Expression left, Expression right)
        {
            // Numeric and same-type checks as Add; floating types pass too, since IsNumeric
            // includes Single, Double and Decimal.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateNumericArg(left.Type);
            ValidateNumericArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.Modulo, left, right, left.Type);
        }

        /// <summary>
        /// Binary multiply node: x * y
        /// </summary>
        public static BinaryExpression Multiply(Expression left, Expression right)
        {
            // Same checks and result type as Add.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateNumericArg(left.Type);
            ValidateNumericArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.Multiply, left, right, left.Type);
        }

        /// <summary>
        /// Unary negation node: -x
        /// </summary>
        public static UnaryExpression Negate(Expression expr)
        {
            // Any numeric operand is accepted, unsigned types included; the node keeps the
            // operand's type.
            ValidateNonNullArg(expr);
            ValidateNumericArg(expr.Type);
            return new UnaryExpression(ExpressionType.Negate, expr, expr.Type);
        }

        /// <summary>
        /// Binary not-equals node: x != y
        /// </summary>
        public static BinaryExpression NE(Expression left, Expression right)
        {
            // Null-constant handling matches EQ: comparing against Constant(null) skips the type
            // check.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            if (!IsNullConstant(left) && !IsNullConstant(right)) {
                ValidateSameArgTypes(left.Type, right.Type);
            }
            return new BinaryExpression(ExpressionType.NE, left, right, typeof(bool));
        }

        /// <summary>
        /// Creates a new object and initializes the fields of the object, including for derived classes, using the
        /// specified initializer bindings.
        /// </summary>
        /// <param name="type">The type of the new object.</param>
        /// <param name="bindings">The initializer bindings</param>
        /// <returns>The NewExpression representing the construction and initialization</returns>
        public static NewExpression New(Type type, params Binding[] bindings)
        {
            // Uses only the public parameterless constructor that GetConstructor(Type.EmptyTypes)
            // finds; a type without one throws before the bindings are examined.
            ValidateNonNullArg(type);
            ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
            if (ci == null) {
                throw new ArgumentException(String.Format("Type '{0}' does not have a default constructor", type));
            }
            ValidateNewArgs(type, ci, null, bindings);
            return new NewExpression(type, ci, null, bindings);
        }

        /// <summary>
        /// Shared by the New factories. Constructor arguments follow the same count, null and
        /// assignability rules as Call, and each binding's member must be declared on the
        /// constructed type or one of its bases. A null bindings array is allowed, but a null
        /// element inside it throws NullReferenceException when its Member is read.
        /// </summary>
        private static void ValidateNewArgs(Type type, ConstructorInfo ci, Expression[] args, Binding[] bindings)
        {
            ValidateNonNullArg(type);
            ValidateNonNullArg(ci);
            ParameterInfo[] pis = ci.GetParameters();
            if (pis.Length > 0) {
                ValidateNonNullArg(args);
                if (args.Length != pis.Length) {
                    throw new ArgumentException("Incorrect number of arguments for constructor");
                }
                for (int i = 0, n = args.Length; i < n; i++) {
                    var arg = args[i];
                    var pi = pis[i];
                    ValidateNonNullArg(arg);
                    if (!GetNonLambdaType(pi.ParameterType).IsAssignableFrom(arg.Type)) {
                        throw new ArgumentException(String.Format("Expression of type '{0}' cannot be used for constructor parameter of type '{1}'", arg.Type, pi.ParameterType));
                    }
                }
            } else {
                if (args != null && args.Length > 0) {
                    throw new ArgumentException("Incorrect number of arguments for constructor");
                }
            }
            if (bindings != null) {
                for (int i = 0, n = bindings.Length; i < n; i++) {
                    Binding binding = bindings[i];
                    if (!binding.Member.DeclaringType.IsAssignableFrom(type)) {
                        throw new ArgumentException(String.Format("Binding for member '{0}' is invalid for type '{1}'", binding.Member, type));
                    }
                }
            }
        }

        /// <summary>
        /// The constructed type is the constructor's declaring type; args and bindings may each be
        /// null when not needed.
        /// </summary>
        public static NewExpression New(ConstructorInfo cons, Expression[] args, Binding[] bindings) 
        {
            ValidateNonNullArg(cons);
            ValidateNewArgs(cons.DeclaringType, cons, args, bindings);
            return new NewExpression(cons.DeclaringType, cons, args, bindings);
        }

        public static NewExpression New(ConstructorInfo cons, Binding[] bindings)
        {
            // Passes no arguments, so the count check passes only for a constructor without
            // parameters.
            return New(cons, null, bindings);
        }

        public static NewExpression New(ConstructorInfo cons, Expression[] args)
        {
            // Passes no bindings, so only the constructor arguments are checked.
            return New(cons, args, null);
        }

        /// <summary>
        /// Creates a new array and initializes it from a list of array bound expressions.
        /// </summary>
        /// <param name="type">The array element type.</param>
        /// <param name="bounds">A list of bounds expressions.</param>
        /// <returns>The NewArrayExpression representing the new array.</returns>
        public static NewArrayExpression NewArrayBounds(Type type, params Expression[] bounds) 
        {
            // Every bound must be a non-null, integer-typed expression; the element type itself is
            // unrestricted.
            ValidateNonNullArg(type);
            ValidateNonNullArg(bounds);
            for (int i = 0, n = bounds.Length; i < n; i++) {
                var arg = bounds[i];
                ValidateNonNullArg(arg);
                ValidateIntegerArg(arg.Type);
            }
            // One bound gives a vector, e.g. int[]; more give the rank they count, e.g. two give
            // int[,]; an empty bounds array reaches MakeArrayType with rank zero.
            Type arrayType = bounds.Length == 1 ? type.MakeArrayType() : type.MakeArrayType(bounds.Length);
            return new NewArrayExpression(ExpressionType.NewArrayBounds, arrayType, bounds);
        }

        /// <summary>
        /// Creates a new array and initializes it from a list of initializer expressions.
        /// </summary>
        /// <param name="type">The element type of the array.</param>
        /// <param name="initializers">A list of initializer expressions.</param>
        /// <returns>The NewArrayExpression representing the new array.</returns>
        public static NewArrayExpression NewArrayInit(Type type, params Expression[] initializers)
        {
            ValidateNonNullArg(type);
            ValidateNonNullArg(initializers);
            for (int i = 0, n = initializers.Length; i < n; i++) {
                var arg = initializers[i];
                ValidateNonNullArg(arg);
                // Each initializer's type must be assignable to the element type, so a string can
                // initialize an object[] element. An empty list is allowed and yields a node whose
                // type is element[].
                if (!type.IsAssignableFrom(arg.Type)) {
                    throw new Exception(String.Format("An expression of type '{0}' cannot be used to initialize an array of type '{1}'", arg.Type, type));
                }
            }
            // Always a one-dimensional array type, whatever the number of initializers.
            return new NewArrayExpression(ExpressionType.NewArrayInit, type.MakeArrayType(), initializers);
        }

        /// <summary>
        /// Unary logical-not node: !x
        /// </summary>
        public static UnaryExpression Not(Expression expr)
        {
            // Accepts only exact bool, and the result is bool.
            ValidateNonNullArg(expr);
            ValidateBoolArg(expr.Type);
            return new UnaryExpression(ExpressionType.Not, expr, typeof(bool));
        }

        /// <summary>
        /// Binary logical-or node: x || y
        /// </summary>
        public static BinaryExpression Or(Expression left, Expression right)
        {
            // Both operands must be exactly bool; unlike And, the result type is given as
            // typeof(bool) directly, with the same outcome.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateBoolArg(left.Type);
            ValidateBoolArg(right.Type);
            return new BinaryExpression(ExpressionType.Or, left, right, typeof(bool));
        }

        /// <summary>
        /// Parameter node: a named parameter of a lambda
        /// </summary>
        public static ParameterExpression Parameter(Type type, string name)
        {
            // Only the type is checked; the name, null included, is passed through.
            ValidateNonNullArg(type);
            return new ParameterExpression(type, name);
        }

        /// <summary>
        /// Property node: expr.property
        /// </summary>
        public static MemberExpression Property(Expression expr, PropertyInfo property)
        {
            // Same declaring-type rule as Field; the node takes the property's type.
            ValidateNonNullArg(expr);
            ValidateNonNullArg(property);
            if (!property.DeclaringType.IsAssignableFrom(expr.Type)) {
                throw new ArgumentException(String.Format("Property '{0}' is not defined for type '{1}'", property, expr.Type));
            }
            return new MemberExpression(expr, property, property.PropertyType);
        }

        /// <summary>
        /// Property node: expr.property where property is defined by getter
        /// </summary>
        public static MemberExpression Property(Expression expr, MethodInfo propertyGetter)
        {
            // Resolves the getter through GetProperty, so a method that is not a public property
            // get accessor throws a plain Exception.
            ValidateNonNullArg(propertyGetter);
            return Property(expr, GetProperty(propertyGetter));
        }

        /// <summary>
        /// Binary right-shift node: x &gt;&gt; y
        /// </summary>
        public static BinaryExpression RShift(Expression left, Expression right)
        {
            // Same rules as LShift: integer operands of possibly different types, with the left
            // type as the result.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateIntegerArg(left.Type);
            ValidateIntegerArg(right.Type);
            return new BinaryExpression(ExpressionType.RShift, left, right, left.Type);
        }

        /// <summary>
        /// Binary subtract node: x - y
        /// </summary>
        public static BinaryExpression Subtract(Expression left, Expression right)
        {
            // Same checks and result type as Add.
            ValidateNonNullArg(left);
            ValidateNonNullArg(right);
            ValidateNumericArg(left.Type);
            ValidateNumericArg(right.Type);
            ValidateSameArgTypes(left.Type, right.Type);
            return new BinaryExpression(ExpressionType.Subtract, left, right, left.Type);
        }

        // helpers
        private static void ValidateNonNullArg(object o)
        {
            // Throws ArgumentNullException with no parameter name, so the message does not say
            // which argument was null.
            if (o == null) {
                throw new ArgumentNullException();
            }
        }
        private static void ValidateIntegerArg(Type type)
        {
            // IsInteger looks through Nullable, so int? passes here while a floating type fails.
            if (!IsInteger(type)) {
                throw new ArgumentException("Argument must be of an integer type");
            }
        }
        private static void ValidateIntegerOrBoolArg(Type type)
        {
            if (!IsIntegerOrBool(type)) {
                throw new ArgumentException("Argument must be of an integer or boolean type");
            }
        }
        private static void ValidateNumericArg(Type type)
        {
            if (!IsNumeric(type)) {
                throw new ArgumentException("Argument must be of a numeric type");
            }
        }
        private static void ValidateComparableArg(Type type)
        {
            if (!IsComparable(type)) {
                throw new ArgumentException("Argument type must be comparable");
            }
        }
        /// <summary>
        /// Compares the type directly without unwrapping Nullable, so bool? is rejected.
        /// </summary>
        private static void ValidateBoolArg(Type type)
        {
            if (type != typeof(bool)) {
                throw new ArgumentException("Argument must be boolean");
            }
        }
        private static void ValidateSameArgTypes(Type left, Type right)
        {
            // Uses exact Type identity, so int and int? differ, and so do a class and its base.
            if (left != right) {
                throw new ArgumentException("Argument types do not match");
            }
        }
        private static Type GetNonNullType(Type type)
        {
            // Strips one Nullable layer, so int? becomes int; any other type, reference types
            // included, is returned unchanged.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                type = type.GetGenericArguments()[0];
            }
            return type;
        }
        private static Type GetNonLambdaType(Type type)
        {
            // Strips the Expression<T> wrapper, so Expression<Func<int>> becomes Func<int>,
            // letting expression-tree parameters accept delegate-typed arguments.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Expression<>)) {
                type = type.GetGenericArguments()[0];
            }
            return type;
        }
        private static bool IsNullConstant(Expression expr)
        {
            // True only for a ConstantExpression holding null; any other node, even one typed
            // object, gives false.
            var c = expr as ConstantExpression;
            if (c == null)
                return false;
            return c.Value == null;
        }
        private static bool IsComparable(Type type)
        {
            // Tests the non-generic IComparable on the underlying type, so int? and string qualify
            // while a type implementing only IComparable<T> does not.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                type = type.GetGenericArguments()[0];
            }
            return typeof(IComparable).IsAssignableFrom(type);
        }
        private static bool IsNumeric(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                type = type.GetGenericArguments()[0];
            }
            // Type.GetTypeCode reports an enum's underlying integer code, so an enum type counts
            // as numeric here; Char and Boolean do not.
            TypeCode tc = Type.GetTypeCode(type);
            switch (tc) {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
        private static bool IsInteger(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                type = type.GetGenericArguments()[0];
            }
            // Same list as IsNumeric without Single, Double and Decimal, so 1.5f or a decimal
            // value is rejected as an index or shift operand.
            TypeCode tc = Type.GetTypeCode(type);
            switch (tc) {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
        private static bool IsIntegerOrBool(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                type = type.GetGenericArguments()[0];
            }
            // IsInteger's list plus Boolean, which lets the bitwise factories build & | ^ over
            // bool operands.
            TypeCode tc = Type.GetTypeCode(type);
            switch (tc) {
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
    }
}
