/*
 * Appends timestamped lines to one file per day under ViceDisplayLog in the application base
 * directory, and prunes old logs in the background. The static constructor runs on first use of
 * ViceLog. It starts a task that removes files older than 15 days from ViceDisplayLog and
 * ViceErrLog, then sleeps a day and repeats. Cleanup failures are swallowed, while WriteLog lets
 * IO exceptions reach its caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ViceController
{
    public static class ViceLog
    {
        private static string _logDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViceDisplayLog");
        private static object _lock = new object();
        static ViceLog()
        {
            Task.Factory.StartNew(
                        () =>
                        {
                            while (true)
                            {
                                try
                                {
                                    ClearLogData(15);
                                    // 1000 * 3600 * 24 is 86,400,000 ms, one day, which fits in an
                                    // int. The loop never ends, so the task holds one pool thread
                                    // for the life of the process.
                                    System.Threading.Thread.Sleep(1000 * 3600 * 24);
                                }
                                catch
                                { }
                            }
                        }
                    );
        }
        public static void WriteLog(string msg)
        {
            if (!Directory.Exists(_logDirPath))
            {
                Directory.CreateDirectory(_logDirPath);
            }
            // The name comes from the current date, so writes after midnight go to a new
            // yyyyMMdd.log file.
            string file = Path.Combine(_logDirPath, DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Calls within this process are serialized; another process writing the same file is not.
            lock (_lock)
            {
                if (!File.Exists(file))
                {
                    File.Create(file).Close();
                }
                // Each line is prefixed with DateTime.Now in the current culture's default format.
                File.AppendAllText(file, DateTime.Now.ToString() + ":" + msg + Environment.NewLine);
            }
        }
        /// <summary>
        /// Deletes a file once its date plus expireDays days has passed; with 15, a file dated the
        /// 1st goes on or after the 16th at the current time of day.
        /// </summary>
        private static void ClearLogData(int expireDays = 15)
        {
            try
            {
                if (!Directory.Exists(_logDirPath))
                {
                    Directory.CreateDirectory(_logDirPath);
                }
                string[] files = Directory.GetFiles(_logDirPath);
                if (files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(files[i]);
                        // Every file name must start with eight digits in yyyyMMdd order. A
                        // shorter or non-date name makes Substring or Parse throw, and the outer
                        // catch then ends the whole pass, skipping the remaining files and the
                        // ViceErrLog folder.
                        fileName = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                        DateTime time = DateTime.Parse(fileName);
                        if (time.AddDays(expireDays) <= DateTime.Now)
                        {
                            File.Delete(files[i]);
                        }
                    }
                }
                // The error log folder is pruned by the same date rule and the same name format.
                string errFileLogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViceErrLog");
                if (!Directory.Exists(errFileLogDir))
                {
                    Directory.CreateDirectory(errFileLogDir);
                }
                files = Directory.GetFiles(errFileLogDir);
                if (files.Length > 0)
                {
                    for (int j = 0; j < files.Length; j++)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(files[j]);
                        fileName = fileName.Substring(0, 4) + "/" + fileName.Substring(4, 2) + "/" + fileName.Substring(6, 2);
                        DateTime time = DateTime.Parse(fileName);
                        if (time.AddDays(expireDays) <= DateTime.Now)
                        {
                            File.Delete(files[j]);
                        }
                    }
                }
            }
            catch
            { }
        }
    }
}
