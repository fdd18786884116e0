/*
 * Shows CPU load and memory use, refreshed about once a second by a background task that writes to
 * the labels through the Dispatcher. The loop runs until the control is unloaded; a later Loaded
 * event starts a fresh loop with a new token.
 */
using FPet.WinSys;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FPet.Controls.Widget
{
    /// <summary>
    /// SystemInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class SystemInfoControl : UserControl
    {
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public SystemInfoControl()
        {
            InitializeComponent();

            // 卸载时停止刷新，再次加载时重新开始
            this.Unloaded += (s, e) => _cts.Cancel();
            // The IsCancellationRequested check stops the first Loaded after construction from
            // starting a second loop, since the constructor already started one.
            this.Loaded += (s, e) => { if (_cts.IsCancellationRequested) { _cts = new CancellationTokenSource(); RefreshSysStatus(); } };
            RefreshSysStatus();
        }

        private void RefreshSysStatus()
        {
            // The token is captured once, so replacing _cts later does not affect a loop that is
            // already running.
            CancellationToken token = _cts.Token;
            Task task = new Task(() =>
            {
                SystemInfo systeminfo = new SystemInfo();
                double totalMemory = 0;
                double avaMemory = 0;
                double perMemory = 0;

                while (!token.IsCancellationRequested)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.lblCPU.Text = Math.Round(systeminfo.CpuLoad, 1, MidpointRounding.AwayFromZero).ToString() + "%";

                        //无论是物理、虚拟、总内存总根据 “1024” 进行换算  第一步：算总量
                        totalMemory = systeminfo.PhysicalMemory / 1024d / 1024d / 1024d;
                        //第二部：空闲
                        avaMemory = systeminfo.MemoryAvailable / 1024d / 1024d / 1024d;
                        //第三步：百分比（总量-空闲）/总量*100
                        perMemory = Math.Round((totalMemory - avaMemory) / totalMemory * 100, 0, MidpointRounding.AwayFromZero);

                        this.lblMemory.Text = $"{Math.Round(totalMemory - avaMemory, 1, MidpointRounding.AwayFromZero)}/{Math.Round(totalMemory, 1, MidpointRounding.AwayFromZero)} GB {perMemory}%";
                    });

                    // Cancellation is seen only at the next loop check, so the loop can end up to
                    // about a second after unloading.
                    Thread.Sleep(1000);
                }
            });
            task.Start();
        }
    }
}
