// Stand-in for the customer display program ViceDisplay.exe, which is not part of this code.
// It opens the IPC channel that ViceManager calls, signals that it is ready, writes every command
// it takes to ViceLog and keeps the state the till reads. It has no window and no settings form.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using ViceController;

namespace ViceDisplay
{
    public static class Program
    {
        private static object _readLock = new object();

        /// <summary>
        /// Arguments as InitVice writes them: productVer, serverConnStr, branchNo, stockNo, posId,
        /// operId, processId, processName, port name, SXDisplayResult.
        /// </summary>
        public static void Main(string[] args)
        {
            string branchNo = args[2];
            string posId = args[4];
            string processId = args[6];
            string processName = args[7];
            string portName = args[8];

            ChannelServices.RegisterChannel(new IpcServerChannel(portName), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(CmdShipper), processId + processName + branchNo + posId, WellKnownObjectMode.Singleton);

            CmdShipper.SetExecut(ReadCmds);
            CmdShipper.SetChannelStatus(0);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Takes every queued command, one reader at a time so the log keeps their order. It waits
        /// a moment first: the till writes the same log right after a send, and ViceLog calls are
        /// not serialized across processes.
        /// </summary>
        private static void ReadCmds(string unused)
        {
            lock (_readLock)
            {
                Thread.Sleep(100);
                ViceCmd cmd;
                while ((cmd = CmdShipper.GetViceCmd()) != null)
                {
                    ViceLog.WriteLog(Describe(cmd));
                    foreach (string key in cmd.Cmds.Keys)
                    {
                        Execute(key);
                    }
                }
            }
        }

        private static string Describe(ViceCmd cmd)
        {
            StringBuilder rlt = new StringBuilder(cmd.ToString());
            rlt.Append("ScreenId:" + cmd.ScreenId + ";IsReSounds:" + cmd.IsReSounds);
            if (!string.IsNullOrEmpty(cmd.QrCodeFilePath))
            {
                rlt.Append(";QrCodeFilePath:" + cmd.QrCodeFilePath + ";QrCodeTitle:" + cmd.QrCodeTitle);
                rlt.Append(";RedFontTitle:" + cmd.RedFontTitle + ";IsDisplay:" + cmd.IsDisplay);
            }
            if (cmd.RecommendItemInfos != null)
            {
                foreach (RecommendItemInfo item in cmd.RecommendItemInfos)
                {
                    rlt.Append(";item:" + item.ItemNo + "," + item.ItemName + "," + item.ItemOrigionPrice + "," + item.ItemSpecPrice);
                }
            }
            return rlt.ToString();
        }

        private static void Execute(string key)
        {
            switch (key)
            {
                case "enter_sell":
                    CmdShipper.SetViceFromStatus(0);
                    CmdShipper.SetShowItemListFlag(1);
                    break;
                case "leave_sell":
                    CmdShipper.SetViceFromStatus(1);
                    CmdShipper.SetShowItemListFlag(0);
                    break;
                case "spec_list":
                    CmdShipper.SetUseSpecFlag(1);
                    break;
                case "abort_spec":
                    CmdShipper.SetUseSpecFlag(2);
                    break;
                case "exit":
                    Environment.Exit(0);
                    break;
            }
        }
    }
}
