namespace VALRELIO.Workflow.Common.Actions
{
    /// <summary>
    /// An action keeps its parameters in Context and leaves its result in Return.
    /// </summary>
    public abstract class ActionImpl
    {
        private readonly ActionContext _context = new ActionContext();
        protected object _return;

        protected ActionContext Context
        {
            get { return _context; }
        }

        public object Return
        {
            get { return _return; }
        }

        internal void Execute()
        {
            DoExecute();
        }

        protected abstract string DoGetName();
        protected abstract void DoExecute();
    }
}
