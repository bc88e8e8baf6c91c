/*
 * Declares the cfgmgr32.dll calls that DIConnections and DeviceNode use to walk the device tree
 * and read each node's path and registry strings; callers treat any result other than CR_SUCCESS,
 * which is 0, as failure.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.Vision.HW.SetupDI
{
    /// <summary>
    /// The Configuration Manager calls of cfgmgr32.dll that walk the device tree and read a device node's registry properties
    /// </summary>
    internal static class CfgMgr32
    {
        /// <summary>
        /// A null pDeviceID gives the root node of the device tree.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CM_Locate_DevNode(out uint pdnDevInst, string pDeviceID, int ulFlags);

        [DllImport("cfgmgr32.dll")]
        internal static extern int CM_Get_Child(out uint pdnDevInst, uint dnDevInst, int ulFlags);

        [DllImport("cfgmgr32.dll")]
        internal static extern int CM_Get_Sibling(out uint pdnDevInst, uint dnDevInst, int ulFlags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CM_Get_Device_ID(uint dnDevInst, StringBuilder Buffer, int BufferLen, int ulFlags);

        /// <summary>
        /// pulLength is in bytes, so ReadProperty passes twice the buffer's character capacity.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CM_Get_DevNode_Registry_Property(uint dnDevInst, int ulProperty, out int pulRegDataType, StringBuilder Buffer, ref int pulLength, int ulFlags);
    }
}
