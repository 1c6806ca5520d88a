/*
 * Runs an action by calling its internal Execute, which hands on to DoExecute.
 */
namespace VALRELIO.Workflow.Common.Actions
{
    public class ActionExecutorImpl
    {
        public void Execute(ActionImpl action)
        {
            action.Execute();
        }
    }
}
