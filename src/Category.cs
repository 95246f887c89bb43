namespace Zensaro.Core.Common
{
    /// <summary>
    /// Category of a log message
    /// </summary>
    public enum Category
    {
        Error
    }
}
