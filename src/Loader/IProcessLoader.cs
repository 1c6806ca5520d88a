namespace VALRELIO.Workflow.ProcessRepositoryEngines.Loader
{
    /// <summary>
    /// 流程加载与保存操作的统一接口
    /// </summary>
    internal interface IProcessLoader
    {
        /// <summary>
        /// 加载流程
        /// </summary>
        /// <returns>流程内容</returns>
        string LoadProcessContent(string sFlowID);

        /// <summary>
        /// 保存流程
        /// </summary>
        string SaveProcessContent(string sContent);
    }
}
