/*
 * Reads CPU load and physical memory through two kernel32 calls. CpuLoad compares the current
 * system times with the pair stored on the previous read, so one instance has to be kept and read
 * repeatedly. The first read measures from system start, because both stored values begin at zero.
 * The memory properties query Windows afresh on every access.
 */
using System.Runtime.InteropServices;

namespace FPet.WinSys
{
    /// <summary>
    /// CPU 和内存，从 Windows 读取（GetSystemTimes、GlobalMemoryStatusEx）
    /// </summary>
    public class SystemInfo
    {
        private long _idle = 0;
        private long _total = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemTimes(out long idleTime, out long kernelTime, out long userTime);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX status);

        /// <summary>
        /// CPU 使用率（%），自上次读取以来
        /// </summary>
        public float CpuLoad
        {
            get
            {
                GetSystemTimes(out long idle, out long kernel, out long user);
                //内核时间包含空闲时间
                long total = kernel + user;
                // For example, if total grew by 1000 and idle by 250 since the last read, load is
                // 100 × (1 − 250/1000) = 75. Equal totals give 0 instead of dividing by zero.
                float load = total == _total ? 0 : 100f * (1 - (float)(idle - _idle) / (total - _total));
                _idle = idle;
                _total = total;
                return load;
            }
        }

        /// <summary>
        /// 物理内存总量（字节）
        /// </summary>
        public long PhysicalMemory => (long)GetMemoryStatus().ullTotalPhys;

        /// <summary>
        /// 可用物理内存（字节）
        /// </summary>
        public long MemoryAvailable => (long)GetMemoryStatus().ullAvailPhys;

        private static MEMORYSTATUSEX GetMemoryStatus()
        {
            // GlobalMemoryStatusEx requires dwLength to be set to the struct size before the call.
            MEMORYSTATUSEX status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>() };
            GlobalMemoryStatusEx(ref status);
            return status;
        }
    }
}
