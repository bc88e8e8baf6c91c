// Stand-in for Windows' WMI (System.Management), for machines without Windows: it answers every query from the
// machine file named by the environment variable HWDETECT_MACHINE (default machine.json), read afresh at each query.
// The file holds, for each WMI class, its instances as objects of property name to string, array of strings or null.
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json.Linq;

namespace System.Management
{
    /// <summary>
    /// Runs a SELECT * FROM class query against the machine file
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string className;

        /// <summary>
        /// Makes a searcher for a query such as SELECT * FROM Win32_PnPEntity; the scope is not used
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            className = queryString.Substring(queryString.LastIndexOf(' ') + 1);
        }

        /// <summary>
        /// Gets the instances of the class, each with every property that its class has in the file
        /// </summary>
        /// <exception cref="ManagementException">Invalid class, for a class the file lacks</exception>
        public ManagementObjectCollection Get()
        {
            JArray tmpInstances = MachineFile.ReadClass(className);
            if (tmpInstances == null)
            {
                throw new ManagementException("Invalid class");
            }
            IDictionary<string, bool> tmpIsArray = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            foreach (JObject tmpInstance in tmpInstances)
            {
                foreach (JProperty tmpProperty in tmpInstance.Properties())
                {
                    bool tmpWasArray;
                    tmpIsArray.TryGetValue(tmpProperty.Name, out tmpWasArray);
                    tmpIsArray[tmpProperty.Name] = tmpWasArray || tmpProperty.Value is JArray;
                }
            }
            ManagementObjectCollection returnValue = new ManagementObjectCollection();
            foreach (JObject tmpInstance in tmpInstances)
            {
                ManagementObject tmpObject = new ManagementObject();
                foreach (KeyValuePair<string, bool> tmpName in tmpIsArray)
                {
                    tmpObject.Properties.Add(new PropertyData(tmpName.Key, MachineFile.ValueOf(tmpInstance, tmpName.Key), tmpName.Value));
                }
                returnValue.Add(tmpObject);
            }
            return returnValue;
        }
    }

    /// <summary>
    /// The instances a query found
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    /// <summary>
    /// One WMI instance
    /// </summary>
    public class ManagementBaseObject
    {
        /// <summary>
        /// The properties of the instance
        /// </summary>
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    /// <summary>
    /// One WMI instance
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
    }

    /// <summary>
    /// The properties of an instance
    /// </summary>
    public class PropertyDataCollection : List<PropertyData>
    {
    }

    /// <summary>
    /// One property of an instance
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value, bool isArray)
        {
            Name = name;
            Value = value;
            IsArray = isArray;
        }

        /// <summary>
        /// The name of the property
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// The value: a string, a string array, or null
        /// </summary>
        public object Value { get; }
        /// <summary>
        /// True when the property holds an array
        /// </summary>
        public bool IsArray { get; }
    }

    /// <summary>
    /// WMI refused a query
    /// </summary>
    public class ManagementException : Exception
    {
        /// <summary>
        /// Makes the exception with WMI's message
        /// </summary>
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Reads the machine file named by HWDETECT_MACHINE
    /// </summary>
    internal static class MachineFile
    {
        /// <summary>
        /// Gets the instances of a class, or null when the file lacks the class
        /// </summary>
        internal static JArray ReadClass(string className)
        {
            string tmpPath = Environment.GetEnvironmentVariable("HWDETECT_MACHINE");
            if (string.IsNullOrEmpty(tmpPath))
            {
                tmpPath = "machine.json";
            }
            return JObject.Parse(File.ReadAllText(tmpPath)).GetValue(className, StringComparison.OrdinalIgnoreCase) as JArray;
        }

        /// <summary>
        /// Gets a property of an instance: a string, a string array, or null when it is null or absent
        /// </summary>
        internal static object ValueOf(JObject instance, string name)
        {
            JToken tmpValue = instance.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (tmpValue == null || tmpValue.Type == JTokenType.Null)
            {
                return null;
            }
            if (tmpValue is JArray)
            {
                return tmpValue.ToObject<string[]>();
            }
            return (string)tmpValue;
        }
    }
}
