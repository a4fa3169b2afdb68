/*
 * Builds several expression trees through the static factories on Expression and writes each one
 * to the console, which prints its text form. The trees are a two-parameter lambda, an invocation
 * of it, a static method call, an object creation with member bindings, and two array nodes; none
 * of them is compiled or evaluated.
 */
using System;
using System.Expressions;

/// <summary>
/// A caller of the library: builds a few trees and prints each one.
/// </summary>
public class Program
{
    public int Count;

    public string Label { get; set; }

    public static void Main()
    {
        ParameterExpression x = Expression.Parameter(typeof(int), "x");
        ParameterExpression y = Expression.Parameter(typeof(int), "y");
        // The body is Multiply(Add(x, y), Subtract(x, y)), which is (x + y) * (x - y); x and y are
        // passed again so that they become the lambda's parameters, in order.
        Expression<Func<int, int, int>> lambda = Expression.Lambda<Func<int, int, int>>(
            Expression.Multiply(Expression.Add(x, y), Expression.Subtract(x, y)), x, y);
        Console.WriteLine(lambda);
        Console.WriteLine(Expression.Invoke(lambda, Expression.Constant(5), Expression.Constant(3)));
        // Math.Max is static, so the instance argument is null; the argument types given to
        // GetMethod pick the int overload.
        Console.WriteLine(Expression.Call(typeof(Math).GetMethod("Max", new Type[] { typeof(int), typeof(int) }), null, x, Expression.Constant(0)));
        // With only bindings, New uses Program's parameterless constructor, and then assigns the
        // field Count and the property Label.
        Console.WriteLine(Expression.New(typeof(Program),
            Expression.Bind(typeof(Program).GetField("Count"), Expression.Constant(7)),
            Expression.Bind(typeof(Program).GetProperty("Label"), Expression.Constant("seven"))));
        Expression array = Expression.NewArrayInit(typeof(int), Expression.Constant(1), Expression.Constant(2), Expression.Constant(3));
        Console.WriteLine(array);
        // The index is itself a tree, the length of a two-element array, and it is only printed
        // here.
        Console.WriteLine(Expression.Index(array, Expression.Len(Expression.NewArrayBounds(typeof(int), Expression.Constant(2)))));
    }
}
