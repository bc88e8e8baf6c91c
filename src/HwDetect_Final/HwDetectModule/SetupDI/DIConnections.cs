using System.Collections.Generic;

using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.SetupDI
{
    /// <summary>
    /// Walks the Windows device tree
    /// </summary>
    public static class DIConnections
    {
        private static readonly ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.SetupDI.DIConnections", 0);

        /// <summary>
        /// Walks the device tree from its root, parents before their children
        /// </summary>
        /// <returns>every node below the root, linked to its parent and its children</returns>
        public static IList<DeviceNode> AllClassConnections()
        {
            LogOut.Dbg3(800000, "Entering AllClassConnections()", 0);
            IList<DeviceNode> returnValue = new List<DeviceNode>();
            uint rootDevInst;
            if (CfgMgr32.CM_Locate_DevNode(out rootDevInst, null, 0) == DeviceNode.CR_SUCCESS)
            {
                AddChildren(new DeviceNode(rootDevInst, null), returnValue);
            }
            return returnValue;
        }

        private static void AddChildren(DeviceNode inComingParent, IList<DeviceNode> inComingList)
        {
            uint tmpDevInst;
            int tmpResult = CfgMgr32.CM_Get_Child(out tmpDevInst, inComingParent.DevInst, 0);
            while (tmpResult == DeviceNode.CR_SUCCESS)
            {
                DeviceNode tmpNode = new DeviceNode(tmpDevInst, inComingParent);
                inComingParent.Children.Add(tmpNode);
                inComingList.Add(tmpNode);
                AddChildren(tmpNode, inComingList);
                tmpResult = CfgMgr32.CM_Get_Sibling(out tmpDevInst, tmpNode.DevInst, 0);
            }
        }
    }
}
