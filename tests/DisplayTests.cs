/*
 * Starts the real display process once for all the tests in the "display" collection and checks
 * what reaches it. ViceDisplay.exe writes each command it takes to a dated log in the tests'
 * folder. Each test notes the log's length before it sends and then reads only what was added
 * after that point. The display handles commands in its own process, so a test polls for up to
 * five seconds for the log text or the state to show up. Some tests close or kill the display, so
 * the test constructor starts it again whenever it is off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ViceController.Tests
{
    /// <summary>
    /// Starts the display from the tests' own folder once, as a till does, and closes it at the end.
    /// </summary>
    public class DisplayFixture : IDisposable
    {
        /// <summary>
        /// The display is looked for in this folder and writes its logs under it, so all the paths
        /// in these tests are built from it.
        /// </summary>
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public readonly ViceManager Manager = ViceManager.GetViceManager();
        public readonly bool SentBeforeInit;
        public readonly int InitResult;

        public DisplayFixture()
        {
            // This is read before InitVice so the first test can check that a send fails before
            // the display is started.
            SentBeforeInit = Manager.ShowViceFrom();
            InitResult = Start(Folder);
        }

        public int Start(string startupPath)
        {
            string msg;
            Process till = Process.GetCurrentProcess();
            // The test process's own id and name are passed as the till's.
            return Manager.InitVice(startupPath, "1.0", "server=shop", "0001", "01", "02", "1001", till.Id, till.ProcessName, out msg);
        }

        public void Dispose()
        {
            // Close ends the display process, so no display is left running after the collection
            // finishes.
            Manager.Close();
        }
    }

    [CollectionDefinition("display")]
    public class DisplayCollection : ICollectionFixture<DisplayFixture>
    {
    }

    [Collection("display")]
    public class DisplayTests
    {
        private readonly DisplayFixture _fixture;
        private readonly ViceManager _viceManager;

        /// <summary>
        /// xUnit makes a new instance for each test but shares the fixture. A test that closed or
        /// killed the display is followed by this restart, so each test starts with the display on.
        /// </summary>
        public DisplayTests(DisplayFixture fixture)
        {
            _fixture = fixture;
            _viceManager = fixture.Manager;
            if (!_viceManager.IsOn)
            {
                Assert.Equal(0, _fixture.Start(DisplayFixture.Folder));
            }
        }

        private static string LogPath(int daysBack, string dirName = "ViceDisplayLog")
        {
            // For example, with daysBack = 20 this gives the file name of the log from twenty days
            // ago, as yyyyMMdd.log, in the given folder.
            return Path.Combine(DisplayFixture.Folder, dirName, DateTime.Now.AddDays(-daysBack).ToString("yyyyMMdd") + ".log");
        }

        private static string ReadLog()
        {
            if (!File.Exists(LogPath(0)))
            {
                return string.Empty;
            }
            // The file is opened with read and write sharing because the display and this process
            // may be writing to it while it is read.
            using (FileStream stream = new FileStream(LogPath(0), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // The condition is checked once more after the loop, so a result that arrives on the
            // last sleep still counts.
            DateTime timeOut = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < timeOut)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// What the display wrote to the log since mark, once it holds text or after a few seconds.
        /// </summary>
        private static string Received(int mark, string text)
        {
            // Only the text after mark is searched, so a match from an earlier test can't end the
            // wait.
            WaitFor(() => ReadLog().Substring(mark).Contains(text));
            return ReadLog().Substring(mark);
        }

        /// <summary>
        /// The ids of the display processes started from the tests' folder.
        /// </summary>
        private static List<int> DisplayIds()
        {
            List<int> rlt = new List<int>();
            // This reads /proc, where each process has a numbered folder holding its command line.
            // It works only where /proc exists.
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int id;
                try
                {
                    if (int.TryParse(Path.GetFileName(dir), out id)
                        && File.ReadAllText(Path.Combine(dir, "cmdline")).Contains(Path.Combine(DisplayFixture.Folder, "ViceDisplay.exe")))
                    {
                        rlt.Add(id);
                    }
                }
                catch (IOException)
                {
                }
            }
            return rlt;
        }

        private static SellData Sale(string itemNo)
        {
            return new SellData { ItemNo = itemNo, ItemName = "Milk", ItemQty = "2", ItemPrice = "3.50", ItemAmt = "7.00", TotalAmt = "7.00", ItemPicPath = "milk.jpg" };
        }

        [Fact]
        public void StartAnswersTheHandshakeAndChecksItsArguments()
        {
            Assert.False(_fixture.SentBeforeInit);
            Assert.Equal(0, _fixture.InitResult);
            // A second start while the display is already running returns 6.
            Assert.Equal(6, _fixture.Start(DisplayFixture.Folder));

            _viceManager.Close();
            string msg;
            // With an empty sixth argument the display is not started and InitVice returns 1.
            Assert.Equal(1, _viceManager.InitVice(DisplayFixture.Folder, "1.0", "server=shop", "0001", "01", "", "1001", 1, "till", out msg));
            string emptyFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(emptyFolder);
            // A new temp folder has no ViceDisplay.exe, so the start returns 2 and the manager
            // stays off.
            Assert.Equal(2, _fixture.Start(emptyFolder));
            Assert.False(_viceManager.IsOn);

            Assert.Equal(0, _fixture.Start(DisplayFixture.Folder));
            Assert.True(_viceManager.IsOn);
        }

        [Fact]
        public void CloseSendsExitAndEndsTheDisplay()
        {
            Assert.NotEmpty(DisplayIds());
            int mark = ReadLog().Length;

            _viceManager.Close();

            // The exit command has type 0 and an empty value.
            Assert.Contains("cmdType:0key:exit;value:", Received(mark, "key:exit"));
            Assert.False(_viceManager.IsOn);
            // The process may need a moment to exit after the command is logged, so the count of
            // display processes is polled until it reaches zero.
            Assert.True(WaitFor(() => DisplayIds().Count == 0));
        }

        [Fact]
        public void ADisplayThatDiesIsSeenAndCanBeStartedAgain()
        {
            foreach (int id in DisplayIds())
            {
                Process.GetProcessById(id).Kill();
            }
            // No command is sent, so the manager has to notice on its own within about 1.2 seconds
            // that the display died.
            Thread.Sleep(1200);
            Assert.False(_viceManager.IsOn);

            Assert.Equal(0, _fixture.Start(DisplayFixture.Folder));
            Assert.True(_viceManager.IsOn);
        }

        [Fact]
        public void ViewsOpenOnTheDisplay()
        {
            int mark = ReadLog().Length;

            Assert.True(_viceManager.ShowViceFrom());
            Assert.True(_viceManager.ShowSettingFrom());

            string received = Received(mark, "key:show_setting");
            Assert.Contains("cmdType:0key:show_vice;value:", received);
            Assert.Contains("cmdType:0key:show_setting;value:", received);
        }

        [Fact]
        public void StateFollowsSaleAndSpecials()
        {
            Assert.True(_viceManager.SendSellData(Sale("S1")));
            // The display answers enter_sell with a view status of 0 and an item-list flag of 1.
            // These values come back to the till asynchronously, so the test polls for them.
            Assert.True(WaitFor(() => _viceManager.ViceFromStatus == 0 && _viceManager.ShowItemListStatus == 1));
            Assert.True(_viceManager.EndSell());
            Assert.True(WaitFor(() => _viceManager.ViceFromStatus == 1 && _viceManager.ShowItemListStatus == 0));

            Assert.True(_viceManager.AbortSpec());
            Assert.True(WaitFor(() => _viceManager.UseSpecStatus == 2));
            // An empty list with null titles is still sent, and the display then sets the special
            // flag to 1.
            Assert.True(_viceManager.SendSpecData(new List<SpecData>(), null, null));
            Assert.True(WaitFor(() => _viceManager.UseSpecStatus == 1));
        }

        [Fact]
        public void SaleReachesTheDisplay()
        {
            int mark = ReadLog().Length;
            SellData sellData = Sale("S2");
            // Setting item_name in the other data replaces the name from the field. The value
            // given for enter_sell is not sent: that key goes out last with an empty value.
            sellData.SetOtherData("item_name", "Whole milk");
            sellData.SetOtherData("enter_sell", "now");
            List<SellListData> rows = new List<SellListData>
            {
                new SellListData { ItemNo = "6901", ItemName = "Milk", ItemQty = "2", ItemPrice = "3.50", ItemAmt = "7.00" },
                new SellListData { ItemNo = "6902", ItemName = "Apples", ItemNameAffix = "red", ItemQty = "1.2", ItemPrice = "8.00", ItemAmt = "9.60", ItemUnit = " kg " },
            };

            Assert.True(_viceManager.SendSellData(sellData));
            Assert.True(_viceManager.SendSellListData(rows, " 3.2 ", "16.60", "apples.jpg", 1));
            Assert.True(_viceManager.EndSell());

            string received = Received(mark, "key:leave_sell");
            Assert.Contains("cmdType:1key:item_no;value:S2", received);
            Assert.Contains("key:item_name;value:Whole milk" + Environment.NewLine, received);
            Assert.Contains("key:item_pic;value:milk.jpg" + Environment.NewLine + "key:enter_sell;value:" + Environment.NewLine, received);
            Assert.Contains("cmdType:1key:sell_list;value:6901\u0001Milk\u0001\u00012\u00013.50\u00017.00\u00026902\u0001Apples\u0001red\u00011.2\u00018.00/kg\u00019.60"
                + "\u00031\u00033.2\u000316.60\u0003apples.jpg" + Environment.NewLine + "key:enter_sell;value:" + Environment.NewLine, received);
            Assert.Contains("cmdType:1key:leave_sell;value:", received);
        }

        [Fact]
        public void AnEmptySellListSendsTheTotalsWithNoRowSelected()
        {
            int mark = ReadLog().Length;

            // With no rows and a null quantity, the index int.MinValue is sent as -1, and the
            // quantity and picture go out empty beside the 0.00 total.
            Assert.True(_viceManager.SendSellListData(null, null, "0.00", null, int.MinValue));

            Assert.Contains("key:sell_list;value:\u0003-1\u0003\u00030.00\u0003" + Environment.NewLine, Received(mark, "key:sell_list"));
        }

        [Fact]
        public void MemberDiscountReachesTheDisplay()
        {
            int mark = ReadLog().Length;
            VipData vipData = new VipData { VipId = " V100 ", VipName = "Li Ming", VipAcc = "250", VipAmt = "1.60" };
            vipData.SetOtherData("vip_level", "gold");

            Assert.True(_viceManager.SendVipData(vipData));

            string received = Received(mark, "key:vip_level");
            // The id " V100 " arrives trimmed, vip_distype 0 is added after vip_acc, and the extra
            // vip_level comes last.
            Assert.Contains("cmdType:1key:vip_id;value:V100" + Environment.NewLine + "key:vip_name;value:Li Ming" + Environment.NewLine
                + "key:vip_acc;value:250" + Environment.NewLine + "key:vip_distype;value:0" + Environment.NewLine
                + "key:vip_amount;value:1.60" + Environment.NewLine + "key:vip_level;value:gold", received);
        }

        [Fact]
        public void WeighingReachesTheDisplay()
        {
            int mark = ReadLog().Length;
            WeightData weightData = new WeightData();
            weightData.SetOtherData("weight", "1.250");
            weightData.SetOtherData("tare", "0.010");

            Assert.True(_viceManager.SendWeightData(weightData));

            Assert.Contains("cmdType:1key:weight;value:1.250" + Environment.NewLine + "key:tare;value:0.010", Received(mark, "key:tare"));
        }

        [Fact]
        public void SpecialsReachTheDisplay()
        {
            int mark = ReadLog().Length;
            List<SpecData> specData = new List<SpecData>
            {
                new SpecData { ItemNo = "1", ItemName = "Pear", ItemPicPath = "pear.jpg", ItemPrice = "5.00", ItemSpecPrice = "4.00" },
                new SpecData { ItemNo = "2", ItemName = "Plum", ItemPicPath = "plum.jpg", ItemPrice = "6.00", ItemSpecPrice = "5.00" },
            };
            string specList = "1\u0001Pear\u0001pear.jpg\u00015.00\u00014.00\u00022\u0001Plum\u0001plum.jpg\u00016.00\u00015.00";

            Assert.True(_viceManager.SendSpecData(specData, "Today only", "Pears on offer"));
            // The blank title " " is sent as it is, and the true argument shows in the log as
            // IsReSounds:True. Both sends go to screen 0.
            Assert.True(_viceManager.SendSpecData_ex(specData, " ", "Again", true));
            Assert.True(_viceManager.AbortSpec());

            string received = Received(mark, "key:abort_spec");
            Assert.Contains("cmdType:1key:spec_list;value:" + specList + "\u0003Today only\u0003Pears on offer" + Environment.NewLine + "ScreenId:0;IsReSounds:False", received);
            Assert.Contains("cmdType:1key:spec_list;value:" + specList + "\u0003 \u0003Again" + Environment.NewLine + "ScreenId:0;IsReSounds:True", received);
            Assert.Contains("cmdType:1key:abort_spec;value:abort_spec", received);
        }

        [Fact]
        public void PaymentReachesTheDisplay()
        {
            int mark = ReadLog().Length;
            PayData payData = new PayData { TotalAmt = "15.00", RecAmt = "15.00", PreAmt = "0.00", RealAmt = "20.00", OddAmt = "5.00" };
            // This replaces the 5.00 from OddAmt with 5.0. As with enter_sell, the value given for
            // enter_pay is dropped and the key is sent empty.
            payData.SetOtherData("pay_odd_amt", "5.0");
            payData.SetOtherData("enter_pay", "now");
            PayCodeData payCodeData = new PayCodeData { PicPath = "code.png" };
            payCodeData.SetOtherData("code_title", "Scan");

            Assert.True(_viceManager.SendPayData(payData));
            // A pay code without a picture path is refused. The check at the end confirms that
            // only one pay_code_path command reached the display.
            Assert.False(_viceManager.SendPayCodeData(new PayCodeData()));
            Assert.True(_viceManager.SendPayCodeData(payCodeData));
            Assert.True(_viceManager.EndPay());

            string received = Received(mark, "key:leave_pay");
            Assert.Contains("cmdType:1key:pay_total_amt;value:15.00" + Environment.NewLine + "key:pay_rec_amt;value:15.00" + Environment.NewLine
                + "key:pay_pre_amt;value:0.00" + Environment.NewLine + "key:pay_real_amt;value:20.00" + Environment.NewLine
                + "key:pay_odd_amt;value:5.0" + Environment.NewLine + "key:enter_pay;value:" + Environment.NewLine, received);
            Assert.Contains("ScreenId:0;IsReSounds:False" + Environment.NewLine, received.Substring(received.IndexOf("key:enter_pay")));
            Assert.Contains("cmdType:1key:pay_code_path;value:code.png" + Environment.NewLine + "key:code_title;value:Scan", received);
            Assert.Equal(received.IndexOf("key:pay_code_path"), received.LastIndexOf("key:pay_code_path"));
            Assert.Contains("cmdType:1key:leave_pay;value:", received);
        }

        [Fact]
        public void AnyDataReachesTheDisplayWithItsTypeAndScreen()
        {
            int mark = ReadLog().Length;
            BaseData data = new BaseData();
            data.SetOtherData(" show_ad ", " ad1.jpg ");

            // The first argument becomes cmdType 0 and the second becomes ScreenId 2. The key and
            // the value arrive trimmed.
            Assert.True(_viceManager.BaseSend(0, 2, data));

            Assert.Contains("cmdType:0key:show_ad;value:ad1.jpg" + Environment.NewLine + "ScreenId:2", Received(mark, "key:show_ad"));
        }

        [Fact]
        public void FaceDataReachesTheDisplay()
        {
            int mark = ReadLog().Length;

            // Mode 0 sends the face data as in_face_data. Mode 1 sends out_face_data with an empty
            // value.
            _viceManager.SendFaceData("face-base64", 0);
            _viceManager.SendFaceData("face-base64", 1);

            string received = Received(mark, "key:out_face_data");
            Assert.Contains("cmdType:1key:in_face_data;value:face-base64", received);
            Assert.Contains("cmdType:1key:out_face_data;value:" + Environment.NewLine, received);
        }

        [Fact]
        public void LockNumberFollowsTheSale()
        {
            int mark = ReadLog().Length;

            Assert.True(_viceManager.SendSellData(Sale("S3")));
            Assert.True(WaitFor(() => _viceManager.ViceFromStatus == 0));
            // During a sale the lock number goes out with cmdType 1. After EndSell it goes out
            // with cmdType 0, and a blank number is refused.
            Assert.True(_viceManager.SendLockNo(" L7 "));
            Assert.True(_viceManager.EndSell());
            Assert.True(WaitFor(() => _viceManager.ViceFromStatus == 1));
            Assert.True(_viceManager.SendLockNo("L8"));
            Assert.False(_viceManager.SendLockNo(" "));

            string received = Received(mark, "key:lock_no;value:L8");
            Assert.Contains("cmdType:1key:lock_no;value:L7", received);
            Assert.Contains("cmdType:0key:lock_no;value:L8", received);
        }

        [Fact]
        public void RecommendedItemsReachTheDisplay()
        {
            int mark = ReadLog().Length;
            List<RecommendItemInfo> items = new List<RecommendItemInfo>
            {
                new RecommendItemInfo { ItemNo = "1", ItemName = "Pear", ItemOrigionPrice = "5.00", ItemSpecPrice = "4.00" },
                new RecommendItemInfo { ItemNo = "2", ItemName = "Plum", ItemOrigionPrice = "6.00", ItemSpecPrice = "5.00" },
            };

            Assert.True(_viceManager.ShowRecommendItems(items, "You may like"));

            Assert.Contains("cmdType:1key:show_recommend_items;value:You may like" + Environment.NewLine + "ScreenId:0;IsReSounds:False;item:1,Pear,5.00,4.00;item:2,Plum,6.00,5.00",
                Received(mark, "key:show_recommend_items"));
        }

        [Fact]
        public void CustomQrCodeReachesTheDisplay()
        {
            int mark = ReadLog().Length;

            Assert.True(_viceManager.DisplayCustomQRCodeAndTitle("/pics/qr.png", "Join us", "Free gift", true));

            Assert.Contains("cmdType:1key:display_qrcode_and_title;value:Join us" + Environment.NewLine
                + "ScreenId:0;IsReSounds:False;QrCodeFilePath:/pics/qr.png;QrCodeTitle:Join us;RedFontTitle:Free gift;IsDisplay:True",
                Received(mark, "key:display_qrcode_and_title"));
        }

        [Fact]
        public void LogLinesWrittenAtOnceAllLand()
        {
            int mark = ReadLog().Length;

            // Eight writers of 50 lines each must give exactly 400 lines. Counting the pieces of
            // the split, less one, gives how many times ":at once" and a line break appear
            // together.
            Task[] writers = new Task[8];
            for (int i = 0; i < writers.Length; i++)
            {
                writers[i] = Task.Factory.StartNew(() =>
                {
                    for (int j = 0; j < 50; j++)
                    {
                        ViceLog.WriteLog("at once");
                    }
                }, TaskCreationOptions.LongRunning);
            }
            Task.WaitAll(writers);

            Assert.Equal(400, ReadLog().Substring(mark).Split(new[] { ":at once" + Environment.NewLine }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void OldLogsGoOnceADisplayHasTakenACommand()
        {
            // The old logs are written while the display is closed. They are expected to be
            // deleted only after the restarted display takes a command.
            _viceManager.Close();
            Directory.CreateDirectory(Path.Combine(DisplayFixture.Folder, "ViceErrLog"));
            File.WriteAllText(LogPath(20), "old");
            File.WriteAllText(LogPath(20, "ViceErrLog"), "old");
            File.WriteAllText(LogPath(14), "recent");
            Assert.Equal(0, _fixture.Start(DisplayFixture.Folder));
            int mark = ReadLog().Length;

            Assert.True(_viceManager.ShowViceFrom());

            Assert.Contains("key:show_vice", Received(mark, "key:show_vice"));
            // The files from 20 days back in both ViceDisplayLog and ViceErrLog must go, and the
            // file from 14 days back must stay.
            Assert.True(WaitFor(() => !File.Exists(LogPath(20)) && !File.Exists(LogPath(20, "ViceErrLog"))));
            Assert.True(File.Exists(LogPath(14)));
        }
    }
}
