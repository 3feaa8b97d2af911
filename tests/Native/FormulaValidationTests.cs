/*
 * Checks formula validation on projects written to disk and loaded by the example host.
 * LoadFormulas writes one FormulaPacket per term, named F0, F1 and so on in argument order, and
 * returns the formula module node. One test runs the CheckConfiguration hook and reads the state
 * and status messages. The other calls the parser helper's ValidateExpression directly, where an
 * empty result means the expression was accepted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Native
{
    public class FormulaValidationTests : DirectoryTests
    {
        private IMalNode LoadFormulas(params string[] terms)
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, $@"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""FormulaModule"" name=""Formulas"">
{string.Concat(terms.Select((t, i) => $"        <node typeName=\"FormulaPacket\" name=\"F{i}\"><parameter name=\"term\" type=\"string\">{t}</parameter></node>\n"))}      </node>
    </node>
  </node>
</project>");
            // Load returns the configuration, and its first child is the logger. The module is
            // picked by name, so the order of the logger's children does not matter.
            return Program.Load(path).ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Formulas");
        }

        [Test]
        public void CheckGivesTheParsersErrorForABadFormulaAndNoneForAGoodOne()
        {
            // The first term is valid, while the second contains an empty pair of brackets.
            var formulas = LoadFormulas("LIN(5;0;0;10;100) * PI", "1 + ()");

            Assert.That(MalPlugIn.CallHook(formulas.ChildMalNodeList[0], "CheckConfiguration"), Is.EqualTo(ConfigurationState.Ok));
            Assert.That(((MalNode)formulas.ChildMalNodeList[0]).StatusMessages, Is.Empty);
            // The parser's message is passed through with a zero-based position: in "1 + ()" the
            // characters are 0 '1', 2 '+', 4 '(', 5 ')', so the bracket is at 5.
            Assert.That(MalPlugIn.CallHook(formulas.ChildMalNodeList[1], "CheckConfiguration"), Is.EqualTo(ConfigurationState.Error));
            Assert.That(((MalNode)formulas.ChildMalNodeList[1]).StatusMessages.Select(x => x.Text),
                Has.Member("muParser: Unexpected parenthesis: ) found at position 5"));
        }

        [Test]
        public void ValidateExpressionGivesTheParsersErrorForAMissingBracketAndTheFactorysForAnUnknownName()
        {
            var speed = LoadFormulas("1").ChildMalNodeList[0];
            // The channel list holds only F0 itself and there are no calculation tables, so F0 is
            // the only known name.
            var helper = new muParserHelper(speed);
            var channels = new List<IMalNode> { speed };
            var noTables = new List<FormulaSyntaxConverter.Calctable>();

            // Only the start is checked, so the reported position is not pinned.
            StringAssert.StartsWith("Missing parenthesis: ) found at position ", helper.ValidateExpression("sin('F0'", channels, noTables));
            // The syntax is complete here, so the error comes from name resolution: 'other' is not
            // among the channels.
            Assert.That(helper.ValidateExpression("sin('F0') * other", channels, noTables), Is.EqualTo("Unknown variable: other"));
            // A quoted channel name with a .max suffix is accepted, giving an empty string.
            Assert.That(helper.ValidateExpression("'F0'.max * 2", channels, noTables), Is.Empty);
        }
    }
}
