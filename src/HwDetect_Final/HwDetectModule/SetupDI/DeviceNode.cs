using System;
using System.Collections.Generic;
using System.Text;

namespace IXVEVO.Vision.HW.SetupDI
{
    /// <summary>
    /// One node of the Windows device tree, read through the Configuration Manager
    /// </summary>
    public class DeviceNode
    {
        internal const int CR_SUCCESS = 0;
        internal const int CM_DRP_DEVICEDESC = 1;
        internal const int CM_DRP_SERVICE = 5;
        internal const int CM_DRP_CLASS = 8;
        internal const int CM_DRP_CLASSGUID = 9;
        internal const int CM_DRP_DRIVER = 10;
        internal const int CM_DRP_MFG = 12;
        internal const int CM_DRP_FRIENDLYNAME = 13;
        internal const int CM_DRP_LOCATION_INFORMATION = 14;
        internal const int CM_DRP_PHYSICAL_DEVICE_OBJECT_NAME = 15;

        /// <summary>
        /// Reads a device node
        /// </summary>
        /// <param name="inComingDevInst">the device node handle</param>
        /// <param name="inComingParent">the node it hangs on, null for the root</param>
        public DeviceNode(uint inComingDevInst, DeviceNode inComingParent)
        {
            DevInst = inComingDevInst;
            ParentDevice = inComingParent;
            Children = new List<DeviceNode>();
            Class = ReadProperty(CM_DRP_CLASS);
            Guid tmpGuid;
            Guid.TryParse(ReadProperty(CM_DRP_CLASSGUID), out tmpGuid);
            ClassGuid = tmpGuid;
            Description = ReadProperty(CM_DRP_DEVICEDESC);
            Driver = ReadProperty(CM_DRP_DRIVER);
            FriendlyName = ReadProperty(CM_DRP_FRIENDLYNAME);
            LocationInfo = ReadProperty(CM_DRP_LOCATION_INFORMATION);
            Manufacturer = ReadProperty(CM_DRP_MFG);
            PhysicalDeviceObjectName = ReadProperty(CM_DRP_PHYSICAL_DEVICE_OBJECT_NAME);
            Service = ReadProperty(CM_DRP_SERVICE);
            List<string> tmpParents = new List<string>();
            for (DeviceNode tmpNode = inComingParent; tmpNode != null && tmpNode.ParentDevice != null; tmpNode = tmpNode.ParentDevice)
            {
                tmpParents.Add(tmpNode.GetDeviceID());
            }
            ParentList = tmpParents.ToArray();
        }

        /// <summary>
        /// The device node handle
        /// </summary>
        public uint DevInst { get; private set; }
        /// <summary>
        /// The node this one hangs on
        /// </summary>
        public DeviceNode ParentDevice { get; private set; }
        /// <summary>
        /// The nodes that hang on this one
        /// </summary>
        public IList<DeviceNode> Children { get; private set; }
        /// <summary>
        /// The device ids of the nodes this one hangs on, nearest first, the root left out
        /// </summary>
        public string[] ParentList { get; private set; }
        /// <summary>
        /// The setup class
        /// </summary>
        public string Class { get; private set; }
        /// <summary>
        /// The guid of the setup class
        /// </summary>
        public Guid ClassGuid { get; private set; }
        /// <summary>
        /// The device description
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// The driver key
        /// </summary>
        public string Driver { get; private set; }
        /// <summary>
        /// The friendly name
        /// </summary>
        public string FriendlyName { get; private set; }
        /// <summary>
        /// The location information
        /// </summary>
        public string LocationInfo { get; private set; }
        /// <summary>
        /// The manufacturer
        /// </summary>
        public string Manufacturer { get; private set; }
        /// <summary>
        /// The name of the physical device object
        /// </summary>
        public string PhysicalDeviceObjectName { get; private set; }
        /// <summary>
        /// The service
        /// </summary>
        public string Service { get; private set; }

        /// <summary>
        /// Gets the device instance path of the node
        /// </summary>
        /// <returns>the device instance path, string.Empty when it cannot be read</returns>
        public string GetDeviceID()
        {
            StringBuilder tmpBuffer = new StringBuilder(1024);
            if (CfgMgr32.CM_Get_Device_ID(DevInst, tmpBuffer, tmpBuffer.Capacity, 0) != CR_SUCCESS)
            {
                return string.Empty;
            }
            return tmpBuffer.ToString();
        }

        private string ReadProperty(int inComingProperty)
        {
            StringBuilder tmpBuffer = new StringBuilder(1024);
            int tmpLength = tmpBuffer.Capacity * 2;
            int tmpType;
            if (CfgMgr32.CM_Get_DevNode_Registry_Property(DevInst, inComingProperty, out tmpType, tmpBuffer, ref tmpLength, 0) != CR_SUCCESS)
            {
                return string.Empty;
            }
            return tmpBuffer.ToString();
        }
    }
}
