/*
 * Runs one sale against the customer display as a till would. It starts the display from the
 * program's own folder with the till's process id and name, then opens the sale view. It sends two
 * sale rows with their totals, the member discount and the payment, then ends the payment and the
 * sale. After Close it prints whether the display is still on and the path of today's display log.
 * Each call prints its result, so a step that fails shows as false or as a non-zero InitVice code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ViceController;

namespace ViceExample
{
    /// <summary>
    /// What a till does: starts the display from its own folder, runs one sale and closes it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string startupPath = AppDomain.CurrentDomain.BaseDirectory;
            Process till = Process.GetCurrentProcess();
            ViceManager viceManager = ViceManager.GetViceManager();

            string msg;
            // The tests expect 0 here on success. They expect 6 when the display is already
            // started and 2 when the folder holds no ViceDisplay.exe.
            int rlt = viceManager.InitVice(startupPath, "1.0", "server=shop;db=till", "0001", "01", "02", "1001", till.Id, till.ProcessName, out msg);
            Console.WriteLine("InitVice: " + rlt + " " + msg);
            Console.WriteLine("ShowViceFrom: " + viceManager.ShowViceFrom());

            List<SellListData> rows = new List<SellListData>();
            rows.Add(new SellListData { ItemNo = "6901", ItemName = "Milk", ItemQty = "2", ItemPrice = "3.50", ItemAmt = "7.00" });
            rows.Add(new SellListData { ItemNo = "6902", ItemName = "Apples", ItemQty = "1.2", ItemPrice = "8.00", ItemAmt = "9.60", ItemUnit = "kg" });
            // The quantity 3.2 is 2 + 1.2 and the total 16.60 is 7.00 + 9.60. The empty picture
            // path and row index 1 follow the order the tests use.
            Console.WriteLine("SendSellListData: " + viceManager.SendSellListData(rows, "3.2", "16.60", "", 1));

            VipData vipData = new VipData { VipId = "V100", VipName = "Li Ming", VipAcc = "250", VipAmt = "1.60" };
            Console.WriteLine("SendVipData: " + viceManager.SendVipData(vipData));

            // The change 5.00 is the 20.00 handed over less the 15.00 due.
            PayData payData = new PayData { TotalAmt = "15.00", RecAmt = "15.00", RealAmt = "20.00", OddAmt = "5.00" };
            Console.WriteLine("SendPayData: " + viceManager.SendPayData(payData));
            Console.WriteLine("EndPay: " + viceManager.EndPay());
            Console.WriteLine("EndSell: " + viceManager.EndSell());

            // The tests show that Close sends an exit command and that IsOn is false afterwards.
            viceManager.Close();
            Console.WriteLine("IsOn after Close: " + viceManager.IsOn);
            Console.WriteLine("Display log: " + Path.Combine(startupPath, "ViceDisplayLog", DateTime.Now.ToString("yyyyMMdd") + ".log"));
        }
    }
}
