using System.IO;

namespace Zensaro.Core.Common
{
    /// <summary>
    /// Logger that writes one line per message to a text writer
    /// </summary>
    public class TextLogger : ILogger
    {
        private TextWriter m_writer;

        public TextLogger(TextWriter writer)
        {
            m_writer = writer;
        }

        public void Write(string message, Category category, Severity severity)
        {
            m_writer.WriteLine(string.Format("{0} {1}: {2}", severity, category, message));
        }
    }
}
