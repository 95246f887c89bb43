/*
 * Wraps one XmlWriter that is kept between calls. OpenWFStepFile must come first, then
 * WriteHeaderSections for the root, then the elements, and CloseWFStepFile last.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Writes the XML file of a workflow step
    /// </summary>
    public class WFStepParamsWriter
    {
        private XmlWriter m_writer;

        public bool OpenWFStepFile(string fileName)
        {
            // Creating the writer throws when the folder doesn't exist; when it returns, the
            // result is always true.
            m_writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true });
            return true;
        }

        public void WriteHeaderSections(string sectionName, string executable, bool standalone)
        {
            // standalone goes into the XML declaration, and the root element is left open for the
            // elements that follow.
            m_writer.WriteStartDocument(standalone);
            m_writer.WriteStartElement(sectionName);
            m_writer.WriteAttributeString("executable", executable);
        }

        public void WriteStartElement(string name)
        {
            m_writer.WriteStartElement(name);
        }

        public void WriteAttribute(string name, string value)
        {
            m_writer.WriteAttributeString(name, value);
        }

        public void WriteEndElement()
        {
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an empty element that carries the attributes in list order.
        /// </summary>
        public void WriteParamAndAttributes(string elementName, List<KeyValuePair<string, string>> attributes)
        {
            m_writer.WriteStartElement(elementName);
            foreach (KeyValuePair<string, string> kvp in attributes)
            {
                // The default settings check characters, so a value holding a character not
                // allowed in XML, such as a form feed, throws here.
                m_writer.WriteAttributeString(kvp.Key, kvp.Value);
            }
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// ends every element still open and closes the file; after a failed write it only closes
        /// </summary>
        public void CloseWFStepFile()
        {
            m_writer.Close();
        }
    }
}
