namespace VALRELIO.Workflow.ProcessRepositoryEngines
{
    /// <summary>
    /// Each code is a numeric prefix, a '$', and a symbolic name, for example
    /// "000001$NOT_FOUND_PROCESS".
    /// </summary>
    public static class ProcessRepositoryEngineErrorCode
    {
        /// <summary>
        /// 流程不存在 - 通过Process Code或Process Version获取Process时，如果Process不存在则返回该错误。
        /// </summary>
        public const string NOT_FOUND_PROCESS = "000001$NOT_FOUND_PROCESS";

        /// <summary>
        /// 更新流程状态失败 - 释放流程的时候，如果不能更新流程状态则返回该错误。
        /// </summary>
        public const string UPDATE_PROCESS_STATE_FAILED = "000002$UPDATE_PROCESS_STATE_FAILED";

        /// <summary>
        ///  流程错误- 加载process的时候，发现流程的状态为错误Error则返回该错误。
        /// </summary>
        public const string ERROR_IN_PROCESS = "000003$ERROR_IN_PROCESS";

        /// <summary>
        /// 版本不能为空 - 如果传入的process version = null则返回该错误
        /// </summary>
        public const string VERSION_NULL = "000004$VERSION_NULL";
    }
}
