/*
 * Holds the state shared by the creators of one workflow step. The dictionaries are created once
 * and can only be filled by callers, and ErrorMsg keeps only the latest failure.
 */
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Parameters, data sources and metadata of a workflow step
    /// </summary>
    public class WorkflowStepParameters : IWorkflowStepParameters
    {
        public string ErrorMsg { get; set; }
        public string ExecutableName { get; set; }
        public string AnalysisConfigurationFile { get; set; }
        public string LibraryPath { get; set; }
        public string SourceFilesDataSource { get; set; }
        public string ResultsFilesDataSource { get; set; }
        public bool WriteCalvinFormatOutput { get; set; }
        public Dictionary<string, string> AptAnalysisParams { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> WorkflowParams { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> MetaData { get; } = new Dictionary<string, string>();
        public Dictionary<string, List<string>> DataSource { get; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// the workflow's folders, such as LIB_PATH, are workflow parameters
        /// </summary>
        public string GetPath(string key)
        {
            // Throws KeyNotFoundException when the key isn't a workflow parameter; with
            // WorkflowParams["LIB_PATH"] = "/lib", GetPath("LIB_PATH") returns "/lib".
            return WorkflowParams[key];
        }
    }
}
