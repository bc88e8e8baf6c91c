using System;
using System.Collections.Generic;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.PCim;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// Whether a device came or went between two scans
    /// </summary>
    public enum ConnectionStatus
    {
        none = 0,
        added = 1,
        dropped = 2
    }

    /// <summary>
    /// The ids by which a device is found in a list
    /// </summary>
    public interface IListDevice
    {
        /// <summary>
        /// The device id, the part of the device instance path before its last \
        /// </summary>
        string DeviceID { get; set; }
        /// <summary>
        /// The device instance id, the part of the device instance path after its last \
        /// </summary>
        string DeviceInstanceID { get; set; }
    }

    /// <summary>
    /// A device with its tree, registry and WMI data
    /// </summary>
    public interface IDeviceItem : IListDevice
    {
        /// <summary>
        /// The unique id of the device, its full device instance path
        /// </summary>
        string DUID { get; set; }
        /// <summary>
        /// The name of the device
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// The description of the device
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// The guid of the device's class
        /// </summary>
        string ClassGUID { get; set; }
        /// <summary>
        /// Where the device is, as the bus tells it
        /// </summary>
        string LocationInfo { get; set; }
        /// <summary>
        /// The maker of the device
        /// </summary>
        string Manufacturer { get; set; }
        /// <summary>
        /// The service that drives the device
        /// </summary>
        string Service { get; set; }
        /// <summary>
        /// The type of the device: "Dock" for a dock, else its class
        /// </summary>
        string Type { get; set; }
        /// <summary>
        /// The status of the device
        /// </summary>
        string Status { get; set; }
        /// <summary>
        /// What is wrong with the device, if anything
        /// </summary>
        string ErrorDescription { get; set; }
        /// <summary>
        /// The device node handle
        /// </summary>
        uint DevInst { get; set; }
        /// <summary>
        /// The full ids of the devices the device hangs on, nearest first
        /// </summary>
        string[] ParentIDList { get; set; }
        /// <summary>
        /// The hardware ids of the device
        /// </summary>
        string[] HardwareIDs { get; set; }
        /// <summary>
        /// The compatible ids of the device
        /// </summary>
        string[] CompatibleIDs { get; set; }
        /// <summary>
        /// Whether the device came or went between two scans
        /// </summary>
        ConnectionStatus ConnectionStatus { get; set; }
        /// <summary>
        /// All other properties of the device
        /// </summary>
        ItemProperties DeviceProperties { get; set; }

        /// <summary>
        /// Makes the DUID from the device id and the device instance id
        /// </summary>
        void MakeDUID();

        /// <summary>
        /// Gets the value of one of the DeviceProperties: a string, a string array, or null when there is none
        /// </summary>
        object GetProperty(string inComingName);

        /// <summary>
        /// Merges the device's own Win32_PnPEntity data into it
        /// </summary>
        void GetDeviceProperties();

        /// <summary>
        /// Sets the type: "Dock" for a known dock code name, else the class of the device
        /// </summary>
        void SetInitialType(string inComingCodeName);

        /// <summary>
        /// Copies what the other device has, but its connections
        /// </summary>
        void OverwriteExcludingConnections(IDeviceItem inComing);
    }

    /// <summary>
    /// A device with its tree, registry and WMI data
    /// </summary>
    public class DeviceItem : IDeviceItem
    {
        private static readonly ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Devices.DeviceItem", 0);

        /// <summary>
        /// Makes an empty device
        /// </summary>
        public DeviceItem()
        {
            DeviceProperties = new ItemProperties();
            ParentIDList = new string[0];
        }

        /// <summary>
        /// Makes a device from one Win32_PnPEntity instance
        /// </summary>
        /// <param name="inComing">the properties of the instance</param>
        public DeviceItem(ItemProperties inComing) : this()
        {
            DeviceProperties = inComing;
            DeviceProperties.ClassName = inComing.GetValueByName("PNPClass");
            Name = inComing.GetValueByName("Name");
            DeviceID = Formatting.CollectOnlyDeviceID(inComing.GetValueByName("DeviceID"));
            DeviceInstanceID = Formatting.CollectDeviceInstanceID(inComing.GetValueByName("DeviceID"));
            MakeDUID();
            Description = inComing.GetValueByName("Description");
            ClassGUID = inComing.GetValueByName("ClassGuid");
            Manufacturer = inComing.GetValueByName("Manufacturer");
            Service = inComing.GetValueByName("Service");
            Status = inComing.GetValueByName("Status");
            ErrorDescription = inComing.GetValueByName("ErrorDescription");
            HardwareIDs = (string[])GetProperty("HardwareID[]");
            CompatibleIDs = (string[])GetProperty("CompatibleID[]");
        }

        /// <summary>
        /// Makes a copy of a device
        /// </summary>
        /// <param name="inComing">the device to copy</param>
        public DeviceItem(IDeviceItem inComing) : this()
        {
            DeviceProperties.AddRange(inComing.DeviceProperties);
            OverwriteExcludingConnections(inComing);
            DevInst = inComing.DevInst;
            ParentIDList = inComing.ParentIDList;
            ConnectionStatus = inComing.ConnectionStatus;
        }

        /// <summary>
        /// The device id, the part of the device instance path before its last \
        /// </summary>
        public string DeviceID { get; set; }
        /// <summary>
        /// The device instance id, the part of the device instance path after its last \
        /// </summary>
        public string DeviceInstanceID { get; set; }
        /// <summary>
        /// The unique id of the device, its full device instance path
        /// </summary>
        public string DUID { get; set; }
        /// <summary>
        /// The name of the device
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The description of the device
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The guid of the device's class
        /// </summary>
        public string ClassGUID { get; set; }
        /// <summary>
        /// Where the device is, as the bus tells it
        /// </summary>
        public string LocationInfo { get; set; }
        /// <summary>
        /// The maker of the device
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// The service that drives the device
        /// </summary>
        public string Service { get; set; }
        /// <summary>
        /// The type of the device: "Dock" for a dock, else its class
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// The status of the device
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// What is wrong with the device, if anything
        /// </summary>
        public string ErrorDescription { get; set; }
        /// <summary>
        /// The device node handle
        /// </summary>
        public uint DevInst { get; set; }
        /// <summary>
        /// The full ids of the devices the device hangs on, nearest first
        /// </summary>
        public string[] ParentIDList { get; set; }
        /// <summary>
        /// The hardware ids of the device
        /// </summary>
        public string[] HardwareIDs { get; set; }
        /// <summary>
        /// The compatible ids of the device
        /// </summary>
        public string[] CompatibleIDs { get; set; }
        /// <summary>
        /// Whether the device came or went between two scans
        /// </summary>
        public ConnectionStatus ConnectionStatus { get; set; }
        /// <summary>
        /// All other properties of the device
        /// </summary>
        public ItemProperties DeviceProperties { get; set; }

        /// <summary>
        /// Makes the DUID from the device id and the device instance id
        /// </summary>
        public void MakeDUID()
        {
            DUID = DeviceID + "\\" + DeviceInstanceID;
        }

        /// <summary>
        /// Gets the value of one of the DeviceProperties: a string, a string array, or null when there is none
        /// </summary>
        public object GetProperty(string inComingName)
        {
            PropertyItem tmpItem = DeviceProperties.GetItemByName(inComingName);
            if (tmpItem == null)
            {
                return null;
            }
            if (tmpItem.IsArray)
            {
                return tmpItem.ValueArray;
            }
            return tmpItem.Value;
        }

        /// <summary>
        /// Merges the device's own Win32_PnPEntity data, found by its DUID, into it
        /// </summary>
        public void GetDeviceProperties()
        {
            LogOut.Dbg3(800000, "Entering GetDeviceProperties()", 0);
            IList<ItemProperties> tmpRows = new CIMProvider().GetItemPropertiesListFromTable(CIMData.CIMTables["WIN32_PNPENTITY"], "root\\CIMV2");
            foreach (ItemProperties tmpRow in tmpRows)
            {
                if (string.Equals(tmpRow.GetValueByName("DeviceID"), DUID, StringComparison.OrdinalIgnoreCase))
                {
                    OverwriteExcludingConnections(new DeviceItem(tmpRow));
                }
            }
        }

        /// <summary>
        /// Sets the type: "Dock" for a known dock code name, else the class of the device
        /// </summary>
        /// <param name="inComingCodeName">the dock code name of the device, string.Empty for none</param>
        public void SetInitialType(string inComingCodeName)
        {
            LogOut.Dbg3(800000, "Entering SetInitialType()", 0);
            if (inComingCodeName != string.Empty)
            {
                Type = "Dock";
            }
            else
            {
                Type = DeviceProperties.ClassName;
            }
        }

        /// <summary>
        /// Copies every value the other device has (no null, empty or "NULL" one),
        /// but its connections: ParentID, ChildIDList, ParentIDList, DevInst and ConnectionStatus
        /// </summary>
        /// <param name="inComing">the device to copy from</param>
        public void OverwriteExcludingConnections(IDeviceItem inComing)
        {
            LogOut.Dbg3(800000, "Entering OverwriteExcludingConnections()", 0);
            DeviceID = PickValue(DeviceID, inComing.DeviceID);
            DeviceInstanceID = PickValue(DeviceInstanceID, inComing.DeviceInstanceID);
            DUID = PickValue(DUID, inComing.DUID);
            Name = PickValue(Name, inComing.Name);
            Description = PickValue(Description, inComing.Description);
            ClassGUID = PickValue(ClassGUID, inComing.ClassGUID);
            LocationInfo = PickValue(LocationInfo, inComing.LocationInfo);
            Manufacturer = PickValue(Manufacturer, inComing.Manufacturer);
            Service = PickValue(Service, inComing.Service);
            Type = PickValue(Type, inComing.Type);
            Status = PickValue(Status, inComing.Status);
            ErrorDescription = PickValue(ErrorDescription, inComing.ErrorDescription);
            if (inComing.HardwareIDs != null)
            {
                HardwareIDs = inComing.HardwareIDs;
            }
            if (inComing.CompatibleIDs != null)
            {
                CompatibleIDs = inComing.CompatibleIDs;
            }
            DeviceProperties.ClassName = PickValue(DeviceProperties.ClassName, inComing.DeviceProperties.ClassName);
            foreach (PropertyItem tmpItem in inComing.DeviceProperties)
            {
                if (tmpItem.Name != "ParentID" && tmpItem.Name != "ChildIDList" && HasValue(tmpItem.Value))
                {
                    DeviceProperties.SetPropertyValueByName(tmpItem.Name, tmpItem);
                }
            }
        }

        private static bool HasValue(string inComing)
        {
            return inComing != null && inComing != string.Empty && inComing != "NULL";
        }

        private static string PickValue(string current, string inComing)
        {
            if (HasValue(inComing))
            {
                return inComing;
            }
            return current;
        }
    }
}
