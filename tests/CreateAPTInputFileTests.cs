/*
 * Drives CreateAPTInputFile through templates written to disk. Each test writes Parameter elements
 * into a template file, runs the creator and checks either the lines of the tab-delimited output
 * or the ErrorMsg left in the parameters. xUnit builds a new instance for each test, so each one
 * gets its own temporary folder and parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Zensaro.WorkflowFramework.Tests
{
    public class CreateAPTInputFileTests
    {
        private string m_folder = Directory.CreateTempSubdirectory().FullName;
        private WorkflowStepParameters m_params = new WorkflowStepParameters();

        public CreateAPTInputFileTests()
        {
            // Cels has two files and Chps has one, so pairing them gives unequal row counts.
            m_params.DataSource["Cels"] = new List<string> { "/a/s1.CEL", "/a/s2.CEL" };
            m_params.DataSource["Chps"] = new List<string> { "/b/s1.CHP" };
        }

        private bool Build(string parameters)
        {
            string template = Path.Combine(m_folder, "template.xml");
            File.WriteAllText(template, "<Template>" + parameters + "</Template>");
            return new CreateAPTInputFile().CreateWFStepFile(new JobItem { JobParams = template }, m_params, Path.Combine(m_folder, "input.txt"));
        }

        [Fact]
        public void WritesOneColumnPerParameter()
        {
            // Columns follow template order: cels copies the Cels paths, moved keeps each file
            // name under /out so /a/s1.CEL becomes /out/s1.CEL, and exps is dropped because Exps
            // is not bound.
            Assert.True(Build("<Parameter name='c' columnname='cels' datasource='[DATASOURCE:Cels]'/>"
                + "<Parameter name='d' columnname='moved' datasource='[DATASOURCE:Cels][FOLDER:/out]'/>"
                + "<Parameter name='e' columnname='exps' datasource='[OPTDATASOURCE:Exps]'/>"));
            Assert.Equal(new[] { "cels\tmoved", "/a/s1.CEL\t/out/s1.CEL", "/a/s2.CEL\t/out/s2.CEL" }, File.ReadAllLines(Path.Combine(m_folder, "input.txt")));
        }

        /// <summary>
        /// "of datasource" names the template attribute whose value failed; the second case lacks
        /// the closing bracket.
        /// </summary>
        [Theory]
        [InlineData("<Parameter name='c' columnname='cels' datasource='[DATASOURCE:Exps]'/>", "The data source \"Exps\" of datasource is not bound.")]
        [InlineData("<Parameter name='c' columnname='cels' datasource='[DATASOURCE:Cels'/>", "The value \"[DATASOURCE:Cels\" of datasource is not a valid tag.")]
        [InlineData("<Parameter name='c' columnname='cels' datasource='[DATASOURCE:Cels]'/><Parameter name='d' columnname='cels' datasource='[DATASOURCE:Cels]'/>", "The columnname \"cels\" is specified more than once.")]
        [InlineData("<Parameter name='c' columnname='cels'/>", "The datasource must be specified when the columnname is specified.")]
        public void InvalidTemplateSetsErrorMsg(string parameters, string message)
        {
            Assert.False(Build(parameters));
            Assert.Equal(message, m_params.ErrorMsg);
        }

        /// <summary>
        /// The first case sets Cels with two files against Chps with one; the second is a template
        /// whose only column is an unbound optional source.
        /// </summary>
        [Theory]
        [InlineData("<Parameter name='c' columnname='cels' datasource='[DATASOURCE:Cels]'/><Parameter name='d' columnname='chps' datasource='[DATASOURCE:Chps]'/>")]
        [InlineData("<Parameter name='e' columnname='exps' datasource='[OPTDATASOURCE:Exps]'/>")]
        public void UnequalFileCountsOrNoColumnsThrow(string parameters)
        {
            // Assert.Throws matches the exact type, so only a plain Exception passes.
            Assert.Throws<Exception>(() => Build(parameters));
        }
    }
}
