/*
 * Drives each group of factories on Expression as a caller would, checking node kinds, result
 * types, stored operands and printed text, and expecting ArgumentException where operands do not
 * fit. The groups are arithmetic, logic, bitwise operators, comparison, coalescing, conversion,
 * constants, members, calls, lambdas, object and array creation, concatenation and funclets. The
 * shared constants supply int, long and bool operands. Pairing One with OneL is the usual way to
 * provoke a mismatch, because the tests expect no implicit widening from int to long.
 */
using System;
using System.Expressions;
using System.Reflection;
using Xunit;

/// <summary>
/// One test a job of the library, through the factories on Expression as a caller uses them.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Operand nodes shared by the tests below: two ints, a long and a bool.
    /// </summary>
    static readonly Expression One = Expression.Constant(1);
    static readonly Expression Two = Expression.Constant(2);
    static readonly Expression OneL = Expression.Constant(1L);
    static readonly Expression True = Expression.Constant(true);

    [Fact]
    public void Arithmetic()
    {
        Assert.Equal(ExpressionType.Add, Expression.Add(One, Two).NodeType);
        Assert.Equal(typeof(int), Expression.Subtract(One, Two).Type);
        Assert.Equal(ExpressionType.Multiply, Expression.Multiply(One, Two).NodeType);
        Assert.Equal(ExpressionType.Divide, Expression.Divide(One, Two).NodeType);
        // The result type follows the operands: int with int gives int, and long with long gives
        // long.
        Assert.Equal(typeof(long), Expression.Modulo(OneL, OneL).Type);
        Assert.Equal(ExpressionType.Negate, Expression.Negate(One).NodeType);
        Assert.Throws<ArgumentException>(() => Expression.Add(Expression.Constant("a"), Expression.Constant("b")));
        Assert.Throws<ArgumentException>(() => Expression.Negate(True));
        // Each arithmetic operator refuses an int mixed with a long, and Modulo checks the reverse
        // order too.
        Assert.Throws<ArgumentException>(() => Expression.Add(One, OneL));
        Assert.Throws<ArgumentException>(() => Expression.Subtract(One, OneL));
        Assert.Throws<ArgumentException>(() => Expression.Divide(One, OneL));
        Assert.Throws<ArgumentException>(() => Expression.Multiply(One, OneL));
        Assert.Throws<ArgumentException>(() => Expression.Modulo(OneL, One));
    }

    [Fact]
    public void Logic()
    {
        // And, Or and Not accept only bool operands and give a bool result.
        Assert.Equal(typeof(bool), Expression.And(True, True).Type);
        Assert.Equal(ExpressionType.Or, Expression.Or(True, True).NodeType);
        Assert.Equal(typeof(bool), Expression.Not(True).Type);
        Assert.Throws<ArgumentException>(() => Expression.And(True, One));
        Assert.Throws<ArgumentException>(() => Expression.Not(One));
    }

    [Fact]
    public void BitwiseAndShifts()
    {
        // BitAnd, unlike And, also takes bools, while BitNot refuses a double.
        Assert.Equal(typeof(bool), Expression.BitAnd(True, True).Type);
        Assert.Equal(ExpressionType.BitwiseOr, Expression.BitOr(One, Two).NodeType);
        Assert.Equal(ExpressionType.BitwiseXor, Expression.BitXor(One, Two).NodeType);
        Assert.Equal(typeof(int), Expression.BitNot(One).Type);
        // A shift takes its type from the left operand: long shifted by an int gives long, so the
        // count need not match the value.
        Assert.Equal(typeof(long), Expression.LShift(OneL, One).Type);
        Assert.Equal(ExpressionType.RShift, Expression.RShift(One, Two).NodeType);
        Assert.Throws<ArgumentException>(() => Expression.BitAnd(True, One));
        Assert.Throws<ArgumentException>(() => Expression.BitNot(Expression.Constant(1.0)));
        Assert.Throws<ArgumentException>(() => Expression.LShift(True, One));
    }

    [Fact]
    public void Comparison()
    {
        // Every comparison gives bool whatever its operand types are.
        Assert.Equal(typeof(bool), Expression.EQ(One, Two).Type);
        // A null constant, which is typed object, compares with a string and even with a long, yet
        // an int against a long is refused.
        Assert.Equal(typeof(bool), Expression.NE(Expression.Constant("s"), Expression.Constant(null)).Type);
        Assert.Equal(ExpressionType.EQ, Expression.EQ(Expression.Constant(null), OneL).NodeType);
        Assert.Equal(typeof(bool), Expression.LT(One, Two).Type);
        Assert.Equal(ExpressionType.LE, Expression.LE(One, Two).NodeType);
        // GT accepts strings, but LT refuses two plain objects.
        Assert.Equal(ExpressionType.GT, Expression.GT(Expression.Constant("a"), Expression.Constant("b")).NodeType);
        Assert.Equal(ExpressionType.GE, Expression.GE(One, Two).NodeType);
        Assert.Throws<ArgumentException>(() => Expression.EQ(One, OneL));
        Assert.Throws<ArgumentException>(() => Expression.LT(Expression.Constant(new object()), Expression.Constant(new object())));
        Assert.Throws<ArgumentException>(() => Expression.GE(One, OneL));
    }

    [Fact]
    public void NullCoalescing()
    {
        // Coalescing an int? with an int gives the underlying type int, and a long on the right is
        // refused.
        BinaryExpression c = Expression.Coalesce(Expression.Constant(null, typeof(int?)), One);
        Assert.Equal(ExpressionType.Coalesce, c.NodeType);
        Assert.Equal(typeof(int), c.Type);
        Assert.Throws<ArgumentException>(() => Expression.Coalesce(Expression.Constant(null, typeof(int?)), OneL));
    }

    [Fact]
    public void ConversionAndTypeTest()
    {
        // The constant is typed object, so the cast to string narrows it.
        Expression s = Expression.Constant("s", typeof(object));
        Assert.Equal(typeof(string), Expression.Cast(s, typeof(string)).Type);
        Assert.Equal(ExpressionType.Cast, Expression.Cast(One, typeof(long)).NodeType);
        Assert.Equal(ExpressionType.As, Expression.As(s, typeof(string)).NodeType);
        // As also accepts a RuntimeTypeHandle in place of a Type.
        Assert.Equal(typeof(string), Expression.As(s, typeof(string).TypeHandle).Type);
        // Is yields a bool node that keeps the tested type in TypeOperand.
        TypeBinaryExpression test = Expression.Is(s, typeof(string));
        Assert.Equal(typeof(bool), test.Type);
        Assert.Equal(typeof(string), test.TypeOperand);
    }

    [Fact]
    public void Constants()
    {
        // Without an explicit type, a constant takes the value's runtime type, and null falls back
        // to object.
        Assert.Equal(typeof(int), Expression.Constant(1).Type);
        Assert.Equal(typeof(object), Expression.Constant(null).Type);
        Assert.Equal(typeof(string), Expression.Constant(null, typeof(string)).Type);
        Assert.Equal(1, Expression.Constant(1).Value);
    }

    [Fact]
    public void MemberAccess()
    {
        Expression pt = Expression.Constant(new Pt());
        FieldInfo x = typeof(Pt).GetField("X");
        PropertyInfo y = typeof(Pt).GetProperty("Y");
        // A member is reachable through FieldInfo, a field handle, PropertyInfo or the getter
        // MethodInfo, and the getter maps back to the very same PropertyInfo.
        Assert.Same(x, Expression.Field(pt, x).Member);
        Assert.Equal(typeof(int), Expression.Field(pt, x.FieldHandle).Type);
        Assert.Same(y, Expression.Property(pt, y).Member);
        Assert.Same(y, Expression.Property(pt, y.GetGetMethod()).Member);
        // The member must belong to the object's type, so an int operand is refused.
        Assert.Throws<ArgumentException>(() => Expression.Field(One, x));
        Assert.Throws<ArgumentException>(() => Expression.Property(One, y));
        // A non-getter method such as Sum is refused, though only some exception is required here.
        Assert.ThrowsAny<Exception>(() => Expression.Property(pt, typeof(Pt).GetMethod("Sum")));
    }

    [Fact]
    public void MethodCalls()
    {
        MethodInfo sum = typeof(Pt).GetMethod("Sum");
        // The method comes first, then the instance, then the arguments; Parameters counts the two
        // arguments and not the instance.
        MethodCallExpression inst = Expression.Call(sum, Expression.Constant(new Pt()), One, Two);
        Assert.Equal(typeof(int), inst.Type);
        Assert.Equal(2, inst.Parameters.Count);
        MethodInfo first = typeof(Pt).GetMethod("First");
        // A static call keeps a null Object.
        Assert.Null(Expression.Call(first, null, Expression.NewArrayInit(typeof(int), One)).Object);
        // A static method that carries ExtensionAttribute prints in instance form, with its first
        // argument as the receiver: 1.Twice(2).
        Assert.Equal("1.Twice(2)", Expression.Call(typeof(Ext).GetMethod("Twice"), null, One, Two).ToString());
        // A wrong argument count or argument type is refused.
        Assert.Throws<ArgumentException>(() => Expression.Call(sum, Expression.Constant(new Pt()), One));
        Assert.Throws<ArgumentException>(() => Expression.Call(sum, Expression.Constant(new Pt()), One, OneL));
    }

    [Fact]
    public void LambdasAndInvocation()
    {
        ParameterExpression x = Expression.Parameter(typeof(int), "x");
        ParameterExpression y = Expression.Parameter(typeof(int), "y");
        Expression<Func<int, int, int>> add = Expression.Lambda<Func<int, int, int>>(Expression.Add(x, y), x, y);
        // The generic Lambda's node type is exactly T, and its parameters are the same instances
        // in the same order.
        Assert.Equal(typeof(Func<int, int, int>), add.Type);
        Assert.Equal(ExpressionType.Lambda, add.NodeType);
        Assert.Same(y, add.Parameters[1]);
        Assert.Equal("(x, y) => Add(x, y)", add.ToString());
        Assert.Equal(typeof(Func<int, int>), Expression.Lambda<Func<int, int>>(x, x).Type);
        // The non-generic overload takes the delegate type as a value and returns a plain
        // LambdaExpression.
        LambdaExpression id = Expression.Lambda(typeof(Func<int, int>), x, x);
        Assert.Equal(typeof(Func<int, int>), id.Type);
        Assert.Same(x, id.Body);
        // An invocation has the delegate's return type; its text separates arguments with bare
        // commas, unlike the lambda's list.
        InvocationExpression call = Expression.Invoke(add, Two, Expression.Constant(3));
        Assert.Equal(typeof(int), call.Type);
        Assert.Equal("Invoke((x, y) => Add(x, y),2,3)", call.ToString());
        // The body has the right return type, but two parameters are expected, so one is refused.
        Assert.Throws<ArgumentException>(() => Expression.Lambda<Func<int, int, int>>(x, x));
        Assert.ThrowsAny<Exception>(() => Expression.Invoke(add, Two));
    }

    [Fact]
    public void ObjectCreation()
    {
        FieldInfo x = typeof(Pt).GetField("X");
        MethodInfo getY = typeof(Pt).GetProperty("Y").GetGetMethod();
        // A type plus bindings selects the parameterless constructor, and binding through the
        // getter prints as the property name, which gives New(Pt, X=1, Y=2).
        NewExpression init = Expression.New(typeof(Pt), Expression.Bind(x, One), Expression.Bind(getY, Two));
        Assert.Equal(typeof(Pt), init.Type);
        Assert.Equal(typeof(Pt).GetConstructor(Type.EmptyTypes), init.Constructor);
        Assert.Equal(2, init.Bindings.Count);
        Assert.Equal("New(Pt, X=1, Y=2)", init.ToString());
        ConstructorInfo ci = typeof(Pt).GetConstructor(new Type[] { typeof(int) });
        NewExpression withArg = Expression.New(ci, new Expression[] { Expression.Constant(5) });
        Assert.Same(ci, withArg.Constructor);
        // Constructor arguments print after the type and before any bindings.
        Assert.Equal("New(Pt, 5)", withArg.ToString());
        Assert.Equal(1, Expression.New(ci, new Expression[] { One }, new Binding[] { Expression.Bind(x, Two) }).Bindings.Count);
        // String has no parameterless constructor, and Version.Major is not a member of Pt, so
        // both are refused.
        Assert.Throws<ArgumentException>(() => Expression.New(typeof(string)));
        Assert.Throws<ArgumentException>(() => Expression.New(typeof(Pt), Expression.Bind(typeof(Version).GetProperty("Major"), One)));
    }

    [Fact]
    public void Arrays()
    {
        // The rank equals the number of bounds: one bound gives int[] and two give int[,].
        NewArrayExpression vector = Expression.NewArrayBounds(typeof(int), Expression.Constant(3));
        Assert.Equal(typeof(int[]), vector.Type);
        Assert.Equal(typeof(int[,]), Expression.NewArrayBounds(typeof(int), Expression.Constant(3), Expression.Constant(4)).Type);
        // The vector is accepted as First's int[] argument.
        Assert.Equal(typeof(int), Expression.Call(typeof(Pt).GetMethod("First"), null, vector).Type);
        NewArrayExpression init = Expression.NewArrayInit(typeof(int), One, Two);
        Assert.Equal(typeof(int[]), init.Type);
        Assert.Equal(2, init.Expressions.Count);
        Assert.Equal(typeof(int), Expression.Index(init, One).Type);
        Assert.Equal(typeof(int), Expression.Len(init).Type);
        // Index and Len refuse an operand that is not an array.
        Assert.Throws<ArgumentException>(() => Expression.Index(One, One));
        Assert.Throws<ArgumentException>(() => Expression.Len(One));
    }

    [Fact]
    public void StringConcatenation()
    {
        // Concat accepts a non-string operand and yields string; its text has no space after the
        // comma.
        NAryExpression c = Expression.Concat(Expression.Constant("a"), One);
        Assert.Equal(typeof(string), c.Type);
        Assert.Equal(2, c.Expressions.Count);
        Assert.Equal("Concat(\"a\",1)", c.ToString());
    }

    [Fact]
    public void Funclets()
    {
        MyFunclet fn = new MyFunclet();
        FuncletExpression f = Expression.Funclet(fn, typeof(int));
        Assert.Same(fn, f.Funclet);
        Assert.Equal(typeof(int), f.Type);
        Assert.Equal(typeof(string), Expression.Funclet(fn, typeof(string).TypeHandle).Type);
        // A funclet prints as fn followed by the runtime type name of the Funclet in parentheses.
        Assert.Equal("fn(MyFunclet)", f.ToString());
    }

    [Fact]
    public void TextForm()
    {
        ParameterExpression p = Expression.Parameter(typeof(Pt), "p");
        Expression obj = Expression.Constant("s", typeof(object));
        // Binary and unary nodes print in prefix form with ", " separators, and a null constant
        // prints as null.
        Assert.Equal("Add(1, Multiply(2, 1))", Expression.Add(One, Expression.Multiply(Two, One)).ToString());
        Assert.Equal("Not(EQ(1, null))", Expression.Not(Expression.EQ(One, Expression.Constant(null))).ToString());
        // A cast prints the target type before the operand with no space, but a string cast to
        // object prints as the bare operand.
        Assert.Equal("Cast(System.String,\"s\")", Expression.Cast(obj, typeof(string)).ToString());
        Assert.Equal("Cast(System.Int32,1)", Expression.Cast(OneL, typeof(int)).ToString());
        Assert.Equal("\"s\"", Expression.Cast(Expression.Constant("s"), typeof(object)).ToString());
        Assert.Equal("Is(\"s\", System.String)", Expression.Is(Expression.Constant("s"), typeof(string)).ToString());
        Assert.Equal("p.X", Expression.Field(p, typeof(Pt).GetField("X")).ToString());
        Assert.Equal("p.Sum(1, 2)", Expression.Call(typeof(Pt).GetMethod("Sum"), p, One, Two).ToString());
        // A constant that is not a string or a number prints as value(Pt), and an empty parameter
        // list prints as ().
        Assert.Equal("() => value(Pt)", Expression.Lambda<Func<Pt>>(Expression.Constant(new Pt())).ToString());
        Assert.Equal("NewArrayInit(System.Int32[], 1, 2)", Expression.NewArrayInit(typeof(int), One, Two).ToString());
        Assert.Equal("NewArrayBounds(System.Int32[,], 3, 4)", Expression.NewArrayBounds(typeof(int), Expression.Constant(3), Expression.Constant(4)).ToString());
        Assert.Equal("Len(NewArrayBounds(System.Int32[], 3))", Expression.Len(Expression.NewArrayBounds(typeof(int), Expression.Constant(3))).ToString());
    }
}
