namespace VALRELIO.Workflow.ProcessRepositoryEngines.Pool
{
    /// <summary>
    /// Lazily creates the shared pool on first use; concurrent first uses get the same instance.
    /// </summary>
    public static class ProcessPoolManager
    {
        static IProcessPool _pool;
        public static IProcessPool Pool
        {
            get
            {
                if (_pool == null) System.Threading.Interlocked.CompareExchange(ref _pool, new ProcessPool(), null);
                return _pool;
            }
        }
    }
}
