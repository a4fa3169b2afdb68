/*
 * Checks the argument rules under the factories. Null operands raise ArgumentNullException, and a
 * null argument array stands for no arguments. Lambdas need a real delegate type whose parameters
 * match, bindings and constructors check member kind and value types, and the array factories
 * check the types of bounds, elements and indexes.
 */
using System;
using System.Expressions;
using System.Reflection;
using Xunit;

/// <summary>
/// The argument rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    static readonly Expression One = Expression.Constant(1);

    [Fact]
    public void NullArgumentsAreRefused()
    {
        // Each factory refuses a null operand with ArgumentNullException specifically, not the
        // broader ArgumentException.
        Assert.Throws<ArgumentNullException>(() => Expression.Add(null, One));
        Assert.Throws<ArgumentNullException>(() => Expression.Not(null));
        Assert.Throws<ArgumentNullException>(() => Expression.Cast(One, null));
        // Sum is an instance method, so a null instance counts as a missing operand.
        Assert.Throws<ArgumentNullException>(() => Expression.Call(typeof(Pt).GetMethod("Sum"), null, One, One));
        Assert.Throws<ArgumentNullException>(() => Expression.Call(typeof(Pt).GetMethod("First"), null, null));
        Assert.Throws<ArgumentNullException>(() => Expression.Funclet(null, typeof(int)));
        Assert.Throws<ArgumentNullException>(() => Expression.Parameter(null, "x"));
        Assert.Throws<ArgumentNullException>(() => Expression.Lambda<Func<int>>(null));
        // A null element inside the argument list is refused as well.
        Assert.Throws<ArgumentNullException>(() => Expression.NewArrayInit(typeof(int), One, null));
        Assert.Throws<ArgumentNullException>(() => Expression.Bind(typeof(Pt).GetField("X"), null));
    }

    [Fact]
    public void NullArrayMeansNoArguments()
    {
        MethodInfo trim = typeof(string).GetMethod("Trim", Type.EmptyTypes);
        // A null array gives an empty argument list, so Trim prints with empty parentheses.
        Assert.Equal("\" a \".Trim()", Expression.Call(trim, Expression.Constant(" a "), null).ToString());
        Assert.Equal("Invoke(() => 1)", Expression.Invoke(Expression.Lambda<Func<int>>(One), null).ToString());
        // The cast picks the Expression[] overload over the Binding[] one.
        Assert.Equal("New(Pt)", Expression.New(typeof(Pt).GetConstructor(Type.EmptyTypes), (Expression[])null).ToString());
        Assert.Equal("Concat()", Expression.Concat(null).ToString());
        // Once Trim takes no arguments, passing one is a count mismatch.
        Assert.Throws<ArgumentException>(() => Expression.Call(trim, Expression.Constant(" a "), One));
    }

    [Fact]
    public void LambdaRules()
    {
        ParameterExpression s = Expression.Parameter(typeof(string), "s");
        // The abstract Delegate type and a non-delegate type are both refused.
        Assert.Throws<ArgumentException>(() => Expression.Lambda(typeof(Delegate), One));
        Assert.Throws<ArgumentException>(() => Expression.Lambda(typeof(string), One));
        // The parameters must match T in count and type: Func<int> takes none, and Func<int, int>
        // wants an int rather than a string.
        Assert.Throws<ArgumentException>(() => Expression.Lambda<Func<int>>(One, s));
        Assert.Throws<ArgumentException>(() => Expression.Lambda<Func<int, int>>(One, s));
        LambdaExpression f = Expression.Lambda<Func<string, int>>(One, s);
        Assert.Throws<ArgumentException>(() => Expression.Invoke(f, One));
        // A wrong argument type gives ArgumentException, but too many arguments raise the base
        // Exception type itself, as the next line asserts.
        Exception e = Assert.ThrowsAny<Exception>(() => Expression.Invoke(f, One, One));
        Assert.Equal(typeof(Exception), e.GetType());
    }

    [Fact]
    public void BindingAndConstructorRules()
    {
        FieldInfo x = typeof(Pt).GetField("X");
        // A long value is refused for an int field.
        Assert.Throws<ArgumentException>(() => Expression.Bind(x, Expression.Constant(1L)));
        // Sum passed as a MethodInfo reaches the getter overload and throws some exception, while
        // passed as a MemberInfo it gives ArgumentException.
        Assert.ThrowsAny<Exception>(() => Expression.Bind(typeof(Pt).GetMethod("Sum"), One));
        Assert.Throws<ArgumentException>(() => Expression.Bind((MemberInfo)typeof(Pt).GetMethod("Sum"), One));
        ConstructorInfo ci = typeof(Pt).GetConstructor(new Type[] { typeof(int) });
        // The constructor's argument count and argument type are both checked.
        Assert.Throws<ArgumentException>(() => Expression.New(ci, new Expression[] { One, One }));
        Assert.Throws<ArgumentException>(() => Expression.New(ci, new Expression[] { Expression.Constant("s") }));
    }

    [Fact]
    public void ArrayRules()
    {
        // A bound must be an integer, and a string element does not fit an int array.
        Assert.Throws<ArgumentException>(() => Expression.NewArrayBounds(typeof(int), Expression.Constant("3")));
        Assert.ThrowsAny<Exception>(() => Expression.NewArrayInit(typeof(int), Expression.Constant("s")));
        // A string element fits an object array, which gives object[].
        Assert.Equal(typeof(object[]), Expression.NewArrayInit(typeof(object), Expression.Constant("s")).Type);
        // An index must be an int.
        Assert.Throws<ArgumentException>(() => Expression.Index(Expression.NewArrayInit(typeof(int), One), Expression.Constant("0")));
    }
}
