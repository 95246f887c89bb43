namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// A template attribute and what its value asks for
    /// </summary>
    public struct ParamInstruction
    {
        public string key;
        public string paramValue;
        public string folder;
        public bool isDataSource;
        public bool isOptDataSource;
    }
}
