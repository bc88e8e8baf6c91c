using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// A list of devices that can be searched by their ids
    /// </summary>
    public interface IDeviceList : IList<IListDevice>
    {
        /// <summary>
        /// Finds the first device with this device instance id, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        int FindIndexByDeviceInstanceID(string inComingInstanceID);

        /// <summary>
        /// Finds the first device whose full path, device id \ device instance id, is this one, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        int FindFirstIndexByFullDeviceID(string inComingFullID);

        /// <summary>
        /// Finds the first device with this device id and device instance id, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        int FindFirstIndexByDeviceIDAndDeviceInstanceID(string inComingID, string inComingInstanceID);
    }

    /// <summary>
    /// A list of devices that can be searched by their ids
    /// </summary>
    public class DeviceList : List<IListDevice>, IDeviceList
    {
        /// <summary>
        /// Finds the first device with this device instance id, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        public int FindIndexByDeviceInstanceID(string inComingInstanceID)
        {
            int returnValue = -1;
            for (int count = 0; returnValue == -1 && count < Count; count++)
            {
                if (string.Equals(this[count].DeviceInstanceID, inComingInstanceID, StringComparison.OrdinalIgnoreCase))
                {
                    returnValue = count;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the first device whose full path, device id \ device instance id, is this one, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        public int FindFirstIndexByFullDeviceID(string inComingFullID)
        {
            return FindFirstIndexByDeviceIDAndDeviceInstanceID(Formatting.CollectOnlyDeviceID(inComingFullID), Formatting.CollectDeviceInstanceID(inComingFullID));
        }

        /// <summary>
        /// Finds the first device with this device id and device instance id, ignoring case
        /// </summary>
        /// <returns>its index, or -1</returns>
        public int FindFirstIndexByDeviceIDAndDeviceInstanceID(string inComingID, string inComingInstanceID)
        {
            int returnValue = -1;
            for (int count = 0; returnValue == -1 && count < Count; count++)
            {
                if (string.Equals(this[count].DeviceID, inComingID, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(this[count].DeviceInstanceID, inComingInstanceID, StringComparison.OrdinalIgnoreCase))
                {
                    returnValue = count;
                }
            }
            return returnValue;
        }
    }
}
