/*
 * Writes a header line of the column keys, then one row per position, with the row count taken
 * from the first column. Any exception is caught, its text is left in Message and false is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Writes columns to a tab-delimited file, a header line of the column names first
    /// </summary>
    public class DelimitedFileWriter
    {
        private string m_fileName;

        public string Message { get; private set; }

        public DelimitedFileWriter(string fileName)
        {
            m_fileName = fileName;
        }

        public bool Write(IList<KeyValuePair<string, IList<string>>> columns)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(m_fileName))
                {
                    writer.WriteLine(string.Join("\t", columns.Select(c => c.Key)));
                    // An empty column list, or a column shorter than the first, makes indexing
                    // throw after earlier lines are already in the file.
                    for (int i = 0; i < columns[0].Value.Count; i++)
                    {
                        writer.WriteLine(string.Join("\t", columns.Select(c => c.Value[i])));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Message = e.Message;
                return false;
            }
        }
    }
}
