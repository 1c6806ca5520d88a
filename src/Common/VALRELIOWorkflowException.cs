using System;

namespace VALRELIO.Workflow.Common
{
    /// <summary>
    /// Base of the workflow errors. The message carries the prefix of the part that raised it, the
    /// error code and the parameters, for example
    /// "PROCESSREPOSITORYENGINE-000002$UPDATE_PROCESS_STATE_FAILED: leave, 3".
    /// </summary>
    public abstract class VALRELIOWorkflowException : Exception
    {
        private readonly string _errorCode;
        private readonly object[] _parameters;

        protected VALRELIOWorkflowException(string errorCode)
            : this((Exception)null, errorCode, new object[0]) {}

        protected VALRELIOWorkflowException(string errorCode, params object[] parameters)
            : this((Exception)null, errorCode, parameters) {}

        protected VALRELIOWorkflowException(Exception innerException, string errorCode)
            : this(innerException, errorCode, new object[0]) {}

        protected VALRELIOWorkflowException(Exception innerException, string errorCode, params object[] parameters)
            : base(errorCode, innerException)
        {
            _errorCode = errorCode;
            _parameters = parameters ?? new object[0];
        }

        public override string Message
        {
            get { return string.Format("{0}-{1}: {2}", ErrorCodePrefix, _errorCode, string.Join(", ", _parameters)); }
        }

        protected abstract string ErrorCodePrefix { get; }
    }
}
