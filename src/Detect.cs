/*
 * Runs detection commands by name against an IDetectionProvider and wraps each outcome in a
 * LogItem. It also queries the Windows device manager PnP entity table through a CIM provider to
 * build device reports. ActionInterface holds no state: each RunAction call builds a fresh LogItem
 * whose severity and return code show whether the provider returned data. DetectionWMI keeps one
 * CIMProvider created in its constructor. Each report format calls
 * GetFormattedPNPEntityListWithConnections, so each report runs its own query of the
 * WIN32_PNPENTITY table in the root\CIMV2 namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Xml;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using IXVEVO.Vision.HW.Devices.Dock;

namespace IXVEVO.Vision.HW.Detect

{
    public class ActionInterface
    {
        /// <summary>
        /// Return codes share one RtnCDetect.Code offset: success adds it to 500000 and failure
        /// adds it to 900000, so a Code of 7 gives 500007 or 900007. Severity starts at Diag and
        /// becomes Error only on a null result or an unknown command.
        /// </summary>
        public LogItem RunAction(IDetectionProvider inComingObj, string commandName, object inComingData)
        {
            LogItem tempItem = new LogItem();
            tempItem.TimeStamp = DateTime.Now.ToString();
            tempItem.Severity = LogSeverity.Diag;
            int tempRtnCode = 500000 + RtnCDetect.Code;
            switch (commandName)
            {
                case "FillSubTableListByTable":
                    tempItem.Component = "FillSubTableListByTable";
                    tempItem.Data = inComingObj.FillSubTableListByTable((string)inComingData);
                    tempItem.DataType = typeof(IList<ManagementObject>);
                    // A null result is the only failure this checks: DataType is cleared and the
                    // item switches to Error with the 900000-based code.
                    if (tempItem.Data == null)
                    {
                        tempItem.DataType = null;
                        tempItem.Severity = LogSeverity.Error;
                        tempRtnCode = 900000 + RtnCDetect.Code;
                    }
                    break;

                case "GetCIMCollectionFromPNPEntity":
                    tempItem.Component = "GetCIMCollectionFromPNPEntity";
                    tempItem.Data = inComingObj.GetCIMCollectionFromPNPEntity();
                    tempItem.DataType = typeof(IDeviceList);
                    if (tempItem.Data == null)
                    {
                        tempItem.DataType = null;
                        tempItem.Severity = LogSeverity.Error;
                        tempRtnCode = 900000 + RtnCDetect.Code;
                    }
                    break;

                case "MakeConnectionTree":
                    tempItem.Component = "MakeConnectionTree";
                    tempItem.Data = inComingObj.MakeConnectionTree();
                    tempItem.DataType = typeof(IDeviceList);
                    if (tempItem.Data == null)
                    {
                        tempItem.DataType = null;
                        tempItem.Severity = LogSeverity.Error;
                        tempRtnCode = 900000 + RtnCDetect.Code;
                    }
                    break;
                case "ScanSingleDevice":
     
                    // This provider call returns nothing, so no Data, DataType or Component is
                    // set. The "skip" message stops the block after the switch from writing
                    // LogMessage and ReturnCode, so the item keeps only its timestamp, its Diag
                    // severity and that message.
                    inComingObj.ScanSingleDevice((string)inComingData);                  
                    tempItem.LogMessage = "skip";
                    break;
             
                // Any name not matched above, including a null commandName, lands here as an Error
                // with Component "None", and no provider method is called.
                default:
                    tempItem.Component = "None";
                    tempItem.Severity = LogSeverity.Error;
                    tempRtnCode = 900000 + RtnCDetect.Code;
                    tempItem.DataType = null;
                    break;
            }
            // Every case except ScanSingleDevice reaches here, so the message names the component
            // ("None" for unknown commands) and the return code is stored as a decimal string.
            if ((tempItem.LogMessage != "skip"))
            {
                tempItem.LogMessage = $"Running Device {tempItem.Component}";
                tempItem.ReturnCode = Convert.ToString(tempRtnCode);
            }
               
            return tempItem;
        }
    }
    internal class DetectionWMI
    {
        readonly ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Detect.DetectionWMI", 0);
        private ICimProvider tempCim;
        internal DetectionWMI()
        {
            tempCim = new CIMProvider();
        }


        internal IList<ManagementObject> DiscoverAllFromDeviceManager()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering DiscoverAllFromDeviceManager()");
            // The table name is resolved through CIMData.CIMTables, and the table query below then
            // does the work.
            return DiscoverFromDeviceManagerTable(CIMData.CIMTables["WIN32_PNPENTITY"]);
        }

        internal IList<ManagementObject> DiscoverFromDeviceManagerTable(string inComingTable)
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering DiscoverAllFromDeviceManager()");
            // Returns the provider's raw ManagementObject rows for any table name, unlike the
            // dictionary rows that the report methods use.
            return tempCim.GetManagementObjectDataFromTable(inComingTable, "root\\CIMV2");

        }

        internal string ReportAllFromDeviceManger(ReportTypes inComingType)
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering ReportAllFromDeviceManger()");
            // JSON shares its branch with default, so any ReportTypes value without its own case,
            // such as an integer cast outside 0 to 3, still produces JSON.
            switch (inComingType)
            {
                case ReportTypes.TEXT:
                    return FormatToText();
                case ReportTypes.XML:
                    return FormatToXML();
                case ReportTypes.CSV:
                    return FormatToCSV();
                case ReportTypes.JSON:
                default:
                    return FormatToJSON();
            }
        }

        internal string FormatToXML()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FormatToXML()");
            var tempData = new XmlDocument();
            // Builds <Devices><Device><Property Name="...">value</Property></Device></Devices>. A
            // row {Name: Mouse} becomes one Device with one Property whose Name attribute is Name
            // and whose text is Mouse. Setting InnerText escapes characters such as < and & in the
            // output.
            XmlElement tmpRoot = tempData.CreateElement("Devices");
            tempData.AppendChild(tmpRoot);
            foreach (IDictionary<string, string> tmpRow in GetFormattedPNPEntityListWithConnections())
            {
                XmlElement tmpDevice = tempData.CreateElement("Device");
                foreach (KeyValuePair<string, string> tmpValue in tmpRow)
                {
                    XmlElement tmpProperty = tempData.CreateElement("Property");
                    tmpProperty.SetAttribute("Name", tmpValue.Key);
                    tmpProperty.InnerText = tmpValue.Value;
                    tmpDevice.AppendChild(tmpProperty);
                }
                tmpRoot.AppendChild(tmpDevice);
            }
            return tempData.OuterXml;
        }

        internal string FormatToJSON()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FormatToJSON()");
            // Serializes the list of dictionaries as an indented JSON array, with one object per
            // device and its property names as keys.
            return JsonConvert.SerializeObject(GetFormattedPNPEntityListWithConnections(), Newtonsoft.Json.Formatting.Indented);
        }

        internal string FormatToCSV()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FormatToCSV()");
            StringBuilder tmpCSV = new StringBuilder();
            // An empty device list leaves the builder empty, so the result is an empty string with
            // no header line.
            foreach (IDictionary<string, string> tmpRow in GetFormattedPNPEntityListWithConnections())
            {
                // every row has the same properties: the first one gives the header row
                if (tmpCSV.Length == 0)
                {
                    tmpCSV.AppendLine(JoinCSVLine(tmpRow.Keys));
                }
                tmpCSV.AppendLine(JoinCSVLine(tmpRow.Values));
            }
            return tmpCSV.ToString();
        }

        private static string JoinCSVLine(IEnumerable<string> inComing)
        {
            List<string> tmpFields = new List<string>();
            foreach (string tmpField in inComing)
            {
                // Every field is quoted and its inner quotes are doubled, so the value 2" Hub
                // becomes "2"" Hub". A comma inside a value therefore stays within one field.
                tmpFields.Add("\"" + tmpField.Replace("\"", "\"\"") + "\"");
            }
            return string.Join(",", tmpFields);
        }

        internal string FormatToText()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FormatToText()");
            StringBuilder tmpText = new StringBuilder();
            foreach (IDictionary<string, string> tmpRow in GetFormattedPNPEntityListWithConnections())
            {
                foreach (KeyValuePair<string, string> tmpValue in tmpRow)
                {
                    // Each property becomes a "Key: Value" line, and the blank line after each
                    // device separates one device's block from the next.
                    tmpText.AppendLine(string.Format("{0}: {1}", tmpValue.Key, tmpValue.Value));
                }
                tmpText.AppendLine();
            }
            return tmpText.ToString();
        }

        internal IList<IDictionary<string, string>> GetFormattedPNPEntityListWithConnections()
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering GetFormattedPNPEntityListWithConnections()");
            // This asks the provider for dictionary rows that map property names to string values,
            // which is the shape all four formatters iterate.
            return tempCim.GetDictionaryDataFromTable(CIMData.CIMTables["WIN32_PNPENTITY"], "root\\CIMV2");

        }
    }
    /// <summary>
    /// The Enumerator for the type of collection method wanted
    /// </summary>
    public enum CollectionMethod
    {
        /// <summary>
        /// Explicit values tie each method to a fixed integer, so stored or cast numbers keep their
        /// meaning if members are reordered.
        /// </summary>
        CIM_WMI = 0,
        REGISTRY = 1,
        USBTREE = 2
    }
    /// <summary>
    /// The Enumerator for the type of file format of wanted report from the collection of found devices
    /// JSON = 0 | Formats the collection of devices into the JSON format
    /// TEXT = 1 | Formats the collection of devices into a plain formatted text format
    /// XML  = 2 | Formats the collection of devices into XML format
    /// CSV  = 3 | Formats the collection of devices into Comma Separated Variable format
    /// </summary>
    public enum ReportTypes
    {
        JSON = 0,
        TEXT = 1,
        XML = 2,
        CSV = 3,
    }
}
