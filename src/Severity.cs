namespace Zensaro.Core.Common
{
    /// <summary>
    /// Severity of a log message
    /// </summary>
    public enum Severity
    {
        Fatal
    }
}
