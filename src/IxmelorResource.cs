namespace Utilities
{
    /// <summary>
    /// Shared keys and formats
    /// </summary>
    public static class IxmelorResource
    {
        /// <summary>
        /// Key the text logger is registered under in DIContainer
        /// </summary>
        public const string TextLoggerKey = "TextLogger";

        /// <summary>
        /// {0} method, {1} message, {2} source, {3} stack trace
        /// </summary>
        public const string LogFormat = "{0}: {1} ({2}) {3}";
    }
}
