/*
 * Builds a machine identifier from WMI hardware data: the C: volume serial followed by the
 * processor ID, cut to 24 characters. A processor manufacturer-version-serial string is the
 * fallback when both parts are empty. Every read catches its own failures and returns an empty
 * string or null instead of throwing. Further helpers read the operating system serial and
 * registry identifiers in the same style.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Win32;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// 获取系统信息，CPU磁盘序列号
    /// </summary>
    public class MachineInfo // ReSharper disable InconsistentNaming
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MachineInfo()
        {
            ValideAssembly.ValideCallingAssembly();
        }

        /// <summary>
        /// Stored before truncation; while it is empty or whitespace, each read of MachineCode
        /// queries WMI again.
        /// </summary>
        private static string code;
        /// <summary>
        /// 获取机器码[24位]
        /// </summary>
        public static string MachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!string.IsNullOrWhiteSpace(code))
                    return code;
                // Both parts return an empty string on failure, so one working source still yields
                // a non-empty code.
                code = DiskSerialNumber + CpuSerialNumber;
                if (string.IsNullOrWhiteSpace(code))
                    return MainBoardSerialNumber;

                // For example, an 8-character volume serial plus a 16-character processor ID gives
                // 24 characters and is returned whole, while a 30-character join is cut to its
                // first 24.
                return code.Length < 24 ? code : code.Substring(0, 24);
            }
        }

        private static string CpuSerialNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    string cpuSerial = "";
                    ManagementClass cimobject = new ManagementClass("Win32_Processor");
                    ManagementObjectCollection moc = cimobject.GetInstances();
                    // With several processors the last ProcessorID wins, and with none the result
                    // stays empty; a null Value throws here and the catch returns an empty string.
                    foreach (ManagementObject mo in moc)
                        cpuSerial = mo.Properties["ProcessorID"].Value.ToString();
                    return cpuSerial;
                }
                catch
                {
                    return "";
                }
            }
        }

        private static string DiskSerialNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    return GetDiskVolumeSerialNumber();
                }
                catch
                {
                    return "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDiskVolumeSerialNumber()
        {
            ManagementClass mc = new ManagementClass("Win32_Processor");
            // Binds to the C: drive instance by key; Get throws if it cannot be read, and
            // DiskSerialNumber turns that into an empty string.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            disk.Get();
            return disk.GetPropertyValue("VolumeSerialNumber").ToString();
        }

        private static string MainBoardSerialNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    using (ManagementObjectSearcher mos = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
                    {
                        StringBuilder mbId = new StringBuilder();
                        ManagementObjectCollection mbList = mos.Get();
                        foreach (ManagementObject mb in mbList)
                        {
                            // Processors are appended with no separator between them; a null
                            // property appends nothing but leaves its dashes.
                            mbId.Append(mb["Manufacturer"]).Append("-").Append(mb["Version"]).Append("-").Append(mb["SerialNumber"]);
                        }
                        return mbId.ToString();
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 操作系统序列号
        /// </summary>
        private static string OperatingSystemSerialNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // The @ key addresses the single Win32_OperatingSystem instance, so no query
                    // or loop is needed.
                    var mos = new ManagementObject("Win32_OperatingSystem=@");
                    var userName = (string)mos["SerialNumber"];
                    return userName;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// windows产品跟踪ID
        /// </summary>
        private static string MachineGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    string guid64 = string.Empty;
                    string guid32 = string.Empty;
                    RegistryKey currentKey64;
                    RegistryKey currentKey32;
                    RegistryKey mLocalReg64 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64);
                    RegistryKey mLocalReg32 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
                    // If either subkey is missing, OpenSubKey returns null, the following GetValue
                    // throws, and the catch returns null.
                    currentKey64 = mLocalReg64.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", RegistryKeyPermissionCheck.ReadSubTree);
                    currentKey32 = mLocalReg32.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", RegistryKeyPermissionCheck.ReadSubTree);
                    // Unknow is the default returned for an absent value and is the sentinel
                    // tested below.
                    object machineGuid64 = currentKey64.GetValue("ProductId", "Unknow");
                    object machineGuid32 = currentKey32.GetValue("MachineGuid", "Unknow");
                    currentKey64.Close();
                    currentKey32.Close();
                    mLocalReg64.Close();
                    mLocalReg32.Close();
                    currentKey64.Dispose();
                    currentKey32.Dispose();
                    mLocalReg64.Dispose();
                    mLocalReg32.Dispose();
                    currentKey64 = null;
                    currentKey32 = null;
                    mLocalReg64 = null;
                    mLocalReg32 = null;
                    // ProductId wins; MachineGuid is used only when ProductId is absent.
                    if (machineGuid64 != null && machineGuid64.ToString() != "Unknow")
                    {
                        return machineGuid64.ToString();
                    }
                    if (machineGuid32 != null && machineGuid32.ToString() != "Unknow")
                    {
                        return machineGuid32.ToString();
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
