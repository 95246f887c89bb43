namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// One job of a workflow step
    /// </summary>
    public class JobItem
    {
        public string JobName { get; set; }
        public string JobType { get; set; }
        public string JobParams { get; set; }
        public string ExecutableName { get; set; }
    }
}
