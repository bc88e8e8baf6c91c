using System;

using IXVEVO.Vision.HW.Detect;
using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.HW.Detect.Example
{
    /// <summary>
    /// Scans the machine, types its devices and prints each one with its USB address path
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            DetectionProvider provider = new DetectionProvider();
            IDeviceList devices = provider.ScanDevicesAndAssignTypes();
            foreach (IListDevice tmpDevice in devices)
            {
                IDeviceItem tmpItem = (IDeviceItem)tmpDevice;
                Console.WriteLine("{0,-7} {1,-40} {2}  [{3}]", tmpItem.Type, tmpItem.Name, tmpItem.DUID, provider.GetUSBAddressPath(tmpItem, devices));
            }
        }
    }
}
