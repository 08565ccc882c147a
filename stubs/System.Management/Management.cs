// Stand-in for WMI (System.Management), which Mono does not implement. It holds only the
// members the restart reminder calls and never restarts anything: invoking a method writes one
// line naming the method and its parameters to standard output.
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ConnectionOptions Options { get; } = new ConnectionOptions();
    }

    public class ManagementBaseObject
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            set => properties[propertyName] = value;
        }

        internal string Describe() => string.Join(" ", properties.Select(p => $"{p.Key}={p.Value}"));
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementScope Scope { get; } = new ManagementScope();

        public void Get()
        {
        }

        public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject();

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            Console.WriteLine($"{methodName} {inParameters?.Describe()}".TrimEnd());
            return new ManagementBaseObject();
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
        {
        }

        /// <summary>The one instance a machine has of the class.</summary>
        public IEnumerable<ManagementObject> GetInstances()
        {
            yield return new ManagementObject();
        }
    }
}
