namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// Splits a device instance path such as USB\VID_17EF&amp;PID_30A9\5&amp;2&amp;0&amp;2 into its parts
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// Gets the device id: the part of the path before its last \
        /// </summary>
        /// <param name="inComing">the full device instance path</param>
        /// <returns>the device id, or the whole path when it has no \</returns>
        public static string CollectOnlyDeviceID(string inComing)
        {
            int tmpIndex = inComing.LastIndexOf('\\');
            if (tmpIndex == -1)
            {
                return inComing;
            }
            return inComing.Substring(0, tmpIndex);
        }

        /// <summary>
        /// Gets the device instance id: the part of the path after its last \
        /// </summary>
        /// <param name="inComing">the full device instance path</param>
        /// <returns>the device instance id, or string.Empty when the path has no \</returns>
        public static string CollectDeviceInstanceID(string inComing)
        {
            int tmpIndex = inComing.LastIndexOf('\\');
            if (tmpIndex == -1)
            {
                return string.Empty;
            }
            return inComing.Substring(tmpIndex + 1);
        }
    }
}
