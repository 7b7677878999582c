/*
 * Base class for plugins: a host fills in the ID, name, description and client manager, and calls
 * Init. Start then runs the subclass's Begin on its own thread, and Stop calls End and waits for
 * that thread to finish. Subclasses also handle share open/close callbacks for a named peer.
 */
using System.Threading;
using System;
using p2pclient;
using ShareManager.p2p.Share;

namespace p2p.Plugin
{
    public abstract class Plugin
    {
        private int id;
        private String name;
        private String description;
        private P2PClientManager p2pClientManager;
        private Thread runThread;
        private bool initialized = false;

        public Plugin()
        {
        }

        public abstract void Init(String basePath);

        /// <summary>  
        /// P2P网络已经启动完毕  
        /// </summary>
        public abstract void Begin();

        public void Start()
        {
            // Begin runs on a new thread, so Start returns at once and a long-running Begin does
            // not block the caller.
            runThread = new Thread(Begin);
            runThread.Start();
        }

        /// <summary>  
        /// 节点退出  
        /// </summary>
        public abstract void End();

        public void Stop()
        {
            End();
            // Stop must follow Start, since it joins the thread Start created. Join blocks until
            // Begin returns, so End has to make Begin finish.
            runThread.Join();
        }

        public abstract void Destroy();

        public abstract void OpenShare(Share share, String peername);

        public abstract void CloseShare(Share share, String peername);

        public abstract void OpenToShare(Share share, String peername);

        public abstract void CloseToShare(Share share, String peername);
        #region 公开属性  

        public int ID { get => id; set => id = value; }
        public String Name { get => name; set => name = value; }
        public String Description { get => description; set => description = value; }
        public P2PClientManager P2PCliMgr { get => p2pClientManager; set => p2pClientManager = value; }
        /// <summary>
        /// Nothing in this class sets the flag, so it stays false until other code sets it.
        /// </summary>
        public bool Initialized { get => initialized; set => initialized = value; }
        #endregion
    }
}
