namespace Prilerel.Messaging
{    
	using System;
	using System.Threading;

	using Microsoft.Xna.Framework;
#if XBOX || XBOX_TRIAL
	using Microsoft.Xna.Framework.Storage;
#else
	using System.IO.IsolatedStorage;
#endif
    public class ManagerBase
    {
        public int ThreadAfinity { get { return this.m_xboxAfinity; } }

        private int m_xboxAfinity;

        public string Name { get { return this.m_name; } }
        private string m_name;

        protected bool m_threaded;
        protected bool m_terminate;
        protected bool m_terminated;

        protected bool m_running;
        protected Thread m_thread;

        protected int m_threadID = -1;

        protected AutoResetEvent m_arEvent;

        public ManagerBase(string name, bool threaded, int afinity_xbox)
        {
            this.m_xboxAfinity = afinity_xbox;
            this.m_threaded = threaded;
            this.m_name = name;
        }

        public void StartManager(bool startSignalled)
        {
            if (this.m_running)
            {
                if (this.m_arEvent != null)
                {
                    if (startSignalled)
                        this.m_arEvent.Set();
                }
                return;
            }

            if (!this.m_threaded)
            {
                this.m_thread = Thread.CurrentThread;
            }
            else
            {
                this.m_terminate = false;
                this.m_arEvent = new AutoResetEvent(startSignalled);
                this.m_thread = new Thread(new ThreadStart(this._DoThreadWork));
                this.m_thread.Start();
            }
            
            this.m_running = true;
        }

        public virtual void StopManager()
        {
            if (this.m_threaded && this.m_running)
            {
                this.m_terminate = true;
                this.m_arEvent.Set();
                this.m_thread.Join(1000);

                if (!this.m_terminated)
                {
                    this.m_thread.Join(); // .NET cannot abort a thread; it ends at its next m_terminate check
                }
            }
            else
            {
                this.m_running = false;
            }
        }
        
        private void _DoThreadWork()
        {
            try
            {
                this.m_threadID = Thread.CurrentThread.ManagedThreadId;
                while (!this.m_terminate)
                {
                    this.m_arEvent.WaitOne(500);

                    while (!this.m_terminate)
                    {
                        bool res = this.DoWork();

                        if (!res) break;
                        Thread.Sleep(1);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                GameManager.Game.ThrowStackException(new StackException(ex));
            }

            this.m_terminated = true;
            this.m_running = false;
        }

        protected virtual bool DoWork()
        {
            return false;
        }
	}
}
