/*
 * Declares how a workflow step file is created from a job, the step parameters and an output file
 * name, with failures reported through ErrorMsg.
 */
namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Creates the file of a workflow step
    /// </summary>
    public interface IWFStepParamFileCreator
    {
        bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName);
        /// <summary>
        /// In CreateWFStepParamFile this overload and the next one just return false.
        /// </summary>
        bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName, int index);
        bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName, string name);
        bool LoadParameters(string name);
    }
}
