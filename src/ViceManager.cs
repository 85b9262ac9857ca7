/*
 * Controls a secondary display program from the host process. A single shared manager launches
 * ViceDisplay.exe with quoted command-line arguments and a fresh GUID channel name, then talks to
 * it through a .NET Remoting IPC proxy of CmdShipper addressed by a URI built from that name.
 * Callers must run InitVice first: it builds _serverUri and waits up to 30 seconds for the child
 * to report ready, and the Send-based methods and status properties all use that URI. A background
 * thread started in the constructor polls the process list and tears the child down when it
 * disappears; it shares _viceProcess with InitVice, Close and IsOn under one lock. The data
 * classes turn their fields into the key/value dictionaries that become ViceCmd.Cmds, and
 * _otherData entries override or extend their fixed keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ViceController
{
    /// <summary>
    /// 副屏管理器
    /// </summary>
    public class ViceManager
    {
        /// <summary>
        /// Created lazily by GetViceManager and stays null if the constructor throws, so the next
        /// call tries again.
        /// </summary>
        private static ViceManager _viceManager = null;

        // 副屏进程
        private Process _viceProcess;
        //往副屏发送消息的地址
        private string _serverUri;

        //主屏监控副屏线程
        private Thread _watchThread;

        /// <summary>
        /// 副屏是否开启
        /// </summary>
        public bool IsOn
        {
            get
            {
                // Reads _viceProcess under the same lock the watch thread and InitVice use when
                // replacing or clearing it. True only means a child process object is tracked, not
                // that it has answered; during InitVice's readiness wait it is already true.
                bool isOn = false;
                lock (_viceProcessLock)
                {
                    isOn = _viceProcess != null;
                }
                return isOn;
            }
        }

        //进程锁
        private object _viceProcessLock = new object();

        /// <summary>
        /// 进程间通信通道端口
        /// </summary>
        private string _ipcPortName = string.Empty;

        private ViceManager()
        {
            _serverUri = string.Empty;
            _ipcPortName = string.Empty;

            //开启副屏监控(监控副屏程序是否意外关闭)
            _watchThread = new Thread(_watchRun);
            // Background, so the endless watch loop does not keep the host process alive at exit;
            // the loop runs for the life of the instance.
            _watchThread.IsBackground = true;
            _watchThread.Start();
        }

        /// <summary>
        /// 获取副屏管理器实例
        /// </summary>
        /// <returns></returns>
        public static ViceManager GetViceManager()
        {
            // The first call creates the instance and so starts its watch thread; a failed
            // construction returns null.
            if (_viceManager == null)
            {
                try
                {
                    _viceManager = new ViceManager();
                }
                catch (System.Exception)
                {
                    _viceManager = null;
                }
            }
            return _viceManager;
        }

        /// <summary>
        /// 监控副屏程序是否意外关闭
        /// </summary>
        private void _watchRun()
        {
            // Every 500 ms, while a child is tracked, scans all running processes for it and calls
            // Dispose when none matches. Clearing _viceProcess makes IsOn false and also ends
            // InitVice's readiness loop early. Exceptions inside the lock are swallowed so the
            // thread keeps polling.
            while (true)
            {
                bool isViceNotOn = true;
                lock (_viceProcessLock)
                {
                    try
                    {
                        if (_viceProcess != null)
                        {
                            Process[] processes = Process.GetProcesses();
                            foreach (Process p in processes)
                            {
                                // Both the Id and the ProcessName must match, so another process
                                // that happens to reuse the Id is not taken for the display.
                                if (p.Id == _viceProcess.Id && p.ProcessName == _viceProcess.ProcessName)
                                {
                                    isViceNotOn = false;
                                    break;
                                }
                            }

                            if (isViceNotOn)
                            {
                                // Runs while this thread holds _viceProcessLock; Dispose takes no
                                // lock of its own.
                                Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// 初始化副屏
        /// </summary>
        /// <param name="startupPath"></param>
        /// <param name="productVer"></param>
        /// <param name="serverConnStr"></param>
        /// <param name="branchNo"></param>
        /// <param name="stockNo"></param>
        /// <param name="posId"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public int InitVice(string startupPath, string productVer, string serverConnStr, string branchNo, string stockNo, string posId, string operId, int processId, string processName,out string exceptionMsg, int SXDisplayResult=0)
        {
			// Return codes: 6 when a child is already tracked, 1 when any string argument is null
			// or empty or processId is negative, 2 when ViceDisplay.exe is missing under
			// startupPath, 4 when Process.Start throws, 5 when the child does not answer channel
			// status 0 within 30 seconds or goes away first, 3 for other exceptions, and 0 once
			// the readiness probe succeeds. exceptionMsg is filled only for codes 3 and 4.
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			int rlt = 0;
            exceptionMsg = string.Empty;

            // Checked before argument validation, so a running display returns 6 even for bad
            // arguments.
            if (this.IsOn)
            {
                return 6;
            }

            if (string.IsNullOrEmpty(startupPath)
                || string.IsNullOrEmpty(productVer)
                || string.IsNullOrEmpty(serverConnStr)
                || string.IsNullOrEmpty(branchNo)
                || string.IsNullOrEmpty(stockNo)
                || string.IsNullOrEmpty(posId)
                || string.IsNullOrEmpty(operId)
                || processId < 0
                || string.IsNullOrEmpty(processName))
            {
                return 1;
            }

            try
            {
				ViceLog.WriteLog("开始启动副屏程序....");
                //副屏程序完整路径
                string exeFileName = Path.Combine(startupPath, "ViceDisplay.exe");
                if (File.Exists(exeFileName))
                {
					// Each timing block logs the phase just finished and restarts the stopwatch;
					// this first figure covers validation and the file check.
					stopwatch.Stop();
					ViceLog.WriteLog("副屏程序初始化耗时:" + stopwatch.ElapsedMilliseconds.ToString());
					stopwatch.Reset();
					stopwatch.Start();
					// Closes any tracked child before launching; with nothing tracked Dispose does
					// nothing.
					this.Dispose();

					stopwatch.Stop();
					ViceLog.WriteLog($"副屏程序关闭耗时:{stopwatch.ElapsedMilliseconds}");
					stopwatch.Reset();
					stopwatch.Start();

					//通信端口
					_ipcPortName = Guid.NewGuid().ToString();

                    //副屏运行参数
                    StringBuilder viceParameters = new StringBuilder();
                    // Produces ten double-quoted arguments separated by single spaces in a fixed
                    // order: product version (the only trimmed value), connection string, branch,
                    // stock, POS id, operator, host process id, host process name, channel name
                    // and SXDisplayResult. Any reordering changes which value sits at each
                    // position.
                    viceParameters.Append("\"");
                    viceParameters.Append(productVer.Trim());
                    viceParameters.Append("\" \"");
                    viceParameters.Append(serverConnStr);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(branchNo);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(stockNo);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(posId);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(operId);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(processId);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(processName);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(_ipcPortName);
                    viceParameters.Append("\" \"");
                    viceParameters.Append(SXDisplayResult);
                    viceParameters.Append("\"");

					stopwatch.Stop();
					ViceLog.WriteLog($"副屏程序封装参数耗时:{stopwatch.ElapsedMilliseconds}");
					// The connection string is replaced by asterisks before the argument line is
					// written to the log.
					ViceLog.WriteLog("参数:" + viceParameters.ToString().Replace(serverConnStr, "******"));
					stopwatch.Reset();
					stopwatch.Start();

					// Launch and URI setup run under the lock, so the watch thread never inspects
					// a Process object that has not been started yet.
					lock (_viceProcessLock)
                    {
                        try
                        {
                            _viceProcess = new Process();
                            // The Process is stored before Start, so if Start throws the catch
                            // below still finds it and Dispose releases and clears it.
                            _viceProcess.StartInfo = new ProcessStartInfo(exeFileName, viceParameters.ToString());
                            _viceProcess.Start();

                            //请求URI
                            StringBuilder viceUri = new StringBuilder();
                            viceUri.Append("ipc://");
                            viceUri.Append(_ipcPortName);
                            viceUri.Append("/");
                            viceUri.Append(processId);
                            viceUri.Append(processName);
                            viceUri.Append(branchNo);
                            viceUri.Append(posId);
                            _serverUri = viceUri.ToString();
							ViceLog.WriteLog($"请求的ipc地址:{_serverUri}");
						}
						catch (Exception exc)
                        {
							ViceLog.WriteLog($"启动副屏发生异常:{exc.Message}");
							exceptionMsg = exc.Message;
                            rlt = 4;
                            // Clears _viceProcess, so the readiness loop below makes exactly one
                            // probe (do-while) and then stops with rlt still 4.
                            this.Dispose();
                        }
                    }

					stopwatch.Stop();
					ViceLog.WriteLog($"副屏程序启动耗时:{stopwatch.ElapsedMilliseconds}");
					stopwatch.Reset();
					stopwatch.Start();

					//检测副屏程序启动标志
					DateTime timeOut = DateTime.Now.AddSeconds(30);
                    // Probes every 200 ms until GetChannelStatus returns 0, the 30-second deadline
                    // passes, or _viceProcess becomes null, either after a failed start or because
                    // the watch thread saw the child exit. Errors while the child's channel is not
                    // up yet are logged and retried.
                    bool isStarted = false;
                    do
                    {
                        Thread.Sleep(200);
                        try
                        {
                            // Activator.GetObject only builds a Remoting proxy; the method call on
                            // it is what reaches the child and throws while nothing is listening.
                            CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                            if(cs.GetChannelStatus() == 0)
                            {
                                isStarted = true;
                                break;
                            }
                        }
                        catch (Exception exc)
                        {
							ViceLog.WriteLog($"检测是否启动副屏发生异常:{exc.Message}");
							ViceLog.WriteLog($"检测是否启动副屏发生异常:{exc.StackTrace}");
						}
                    }
                    while (_viceProcess != null && DateTime.Now <= timeOut);

                    // Reached on timeout, when the process died, or when the start failed. The
                    // half-started process is shut down in all three cases; a start failure keeps 4.
                    if (!isStarted && rlt != 4)
                    {
                        this.Dispose();
                        rlt = 5;
                    }

					stopwatch.Stop();
					ViceLog.WriteLog($"检查副屏程序是否启动耗时:{stopwatch.ElapsedMilliseconds}");
					stopwatch.Reset();
					stopwatch.Start();
				}
                else
                {
                    // Missing executable: nothing is launched and exceptionMsg stays empty.
                    rlt = 2;
                }
            }
            catch (Exception exc)
            {
                // Exceptions outside the inner launch try, such as while logging or building
                // arguments, end here with code 3.
                exceptionMsg = exc.Message;
                rlt = 3;
            }
            return rlt;
        }

        /// <summary>
        /// 关闭副屏
        /// </summary>
        public void Close()
        {
            // Takes the lock that Dispose expects its caller to hold, so closing cannot interleave
            // with the watch thread's check.
            lock (_viceProcessLock)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        private void Dispose()
        {
            // Shuts the child down in two steps: it sends an exit command (CmdType 0) through the
            // proxy and waits 200 ms, then it calls Kill whether or not the command worked. Each
            // step's failure is ignored. _serverUri and _ipcPortName are left as they were.
            Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("exit", "");

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 0;
            viceCmd.Cmds = cmds;

            try
            {
                if (_viceProcess != null)
                {
                    try
                    {
                        CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                        cs.Send(viceCmd);
                        Thread.Sleep(200);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // Runs even after a successful exit command; on a process that has already
                        // exited Kill throws, and that is ignored here.
                        _viceProcess.Kill();
                    }
                    catch (Exception)
                    {
                    }

                    // Always released and cleared, even if both the exit command and Kill failed,
                    // so IsOn turns false and a new InitVice is allowed.
                    _viceProcess.Dispose();
                    _viceProcess = null;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected bool Send(ViceCmd cmd)
        {
            // Returns false without contacting the child when cmd is null, has no entries, or
            // _serverUri is still empty because InitVice never built one. Otherwise it returns
            // CmdShipper.Send's result, or false on any exception, which is logged. Dispose keeps
            // _serverUri, so calls after Close still try the old URI.
            bool rlt = false;

            try
            {
                if (cmd != null
                    && cmd.Cmds != null
                    && cmd.Cmds.Count > 0
                    && !string.IsNullOrEmpty(_serverUri))
                {
                    CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                    rlt = cs.Send(cmd);
                }
            }
            catch (Exception exc)
            {
                rlt = false;
                ViceLog.WriteLog($"发送指令异常:{exc.Message}");
			}

            return rlt;
        }

        /// <summary>
        /// 显示设置窗体
        /// </summary>
        /// <returns></returns>
        public bool ShowSettingFrom()
        {
            // CmdType 0 with an empty-valued key; ScreenId is left at the ViceCmd default, whereas
            // ShowViceFrom sets it to 0.
            Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("show_setting", "");

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 0;
            viceCmd.Cmds = cmds;

            return Send(viceCmd);
        }

        /// <summary>
        /// 显示副屏窗体
        /// </summary>
        /// <returns></returns>
        public bool ShowViceFrom()
        {
			// Times the round trip and logs it whether or not Send succeeded.
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("show_vice", "");

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 0;
            viceCmd.Cmds = cmds;
            viceCmd.ScreenId = 0;

            var result = Send(viceCmd);
			stopwatch.Stop();
			ViceLog.WriteLog($"显示副屏耗时:{stopwatch.ElapsedMilliseconds}");
			return result;
		}


        /// <summary>
        /// 获取副屏窗口实际状态
        /// </summary>
        public int ViceFromStatus
        {
            get
            {
                // Falls back to 1 whenever the proxy call fails, so an unreachable display reads
                // as status 1; SendLockNo uses the same fallback.
                int rlt = 1;

                try
                {
                    CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                    rlt = cs.GetViceFromStatus();
                }
                catch (Exception)
                {
                }

                return rlt;
            }
        }


        /// <summary>
        /// 获取副屏窗口上次实际操作的状态
        /// </summary>
        public int ShowItemListStatus
        {
            get
            {
                // Falls back to 0 on failure, so a real 0 cannot be told apart from an unreachable
                // display.
                int rlt = 0;
                try
                {
                    CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                    rlt = cs.GetShowItemListFlag();
                }
                catch (Exception)
                {
                }

                return rlt;
            }
        }

		/// <summary>
		/// 获取副屏窗口上次实际操作的状态
		/// </summary>
		public int UseSpecStatus
		{
			get
			{
				// Same pattern as ShowItemListStatus: a failed call yields 0.
				int rlt = 0;
				try
				{
					CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
					rlt = cs.GetUseSpecFlag();
				}
				catch (Exception)
				{
				}

				return rlt;
			}
		}

		/// <summary>
		/// 显示商品数据
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool SendSellData(SellData data)
        {
            // A null data object sends nothing and returns false; otherwise data.GetData supplies
            // the whole command set, sent as CmdType 1 on screen 0.
            bool rlt = false;

            if (data != null)
            {
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = data.GetData();
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            return rlt;
        }

        /// <summary>
        /// 显示商品列表
        /// </summary>
        /// <param name="rowsData"></param>
        /// <param name="totalQty"></param>
        /// <param name="totalAmt"></param>
        public bool SendSellListData(List<SellListData> rowsData, string totalQty, string totalAmt, string currentItemPicPath, int currentRowIndex)
        {
            bool rlt = false;

            //增加异常捕获
            try
            {
                char firstSep = '\u0001';
                char secondSep = '\u0002';
                char thirdSep = '\u0003';

                StringBuilder txtList = new StringBuilder();

                if (rowsData != null && rowsData.Count > 0)
                {
                    foreach (var r in rowsData)
                    {
                        //编码
                        txtList.Append(r.ItemNo);
                        txtList.Append(firstSep);
                        //名称
                        txtList.Append(r.ItemName);
                        txtList.Append(firstSep);
                        //名称补充
                        txtList.Append(r.ItemNameAffix);
                        txtList.Append(firstSep);
                        //数量
                        txtList.Append(r.ItemQty);
                        txtList.Append(firstSep);
                        //价格
                        txtList.Append(r.ItemPrice);
                        if (r.ItemUnit != null && !string.IsNullOrEmpty(r.ItemUnit.Trim()))
                        {
                            txtList.Append("/");
                            txtList.Append(r.ItemUnit.Trim());
                        }
                        txtList.Append(firstSep);
                        //金额
                        txtList.Append(r.ItemAmt);

                        txtList.Append(secondSep);
                    }

                    if (txtList.Length >0)
                    {
                        txtList.Remove(txtList.Length - 1, 1);
                    }
                }
                else
                {
                    txtList.Append("");
                }

                //选中的行号
                int selectedRowIndex = currentRowIndex == int.MinValue || currentRowIndex == int.MaxValue ? -1 : currentRowIndex;
                // int.MinValue and int.MaxValue are sent as -1; every other index, negatives
                // included, passes through unchanged.
                txtList.Append(thirdSep);
                txtList.Append(selectedRowIndex);
                //合计数量
                string tmp = totalQty == null ? "" : totalQty.Trim();
                txtList.Append(thirdSep);
                txtList.Append(tmp);
                //合计金额
                tmp = totalAmt == null ? "" : totalAmt.Trim();
                txtList.Append(thirdSep);
                txtList.Append(tmp);
                //当前选择商品的图片路径
                tmp = currentItemPicPath == null ? "" : currentItemPicPath.Trim();
                txtList.Append(thirdSep);
                txtList.Append(tmp);

                //定制指令
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;

                // The list payload and the enter_sell entry go into the new ViceCmd's own Cmds
                // dictionary and travel in a single command.
                viceCmd.Cmds.Add("sell_list", txtList.ToString());
                viceCmd.Cmds.Add("enter_sell", "");
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            catch (Exception)
            {
            }
            return rlt;
        }

        /// <summary>
        /// 结束商品销售
        /// </summary>
        /// <returns></returns>
        public bool EndSell()
        {
            // Counterpart of the enter_sell entry sent by SendSellListData.
            Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("leave_sell", "");

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 1;
            viceCmd.Cmds = cmds;
            viceCmd.ScreenId = 0;

            return Send(viceCmd);
        }


        /// <summary>
        /// 发送优惠信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendVipData(VipData data)
        {
            bool rlt = false;

            if (data != null)
            {
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = data.GetData();
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            return rlt;
        }


        /// <summary>
        /// 称重数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendWeightData(WeightData data)
        {
            bool rlt = false;

            if (data != null)
            {
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = data.GetData();
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            return rlt;
        }

        /// <summary>
        /// 显示特价商品显示信息
        /// </summary>
        /// <param name="specData"></param>
        /// <returns></returns>
        public bool SendSpecData(List<SpecData> specData, string txtMsg, string soundsText)
        {
            bool rlt = false;

            //增加异常捕获
            try
            {
                char firstSep = '\u0001';
                char secondSep = '\u0002';
                char thirdSep = '\u0003';

                StringBuilder txtList = new StringBuilder();

                if (specData != null && specData.Count > 0)
                {
                    foreach (var s in specData)
                    {
                        //编码
                        txtList.Append(s.ItemNo);
                        txtList.Append(firstSep);
                        //名称
                        txtList.Append(s.ItemName);
                        txtList.Append(firstSep);
                        //图片路径
                        txtList.Append(s.ItemPicPath);
                        txtList.Append(firstSep);
                        //当前价格
                        txtList.Append(s.ItemPrice);
                        txtList.Append(firstSep);
                        //特价
                        txtList.Append(s.ItemSpecPrice);

                        txtList.Append(secondSep);
                    }


                    if (txtList.Length > 0)
                    {
                        txtList.Remove(txtList.Length - 1, 1);
                    }
                }
                else
                {
                    txtList.Append("");
                }

				//提示文字
				if ((txtMsg != null && !string.IsNullOrEmpty(txtMsg.Trim())) || (soundsText != null && !string.IsNullOrEmpty(soundsText.Trim())))
				{
					txtList.Append(thirdSep);
					// Appended untrimmed; a null txtMsg appends nothing, leaving an empty section
					// in front of the sound text.
					txtList.Append(txtMsg);
				}

				//语音播报的内容
				if (soundsText != null && !string.IsNullOrEmpty(soundsText.Trim()))
				{
					txtList.Append(thirdSep);
					txtList.Append(soundsText);
				}

				//定制指令
				ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;

                viceCmd.Cmds.Add("spec_list", txtList.ToString());
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            catch (Exception)
            {
            }
            return rlt;
        }

		/// <summary>
		/// Builds exactly the same spec_list payload as SendSpecData; the only addition is
		/// is_resounds, carried in ViceCmd.IsReSounds.
		/// </summary>
		public bool SendSpecData_ex(List<SpecData> specData, string txtMsg, string soundsText,bool is_resounds)
		{
			bool rlt = false;

			//增加异常捕获
			try
			{
				char firstSep = '\u0001';
				char secondSep = '\u0002';
				char thirdSep = '\u0003';

				StringBuilder txtList = new StringBuilder();

				if (specData != null && specData.Count > 0)
				{
					foreach (var s in specData)
					{
						//编码
						txtList.Append(s.ItemNo);
						txtList.Append(firstSep);
						//名称
						txtList.Append(s.ItemName);
						txtList.Append(firstSep);
						//图片路径
						txtList.Append(s.ItemPicPath);
						txtList.Append(firstSep);
						//当前价格
						txtList.Append(s.ItemPrice);
						txtList.Append(firstSep);
						//特价
						txtList.Append(s.ItemSpecPrice);

						txtList.Append(secondSep);
					}


					if (txtList.Length > 0)
					{
						txtList.Remove(txtList.Length - 1, 1);
					}
				}
				else
				{
					txtList.Append("");
				}

				//提示文字
				if ((txtMsg != null && !string.IsNullOrEmpty(txtMsg.Trim())) || (soundsText != null && !string.IsNullOrEmpty(soundsText.Trim())))
				{
					txtList.Append(thirdSep);
					txtList.Append(txtMsg);
				}

				//语音播报的内容
				if (soundsText != null && !string.IsNullOrEmpty(soundsText.Trim()))
				{
					txtList.Append(thirdSep);
					txtList.Append(soundsText);
				}

				//定制指令
				ViceCmd viceCmd = new ViceCmd();
				viceCmd.CmdType = 1;

				viceCmd.Cmds.Add("spec_list", txtList.ToString());
				viceCmd.ScreenId = 0;
				viceCmd.IsReSounds = is_resounds;

				rlt = Send(viceCmd);
			}
			catch (Exception)
			{
			}
			return rlt;
		}


		/// <summary>
		/// 终止特价循环
		/// </summary>
		/// <returns></returns>
		public bool AbortSpec()
		{
			// Unlike the other commands, the value repeats the key instead of being empty.
			Dictionary<string, string> cmds = new Dictionary<string, string>();
			cmds.Add("abort_spec", "abort_spec");

			ViceCmd viceCmd = new ViceCmd();
			viceCmd.CmdType = 1;
			viceCmd.Cmds = cmds;
            viceCmd.ScreenId = 0;

			return Send(viceCmd);

		}


		/// <summary>
		/// 显示付款数据
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool SendPayData(PayData data)
        {
            // PayData.GetData always includes an enter_pay entry, so every call carries it along
            // with the amounts.
            bool rlt = false;

            if (data != null)
            {
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = data.GetData();
                viceCmd.ScreenId = 0;

                rlt = Send(viceCmd);
            }
            return rlt;
        }

        /// <summary>
        /// 显示付款数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendPayCodeData(PayCodeData data)
        {
            bool rlt = false;

            if (data != null)
            {
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = data.GetData();
                viceCmd.ScreenId = 0;

                // PayCodeData.GetData returns an empty dictionary when no picture path was set,
                // and this check then returns false without sending.
                if (viceCmd.Cmds.Count > 0)
                {
                    rlt = Send(viceCmd);
                }
            }
            return rlt;
        }

        /// <summary>
        /// 结束付款显示
        /// </summary>
        /// <returns></returns>
        public bool EndPay()
        {
            // Counterpart of the enter_pay entry that PayData.GetData always adds.
            Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("leave_pay", "");

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 1;
            viceCmd.Cmds = cmds;
            viceCmd.ScreenId = 0;

            return Send(viceCmd);
        }


        /// <summary>
        /// Generic form of the Send* helpers: the caller chooses CmdType and ScreenId, and null
        /// data returns false without sending.
        /// </summary>
        public bool BaseSend(int cmdType, int screenId, BaseData data)
        {
            var rlt = false;
            if (data != null)
            {
                ViceCmd vcmd = new ViceCmd();
                vcmd.CmdType = cmdType;
                vcmd.Cmds = data.GetData();
                vcmd.ScreenId = screenId;

                rlt = Send(vcmd);
            }
            return rlt;
        }


        /// <summary>
        /// Settings are written and read through XmlFileAdapter; neither call involves the child
        /// process or the IPC channel.
        /// </summary>
        public bool SaveSettingInfo(SettingInfo settingInfo)
        {
            return XmlFileAdapter.Write(settingInfo);
        }

        public SettingInfo ReadSettingInfo()
        {
            return XmlFileAdapter.Read();
        }

		/// <summary>
		/// 发送人脸数据
		/// </summary>
		/// <param name="image"></param>
		/// <param name="status"></param>
		public void SendFaceData(string image, int status)
        {
            try
            {
                Dictionary<string, string> cmds = new Dictionary<string, string>();
                // Status 0 sends the image string under in_face_data; any other status sends
                // out_face_data with an empty value. Send's result and any exception are
                // discarded, so the caller gets no failure signal.
                if (status == 0)
                {
                    cmds.Add("in_face_data", image);
                }
                else
                {
                    cmds.Add("out_face_data", "");
                }
                ViceCmd viceCmd = new ViceCmd();
                viceCmd.CmdType = 1;
                viceCmd.Cmds = cmds;
                viceCmd.ScreenId = 0;

                Send(viceCmd);
            }
            catch (Exception)
            {
            }
        }


		/// <summary>
		/// 显示员工信息
		/// </summary>
		/// <param name="lockNo"></param>
		/// <returns></returns>
		public bool SendLockNo(string lockNo)
        {
			// The raw value is logged before validation; null or blank returns false without
			// contacting the child.
			ViceLog.WriteLog("SendLockNo message：" + lockNo);
            bool rlt = false;
            try
            {
                if (lockNo != null && !string.IsNullOrEmpty(lockNo.Trim()))
                {
                    // The window status is queried before sending, and a failed query counts as 1.
                    // Status 0 sends lock_no as CmdType 1 and anything else sends it as CmdType 0,
                    // so the command type follows the display's current state.
                    int viceFromStatus = 1;
                    try
                    {
                        CmdShipper cs = (CmdShipper)Activator.GetObject(typeof(CmdShipper), _serverUri);
                        viceFromStatus = cs.GetViceFromStatus();
                    }
                    catch (Exception)
                    {
                        viceFromStatus = 1;
                    }

                    Dictionary<string, string> cmds = new Dictionary<string, string>();
                    cmds.Add("lock_no", lockNo.Trim());

                    ViceCmd viceCmd = new ViceCmd();
                    //交易进行中需要显示状态信息,需要把指令转成主屏显示
                    if (viceFromStatus == 0)
                    {
                        viceCmd.CmdType = 1;
                    }
                    else
                    {
                        viceCmd.CmdType = 0;
                    }
                    viceCmd.Cmds = cmds;
                    viceCmd.ScreenId = 0;

                    rlt = Send(viceCmd);
                }
            }
            catch (Exception)
            {
                rlt = false;
            }
            return rlt;
        }

        /// <summary>
        /// The title is the value of the show_recommend_items entry, while the item list travels
        /// separately in RecommendItemInfos.
        /// </summary>
        public bool ShowRecommendItems(List<RecommendItemInfo> recommendItemInfos, string title)
        {
            Dictionary<string, string> cmds = new Dictionary<string, string>();
            cmds.Add("show_recommend_items", title);

            ViceCmd viceCmd = new ViceCmd();
            viceCmd.CmdType = 1;
            viceCmd.Cmds = cmds;
            viceCmd.ScreenId = 0;
            viceCmd.RecommendItemInfos = recommendItemInfos;

            return Send(viceCmd);
        }

		/// <summary>
		/// The title goes both into the command value and into QrCodeTitle; the file path, red-font
		/// title and isDisplay flag travel only as ViceCmd fields.
		/// </summary>
		public bool DisplayCustomQRCodeAndTitle(string qrCodeFilePath, string title, string redFontTitle,bool isDisplay)
		{
			Dictionary<string, string> cmds = new Dictionary<string, string>();
			cmds.Add("display_qrcode_and_title", title);

			ViceCmd viceCmd = new ViceCmd();
			viceCmd.CmdType = 1;
			viceCmd.Cmds = cmds;
			viceCmd.ScreenId = 0;
			viceCmd.QrCodeFilePath = qrCodeFilePath;
			viceCmd.QrCodeTitle = title;
			viceCmd.IsDisplay = isDisplay;
			viceCmd.RedFontTitle = redFontTitle;

			return Send(viceCmd);


		}
	}


    /// <summary>
    /// 优惠活动显示数据
    /// </summary>
    public class VipData : BaseData
    {
        //会员号
        private string _vipId = string.Empty;
        //会员姓名
        private string _vipName = string.Empty;
        //会员积分
        private string _vipAcc = string.Empty;
        //优惠折扣
        public string VipDisType { get; set; } = "0";
        //优惠金额
        public string VipAmt { get; set; } = string.Empty;

		public VipData()
        {
        }

        /// <summary>
        /// VipId, VipName and VipAcc are write-only. Null or blank input is ignored, so a later
        /// blank assignment keeps the previous value, and stored values are trimmed.
        /// </summary>
        public string VipId
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._vipId = value.Trim();
                }
            }
        }

        public string VipName
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._vipName = value.Trim();
                }
            }
        }

        public string VipAcc
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._vipAcc = value.Trim();
                }
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        internal override Dictionary<string, string> GetData()
        {
            // Five fixed keys come first, each empty if never set. Then each _otherData entry
            // replaces the fixed key of the same name or adds a new one. VipDisType (default 0)
            // and VipAmt are sent exactly as assigned, untrimmed.
            Dictionary<string, string> txtList = new Dictionary<string, string>();

            txtList.Add("vip_id", _vipId);
            txtList.Add("vip_name", _vipName);
            txtList.Add("vip_acc", _vipAcc);
            txtList.Add("vip_distype", this.VipDisType);
            txtList.Add("vip_amount", this.VipAmt);

            //追加属性和可替换属性
            foreach (var kv in this._otherData)
            {
                // Removing before adding lets _otherData override a key instead of Add throwing on
                // the duplicate.
                if (txtList.ContainsKey(kv.Key))
                {
                    txtList.Remove(kv.Key);
                }
                txtList.Add(kv.Key, kv.Value);
            }

            return txtList;
        }
    }

    public class PayData : BaseData
    {
        //应收金额
        private string _totalAmt = string.Empty;
        //优惠后应收金额/实收金额
        private string _recAmt = string.Empty;
        //预收金额
        private string _preAmt = string.Empty;
        //实收金额
        private string _realAmt = string.Empty;
        //找零金额
        private string _oddAmt = string.Empty;

		public PayData()
        {
        }

        /// <summary>
        /// 应收金额
        /// </summary>
        public string TotalAmt
        {
            set
            {
                // Write-only setters as in VipData: null or blank is ignored and stored amounts
                // are trimmed.
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._totalAmt = value.Trim();
                }
            }
        }

        /// <summary>
        /// 实收金额
        /// </summary>
        public string RecAmt
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._recAmt = value.Trim();
                }
            }
        }

        /// <summary>
        /// 预收金额
        /// </summary>
        public string PreAmt
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._preAmt = value.Trim();
                }
            }
        }

        /// <summary>
        /// 实付金额
        /// </summary>
        public string RealAmt
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._realAmt = value.Trim();
                }
            }
        }

        /// <summary>
        /// 找零金额
        /// </summary>
        public string OddAmt
        {
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._oddAmt = value.Trim();
                }
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        internal override Dictionary<string, string> GetData()
        {
            // Same fixed-keys-then-_otherData merge as VipData, with pay_* keys empty for amounts
            // never set.
            Dictionary<string, string> txtList = new Dictionary<string, string>();

            txtList.Add("pay_total_amt", _totalAmt);
            txtList.Add("pay_rec_amt", _recAmt);
            txtList.Add("pay_pre_amt", _preAmt);
            txtList.Add("pay_real_amt", _realAmt);
            txtList.Add("pay_odd_amt", _oddAmt);

            //追加属性和可替换属性
            foreach (var kv in this._otherData)
            {
                if (txtList.ContainsKey(kv.Key))
                {
                    txtList.Remove(kv.Key);
                }
                txtList.Add(kv.Key, kv.Value);
            }

            // enter_pay is always re-added last with an empty value, replacing any enter_pay
            // supplied through _otherData.
            if (txtList.ContainsKey("enter_pay"))
            {
                txtList.Remove("enter_pay");
            }
            txtList.Add("enter_pay", "");

            return txtList;
        }
    }

    /// <summary>
    /// 商品显示数据
    /// </summary>
    public class SellListData
    {
        //商品编号
        private string _itemNo = string.Empty;
        //商品名称
        private string _itemName = string.Empty;
        //商品名称补充
        private string _itemNameAffix = string.Empty;
        //商品数量
        private string _itemQty = string.Empty;
        //商品单价
        private string _itemPrice = string.Empty;
        //商品金额
        private string _itemAmt = string.Empty;
        //单位
        private string _itemUnit = string.Empty;

		public SellListData()
        {
        }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string ItemNo
        {
            get { return _itemNo; }
            set
            {
                // ItemNo, ItemName and ItemNameAffix trim what they keep; blank input leaves the
                // current value.
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemNo = value.Trim();
                }
            }
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemName = value.Trim();
                }
            }
        }

        /// <summary>
        /// 商品名称补充
        /// </summary>
        public string ItemNameAffix
        {
            get { return _itemNameAffix; }
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemNameAffix = value.Trim();
                }
            }
        }

        /// <summary>
        /// 交易数量
        /// </summary>
        public string ItemQty
        {
            get { return _itemQty; }
            set
            {
                // ItemQty, ItemPrice and ItemAmt reject blank input but store it untrimmed, so
                // surrounding spaces reach the display string.
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemQty = value;
                }
            }
        }

        /// <summary>
        /// 商品售价
        /// </summary>
        public string ItemPrice
        {
            get { return _itemPrice; }
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemPrice = value;
                }
            }
        }

        /// <summary>
        /// 金额
        /// </summary>
        public string ItemAmt
        {
            get { return _itemAmt; }
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._itemAmt = value;
                }
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public string ItemUnit
        {
            get { return _itemUnit; }
            set
            {
                // Stores any value, null included; SendSellListData trims it and skips the /unit
                // suffix when it is null or blank.
                this._itemUnit = value;
            }
        }

    }


    public class PayCodeData : BaseData
    {
        //权益活动图片路径
        private string _picPath = string.Empty;

		public PayCodeData()
        {
        }

        /// <summary>
        /// 权益活动图片路径
        /// </summary>
        public string PicPath
        {
            set
            {
                // Blank input is ignored, so once set the path cannot be cleared through this
                // setter.
                if (value != null && !string.IsNullOrEmpty(value.Trim()))
                {
                    this._picPath = value.Trim();
                }
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        internal override Dictionary<string, string> GetData()
        {
            Dictionary<string, string> txtList = new Dictionary<string, string>();

            // Without a picture path the result is empty and _otherData is skipped as well, which
            // SendPayCodeData treats as nothing to send.
            if (!string.IsNullOrEmpty(_picPath))
            {
                txtList.Add("pay_code_path", _picPath);

                //追加属性和可替换属性
                foreach (var kv in this._otherData)
                {
                    if (txtList.ContainsKey(kv.Key))
                    {
                        txtList.Remove(kv.Key);
                    }
                    txtList.Add(kv.Key, kv.Value);
                }
            }

            return txtList;
        }
    }
}
