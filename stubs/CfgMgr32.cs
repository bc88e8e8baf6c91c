// Stand-in for Windows' cfgmgr32.dll, for machines without Windows: the same five Configuration Manager calls,
// answering from the Win32_PnPEntity instances of the machine file (see System.Management.cs), read afresh at each call.
// Each instance is a device node: its Parent is the DeviceID of the node it hangs on (absent: the root), and its
// Driver, LocationInfo and PDOName are registry properties. Handle 1 is the root, handle n + 2 the n-th instance.
using System;
using System.Management;
using System.Text;

using Newtonsoft.Json.Linq;

namespace IXVEVO.Vision.HW.SetupDI
{
    /// <summary>
    /// The Configuration Manager calls, answered from the machine file
    /// </summary>
    internal static class CfgMgr32
    {
        private const int CR_INVALID_DEVNODE = 0x05;
        private const int CR_NO_SUCH_DEVNODE = 0x0D;
        private const int CR_BUFFER_SMALL = 0x1A;
        private const int CR_NO_SUCH_VALUE = 0x25;
        private const uint RootDevInst = 1;
        private const string RootDeviceID = "HTREE\\ROOT\\0";

        /// <summary>
        /// ulFlags is ignored in this stub, so every instance in the machine file is found. In
        /// cfgmgr32, the normal flag fails for a device that is not present unless
        /// CM_LOCATE_DEVNODE_PHANTOM is given.
        /// </summary>
        internal static int CM_Locate_DevNode(out uint pdnDevInst, string pDeviceID, int ulFlags)
        {
            pdnDevInst = RootDevInst;
            if (pDeviceID == null)
            {
                return DeviceNode.CR_SUCCESS;
            }
            JArray tmpNodes = Nodes();
            for (int count = 0; count < tmpNodes.Count; count++)
            {
                if (string.Equals(IDOf(tmpNodes, (uint)count + 2), pDeviceID, StringComparison.OrdinalIgnoreCase))
                {
                    pdnDevInst = (uint)count + 2;
                    return DeviceNode.CR_SUCCESS;
                }
            }
            return CR_NO_SUCH_DEVNODE;
        }

        internal static int CM_Get_Child(out uint pdnDevInst, uint dnDevInst, int ulFlags)
        {
            JArray tmpNodes = Nodes();
            pdnDevInst = 0;
            if (!IsHandle(tmpNodes, dnDevInst))
            {
                return CR_INVALID_DEVNODE;
            }
            return NextWithParent(tmpNodes, IDOf(tmpNodes, dnDevInst), 0, out pdnDevInst);
        }

        internal static int CM_Get_Sibling(out uint pdnDevInst, uint dnDevInst, int ulFlags)
        {
            JArray tmpNodes = Nodes();
            pdnDevInst = 0;
            if (!IsHandle(tmpNodes, dnDevInst))
            {
                return CR_INVALID_DEVNODE;
            }
            if (dnDevInst == RootDevInst)
            {
                return CR_NO_SUCH_DEVNODE;
            }
            return NextWithParent(tmpNodes, ParentOf(tmpNodes, dnDevInst), (int)dnDevInst - 1, out pdnDevInst);
        }

        internal static int CM_Get_Device_ID(uint dnDevInst, StringBuilder Buffer, int BufferLen, int ulFlags)
        {
            JArray tmpNodes = Nodes();
            if (!IsHandle(tmpNodes, dnDevInst))
            {
                return CR_INVALID_DEVNODE;
            }
            string tmpID = IDOf(tmpNodes, dnDevInst);
            if (tmpID.Length >= BufferLen)
            {
                return CR_BUFFER_SMALL;
            }
            Buffer.Clear().Append(tmpID);
            return DeviceNode.CR_SUCCESS;
        }

        internal static int CM_Get_DevNode_Registry_Property(uint dnDevInst, int ulProperty, out int pulRegDataType, StringBuilder Buffer, ref int pulLength, int ulFlags)
        {
            // REG_SZ
            pulRegDataType = 1;
            JArray tmpNodes = Nodes();
            if (!IsHandle(tmpNodes, dnDevInst))
            {
                return CR_INVALID_DEVNODE;
            }
            string tmpValue = null;
            if (dnDevInst != RootDevInst)
            {
                tmpValue = MachineFile.ValueOf((JObject)tmpNodes[(int)dnDevInst - 2], PropertyName(ulProperty)) as string;
            }
            if (tmpValue == null)
            {
                return CR_NO_SUCH_VALUE;
            }
            int tmpLength = (tmpValue.Length + 1) * 2;
            if (tmpLength > pulLength)
            {
                pulLength = tmpLength;
                return CR_BUFFER_SMALL;
            }
            pulLength = tmpLength;
            Buffer.Clear().Append(tmpValue);
            return DeviceNode.CR_SUCCESS;
        }

        private static JArray Nodes()
        {
            JArray returnValue = MachineFile.ReadClass("Win32_PnPEntity");
            if (returnValue == null)
            {
                returnValue = new JArray();
            }
            return returnValue;
        }

        private static bool IsHandle(JArray nodes, uint devInst)
        {
            return devInst >= RootDevInst && devInst <= nodes.Count + 1;
        }

        private static string IDOf(JArray nodes, uint devInst)
        {
            if (devInst == RootDevInst)
            {
                return RootDeviceID;
            }
            return (string)MachineFile.ValueOf((JObject)nodes[(int)devInst - 2], "DeviceID");
        }

        private static string ParentOf(JArray nodes, uint devInst)
        {
            string returnValue = (string)MachineFile.ValueOf((JObject)nodes[(int)devInst - 2], "Parent");
            if (returnValue == null)
            {
                returnValue = RootDeviceID;
            }
            return returnValue;
        }

        // finds the first node from index start on that hangs on the parent
        private static int NextWithParent(JArray nodes, string parentID, int start, out uint pdnDevInst)
        {
            for (int count = start; count < nodes.Count; count++)
            {
                if (string.Equals(ParentOf(nodes, (uint)count + 2), parentID, StringComparison.OrdinalIgnoreCase))
                {
                    pdnDevInst = (uint)count + 2;
                    return DeviceNode.CR_SUCCESS;
                }
            }
            pdnDevInst = 0;
            return CR_NO_SUCH_DEVNODE;
        }

        private static string PropertyName(int property)
        {
            switch (property)
            {
                case DeviceNode.CM_DRP_DEVICEDESC: return "Description";
                case DeviceNode.CM_DRP_SERVICE: return "Service";
                case DeviceNode.CM_DRP_CLASS: return "PNPClass";
                case DeviceNode.CM_DRP_CLASSGUID: return "ClassGuid";
                case DeviceNode.CM_DRP_DRIVER: return "Driver";
                case DeviceNode.CM_DRP_MFG: return "Manufacturer";
                case DeviceNode.CM_DRP_FRIENDLYNAME: return "Name";
                case DeviceNode.CM_DRP_LOCATION_INFORMATION: return "LocationInfo";
                case DeviceNode.CM_DRP_PHYSICAL_DEVICE_OBJECT_NAME: return "PDOName";
                default: return string.Empty;
            }
        }
    }
}
