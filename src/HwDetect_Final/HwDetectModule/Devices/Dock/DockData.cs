using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW.Devices.Dock
{
    /// <summary>
    /// The docks that are known by their device id
    /// </summary>
    public static class DockData
    {
        private static readonly IDictionary<string, string> dockCodeNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "USB\\VID_17EF&PID_30A9", "ThinkPad Universal USB-C Dock" },
            { "USB\\VID_17EF&PID_310D", "ThinkPad Thunderbolt 5 Smart Dock" }
        };

        /// <summary>
        /// Gets the code name of a dock from its device id
        /// </summary>
        /// <param name="inComingDeviceID">the device id, without the device instance id</param>
        /// <returns>the code name, or string.Empty when the device is no known dock</returns>
        public static string GetDockCodeNameFromID(string inComingDeviceID)
        {
            string returnValue;
            if (!dockCodeNames.TryGetValue(inComingDeviceID, out returnValue))
            {
                returnValue = string.Empty;
            }
            return returnValue;
        }
    }
}
