using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 本机信息: identifies this machine for the server (client id and MAC).
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// The first operational, non-loopback network card's address as 12 hex digits, or an
        /// empty string when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && n.OperationalStatus == OperationalStatus.Up
                    && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
                return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetMacAddress:" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// The serial number of the system drive, or an empty string when it cannot be read.
        /// </summary>
        public static string GetDiskNumber()
        {
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID='" + Path.GetPathRoot(Environment.SystemDirectory).TrimEnd('\\') + "'"))
                {
                    foreach (var disk in searcher.Get())
                        return Convert.ToString(disk["VolumeSerialNumber"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetDiskNumber:" + ex.ToString());
            }
            return string.Empty;
        }
    }
}
