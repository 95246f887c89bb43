namespace Zensaro.Core.Common
{
    /// <summary>
    /// Writes a message to a log
    /// </summary>
    public interface ILogger
    {
        void Write(string message, Category category, Severity severity);
    }
}
