using System.Collections.Generic;

namespace VALRELIO.Workflow.Process.Validators
{
    /// <summary>
    /// The messages of a validation; empty when the process is valid.
    /// </summary>
    public class ValidationResult : List<string>
    {
        public string ToShortString()
        {
            return string.Join(" ", this);
        }
    }
}
