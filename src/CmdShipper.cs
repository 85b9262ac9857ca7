/*
 * Keeps a command queue and a set of status flags as static state, shared by every instance in the
 * process. A producer calls Send, which enqueues the ViceCmd and starts the callback registered
 * through SetExecut without waiting for it. That callback, or any poller, then takes commands one
 * at a time with GetViceCmd. As a MarshalByRefObject, an instance can be used through remoting,
 * but static members are not remoted, so the setters and GetViceCmd act only in the process that
 * holds the state.
 */
using System;
using System.Collections.Generic;

namespace ViceController
{
    public class CmdShipper : MarshalByRefObject
    {
        private static object cmdQueueLock = new object();
        /// <summary>
        /// Capacity 10 is only an initial size; the queue grows without limit.
        /// </summary>
        private static Queue<ViceCmd> cmdQueue = new Queue<ViceCmd>(10);

        /// <summary>
        /// Single callback slot: SetExecut replaces any previous one, and with null Send still
        /// queues commands but notifies no one.
        /// </summary>
        private static Action<string> Execut = null;

        private static object _channelStatusLock = new object();
        private static int _channelStatus = 1;

        private static object _viceFromStatusLock = new object();
        private static int _viceFromStatus = 1;

        private static object _isShowItemListLock = new object();
        private static int _isShowItemList = 0;//0 不显示 1 显示

        private static object _isUseSpecLock = new object();
        private static int _isUseSpec = 1;//1 Spec 2 AD

        public static void SetExecut(Action<string> value)
        {
            Execut = value;
        }
        public bool Send(ViceCmd cmd)
        {
            // Returns false for a null command or when enqueueing or starting the callback throws;
            // the exception is swallowed.
            bool reVal = false;
            if (cmd != null)
            {
                lock (cmdQueueLock)
                {
                    try
                    {
                        cmdQueue.Enqueue(cmd);
                        if (Execut != null)
                        {
                            // BeginInvoke passes an empty string and returns at once, so Send
                            // never waits for the consumer to run.
                            Execut.BeginInvoke(string.Empty, null, null);
                        }
                        reVal = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return reVal;
        }
        public static ViceCmd GetViceCmd()
        {
            ViceCmd cmd = null;
            lock (cmdQueueLock)
            {
                try
                {

                    // Returns null when the queue is empty, so a consumer can loop until null to
                    // drain it.
                    if (cmdQueue.Count > 0)
                    {
                        cmd = cmdQueue.Dequeue();
                    }
                }
                catch (Exception)
                {
                }
            }
            return cmd;
        }

        public int GetChannelStatus()
        {
            int status = 1; //1 运行 2 停止
            // Channel status is guarded by _viceFromStatusLock, the same lock as the form status
            // pair.
            lock (_viceFromStatusLock)
            {
                status = _channelStatus;
            }
            return status;
        }
        public static void SetChannelStatus(int status)
        {
            lock (_viceFromStatusLock)
            {
                _channelStatus = status;
            }
        }

        public int GetViceFromStatus()
        {
            int status = 1; //1 运行 2 停止
            lock (_viceFromStatusLock)
            {
                status = _viceFromStatus;
            }
            return status;
        }
        public static void SetViceFromStatus(int status)
        {
            lock (_viceFromStatusLock)
            {
                _viceFromStatus = status;
            }
        }



        public int GetShowItemListFlag()
        {
            int status = 0;
            lock (_isShowItemListLock)
            {
                status = _isShowItemList;
            }
            return status;
        }
        public static void SetShowItemListFlag(int status)
        {
            lock (_isShowItemListLock)
            {
                _isShowItemList = status;
            }
        }

        public int GetUseSpecFlag()
        {
            int status = 1;
            lock (_isUseSpecLock)
            {
                status = _isUseSpec;
            }
            return status;
        }
        public static void SetUseSpecFlag(int status)
        {
            lock (_isUseSpecLock)
            {
                _isUseSpec = status;
            }
        }
    }
}
