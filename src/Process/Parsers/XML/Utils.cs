/*
 * Fills a Process from a definition document: first the root's attributes, then each Unit child
 * with its Subscriber children, in document order.
 */
using System.Xml;

namespace VALRELIO.Workflow.Process.Parsers.XML
{
    public static class Utils
    {
        /// <summary>
        /// Maps &lt;Process Code Version Status Name&gt; with its &lt;Unit Code&gt; elements and
        /// their &lt;Subscriber Event Condition Trigger Script&gt; elements onto the process.
        /// </summary>
        public static void XMLToProcess(XmlDocument doc, Process process)
        {
            XmlElement root = doc.DocumentElement;
            int version;
            // A missing or non-numeric Version leaves 0, because TryParse sets its out value to 0
            // when it fails.
            int.TryParse(root.GetAttribute("Version"), out version);
            // GetAttribute returns an empty string for an absent attribute, so the validator sees
            // a missing name as empty.
            process.Code = root.GetAttribute("Code");
            process.Version = version;
            process.Status = root.GetAttribute("Status");
            process.Name = root.GetAttribute("Name");

            // SelectNodes("Unit") matches direct children of the root only.
            foreach (XmlElement unitElement in root.SelectNodes("Unit"))
            {
                Unit unit = new Unit() { Code = unitElement.GetAttribute("Code") };
                foreach (XmlElement subscriberElement in unitElement.SelectNodes("Subscriber"))
                {
                    // UnitCode is not set here; Process.Init fills it in once the mapping is done.
                    unit.Subscribers.Add(new WorkflowSubscriber()
                    {
                        Event = subscriberElement.GetAttribute("Event"),
                        Condition = subscriberElement.GetAttribute("Condition"),
                        Trigger = subscriberElement.GetAttribute("Trigger"),
                        Script = subscriberElement.GetAttribute("Script")
                    });
                }
                process.Units.Add(unit);
            }
        }
    }
}
