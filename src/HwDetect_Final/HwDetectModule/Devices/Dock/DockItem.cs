namespace IXVEVO.Vision.HW.Devices.Dock
{
    /// <summary>
    /// A dock: a device with the devices that hang on it
    /// </summary>
    public interface IDockItem : IDeviceItem
    {
        /// <summary>
        /// The DUIDs of the devices on the dock
        /// </summary>
        string[] SubDeviceIdCollection { get; set; }
    }

    /// <summary>
    /// A dock: a device with the devices that hang on it
    /// </summary>
    public class DockItem : DeviceItem, IDockItem
    {
        /// <summary>
        /// Makes a dock from a device; its sub-devices are the device's children
        /// </summary>
        /// <param name="inComing">the device that is a dock</param>
        public DockItem(DeviceItem inComing) : base(inComing)
        {
            SubDeviceIdCollection = new string[0];
            if (GetProperty("ChildIDList") != null)
            {
                SubDeviceIdCollection = (string[])GetProperty("ChildIDList");
            }
        }

        /// <summary>
        /// The DUIDs of the devices on the dock
        /// </summary>
        public string[] SubDeviceIdCollection { get; set; }
    }
}
