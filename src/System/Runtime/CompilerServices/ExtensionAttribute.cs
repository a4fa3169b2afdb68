namespace System.Runtime.CompilerServices {

    /// <summary>
    /// Marks a method as an extension method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ExtensionAttribute : Attribute
    {
        /// <summary>
        /// Lets the runtime recognise extension methods; MethodCallExpression.BuildString looks for
        /// it to print the first argument as the receiver.
        /// </summary>
        public ExtensionAttribute()
        {
        }
    }
}
