/*
 * Stand-in for WMI's System.Management, which Mono leaves unimplemented: only the members that
 * HForm calls. Win32_NetworkAdapterConfiguration is read from the machine's adapters
 * (NetworkInterface, loopback left out), Win32_LogicalDisk from its drives (DriveInfo).
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
        internal ManagementObjectCollection(string wmiClass)
        {
            // A query is matched by its class name alone, so a WHERE clause such as IPEnabled =
            // TRUE filters nothing here, whereas WMI applies it. The caller still gets every
            // adapter that is not loopback.
            if (wmiClass.Contains("Win32_NetworkAdapterConfiguration"))
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;
                    bool ipEnabled = nic.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                    string mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                    Add(new ManagementObject(new Dictionary<string, object> { { "IPEnabled", ipEnabled }, { "MacAddress", mac } }));
                }
            }
            else if (wmiClass.Contains("Win32_LogicalDisk"))
            {
                foreach (var drive in DriveInfo.GetDrives())
                {
                    try
                    {
                        Add(new ManagementObject(new Dictionary<string, object> { { "Caption", drive.Name }, { "FreeSpace", (ulong)drive.AvailableFreeSpace } }));
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
    }

    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(path);
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(queryString);
        }
    }
}
