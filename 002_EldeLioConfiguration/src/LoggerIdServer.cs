using CALVETIX.Shared.Model;

namespace EldeLio
{
    /// <summary>
    /// Singleton wrapper for CALVETIX IDServer to ensure that IDs are only generated once per import.
    /// Two different instances of IDServer could generate the same IDs (MalNode base IDs)
    /// </summary>
    public sealed class LoggerIdServer
    {
        private readonly IDServer myIdServer;

        /// <summary>
        /// volatile keeps the unlocked null check from seeing a reference to an instance that is
        /// not yet fully constructed.
        /// </summary>
        private static volatile LoggerIdServer instance;

        private static readonly object myLock = new object();

        LoggerIdServer()
        {
            this.myIdServer = new IDServer();
        }

        public static LoggerIdServer Instance
        {
            get
            {
                if(instance == null)
                {
                    lock (myLock)
                    {
                        // Checked again under the lock because another thread may have created the
                        // instance while this one waited.
                        if (instance == null)
                            instance = new LoggerIdServer();
                    }
                }

                return instance;
            }
        }

        public IDServer GetIdServer { get => myIdServer; }
    }
}
