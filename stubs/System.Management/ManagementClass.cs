// Stands in for System.Management (WMI) off Windows: only Win32_NetworkAdapterConfiguration,
// read from the machine's network adapters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        /// <summary>
        /// The path is ignored here: any class yields the adapter objects, unlike
        /// System.Management, which queries the named WMI class.
        /// </summary>
        public ManagementClass(string path)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            var adapters = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new ManagementObject(
                    n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().UnicastAddresses.Count > 0,
                    string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")))));
            return new ManagementObjectCollection(adapters.ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementObject(bool ipEnabled, string macAddress)
        {
            properties["IPEnabled"] = ipEnabled;
            properties["MacAddress"] = macAddress;
        }

        public object this[string propertyName]
        {
            // Unknown names throw KeyNotFoundException here, not ManagementException as in
            // System.Management.
            get { return properties[propertyName]; }
        }

        public void Dispose()
        {
        }
    }
}
