/*
 * Runs CreateAPTWFStepParams against configuration files written to a temporary library folder and
 * reads back the XML it produces. The tests expect the configuration to be found by file name in
 * LibraryPath, whatever folder JobParams names. They also expect AnalysisConfigurationFile to be
 * restored after a build, whether it succeeds or fails. Output is compared as attribute lines, so
 * both parameter order and attribute order are checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Utilities;
using Xunit;
using Zensaro.Core.Common;

namespace Zensaro.WorkflowFramework.Tests
{
    public class CreateAPTWFStepParamsTests
    {
        private string m_folder = Directory.CreateTempSubdirectory().FullName;
        private WorkflowStepParameters m_params = new WorkflowStepParameters();

        public CreateAPTWFStepParamsTests()
        {
            m_params.LibraryPath = m_folder;
            // Expected back as the log-file parameter.
            m_params.WorkflowParams["LogFile"] = "/logs/apt.log";
        }

        /// <summary>
        /// writes the configuration to the library folder and builds the file; null on failure
        /// </summary>
        private XDocument Build(string parameters, string executable = null)
        {
            File.WriteAllText(Path.Combine(m_folder, "config.xml"), "<Config>" + parameters + "</Config>");
            string fileName = Path.Combine(m_folder, "out.xml");
            // Only the file name config.xml matters here; the /elsewhere folder is never created.
            JobItem job = new JobItem { JobType = "APTJOB", JobParams = "/elsewhere/config.xml", ExecutableName = executable };
            return new CreateAPTWFStepParams().CreateWFStepFile(job, m_params, fileName) ? XDocument.Load(fileName) : null;
        }

        private static IEnumerable<string> Lines(XDocument doc)
        {
            // One line per Parameter element, with attributes in document order as name=value
            // joined by spaces.
            return doc.Descendants("Parameter").Select(e => string.Join(" ", e.Attributes().Select(a => a.Name + "=" + a.Value)));
        }

        [Fact]
        public void ShortFormMergesParametersFilesAndMetaData()
        {
            // The executable has to exist; MissingFilesFail shows that a missing one fails the
            // build.
            string exe = Path.Combine(m_folder, "apt");
            File.WriteAllText(exe, "");
            m_params.AnalysisConfigurationFile = "given.xml";
            // Overrides the configuration's currentValue of 1 for a, so the output shows 2.
            m_params.AptAnalysisParams["a"] = "2";
            m_params.DataSource["Cels"] = new List<string> { "s1.CEL", "s2.CEL" };
            m_params.DataSource["Chps"] = new List<string> { "s1.CHP" };
            m_params.SourceFilesDataSource = "Cels";
            m_params.ResultsFilesDataSource = "Chps";
            m_params.MetaData["user"] = "me";

            XDocument doc = Build("<Parameter name='a' analysis='norm' currentValue='1'/><Parameter name='b' currentValue='3'/>", exe);

            Assert.Equal(exe, doc.Root.Attribute("executable").Value);
            // The expected order is: configuration parameters, log-file, one cels per source file,
            // one result-files per results file, then each metadata entry as key=value. The
            // analysis attribute appears only where the configuration gave one.
            Assert.Equal(new[] { "name=a currentValue=2 analysis=norm", "name=b currentValue=3", "name=log-file currentValue=/logs/apt.log",
                "name=cels currentValue=s1.CEL", "name=cels currentValue=s2.CEL", "name=result-files currentValue=s1.CHP",
                "name=meta-data-info currentValue=user=me" }, Lines(doc));
            Assert.Equal("given.xml", m_params.AnalysisConfigurationFile);
        }

        [Fact]
        public void FullFormWritesEveryAttribute()
        {
            // The full form writes every ParameterContents field in the fixed order below,
            // booleans as True or False and unset numbers as 0.
            m_params.WriteCalvinFormatOutput = true;
            XDocument doc = Build("<Parameter name='a' analysis='norm' displayName='A' isEditable='true' precision='2' currentValue='1'/>");
            Assert.Equal("analysis=norm name=a displayName=A category= isEditable=True type= currentValue=1 minValue= maxValue= defaultValue= precision=2 maxLength=0 description= index=0",
                Lines(doc).First());
        }

        [Fact]
        public void CategoriesSubstituteWorkflowParamsAndResolvePaths()
        {
            string kept = Path.Combine(m_folder, "kept.txt");
            File.WriteAllText(kept, "");
            m_params.WorkflowParams["Genome"] = "/ref/hg.fa";
            m_params.WorkflowParams["LIB_PATH"] = "/lib";
            // Genome is replaced by its workflow value. lib-path keeps the file name and swaps its
            // folder for LIB_PATH, so /old/chip.cdf becomes /lib/chip.cdf. VERIFYFILEEXISTS passes
            // an existing path through unchanged.
            XDocument doc = Build("<Parameter name='g' category='[WORKFLOWPARAMS:Genome]' currentValue='x'/>"
                + "<Parameter name='p' category='[lib-path]' currentValue='/old/chip.cdf'/>"
                + "<Parameter name='v' category='[VERIFYFILEEXISTS]' currentValue='" + kept + "'/>");
            // Take(3) skips the log-file parameter that follows them.
            Assert.Equal(new[] { "/ref/hg.fa", "/lib/chip.cdf", kept }, doc.Descendants("Parameter").Take(3).Select(e => e.Attribute("currentValue").Value));
        }

        [Theory]
        [InlineData("[WORKFLOWPARAMS:Absent]", "x", "Missing workflow parameter Absent")]
        [InlineData("[VERIFYFILEEXISTS]", "/no/such.cdf", "Analysis file '/no/such.cdf' not found.")]
        public void CategoryThatFailsSetsErrorMsg(string category, string value, string message)
        {
            m_params.AnalysisConfigurationFile = "given.xml";
            // A workflow parameter that isn't set, or a file that doesn't exist, stops the build.
            Assert.Null(Build("<Parameter name='p' category='" + category + "' currentValue='" + value + "'/>"));
            Assert.Equal(message, m_params.ErrorMsg);
            Assert.Equal("given.xml", m_params.AnalysisConfigurationFile);
        }

        [Fact]
        public void MetaDataAndZensaroInfoSetToFalseLeaveTheirParametersOut()
        {
            m_params.MetaData["user"] = "me";
            // Neither flag parameter is written, and the user metadata entry does not appear.
            XDocument doc = Build("<Parameter name='meta-data-info' currentValue='false'/><Parameter name='zensaro-info' currentValue='false'/><Parameter name='b' currentValue='3'/>");
            Assert.Equal(new[] { "name=b currentValue=3" }, Lines(doc));
        }

        [Fact]
        public void MissingFilesFail()
        {
            StringWriter log = new StringWriter();
            // DIContainer is static, so this logger stays registered for later tests in the same
            // process.
            DIContainer.Register<ILogger>(IxmelorResource.TextLoggerKey, new TextLogger(log));
            // The configuration is empty, but the executable doesn't exist; the message goes both
            // to ErrorMsg and to the log.
            Assert.Null(Build("", "/no/apt"));
            Assert.Equal("Analysis file '/no/apt' not found.", m_params.ErrorMsg);
            Assert.Contains("Analysis file '/no/apt' not found.", log.ToString());

            Assert.False(new CreateAPTWFStepParams().CreateWFStepFile(new JobItem { JobParams = "absent.xml" }, m_params, "x.xml"));
            // The expected path shows that the name is resolved in the library folder.
            Assert.Equal("Analysis file '" + Path.Combine(m_folder, "absent.xml") + "' not found.", m_params.ErrorMsg);

            Assert.False(new CreateAPTWFStepParams().CreateWFStepFile(new JobItem { JobParams = "config.xml" }, m_params, "/no/folder/out.xml"));
            // An output folder that doesn't exist fails the build, and the path appears in the
            // message.
            Assert.Contains("/no/folder/out.xml", m_params.ErrorMsg);

            // a record that can't be written still closes the file
            m_params.MetaData["note"] = "page\fbreak";
            Assert.Null(Build(""));
            // 0x0C is the form feed in the metadata value.
            Assert.Contains("0x0C", m_params.ErrorMsg);
            // Opening with FileShare.None succeeds only when no handle to the file is still open.
            File.Open(Path.Combine(m_folder, "out.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }
    }
}
