/*
 * Collects analysis parameters into one dictionary. InitializeParameterContents loads them from
 * the configuration file named in analParams, AddApplicationParametersToList then overrides or
 * adds values by name, and AddSourceFiles and AddResultsFiles add one entry per file. analParams
 * must be set before the first call, and reloading clears everything added so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Zensaro.WorkflowFramework;

namespace Zensaro.Calvin.Common
{
    /// <summary>
    /// Builds the list of analysis parameters, keyed (analysis, name)
    /// </summary>
    public class BuildParameterContents
    {
        public IWorkflowStepParameters analParams;
        /// <summary>
        /// For configuration parameters the key is (analysis, name); for file entries it is (file
        /// path, name), and their analysis stays empty.
        /// </summary>
        public Dictionary<KeyValuePair<string, string>, ParameterContents> paramList = new Dictionary<KeyValuePair<string, string>, ParameterContents>();

        /// <summary>
        /// reads the parameters of the analysis configuration file
        /// </summary>
        /// <returns>false when the file is missing</returns>
        public bool InitializeParameterContents()
        {
            paramList.Clear();
            string fileName = analParams.AnalysisConfigurationFile;
            if (!File.Exists(fileName))
            {
                analParams.ErrorMsg = string.Format(Zensaro.WorkflowFramework.Properties.Resources.MissingAnalysisFile, fileName);
                return false;
            }
            // Descendants finds Parameter elements at any depth, not only under the root.
            foreach (XElement element in XDocument.Load(fileName).Descendants("Parameter"))
            {
                ParameterContents pc = new ParameterContents();
                foreach (XAttribute attribute in element.Attributes())
                {
                    // An attribute name must match a public field name exactly, case included;
                    // attributes with no matching field are ignored.
                    FieldInfo field = typeof(ParameterContents).GetField(attribute.Name.LocalName);
                    if (field != null)
                    {
                        // Converts the text to the field's type, so precision='2' becomes 2 and
                        // isEditable='true' becomes true; text that doesn't convert throws out of
                        // this method.
                        field.SetValue(pc, Convert.ChangeType(attribute.Value, field.FieldType));
                    }
                }
                // A repeated (analysis, name) pair keeps the last element; a Parameter with no
                // analysis attribute is keyed with an empty analysis.
                paramList[new KeyValuePair<string, string>(pc.analysis, pc.name)] = pc;
            }
            return true;
        }

        /// <summary>
        /// sets the values of the listed parameters; the others are added when addZensaroParams is true
        /// </summary>
        public void AddApplicationParametersToList(Dictionary<string, string> parameters, bool addZensaroParams)
        {
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                // Matches by name only, so a name used by two analyses updates both, and file
                // entries with that name are updated too.
                List<ParameterContents> found = paramList.Values.Where(pc => pc.name == kvp.Key).ToList();
                foreach (ParameterContents pc in found)
                {
                    pc.currentValue = kvp.Value;
                }
                // Only an unknown name is added, and it goes under an empty analysis.
                if (found.Count == 0 && addZensaroParams)
                {
                    ParameterContents pc = new ParameterContents();
                    pc.name = kvp.Key;
                    pc.currentValue = kvp.Value;
                    paramList[new KeyValuePair<string, string>(pc.analysis, pc.name)] = pc;
                }
            }
        }

        public void AddSourceFiles(IList<string> files, string name)
        {
            AddFiles(files, name);
        }

        public void AddResultsFiles(IList<string> files, string name)
        {
            AddFiles(files, name);
        }

        /// <summary>
        /// one parameter per file, keyed (file, name)
        /// </summary>
        private void AddFiles(IList<string> files, string name)
        {
            // With files [s1.CEL, s2.CEL] and name cels this gives key (s1.CEL, cels) with index 0
            // and key (s2.CEL, cels) with index 1; a file listed twice keeps one entry with the
            // later index.
            for (int i = 0; i < files.Count; i++)
            {
                ParameterContents pc = new ParameterContents();
                pc.name = name;
                pc.currentValue = files[i];
                pc.index = i;
                paramList[new KeyValuePair<string, string>(files[i], name)] = pc;
            }
        }
    }
}
