/*
 * Repository engine error that reuses the workflow exception's code and parameter handling, adding
 * only its own error-code prefix. The four constructors pass their arguments straight to the
 * matching base overloads.
 */
using VALRELIO.Workflow.Common;

namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    public class VALRELIOProcessRepositoryEngineException : VALRELIOWorkflowException
    {
        private const string PREFIX = "PROCESSREPOSITORYENGINE";

        public VALRELIOProcessRepositoryEngineException(string errorCode) 
            : base(errorCode) {}

        public VALRELIOProcessRepositoryEngineException(string errorCode, params object[] parameters) 
            : base(errorCode, parameters) {}

        public VALRELIOProcessRepositoryEngineException(System.Exception innerException, string errorCode) 
            : base(innerException, errorCode) { }

        public VALRELIOProcessRepositoryEngineException(System.Exception innerException, string errorCode, params object[] parameters) : base(innerException, errorCode, parameters) { }

        protected override string ErrorCodePrefix
        {
            // The constant PROCESSREPOSITORYENGINE is returned for every instance.
            get { return PREFIX; }
        }
    }
}
