using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Parameters, data sources and metadata of a workflow step
    /// </summary>
    public interface IWorkflowStepParameters
    {
        string ErrorMsg { get; set; }
        string ExecutableName { get; set; }
        string AnalysisConfigurationFile { get; set; }
        string LibraryPath { get; set; }
        string SourceFilesDataSource { get; set; }
        string ResultsFilesDataSource { get; set; }
        bool WriteCalvinFormatOutput { get; set; }
        Dictionary<string, string> AptAnalysisParams { get; }
        Dictionary<string, string> WorkflowParams { get; }
        Dictionary<string, string> MetaData { get; }
        /// <summary>
        /// data source name to its files
        /// </summary>
        Dictionary<string, List<string>> DataSource { get; }
        string GetPath(string key);
    }
}
