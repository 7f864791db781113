/*
 * Static helpers for device identity: the hardware address of the first Wi-Fi or Ethernet
 * interface found, and the Android build serial.
 */
using System;
using System.Net.NetworkInformation;

using Android.OS;

namespace CydeRio.Core
{
    public class PushWoosh
    {
        public static string DEVICEID = "";

        public static string GetDeviceMacAddress()
        {
            foreach (var netIf in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netIf.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    netIf.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {

                    // BitConverter writes the bytes as two-digit hex pairs joined by hyphens; with
                    // no matching interface the text NoMac is returned.
                    return BitConverter.ToString(netIf.GetPhysicalAddress().GetAddressBytes());
                }
            }
            return "NoMac";
        }

        public static string GetUniqueId()
        {
            try
            {
                return Build.Serial;
            }
            catch
            {
                // Any failure reading the serial yields an empty string.
                return string.Empty;
            }
        }
    }
}
