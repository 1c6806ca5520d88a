/*
 * An AttributeObject subclass that only passes true to the base constructor.
 */
using VALRELIO.Workflow.Common;

namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    public class ProcessReositoryObject : AttributeObject
    {
        public ProcessReositoryObject()
            : base(true)
        {
        }
    }
}
