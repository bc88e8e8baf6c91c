using System;
using System.Collections.Generic;
using System.Management;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.HW.PCim
{
    /// <summary>
    /// Reads the instances of a CIM table through WMI
    /// </summary>
    public interface ICimProvider
    {
        /// <summary>
        /// Gets every instance of a table as a ManagementObject
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances, or null when WMI refuses the table</returns>
        IList<ManagementObject> GetManagementObjectDataFromTable(string inComingTable, string inComingScope);

        /// <summary>
        /// Gets every instance of a table as its properties
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances, none when WMI refuses the table</returns>
        IList<ItemProperties> GetItemPropertiesListFromTable(string inComingTable, string inComingScope);

        /// <summary>
        /// Gets every instance of a table as property name to value text
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances</returns>
        IList<IDictionary<string, string>> GetDictionaryDataFromTable(string inComingTable, string inComingScope);
    }

    /// <summary>
    /// Reads the instances of a CIM table through WMI
    /// </summary>
    public class CIMProvider : ICimProvider
    {
        private readonly ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.PCim.CIMProvider", 0);

        /// <summary>
        /// Gets every instance of a table as a ManagementObject, with SELECT * FROM the table
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances, or null when WMI refuses the table</returns>
        public IList<ManagementObject> GetManagementObjectDataFromTable(string inComingTable, string inComingScope)
        {
            LogOut.Dbg3(800000, "Entering GetManagementObjectDataFromTable()", 0);
            // The list starts empty, so a table with no instances gives an empty list; only a
            // ManagementException turns the result into null.
            IList<ManagementObject> returnValue = new List<ManagementObject>();
            try
            {
                ManagementObjectSearcher tmpSearcher = new ManagementObjectSearcher(inComingScope, "SELECT * FROM " + inComingTable);
                // Get() runs the query here, and a class WMI does not know can fail during
                // enumeration; only ManagementException is caught, and any other exception reaches
                // the caller.
                foreach (ManagementObject tmpObject in tmpSearcher.Get())
                {
                    returnValue.Add(tmpObject);
                }
            }
            catch (ManagementException tmpException)
            {
                LogOut.Normal(900000, string.Format("WMI refused table {0}: {1}", inComingTable, tmpException.Message), 0);
                // Null rather than an empty list lets a caller tell a refused table from a table
                // with no instances. The test for Win32_NoSuchTable relies on this.
                returnValue = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Gets every instance of a table as its properties: an array property is named Name[],
        /// and a property without value reads "NULL"
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances, none when WMI refuses the table</returns>
        public IList<ItemProperties> GetItemPropertiesListFromTable(string inComingTable, string inComingScope)
        {
            LogOut.Dbg3(800000, "Entering GetItemPropertiesListFromTable()", 0);
            IList<ManagementObject> tmpObjects = GetManagementObjectDataFromTable(inComingTable, inComingScope);
            IList<ItemProperties> returnValue = new List<ItemProperties>();
            if (tmpObjects == null)
            {
                // A refused table becomes an empty list here, so GetDictionaryDataFromTable never
                // gets null to iterate.
                return returnValue;
            }
            foreach (ManagementObject tmpObject in tmpObjects)
            {
                ItemProperties tmpProperties = new ItemProperties();
                foreach (PropertyData tmpData in tmpObject.Properties)
                {
                    PropertyItem tmpItem = new PropertyItem();
                    tmpItem.Name = tmpData.Name;
                    tmpItem.IsArray = tmpData.IsArray;
                    // This is the default for both a null scalar and a null array. A null array
                    // also leaves ValueArray unset.
                    tmpItem.Value = "NULL";
                    if (tmpData.IsArray)
                    {
                        // The suffix marks an array by name, so HardwareID is reported as
                        // HardwareID[], which is the CSV header the report test expects.
                        tmpItem.Name = tmpData.Name + "[]";
                    }
                    if (tmpData.Value != null && tmpData.IsArray)
                    {
                        List<string> tmpValues = new List<string>();
                        // Each element is converted on its own. For example, { "A", "B" } gives
                        // ValueArray ["A", "B"] and Value "A, B".
                        foreach (object tmpValue in (Array)tmpData.Value)
                        {
                            tmpValues.Add(Convert.ToString(tmpValue));
                        }
                        tmpItem.ValueArray = tmpValues.ToArray();
                        tmpItem.Value = string.Join(", ", tmpItem.ValueArray);
                    }
                    else if (tmpData.Value != null)
                    {
                        tmpItem.Value = Convert.ToString(tmpData.Value);
                    }
                    tmpProperties.Add(tmpItem);
                }
                returnValue.Add(tmpProperties);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets every instance of a table as property name to value text; an array's values are joined with ", "
        /// </summary>
        /// <param name="inComingTable">the name of the table</param>
        /// <param name="inComingScope">the WMI namespace, such as root\CIMV2</param>
        /// <returns>the instances</returns>
        public IList<IDictionary<string, string>> GetDictionaryDataFromTable(string inComingTable, string inComingScope)
        {
            LogOut.Dbg3(800000, "Entering GetDictionaryDataFromTable()", 0);
            IList<ItemProperties> tmpList = GetItemPropertiesListFromTable(inComingTable, inComingScope);
            IList<IDictionary<string, string>> returnValue = new List<IDictionary<string, string>>();
            foreach (ItemProperties tmpProperties in tmpList)
            {
                IDictionary<string, string> tmpRow = new Dictionary<string, string>();
                foreach (PropertyItem tmpItem in tmpProperties)
                {
                    // Assigning through the indexer means a repeated name keeps its last value
                    // instead of throwing, as Add would.
                    tmpRow[tmpItem.Name] = tmpItem.Value;
                }
                returnValue.Add(tmpRow);
            }
            return returnValue;
        }
    }
}
