/*
 * Builds one set of workflow step parameters from the command line and hands it to two creators,
 * first for the analysis XML and then for the tab-delimited input file, both written into the
 * output folder. The text logger is registered on standard error before either creator runs. Write
 * turns each result into 0 or 1, and Main adds them.
 */
using System;
using System.IO;
using System.Linq;
using Utilities;
using Zensaro.Core.Common;

namespace Zensaro.WorkflowFramework.Example
{
    /// <summary>
    /// Writes an analysis parameter file and a delimited input file for one workflow step.
    /// Arguments: library folder, analysis configuration file name, template file, output folder, data files.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Needs at least four arguments, or indexing throws; every argument from the fifth on is
        /// bound to the Cels data source. Exit code 0 means both files were written, 1 means one
        /// failed and 2 means both failed; both writes run because + evaluates both sides.
        /// </summary>
        public static int Main(string[] args)
        {
            DIContainer.Register<ILogger>(IxmelorResource.TextLoggerKey, new TextLogger(Console.Error));
            WorkflowStepParameters parameters = new WorkflowStepParameters();
            parameters.LibraryPath = args[0];
            parameters.SourceFilesDataSource = "Cels";
            parameters.DataSource["Cels"] = args.Skip(4).ToList();
            parameters.WorkflowParams["LogFile"] = Path.Combine(args[3], "apt.log");
            Directory.CreateDirectory(args[3]);

            JobItem analysisJob = new JobItem { JobName = "analysis", JobType = "APTJOB", JobParams = args[1] };
            JobItem inputJob = new JobItem { JobName = "input", JobParams = args[2] };
            return Write(new CreateAPTWFStepParams(), analysisJob, parameters, Path.Combine(args[3], "analysis.xml"))
                + Write(new CreateAPTInputFile(), inputJob, parameters, Path.Combine(args[3], "input.txt"));
        }

        /// <summary>
        /// Prints the file name on success and the creator's ErrorMsg on failure, both to standard
        /// output.
        /// </summary>
        private static int Write(IWFStepParamFileCreator creator, JobItem job, IWorkflowStepParameters parameters, string fileName)
        {
            if (creator.CreateWFStepFile(job, parameters, fileName))
            {
                Console.WriteLine(fileName);
                return 0;
            }
            Console.WriteLine(parameters.ErrorMsg);
            return 1;
        }
    }
}
