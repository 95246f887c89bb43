using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Reads a workflow step template: Parameter elements under one root
    /// </summary>
    public class WFStepTemplateReader
    {
        /// <summary>
        /// in file order, each Parameter's name and its other attributes
        /// </summary>
        public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> Parameters = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        public void ReadTemplateFile(string fileName)
        {
            Parameters = XDocument.Load(fileName).Root.Elements("Parameter")
                .Select(e => new KeyValuePair<string, List<KeyValuePair<string, string>>>((string)e.Attribute("name"),
                    e.Attributes().Where(a => a.Name != "name").Select(a => new KeyValuePair<string, string>(a.Name.LocalName, a.Value)).ToList()))
                .ToList();
        }
    }
}
