namespace Quamerio.Nas.Common
{
    /// <summary>
    /// Utility tools for working with the Flags enum <see cref="TransponderMode"/>
    /// </summary>
    public static class TransponderModeExtensions
    {
        /// <summary>
        /// Sets the specified bit flags on the <paramref name="fields"/> variable
        /// </summary>
        public static TransponderMode Set(this TransponderMode fields, TransponderMode flags)
        {
            // OR leaves bits that are already set unchanged, so setting a flag twice is harmless.
            // For example, A (2) set with C (4) gives 6.
            return fields | flags;
        }

        /// <summary>
        /// Clears the specified flags on the <paramref name="fields"/> and returns the modified value.
        /// </summary>
        public static TransponderMode Clear(this TransponderMode fields, TransponderMode flags)
        {
            // ~flags keeps every bit except the ones passed in. For example, 14 (A|C|Identing)
            // cleared of Identing gives 6. Clearing Off (0) changes nothing.
            return fields & ~flags;
        }

        /// <summary>
        /// Toggles the specified flags on the <paramref name="fields"/> and returns the modified value.
        /// </summary>
        public static TransponderMode Toggle(
            this TransponderMode fields, TransponderMode flags)
        {
            // XOR flips each bit passed in, so toggling the same flags twice restores the starting
            // value.
            return fields ^ flags;
        }
    }
}
