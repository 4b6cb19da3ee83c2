namespace Nest.Core.Domain
{
    /// <summary>
    /// A named value which can be read and changed.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class ModVar<T>
    {
        /// <summary>
        /// The current value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// The name of this value.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Constructs a new <see cref="ModVar{T}"/> instance.
        /// </summary>
        /// <param name="value">The initial value.</param>
        /// <param name="name">The name of the value.</param>
        public ModVar(T value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        /// <summary>
        /// Returns the text of the current value.
        /// </summary>
        public override string ToString()
        {
            return Value?.ToString();
        }
    }
}
