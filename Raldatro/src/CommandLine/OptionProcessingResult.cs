namespace Raldatro.CommandLine
{
    /// <summary>
    /// Special type returned by the option-processing method of OptionGroup. Indicates
    /// the outcome of processing an option. Depending on the result hierarchies of
    /// OptionGroup's may be available for the next try using the next token.
    /// </summary>
    internal enum OptionProcessingResult
    {
        /// <summary>
        /// Result if method in question doesn't even recognize option.
        /// </summary>
        NotThisOption,
        /// <summary>
        /// Result if this method is an option that stands alone, that is, doesn't take
        ///         parameters.
        /// </summary>
        OptionAlone,
        /// <summary>
        /// Result if this method is an option that consumes the next token as its parameter.
        /// </summary>
        OptionConsumedParameter
    }
}
