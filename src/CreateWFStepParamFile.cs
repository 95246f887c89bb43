using System.Collections.Generic;
using System.IO;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Base of the creators that build a workflow step file from a template
    /// </summary>
    public abstract class CreateWFStepParamFile : IWFStepParamFileCreator
    {
        protected IWorkflowStepParameters m_analysisParams;
        protected WFStepTemplateReader m_reader = new WFStepTemplateReader();

        /// <summary>
        /// Loads the template named by the job and builds the file; what BuildFile throws reaches the caller
        /// </summary>
        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName)
        {
            m_analysisParams = analysisParams;
            if (!LoadParameters(job.JobParams))
            {
                return false;
            }
            return BuildFile(job.JobName, fileName);
        }

        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName, int index)
        {
            return false;
        }

        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string fileName, string name)
        {
            return false;
        }

        public bool LoadParameters(string name)
        {
            if (!File.Exists(name))
            {
                m_analysisParams.ErrorMsg = string.Format(Properties.Resources.MissingAnalysisFile, name);
                return false;
            }
            m_reader.ReadTemplateFile(name);
            return true;
        }

        protected abstract bool BuildFile(string jobName, string wfParamFileName);

        /// <summary>
        /// Reads the tags [DATASOURCE:name], [OPTDATASOURCE:name] and [FOLDER:path], one after the other;
        /// any other value is taken as it is
        /// </summary>
        protected bool ParseParameterValue(string value, ref ParamInstruction instruction)
        {
            if (!value.StartsWith("["))
            {
                instruction.paramValue = value;
                return true;
            }
            foreach (string tag in value.Substring(1).Split(new char[] { '[' }))
            {
                int colon = tag.IndexOf(':');
                if (colon > 0 && tag.EndsWith("]"))
                {
                    string text = tag.Substring(colon + 1, tag.Length - colon - 2);
                    switch (tag.Substring(0, colon))
                    {
                        case "DATASOURCE":
                            instruction.isDataSource = true;
                            instruction.paramValue = text;
                            continue;
                        case "OPTDATASOURCE":
                            instruction.isOptDataSource = true;
                            instruction.paramValue = text;
                            continue;
                        case "FOLDER":
                            instruction.folder = text;
                            continue;
                    }
                }
                m_analysisParams.ErrorMsg = string.Format("The value \"{0}\" of {1} is not a valid tag.", value, instruction.key);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A required data source must be bound
        /// </summary>
        protected bool InstructionIsValid(ref ParamInstruction instruction)
        {
            if (instruction.isDataSource && !m_analysisParams.DataSource.ContainsKey(instruction.paramValue))
            {
                m_analysisParams.ErrorMsg = string.Format("The data source \"{0}\" of {1} is not bound.", instruction.paramValue, instruction.key);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A parameter that names an optional data source that is not bound is left out whole
        /// </summary>
        protected bool IncludeThisParam(List<KeyValuePair<string, string>> attributes)
        {
            foreach (KeyValuePair<string, string> kvp in attributes)
            {
                ParamInstruction instruction = new ParamInstruction();
                if (ParseParameterValue(kvp.Value, ref instruction) && instruction.isOptDataSource
                    && !m_analysisParams.DataSource.ContainsKey(instruction.paramValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
