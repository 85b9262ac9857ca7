/*
 * Checks the in-process command queue and the value rules of ViceCmd without starting a display.
 * Sent commands are queued, the registered callback is woken, and GetViceCmd hands them back in
 * the order they were sent. GetViceCmd returns null once the queue is empty. ViceCmd keeps its
 * last valid CmdType and ScreenId and never lets Cmds become null.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace ViceController.Tests
{
    public class CmdShipperTests
    {
        /// <summary>
        /// Builds a command holding just one key, so the test can tell from the order of the keys
        /// which command came out.
        /// </summary>
        private static ViceCmd Cmd(string key)
        {
            ViceCmd rlt = new ViceCmd();
            rlt.Cmds = new Dictionary<string, string> { { key, "" } };
            return rlt;
        }

        [Fact]
        public void SentCommandsWakeTheReaderAndComeOutInOrder()
        {
            ManualResetEvent woken = new ManualResetEvent(false);
            // The callback only signals the event, which leaves the queue full for the reads that
            // follow.
            CmdShipper.SetExecut(unused => woken.Set());
            CmdShipper cmdShipper = new CmdShipper();

            // A null command is refused, so it is neither queued nor counted.
            Assert.False(cmdShipper.Send(null));
            Assert.True(cmdShipper.Send(Cmd("first")));
            Assert.True(cmdShipper.Send(Cmd("second")));

            Assert.True(woken.WaitOne(5000));
            Assert.True(CmdShipper.GetViceCmd().Cmds.ContainsKey("first"));
            Assert.True(CmdShipper.GetViceCmd().Cmds.ContainsKey("second"));
            Assert.Null(CmdShipper.GetViceCmd());
        }

        [Fact]
        public void ViceCmdKeepsOnlyValidTypesAndScreens()
        {
            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 1;
            // Both 2 and -1 are ignored, so the 1 set before them stays.
            viceCmd.CmdType = 2;
            viceCmd.CmdType = -1;
            Assert.Equal(1, viceCmd.CmdType);

            viceCmd.ScreenId = -1;
            // -1 is accepted but -2 is not.
            viceCmd.ScreenId = -2;
            Assert.Equal(-1, viceCmd.ScreenId);

            viceCmd.Cmds = null;
            Assert.NotNull(viceCmd.Cmds);
        }
    }
}
