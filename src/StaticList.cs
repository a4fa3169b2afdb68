namespace System.Expressions {
    /// <summary>
    /// A read-only list of the operands a node keeps
    /// </summary>
    public sealed class StaticList<T>
    {
        T[] items;

        /// <summary>
        /// A null array gives an empty list, so nodes built without arguments still print.
        /// </summary>
        public StaticList(T[] items)
        {
            this.items = items != null ? items : new T[0];
        }

        /// <summary>
        /// The number of items in the list
        /// </summary>
        public int Count
        {
            get { return this.items.Length; }
        }

        /// <summary>
        /// The item at the given position
        /// </summary>
        public T this[int index]
        {
            get { return this.items[index]; }
        }
    }
}
