/*
 * Turns the step template's parameters into a delimited input file of named columns, where each
 * column is a list of file paths taken from a data source. BuildFile walks m_reader.Parameters and
 * passes each attribute through the base class's ParseParameterValue and InstructionIsValid. It
 * collects one columnname and datasource pair per parameter, and rejects pairs that give only one
 * of the two or that reuse a name. Once every parameter is read, the columns must exist and be
 * equal in length before DelimitedFileWriter writes them. Rule failures set
 * m_analysisParams.ErrorMsg and return false, but the two column-shape checks throw instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zensaro.WorkflowFramework
{
    public class CreateAPTInputFile : CreateWFStepParamFile
    {
        protected override bool BuildFile(string jobName, string wfParamFileName)
        {
            // Ordered (column name, file list) pairs; the order follows m_reader.Parameters and is
            // the column order handed to the writer.
            IList<KeyValuePair<string, IList<string>>> columns = new List<KeyValuePair<string, IList<string>>>();

            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> parameter in m_reader.Parameters)
            {
                // include this parameter?
                if (IncludeThisParam(parameter.Value))
                {
                    // All three restart as null for each parameter, so the check below can tell a
                    // parameter with no attributes from one that sets only one of the pair.
                    string columnName = null;
                    string dataSource = null;
                    string folder = null;
                    foreach (KeyValuePair<string, string> kvp in parameter.Value)
                    {
                        ParamInstruction instruction = new ParamInstruction();
                        instruction.key = kvp.Key;
                        if (!this.ParseParameterValue(kvp.Value, ref instruction))
                        {
                            return false;
                        }

                        // verify the instruction
                        if (!InstructionIsValid(ref instruction))
                        {
                            return false;
                        }

                        // Keys are matched case-insensitively; any other attribute is parsed and
                        // validated but contributes nothing.
                        switch (instruction.key.ToLower())
                        {
                            case "columnname":
                                // required
                                if (String.IsNullOrWhiteSpace(instruction.paramValue))
                                {
                                    m_analysisParams.ErrorMsg = String.Format("The {0} attribute must have a valid value.", "columnname");
                                    return false;
                                }
                                columnName = instruction.paramValue;
                                break;

                            case "datasource":
                                // should be validated as a bound source previously
                                if (instruction.isDataSource || instruction.isOptDataSource)
                                {
                                    dataSource = instruction.paramValue;
                                    // An empty folder means the data source paths are used as they
                                    // are.
                                    folder = instruction.folder;
                                }
                                else
                                {
                                    m_analysisParams.ErrorMsg = String.Format("The {0} attribute must be a valid datasource.", "datasource");
                                    return false;
                                }
                                break;
                        }
                    }

                    // if this is an optional parameter and none of the attributes are specified then no column specified
                    if (columnName == null && dataSource == null)
                    {
                        // Both null means neither attribute appeared, so this optional parameter
                        // adds no column and no error.
                        continue;
                    }

                    // missing column name or source name?
                    if (String.IsNullOrEmpty(columnName))
                    {
                        m_analysisParams.ErrorMsg = String.Format("The {0} must be specified when the {1} is specified.", "columnname", "datasource");
                        return false;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(dataSource))
                        {
                            m_analysisParams.ErrorMsg = String.Format("The {0} must be specified when the {1} is specified.", "datasource", "columnname");
                            return false;
                        }
                    }

                    // verify a column with that name doesn't already exist
                    if (columns.Any(kvp => kvp.Key == columnName))
                    {
                        m_analysisParams.ErrorMsg = String.Format("The {0} \"{1}\" is specified more than once.", "columnname", columnName);
                        return false;
                    }
                    if (String.IsNullOrEmpty(folder))
                    {
                        columns.Add(new KeyValuePair<string, IList<string>>(columnName, m_analysisParams.DataSource[dataSource]));
                    }
                    else
                    {
                        // Only each file's name is kept and re-rooted on the folder: folder
                        // "D:\out" with entry "C:\data\a.CEL" gives "D:\out\a.CEL".
                        columns.Add(new KeyValuePair<string, IList<string>>(columnName, m_analysisParams.DataSource[dataSource].Select(f => Path.Combine(folder, Path.GetFileName(f))).ToList()));
                    }
                }
            }
            if (columns.Count <= 0)
            {
                throw new Exception("There are no columns specified in the workflow step template file.");
            }

            // all columns must have the same number of files
            int count = columns[0].Value.Count;
            for (int i = 1; i < columns.Count; i++)
            {
                if (columns[i].Value.Count != count)
                {
                    throw new Exception("The number of files per column must be the same.");
                }
            }

            DelimitedFileWriter writer = new DelimitedFileWriter(wfParamFileName);
            if (!writer.Write(columns))
            {
                m_analysisParams.ErrorMsg = writer.Message;
                return false;
            }
            return true;
        }
    }
}
