/*
 * Reads two machine identifiers, the CPU ProcessorId through WMI and a network adapter's MAC
 * address, each returned as a string or empty when none is found.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Runtime_Library
{
    /// <summary>
    /// 本机硬件信息：CPU 编号与网卡 MAC 地址，用于注册码与机器的绑定校验
    /// </summary>
    sealed class HardInfoClass
    {
        /// <summary>
        /// 第一个处理器的 ProcessorId（WMI Win32_Processor）
        /// </summary>
        public string GetCpuID()
        {
            using (ManagementClass mc = new ManagementClass("Win32_Processor"))
            {
                // Only the first instance is read, so a multi-processor machine still yields one
                // id.
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    return mo.Properties["ProcessorId"].Value.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 第一块已启用的非回环网卡的 MAC 地址，形如 00-11-22-33-44-55
        /// </summary>
        public string GetNetCardMAC()
        {
            // Takes the first adapter in enumeration order that is up and not loopback, so the
            // result can change as adapters come up or go down.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            if (nic == null)
            {
                return "";
            }
            return string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
