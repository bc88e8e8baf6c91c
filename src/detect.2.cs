using System.Collections.Generic;
using System.Management;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Utils.Logging;


namespace IXVEVO.Vision.HW.Detect

{
    /// <summary>
    /// Provides an interface for scanning, detecting, and or reporting HW based upon the Device Manager Data or the USB Hub Tree
    /// </summary>
    public interface IDetectionProvider
    {
        /// <summary>
        /// Gets or sets a reference to a LogItem object that will be the detector object's most recent result.
        /// </summary>
        LogItem ResultItem { get; set; }
        /// <summary>
        /// Gets or sets a reference for the Log Event Sender.
        /// </summary>
        LoggerEventSvc EventSender { get; set; }
       
        /// <summary>
        /// Fills a list of USB Hubs 
        /// </summary>
        /// <param name="inComingTable">The string of the name of the CIMandMethod table or object to search</param>
        /// <returns> returns a List of Objects that fit what was asked for</returns>
        IList<ManagementObject> FillSubTableListByTable (string inComingTable);


        /// <summary>
        /// Takes what is in the SearchList and uses it to get child of all the USB Hubs and then connect everything into a tree of devices
        /// </summary>
        /// <param name="percentageOffset">A percentage offset to aid in how fast the event handler is sent info. Per 1 precent change </param>
        /// <param name="updateRange">The total range of the info being sent to the event handler</param>
        /// <returns>Returns a IDeviceList IE the list of devices that were processed and made into a tree</returns>
        IDeviceList MakeConnectionTree(double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Very simular to MakeConnectionTree
        /// </summary>
        /// <param name="listToCompare">The current device connection tree, in spec mode this should be the system settings.</param>
        /// <param name="percentageOffset">A percentage offset to aid in how fast the event handler is sent info. Per 1 precent change </param>
        /// <param name="updateRange">The total range of the info being sent to the event handler</param>
        /// <returns>IE the list of devices that were processed and made into a tree.</returns>
        IDeviceList CheckForDroppedAddedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Used to check the machine for redundency or when a device may be added or removed can be used with SettingsSpecification to determin a spec mode violation or just a config change to the system.
        /// </summary>
        /// <param name="listToCompare">>The current device connection tree, in spec mode this should be the system settings.</param>
        /// <param name="percentageOffset">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event.</param>
        /// <param name="updateRange">This number is how wide of a range for sending progress info for the event</param>
        /// <returns>returns a IDeviceList IE the list of devices that were not on the comparison list.</returns>
        IDeviceList CheckForAddedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Used to check the machine for redundency or when a device may needing to be dropped in the system config 
        /// </summary>
        /// <param name="listToCompare">>The current device connection tree, in spec mode this should be the system settings.</param>
        /// <param name="percentageOffset">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event.</param>
        /// <param name="updateRange">This number is how wide of a range for sending progress info for the event</param>
        /// <returns>returns a IDeviceList IE the list of devices that were not on the first list.</returns>
        IDeviceList CheckForDroppedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Checks for a speifc device in a list.  This should only be used for quick imediate check, there is no event sender.
        /// </summary>
        /// <param name="deviceTocheckFor">Takes in the value for the device you want to check for.IE: Vid_Pid/Serial Number.</param>
        /// <param name="listToCompare">The current device connection tree, in spec mode this should be the system settings.</param>
        /// <param name="percentageOffset">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event. Currently not used because is is only used for a quick check at a single "DEVICE"</param>
        /// <param name="updateRange">This number is how wide of a range for sending progress info for the event Currently not used because is is only used for a quick check at a single "DEVICE"</param>
        /// <returns> returns a bool to see if the device was found</returns>
        bool CheckForSpecificDevice(IDeviceItem deviceTocheckFor, IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Loops through the Collection found from the GetCIMCollectionFromPNPEntity and goes matches with the serial numbers.
        /// </summary>
        /// <param name="inComingItem">The single device to look for.</param>
        /// <param name="inComingList">The List to look though for the matching serial numbers</param>
        /// <returns>The USB address path of the device.</returns>
        string GetUSBAddressPath(IDeviceItem inComingItem, IDeviceList inComingList);

        /// <summary>
        /// Queries the Device Manager tables and uses all the data clean it up, and return its it as an IDEviceList.
        /// </summary>
        /// <returns>Returns a IDeviceList</returns>
        IDeviceList GetCIMCollectionFromPNPEntity();

        /// <summary>
        /// Updates a single device
        /// </summary>
        /// <param name="inComing">The Item to be updated</param>
        /// <returns>A single updated item</returns>
        IDeviceItem UpdateCIMDataFromPNPEntity(IDeviceItem inComing);
        /// <summary>
        /// Updates and IDeviceList in the private variable of CIMCollecion in the Detector Object
        /// </summary>
        /// <param name="inComing">IDeviceList that you want to update.</param>
        /// <returns>The the updated collection</returns>
        IDeviceList UpdateCIMDataFromPNPEntity(IDeviceList inComing);

        /// <summary>
        /// Runs the passed in command then passes the converted data back in the  LogItem
        /// </summary>
        /// <param name="commandName"> Operators are FillSubTableListByTable, GetCIMCollectionFromPNPEntity, MakeConnectionTree, ScanSingleDevice</param>
        /// <param name="inComingData">The data the command works on, no conversions are done on the data</param>
        /// <returns> A LogItem that is the return status of the Run Action, if the action has data, it comes back in the properity bag.  </returns>
        LogItem RunAction(string commandName, object inComingData);



        /// <summary>
        /// Entry point for the Device Detector.  From here the device list will be prepared and  returned
        /// </summary>
        /// <param name="percentageOffset">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event.</param>
        /// <param name="updateRange">This number is how wide of a range for sending progress info for the event</param>
        /// <returns>A ready to use list of devices</returns>
        IDeviceList ScanDevicesAndAssignTypes(double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Returns a list of devices based on the cimDataList provided.
        /// </summary>
        /// <param name="percentageOffset">Used in to send back worker response on progress.</param>
        /// <param name="updateRange">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event.</param>
        /// <returns>Returns a list of devices based on the cimDataList provided</returns>
        IDeviceList InitialScan(double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Goes though each item of the list and assigns what type of device per HP_TYPES
        /// </summary>
        /// <param name="inComing">Takes in a list a returns the list with types assigned</param>
        /// <param name="percentageOffset">Takes the SEARCHLIST range and devides it by 0.001 to find the next point to send an event.</param>
        /// <param name="updateRange">This number is how wide of a range for sending progress info for the event</param>
        /// <returns>Returns the list with types assigned</returns>
        IDeviceList AssignDeviceType(IDeviceList inComing, double percentageOffset = 0.001, double updateRange = 100);

        /// <summary>
        /// Quickly makes tempList, adds all just the single device then scans that device.
        /// Main use case, when USB device is plug in it receives a device instance id.
        /// Quickly make a scan and connection tree using just that device and the USB Hubs
        /// </summary>
        /// <param name="DeviceInstanceID">This is a USB port device instance Id string.  This is not the serial number this is what shows in the device manager as a unique instance.  Windows automatically makes this it's the physical port "address"</param>
        void  ScanSingleDevice(string DeviceInstanceID);

        /// <summary>
        /// Gets or sets the list of devices to search.
        /// </summary>
        IDeviceList SearchList { get; set; }

    }
}
