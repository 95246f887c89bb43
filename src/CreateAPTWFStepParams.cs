/*
 * Builds and writes the analysis parameter (job order) file for one job. CreateWFStepFile checks
 * the executable, BuildParameterContents fills m_paramContents from the workflow parameters and
 * resolves each entry's value from its category, and GenerateJobOrderFile writes the header and
 * one record per entry. m_paramContents, m_addMetaDataParams and m_addZensaroParams are shared
 * state, so the build has to run before the write. Rule failures set ErrorMsg on the workflow
 * parameters and return false. The two public entry points catch exceptions, log them as fatal and
 * copy the message to ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Zensaro.Calvin.Common;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Class to build analysis parameter file 
    /// </summary>
    public class CreateAPTWFStepParams : IWFStepParamFileCreator
    {
        /// <summary>
        /// Parameter records keyed by a pair of strings; filled during BuildParameterContents,
        /// changed by CheckMetaDataParams and ProcessCategories, then enumerated by
        /// WriteParameters.
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, ParameterContents> m_paramContents = new Dictionary<KeyValuePair<string, string>, ParameterContents>();
        private WFStepParamsWriter m_writer = new WFStepParamsWriter();
        private IWorkflowStepParameters m_workflowParams;
        private delegate void WriteParameterContents(ParameterContents pc);
        /// <summary>
        /// Set by GenerateJobOrderFile to the Calvin or the lite writer before any record is
        /// written; it stays null until then.
        /// </summary>
        private WriteParameterContents WriteParamRecord;
        /// <summary>
        /// Both flags default to true; CheckMetaDataParams may overwrite them from the
        /// "meta-data-info" and "zensaro-info" entries.
        /// </summary>
        private bool m_addMetaDataParams = true;
        private bool m_addZensaroParams = true;
        /// <summary>
        /// Resolved from DIContainer on the first logged exception and reused after that.
        /// </summary>
        private Zensaro.Core.Common.ILogger m_Logger;

        /// <summary>
        /// Creates analysis parameter file
        /// </summary>
        /// <returns>true on success</returns>
        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string jobOrderFileName)
        {
            m_workflowParams = analysisParams;

            try
            {
                // An empty executable name skips the check; only a name that points to no existing
                // file fails.
                if (!(string.IsNullOrEmpty(job.ExecutableName))
                    && (!System.IO.File.Exists(job.ExecutableName)))
                {
                    throw new Exception(string.Format(Properties.Resources.MissingAnalysisFile, job.ExecutableName));
                }

                if (BuildParameterContents(job))
                {
                    return GenerateJobOrderFile(jobOrderFileName, job.ExecutableName);
                }
                return false;
            }
            catch (Exception e)
            {
                if (object.Equals(m_Logger, null))
                {
                    m_Logger = DIContainer.Resolve<Zensaro.Core.Common.ILogger>(IxmelorResource.TextLoggerKey);
                }
                // The log line combines the method name, message, source and stack trace through
                // the IxmelorResource.LogFormat format.
                string message = string.Format(IxmelorResource.LogFormat, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, e.Source, e.StackTrace);
                m_Logger.Write(message, Zensaro.Core.Common.Category.Error, Zensaro.Core.Common.Severity.Fatal);
                m_workflowParams.ErrorMsg = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns false without doing any work; the same holds for the name overload and
        /// LoadParameters.
        /// </summary>
        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string jobOrderFileName, int index)
        {
            return false;
        }

        public bool CreateWFStepFile(JobItem job, IWorkflowStepParameters analysisParams, string jobOrderFileName, string name)
        {
            return false;
        }

        /// <summary>
        /// Don't need to be implemented
        /// </summary>
        /// <param name="name">name is disregarded</param>
        public bool LoadParameters(string name)
        {
            return false;
        }

        /// <summary>
        /// build an analysis parameters file
        /// </summary>
        public bool BuildParameterContents(JobItem job)
        {
            // Restored in the finally block, so a workflow with no configuration file gets back an
            // empty string, not null.
            string analysisConfigurationFile = string.Empty;
            BuildParameterContents parameterContents = new BuildParameterContents();
            if (!string.IsNullOrEmpty(m_workflowParams.AnalysisConfigurationFile))
            {
                analysisConfigurationFile = m_workflowParams.AnalysisConfigurationFile;
            }
            // saves the path for the analysis configuration file until the analysis configuration file is written 
            m_workflowParams.AnalysisConfigurationFile = Path.Combine(m_workflowParams.LibraryPath, Path.GetFileName(job.JobParams));
            try
            {
                parameterContents.analParams = m_workflowParams;

                // Only APTJOB jobs get a "log-file" parameter, taken from
                // WorkflowParams["LogFile"], and only when the parameters do not already hold one.
                if (("APTJOB" == job.JobType) && (!parameterContents.analParams.AptAnalysisParams.ContainsKey("log-file")))
                {
                    parameterContents.analParams.AptAnalysisParams.Add("log-file", m_workflowParams.WorkflowParams["LogFile"]);
                }
                // The builder works on m_paramContents, which CheckMetaDataParams,
                // ProcessCategories and WriteParameters read afterwards.
                parameterContents.paramList = m_paramContents;

                // initialize the parameter lists
                if (!parameterContents.InitializeParameterContents())
                {
                    return false;
                }
                // The meta-data-info and zensaro-info entries must be read and removed before the
                // application parameters are added, since m_addZensaroParams is used just below.
                CheckMetaDataParams();

                parameterContents.AddApplicationParametersToList(m_workflowParams.AptAnalysisParams, m_addZensaroParams);
                // Source files go in under "cels" and result files under "result-files", each only
                // when its data source name is set.
                if (!string.IsNullOrEmpty(m_workflowParams.SourceFilesDataSource))
                {
                    parameterContents.AddSourceFiles(m_workflowParams.DataSource[m_workflowParams.SourceFilesDataSource], "cels");
                }
                if (!string.IsNullOrEmpty(m_workflowParams.ResultsFilesDataSource))
                {
                    parameterContents.AddResultsFiles(m_workflowParams.DataSource[m_workflowParams.ResultsFilesDataSource], "result-files");
                }

                // Runs last, so category markers act on every entry added above.
                if (!ProcessCategories())
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // reset the analysis configuration file name to the one specified in the workflow,
                // also when the build fails
                m_workflowParams.AnalysisConfigurationFile = analysisConfigurationFile;
            }
        }

        /// <summary>
        /// Works out each entry's final currentValue from markers in its category text, in a fixed
        /// order. A WorkflowParamsKey marker replaces the value with a workflow parameter. A
        /// "-path" marker then re-roots that value's file name. A VerifyFileKey marker finally
        /// requires the resulting file to exist. The first missing key or file sets ErrorMsg and
        /// stops the loop.
        /// </summary>
        private bool ProcessCategories()
        {
            ParameterContents parameterContents = new ParameterContents();
            string value = string.Empty;
            foreach (KeyValuePair<string, string> kvp in m_paramContents.Keys)
            {
                parameterContents = m_paramContents[kvp];
                value = parameterContents.currentValue;

                // WorkflowParams key
                if (parameterContents.category.Contains(Properties.Resources.WorkflowParamsKey))
                {
                    // The key runs from one character past the end of the marker up to the next
                    // ']'. If no ']' follows, IndexOf returns -1 and Substring throws.
                    int start = parameterContents.category.IndexOf(Properties.Resources.WorkflowParamsKey) + Properties.Resources.WorkflowParamsKey.Length+1;
                    string key = parameterContents.category.Substring(start, parameterContents.category.IndexOf(']', start)- start);
                    if (m_workflowParams.WorkflowParams.ContainsKey(key))
                    {
                        value = m_workflowParams.WorkflowParams[key];
                    }
                    else
                    {
                        m_workflowParams.ErrorMsg = string.Format(Properties.Resources.MissingParameterValue, key);
                        return false;
                    }
                }

                if (parameterContents.category.Contains("-path") || parameterContents.category.Contains("-PATH"))
                {
                    // Only the value's file name survives; if GetFilePath finds no path piece, it
                    // returns an empty directory and the value becomes the bare file name.
                    value = Path.Combine(GetFilePath(parameterContents.category), Path.GetFileName(value));
                }

                if (parameterContents.category.Contains(Properties.Resources.VerifyFileKey))
                {
                    if (!File.Exists(value))
                    {
                        m_workflowParams.ErrorMsg = string.Format(Properties.Resources.MissingAnalysisFile, value);
                        return false;
                    }
                }
                // Stores the resolved value on the record that WriteParameters later writes.
                parameterContents.currentValue = value;
            }
            return true;
        }

        private string GetFilePath(string category)
        {
            // Example: "[sample-path][x]" splits into "", "sample-path]" and "x]". The matching
            // piece loses its last character to give "sample-path", then becomes "SAMPLE_PATH" for
            // the GetPath lookup. If no piece matches, the method returns an empty string.
            string[] categories = category.Split(new char[] { '[' });
            string key = string.Empty;

            string path = "-path";
            foreach (string s in categories)
            {
                if (s.Contains(path) || s.Contains(path.ToUpper()))
                {
                    key = s.Substring(0, s.Length - 1);
                    break;
                }
            }
            if (!string.IsNullOrEmpty(key))
            {
                key = key.ToUpper();
                key = key.Replace('-', '_');
                key = m_workflowParams.GetPath(key);
            }
            return key;
        }

        private void CheckMetaDataParams()
        {
            ParameterContents parameterContents = new ParameterContents();
            List<KeyValuePair<string, string>> kvpList = new List<KeyValuePair<string, string>>();
            try
            {
                // Entries are matched on the key's Value; found keys are collected and removed
                // after the loop, because removing them while enumerating Keys would throw.
                foreach (KeyValuePair<string, string> kvp in m_paramContents.Keys)
                {
                    // assignments are made via a try/catch since the value maybe in a bound source that has not been processed yet
                    if (kvp.Value == "meta-data-info")
                    {
                        parameterContents = m_paramContents[kvp];
                        // A value Convert.ToBoolean cannot read, such as "yes", throws
                        // FormatException. The empty catch then ends the method, so flags read so
                        // far stay set and no entry is removed.
                        m_addMetaDataParams = System.Convert.ToBoolean(parameterContents.currentValue);
                        kvpList.Add(kvp);
                    }
                    else if (kvp.Value == "zensaro-info")
                    {
                        parameterContents = m_paramContents[kvp];
                        m_addZensaroParams = System.Convert.ToBoolean(parameterContents.currentValue);
                        kvpList.Add(kvp);
                    }
                }

                foreach (KeyValuePair<string, string> kvp in kvpList)
                {
                    m_paramContents.Remove(kvp);
                }
            }
            catch
            {

            }
        }
        
        /// <summary>
        /// generate the apt workflow step file
        /// </summary>
        /// <param name="fileName">analysis parameters file</param>
        /// <param name="exeName">name of the script</param>
        /// <returns>true on success</returns>
        public bool GenerateJobOrderFile(string fileName, string exeName)
        {
            try
            {
                m_workflowParams.ExecutableName = exeName;
                if (! m_workflowParams.WriteCalvinFormatOutput)
                {
                    // The lite writer emits only name, currentValue and analysis; the Calvin
                    // writer emits every field of the record.
                    WriteParamRecord = WriteParameterLiteFormat;
                }
                else
                {
                    WriteParamRecord = WriteParameterCalvinFormat;
                }
               // A failed open returns false without setting ErrorMsg here.
               if (m_writer.OpenWFStepFile(fileName))
               {
                   WriteJobFile();
                    return true;
               }
               return false;
            }
            catch (Exception e)
            {
                if (object.Equals(m_Logger, null))
                {
                    m_Logger = DIContainer.Resolve<Zensaro.Core.Common.ILogger>(IxmelorResource.TextLoggerKey);
                }
                string message = string.Format(IxmelorResource.LogFormat, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, e.Source, e.StackTrace);
                m_Logger.Write(message, Zensaro.Core.Common.Category.Error, Zensaro.Core.Common.Severity.Fatal);
                m_workflowParams.ErrorMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// write out analysis parameters to disk
        /// </summary>
        public void WriteJobFile()
        {
            try
            {
                // The header is written before the parameters and names the executable stored by
                // GenerateJobOrderFile; the finally block closes the file even when a write
                // throws.
                m_writer.WriteHeaderSections("Analysis", m_workflowParams.ExecutableName, true);
                WriteParameters();
            }
            finally
            {
                // the file is closed also when a record can't be written
                m_writer.CloseWFStepFile();
            }
        }

        private void WriteParameterCalvinFormat(ParameterContents pc)
        {
            m_writer.WriteStartElement("Parameter");
            // The analysis attribute is left out when empty; non-string fields are written through
            // ToString.
            if (!string.IsNullOrEmpty(pc.analysis))
            {
                m_writer.WriteAttribute("analysis", pc.analysis);
            }
            m_writer.WriteAttribute("name", pc.name);
            m_writer.WriteAttribute("displayName", pc.displayName);
            m_writer.WriteAttribute("category", pc.category);
            m_writer.WriteAttribute("isEditable", pc.isEditable.ToString());
            m_writer.WriteAttribute("type", pc.type.ToString());
            m_writer.WriteAttribute("currentValue", pc.currentValue);
            m_writer.WriteAttribute("minValue", pc.minValue);
            m_writer.WriteAttribute("maxValue", pc.maxValue);
            m_writer.WriteAttribute("defaultValue", pc.defaultValue);
            m_writer.WriteAttribute("precision", pc.precision.ToString());
            m_writer.WriteAttribute("maxLength", pc.maxLength.ToString());
            m_writer.WriteAttribute("description", pc.description);
            m_writer.WriteAttribute("index", pc.index.ToString());
            m_writer.WriteEndElement();
        }
        private void WriteParameterLiteFormat(ParameterContents pc)
        {
            List<KeyValuePair<string, string>> keyValue = new List<KeyValuePair<string, string>>();

            // Attributes go in the order name, currentValue, then analysis when it is non-empty.
            keyValue.Add(new KeyValuePair<string, string>("name", pc.name));
            keyValue.Add(new KeyValuePair<string, string>("currentValue", pc.currentValue));
            if (!string.IsNullOrEmpty(pc.analysis))
            {
                keyValue.Add(new KeyValuePair<string, string>("analysis", pc.analysis));
            }
            m_writer.WriteParamAndAttributes("Parameter", keyValue);
        }

        private void WriteParameters()
        {
            m_writer.WriteStartElement("Parameters");

            // tuple name, analysis
            foreach (KeyValuePair<string, string> kvp in m_paramContents.Keys)
            {
                WriteParamRecord(m_paramContents[kvp]);
            }

            // Adds one "meta-data-info" record for each MetaData entry, valued "key=value"; for
            // example, entry batch → 7 gives "batch=7".
            if (m_addMetaDataParams)
            {
                foreach (string key in m_workflowParams.MetaData.Keys)
                {
                    ParameterContents pc = new ParameterContents();
                    pc.name = "meta-data-info";
                    pc.currentValue = string.Format("{0}={1}", key, m_workflowParams.MetaData[key]);
                    WriteParamRecord(pc);
                }
            }
        }
    }
}
