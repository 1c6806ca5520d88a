/*
 * Checks the XML mapping and the validator without a database. Parse runs the mapper and then
 * Process.Init, the order needed for subscribers to carry their unit codes. The first test reads
 * Store.Define's two units and three subscribers; the second test feeds in broken definitions and
 * compares the exact messages in order.
 */
using System.Linq;
using System.Xml;
using VALRELIO.Workflow.Process;
using Xunit;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Tests
{
    public class DefinitionTests
    {
        private static Process.Process Parse(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            Process.Process process = new Process.Process();
            VALRELIO.Workflow.Process.Parsers.XML.Utils.XMLToProcess(doc, process);
            // Without this call, every UnitCode asserted below would be null.
            process.Init();
            return process;
        }

        [Fact]
        public void XmlMapsProcessUnitsAndSubscribers()
        {
            Process.Process process = Parse(Store.Define("leave"));

            Assert.Equal(("leave", 1, "Developing", "Leave"), (process.Code, process.Version, process.Status, process.Name));
            Assert.Equal(new[] { "apply", "approve" }, process.Units.Select(u => u.Code));
            WorkflowSubscriber first = process.Units[0].Subscribers.Single();
            Assert.Equal(("leave.submitted", "days > 0", "start", "notify()", "apply"), (first.Event, first.Condition, first.Trigger, first.Script, first.UnitCode));
            // This is the scriptless subscriber, and Init still gives it its unit code.
            Assert.Equal("approve", process.Units[1].Subscribers[1].UnitCode);
            // Two of the three subscribers have a script, so leaving out the scriptless one gives
            // 2.
            Assert.Equal(2, WorkflowSubscriber.GetProcessSubscribers(process, false).Count);
        }

        [Fact]
        public void ValidatorNamesEachBrokenRule()
        {
            Assert.Empty(VALRELIO.Workflow.Process.Validators.Utils.Validate(Parse(Store.Define("leave"))));

            // A root with only a Code has no Name and no Unit, which gives two messages in the
            // order the validator checks them.
            var empty = VALRELIO.Workflow.Process.Validators.Utils.Validate(Parse("<Process Code='x'/>"));
            Assert.Equal(new[] { "The process has no name.", "The process has no unit." }, empty);

            var units = VALRELIO.Workflow.Process.Validators.Utils.Validate(Parse(
                "<Process Name='n'><Unit Code='a'/><Unit Code='a'/><Unit><Subscriber Script='s'/></Unit></Process>"));
            // The messages follow unit order: the second 'a' is the duplicate, and the third unit
            // has no code; its subscriber has a Script but no Event, and the empty unit code
            // leaves two spaces in that message.
            Assert.Equal(new[] { "Unit a is defined twice.", "A unit has no code.", "A subscriber of unit  has no event." }, units);
            Assert.Equal("Unit a is defined twice. A unit has no code. A subscriber of unit  has no event.", units.ToShortString());
        }
    }
}
