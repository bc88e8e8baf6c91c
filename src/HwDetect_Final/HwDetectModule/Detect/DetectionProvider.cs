using System;
using System.Collections;
using System.Collections.Generic;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.HW.PCim;

namespace IXVEVO.Vision.HW.Detect
{
    /// <summary>
    /// Front end for detection. It builds device lists from SetupDI and WMI, assigns types,
    /// compares scans and forwards log events to EventSender.
    /// </summary>
    public class DetectionProvider : IDetectionProvider
    {
        
        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Detect.DetectionProvider", RtnCDetect.Code);
        private LoggerEventSvc eventSender;

        /// <summary>
        /// Set by GetCIMCollectionFromPNPEntity and MakeConnectionTree. Until either has run,
        /// ReportDeviceList returns an empty string.
        /// </summary>
        private bool listCollected;
        #region Range parameters

        private CollectionMethod currentCollectionMethod;
        // the percentage update holder
        private double currentPercentageHolder;

        /// <summary>
        /// Holds half the range last given to MakeConnectionTree. The CheckFor methods reuse it for
        /// their SetupDI scan, so they get 100 if MakeConnectionTree never ran.
        /// </summary>
        private double updateRangeHolder = 100;

        #endregion

        /// <summary>
        /// the last result produced by this provider
        /// </summary>
        public LogItem ResultItem { get; set; }

        #region Event receivers

        private void OnResult(object sender, LoggerEventArgs e)
        {

            eventSender.OnResult(new LoggerEventArgs(e.ResultItem));
        }
        private void OnNotify(object sender, LoggerEventArgs e)
        {
            eventSender.OnNotify(new LoggerEventArgs(e.ResultItem));
        }
        private void OnError(object sender, LoggerEventArgs e)
        {
            eventSender.OnError(new LoggerEventArgs(e.ResultItem));
        }
        private void OnWarning(object sender, LoggerEventArgs e)
        {
            eventSender.OnWarning(new LoggerEventArgs(e.ResultItem));
        }
        private void OnPercentageUpdate(object sender, LoggerEventArgs e)
        {
            // Copies the incoming percentage into ResultItem before re-raising, so ResultItem
            // follows the latest progress.
            ResultItem.PercentComplete = e.ResultItem.PercentComplete;
            eventSender.OnPercentageUpdate(new LoggerEventArgs(e.ResultItem));
        }
        #endregion
    
        /// <summary>
        /// a default constructor
        /// </summary>
        public DetectionProvider()
        {
           // Shares the logger's sender, so events raised through LogOut and through this provider
           // reach the same listeners.
           eventSender = LogOut.EventSender;
            ResultItem = new LogItem();
            searchList = null;
        }


        /// <summary>
        /// The outside world will use this EventSender to recieve notification that a result has come in.
        /// </summary>
        public LoggerEventSvc EventSender
        {
            get
            {
                return eventSender;
            }
            set
            {
                // this is how we make sure that every plase we need the event sender will have it.
                eventSender = value;
                // LogOut must follow too. Each DetectionSetupDI created later copies
                // LogOut.EventSender, so skipping this would route scan events to the old sender.
                LogOut.EventSender = value;
            }
        }

        /// <summary>
        /// list used to scan other lists
        /// </summary>
        private IDeviceList searchList;
        /// <summary>
        /// SearchList is used to only scan for specific devices to reduce processing time and any un-intededed side effects produced
        /// by doing a full scan.
        /// </summary>
        public IDeviceList SearchList
        {
            get { return searchList; }
            set { searchList = value; }
        }




        #region Reporting
        /// <summary>
        /// This is meant to generate a report from the internal Device List.
        /// </summary>
        /// <param name="inComingFormatType">enum of opttional type of report</param>
        /// <returns>report as string</returns>
        public string ReportDeviceList(ReportTypes inComingFormatType)
        {
            LogOut.Dbg3(1, "ReportDeviceList", 0);
            string retVal = string.Empty;
            if (listCollected)
            {
                // CIM_WMI and any method not listed fall through to the device manager report.
                // USBTREE always yields an empty string.
                switch(currentCollectionMethod)
                {
                    case CollectionMethod.REGISTRY:
                    retVal = ReportAllFromRegistry(inComingFormatType);
                    break;

                    case CollectionMethod.USBTREE:
                    retVal = ReportAllFromUSB(inComingFormatType);
                    break;

                    case CollectionMethod.CIM_WMI:
                    default:
                    retVal = ReportAllFromDeviceManger(inComingFormatType);
                    break;
                }
            }
            return retVal;
        }

        #endregion
        #region CIM Collection
        /// <summary>
        /// returns a managementObject list
        /// </summary>
        /// <returns></returns>

        public IList<System.Management.ManagementObject> FillSubTableListByTable(string inComingTable)
        {
            // Each call builds a new DetectionWMI, so nothing is kept between tables.
            LogOut.Dbg3(2, "Entering FillSubTableListByTable()", 0);
            DetectionWMI subFoundTable = new DetectionWMI();

            return subFoundTable.DiscoverFromDeviceManagerTable(inComingTable);
        }

        #endregion

        /// <summary>
        /// This generates an IDeviceList from the WIN32_NPNENTITY
        /// </summary>
        /// <returns></returns>
        public IDeviceList GetCIMCollectionFromPNPEntity()
        {
            LogOut.Dbg3(3, "Entering GetCIMCollectionFromPNPEntity()", 0);
            IDeviceList returnValue = new DeviceList();
            IDeviceItem tempDeviceItem;
            IList<ItemProperties> pnpEntityItemPropertiesList = GetWin32PnpEntityList();
            // Marked before the loop, so ReportDeviceList is enabled even when the WMI table is
            // empty.
            listCollected = true;
            foreach(ItemProperties tmpItemProperties in pnpEntityItemPropertiesList)
            {
                tempDeviceItem = new DeviceItem(tmpItemProperties);
                returnValue.Add(tempDeviceItem);

                // we looped the findings now we need to add them to the out going list
                ResultItem = LogOut.Normal(1, string.Format("Adding device: {0}", tempDeviceItem.Name) ,0);
                LogOut.EventSender.OnNotify(new LoggerEventArgs(ResultItem));
                
            }


            return returnValue;

        }

        /// <summary>
        /// Merge or fill in the signal device item from a WIN32_PNP Entity
        /// </summary>
        /// <param name="inComing"></param>
        /// <returns></returns>
        public IDeviceItem UpdateCIMDataFromPNPEntity(IDeviceItem inComing)
        {
            LogOut.Dbg3(4, "Entering UpdateCIMDataFromPNPEntity()", 0);
            // The same instance that came in is returned, after GetDeviceProperties has run on it.
            inComing.GetDeviceProperties();


            return inComing;
        }

            /// <summary>
            /// This will take a DeviceLish and merge in the accumative infornation that PNP has.
            /// </summary>
            /// <param name="inComing">list to be filled with cim data</param>
            /// <returns>a iDeviceList with the filled in cim data</returns>
            public IDeviceList UpdateCIMDataFromPNPEntity(IDeviceList inComing)
        {
            LogOut.Dbg3(5, "Entering UpdateCIMDataFromPNPEntity()", 0);
            // 1 collect WIN32_PNPENTITY TABLE from cim status
            IList<ItemProperties> ItemPropertiesList = GetWin32PnpEntityList();
            int foundIndex = -1;
            string instanceID = string.Empty;

            // For every found item in the table WIN32_PNPENTITY

            foreach (ItemProperties tmpItemProperties in ItemPropertiesList)
            {

                // 2 Collect the matching DeviceInstanceID from the item
                instanceID = Formatting.CollectDeviceInstanceID(tmpItemProperties.GetValueByName("DeviceID"));
                // Entries with no instance ID, or whose instance ID is not in inComing, are
                // ignored. This method updates entries and never adds any.
                if (instanceID != string.Empty)
                {
                    // 3 Find that item in the inComing list
                    foundIndex = inComing.FindIndexByDeviceInstanceID(instanceID);
                    if (foundIndex != -1)
                    {
                        ((IDeviceItem)inComing[foundIndex]).CompatibleIDs = tmpItemProperties.GetItemByName("CompatibleID[]").ValueArray;

                        ((IDeviceItem)inComing[foundIndex]).DeviceProperties.SetPropertyValueByName("ConfigManagerErrorCode", tmpItemProperties.GetItemByName("ConfigManagerErrorCode"));
                        ((IDeviceItem)inComing[foundIndex]).HardwareIDs = tmpItemProperties.GetItemByName("HardwareID[]").ValueArray;

                        ((IDeviceItem)inComing[foundIndex]).DeviceProperties.SetPropertyValueByName("Present", tmpItemProperties.GetItemByName("Present"));
                        ((IDeviceItem)inComing[foundIndex]).Status = tmpItemProperties.GetItemByName("Status").Value;
                        string errDesc = tmpItemProperties.GetItemByName("ErrorDescription").Value;
                        // A WMI value of "NULL" or empty keeps the item's existing
                        // ErrorDescription instead of clearing it.
                        if(errDesc != "NULL" && errDesc != string.Empty)
                        {
                            ((IDeviceItem)inComing[foundIndex]).ErrorDescription = errDesc;
                        }
                        
                    }
                }

            }


            return inComing;
        }

        private IList<ItemProperties> GetWin32PnpEntityList()
        {
            
            // A fresh query on every call against WIN32_PNPENTITY in the root\CIMV2 namespace;
            // nothing is cached.
            return new CIMProvider().GetItemPropertiesListFromTable(CIMData.CIMTables["WIN32_PNPENTITY"], "root\\CIMV2");

        }


        /// <summary>
        /// end the sequence of events and make sure that all the events are updated
        /// </summary>
        /// <param name="updateRange">specifies the start of the range</param>
        internal void EndProgress(double updateRange)
        {
            // Only a full-range run (100) closes progress. It reports 100% and then sets
            // PercentComplete to 0 so the next run starts from zero. Sub-ranges leave the
            // percentage for the caller's next step.
            if (updateRange == 100)
            {
                ResultItem = LogOut.SetUpdatePercentage(100, 100, 100, 0);
                ResultItem.PercentComplete = 0;
            }
        }




        #region high level control functions





        /// <summary>
        /// Will find all device on a pc and return a IDeviceList
        /// </summary>
        /// <param name="percentageOffset">the starting percentage this logging module operates </param>
        /// <param name="updateRange">range of update for set update percentage</param>
        /// <returns>IDeviceList found on the system base on the Module's Type</returns>
        public IDeviceList ScanDevicesAndAssignTypes(double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(6, "Entering ScanDevicesAndAssignTypes()", 0);
            // The range is split in halves. With 100, InitialScan gets 50, which
            // MakeConnectionTree halves again: 25 for SetupDI and 25 for the WMI merge. Type
            // assignment then covers the other 50.
            IDeviceList returnValue = InitialScan(percentageOffset, updateRange / 2);
            // Count 50 of total 100 over range 100 from offset 0 marks the halfway point before
            // typing starts.
            ResultItem = LogOut.SetUpdatePercentage(updateRange / 2, 100, 100, 0);
            ResultItem = LogOut.Notify(2, "Initial Scan complete.", ResultItem.PercentComplete);
            returnValue = AssignDeviceType(returnValue, ResultItem.PercentComplete, updateRange / 2);
            ResultItem = LogOut.SetUpdatePercentage(updateRange, 100, 100, 0);
            ResultItem = LogOut.Notify(3, "Assign device type complete.", ResultItem.PercentComplete);
            // Only this call with the full 100 resets progress. The inner calls got 50, so their
            // EndProgress left the percentage running.
            EndProgress(updateRange);
            return returnValue;
        }

        /// <summary>
        /// this performs a deviceList population
        /// </summary>
        /// <param name="percentageOffset">the starting percentage this logging module operates </param>
        /// <param name="updateRange">range of update for set update percentage</param>
        /// <returns>The first level scan (before typing) that returns a LIst</returns>
        public IDeviceList InitialScan(double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(7, "Entering InitialScan()", 0);
          return MakeConnectionTree(percentageOffset, updateRange);
        }

        /// <summary>
        /// This will use device id to help build a specific device is and use it to assign the initial type.
        /// </summary>
        /// <param name="inComing"></param>
        /// <param name="percentageOffset">the starting percentage this logging module operates </param>
        /// <param name="updateRange">range of update for set update percentage</param>
        /// <returns></returns>
        public IDeviceList AssignDeviceType(IDeviceList inComing, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(8, "Entered AssignDeviceType()", 0);
            int count = 0;
            ResultItem = LogOut.SetUpdatePercentage(percentageOffset, 100, 100, 0);
            // Indexed loop because entries can be replaced in the list while iterating.
            while (count < inComing.Count)
            {
                // Uses count before the item is processed, so the first step reports 0 of N and
                // the last N-1 of N.
                ResultItem = LogOut.SetUpdatePercentage(count, inComing.Count, updateRange, percentageOffset);
                ((IDeviceItem)inComing[count]).SetInitialType(DockData.GetDockCodeNameFromID(inComing[count].DeviceID));

                if (((IDeviceItem)inComing[count]).Type == "Dock")
                {
                    // The entry must be a DeviceItem for this cast. Replacing it with a DockItem
                    // lets later code treat a "Dock" as an IDockItem, as CheckForSpecificDevice
                    // does.
                    inComing[count] = new DockItem((DeviceItem)inComing[count]);
                }
                ResultItem = LogOut.Notify(4, string.Format("Assigned type:{0}, to device:{1}", ((IDeviceItem)inComing[count]).Type, inComing[count].DeviceID), ResultItem.PercentComplete);


                count++;
            }

            EndProgress(updateRange);
            return inComing;
        }


        #endregion


        /// <summary>
        /// Use Device Manager DI and IP helper software to form communication
        /// devices and the paths to them.
        /// </summary>
        /// <returns>the collected device list</returns>
        public IDeviceList MakeConnectionTree(double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(9, "Entering MakeConnectionTree()", 0);
            // The SetupDI pass and the WMI merge each get half of updateRange. For example, 50
            // gives 25 each, and the merge starts where SetupDI's percentage ended.
            currentPercentageHolder = percentageOffset;
            updateRangeHolder = updateRange / 2;
            
            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;
            ResultItem = LogOut.Normal(2, "MakeConnectionTree in SetupDI", currentPercentageHolder);
            
            // Make the list
            IDeviceList returnValue = setupDI.MakeConnectionTree(currentPercentageHolder, updateRangeHolder);

            // insert any extra information
            currentPercentageHolder = setupDI.ResultItem.PercentComplete;
            returnValue = MergeCIMToDeviceList(returnValue, currentPercentageHolder, updateRangeHolder);
            // Marked only after the merge has finished.
            listCollected = true;
            // set outgoing result item to complete (0% new start) because setupDI's last event sender is from the last event
            EndProgress(updateRange);
            return returnValue;
        }

        /// <summary>
        /// Looks for devices that were dropped from or added to a previously generated list
        /// </summary>
        /// <param name="listToCompare">original list previously generated</param>
        /// <param name="percentageOffset">the starting percentage this logging module operates </param>
        /// <param name="updateRange">range of update for set update percentage</param>
        /// <returns>an IDeviceList of dropped and added devices</returns>
        public IDeviceList CheckForDroppedAddedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            // The SetupDI scan here uses updateRangeHolder, not updateRange.
            // CheckForDroppedDevices and CheckForAddedDevices each run their own fresh scan as
            // well.
            LogOut.Dbg3(18, "Entering CheckForDroppedAddedDevices()", 0);
            currentPercentageHolder = percentageOffset;
          
            
            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;
            ResultItem = LogOut.Normal(4, "MakeConnectionTree in SetupDI", currentPercentageHolder);

            // Make the list
            IDeviceList freshList = setupDI.MakeConnectionTree(currentPercentageHolder, updateRangeHolder);
            IDeviceList droppedList = CheckForDroppedDevices(listToCompare, currentPercentageHolder, updateRange);
           
            IDeviceList addedList = CheckForAddedDevices(listToCompare, currentPercentageHolder, updateRange);

            // Added devices are appended after the dropped ones, in reverse of their order in
            // addedList.
            int count = addedList.Count;
            while(count >0)
            {
                count--;
                droppedList.Add(addedList[count]);
            }

            currentPercentageHolder = setupDI.ResultItem.PercentComplete;
            EndProgress(updateRange);
            // One list holds both kinds; ConnectionStatus tells dropped entries from added ones.
            return droppedList;

        }

        /// <summary>
        /// Returns new DeviceItems built from the listToCompare entries that a fresh scan lacks,
        /// marked dropped. listToCompare itself is not changed.
        /// </summary>
        public IDeviceList CheckForDroppedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(18, "Entering CheckForDroppedAddedDevices()", 0);
            currentPercentageHolder = percentageOffset;
            IDeviceList returnValue = new DeviceList();

            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;
            ResultItem = LogOut.Normal(4, "MakeConnectionTree in SetupDI", currentPercentageHolder);

            // Make the list
            IDeviceList freshList = setupDI.MakeConnectionTree(currentPercentageHolder, updateRangeHolder);
            bool foundError = false;
            int freshListCount = 0;
            foreach (IListDevice errDevice in listToCompare)
            {
                freshListCount = freshList.Count;
                // error devices are collected individually
                foundError = false;
           
                while (!foundError && freshListCount > 0)
                {
                    freshListCount--;

                    // A match needs both DeviceID and DeviceInstanceID equal. An empty DeviceID or
                    // "No Device Detected" counts as found, so such entries are never reported.
                    if ((errDevice.DeviceID == freshList[freshListCount].DeviceID && errDevice.DeviceInstanceID == freshList[freshListCount].DeviceInstanceID) ||
                        (errDevice.DeviceID == "No Device Detected" || errDevice.DeviceID == string.Empty))
                    {
                        foundError = true;

                    }
                }

                if (!foundError)
                {
                    // Each listToCompare entry must be an IDeviceItem for this cast.
                    returnValue.Add(new DeviceItem((IDeviceItem)errDevice) { ConnectionStatus = ConnectionStatus.dropped });
                }


            }
            currentPercentageHolder = setupDI.ResultItem.PercentComplete;
            EndProgress(updateRange);
            return returnValue;
        }

        /// <summary>
        /// Mirror of CheckForDroppedDevices. Fresh entries with no match in listToCompare come back
        /// marked added, under the same placeholder rule.
        /// </summary>
        public IDeviceList CheckForAddedDevices(IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(18, "Entering CheckForAddedDevices()", 0);
            currentPercentageHolder = percentageOffset;
            IDeviceList returnValue = new DeviceList();

            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;
            ResultItem = LogOut.Normal(4, "MakeConnectionTree in SetupDI", currentPercentageHolder);

            // Make the list
            IDeviceList freshList = setupDI.MakeConnectionTree(currentPercentageHolder, updateRangeHolder);
            bool foundError = false;
            int arrayLength = 0;
            foreach (IListDevice errDevice in freshList)
            {
                // error devices are collected individually
                foundError = false;
                arrayLength = listToCompare.Count;
                while (!foundError && arrayLength > 0)
                {
                    arrayLength--;

                    if ((errDevice.DeviceID == listToCompare[arrayLength].DeviceID && errDevice.DeviceInstanceID == listToCompare[arrayLength].DeviceInstanceID) ||
                        (errDevice.DeviceID == "No Device Detected" || errDevice.DeviceID == string.Empty))
                    {
                        foundError = true;

                    }
                }

                if (!foundError)
                {
                    returnValue.Add(new DeviceItem((IDeviceItem)errDevice) { ConnectionStatus = ConnectionStatus.added });
                }
            }
            currentPercentageHolder = setupDI.ResultItem.PercentComplete;

            EndProgress(updateRange);
            return returnValue;
        }


        /// <summary>
        /// performs a deep scan to check that the device is present in a fresh scan,
        /// and for docks that their sub devices are detected
        /// </summary>
        /// <param name="deviceTocheckFor">Device object we are looking for in the connection path.</param>
        /// <param name="listToCompare">List that needs to be checked or compared to.</param>
        /// <returns>true if device is found in list to compare</returns>
        public bool CheckForSpecificDevice(IDeviceItem deviceTocheckFor, IDeviceList listToCompare, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            
            LogOut.Dbg3(0, "Entering CheckForSpecificDevice()", 0);
            currentPercentageHolder = percentageOffset;
            // device is in list
            bool returnValue = false;
            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;
            ResultItem = LogOut.Normal(0, "MakeConnectionTree in SetupDI", currentPercentageHolder);

            // Make the list
            IDeviceList freshList = setupDI.MakeConnectionTree(currentPercentageHolder, updateRangeHolder);
            // Stops at the first fresh entry whose DUID matches. For a non-dock that alone means
            // success.
            for (int freshIndex = 0; !returnValue && freshIndex < freshList.Count; freshIndex++)
            {
                if( ((IDeviceItem)freshList[freshIndex]).DUID == deviceTocheckFor.DUID)
                {
                    // Type is read from the device passed in, not from the fresh entry. A "Dock"
                    // must be an IDockItem here, as AssignDeviceType makes it, or the cast throws
                    // InvalidCastException.
                    if(deviceTocheckFor.Type == "Dock")
                    {
                        returnValue = AreDockSubSystemsDetected(freshList, (IDockItem)deviceTocheckFor, listToCompare);
                    }
                    else
                    {
                        returnValue = true;
                    }
                }

            }

            currentPercentageHolder = setupDI.ResultItem.PercentComplete;

            EndProgress(updateRange);
            return returnValue;
        }

        internal bool AreDockSubSystemsDetected(IDeviceList inComingList, IDockItem dockToCheck, IDeviceList originalList)
        {

            
            // With no sub device IDs the loop never runs and the result is false.
            bool retVal = false;
            bool foundDockSub = false;
            bool foundMissingDockSub = false;
            int ndxLoopCount = 0;

            bool foundRedeemer = false;
            // we never have any subdevices fault in the dock itself because we check the dock before we check any subs. so always start with true
           
            for(int dockSubIncr = 0; !foundRedeemer && dockSubIncr < dockToCheck.SubDeviceIdCollection.Length; dockSubIncr++)
            {
                foundDockSub = false;
                ndxLoopCount = inComingList.Count;
                while (!foundDockSub && ndxLoopCount > 0)
                {
                    ndxLoopCount--;
                    // Both sides are lowered, so sub IDs and DUIDs compare case-insensitively.
                    if (dockToCheck.SubDeviceIdCollection[dockSubIncr].ToLower() == ((IDeviceItem)inComingList[ndxLoopCount]).DUID.ToLower())
                    {
                        foundDockSub = true;
                        retVal = true;
                    }
                }

                // if we did not find the dock sub in the original list but it appeared in the last check of the device
                // we need to give the device a second chance since it could have come on line between tests
                if(!foundDockSub)
                {
                    foundMissingDockSub = false;
                    ndxLoopCount = originalList.Count;
                    while (!foundMissingDockSub && ndxLoopCount > 0)
                    {
                        ndxLoopCount--;
                        if (dockToCheck.SubDeviceIdCollection[dockSubIncr].ToLower() == ((IDeviceItem)originalList[ndxLoopCount]).DUID.ToLower())
                        {
                            foundMissingDockSub = true;
                        }
                        retVal = true;
                    }
                    // we have a second chance situation
                    if(foundMissingDockSub)
                    {
                        // The first sub ID that is missing from inComingList but present in
                        // originalList ends the loop with false.
                        retVal = false;
                        foundRedeemer = true;
                    }

                }
            }
            return retVal;
        }




        #region helper functions for deep scanning devices

        /// <summary>
        /// returns the path of connection set by USB address
        /// </summary>
        /// <param name="inComingItem">beginning connection point</param>
        /// <param name="inComingList">List to collect from</param>
        /// <returns>string path similar to 1:2:3 for root hub, usb2.0 hub, asix adapter</returns>
        public string GetUSBAddressPath(IDeviceItem inComingItem, IDeviceList inComingList)
        {

            LogOut.Dbg3(10, "Entering GetUSBAddressPath()", 0);

            string returnValue = string.Empty;
            // Recurses up the ParentID chain, so the root's address comes first: root hub 1, hub
            // 2, adapter 3 gives "1:2:3". Parent links must not form a cycle, since each step
            // recurses without a depth limit.
            int incomingListIndex = inComingList.FindFirstIndexByDeviceIDAndDeviceInstanceID(inComingItem.DeviceID, inComingItem.DeviceInstanceID);
            int parentIndex = -1;
            if (incomingListIndex != -1)
            {
                // grab these two stats for use :)
                string portAddress = ((IDeviceItem)inComingList[incomingListIndex]).DeviceProperties.GetValueByName("Address");
                string parent = (string)((IDeviceItem)inComingList[incomingListIndex]).GetProperty("ParentID");
              
                // A "NULL" port address also skips the parent walk, so such a device returns an
                // empty path.
                if (parent != null && parent != "NULL" && parent != string.Empty && portAddress != "NULL")
                {
                    
                    // get the parents index
                    parentIndex = inComingList.FindFirstIndexByDeviceIDAndDeviceInstanceID(Formatting.CollectOnlyDeviceID(parent), Formatting.CollectDeviceInstanceID(parent));
                    // The walk stops at a parent missing from inComingList, which then becomes the
                    // start of the path.
                    if (parentIndex != -1)
                    {
                        // call not only to collect the parent info but to add its own info to the tail of the return.
                        returnValue = GetUSBAddressPath((IDeviceItem)inComingList[parentIndex], inComingList);
                    }
                }
                // A device with an empty address adds nothing but still passes its parent's path
                // through.
                if (portAddress != "NULL" && portAddress != string.Empty)
                    {
                        // it is only necessary to add the info to the tail because the root recursively calls itself up
                        if (returnValue != string.Empty)
                        {
                            returnValue = returnValue + ":";
                        }
                        returnValue = returnValue + portAddress;
                    }
                
            }

            LogOut.Dbg2(11, string.Format("Device {0} has Address path: {1}", inComingItem.DeviceID, returnValue), 0);
            return returnValue;
        }





        #endregion

   



        #region ActionInterface when state machines are added

        /// <summary>
        /// will start an action interface for the detection provider
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="inComingData"></param>
        /// <returns></returns>
        public LogItem RunAction(string commandName, object inComingData)
        {
            LogOut.Dbg3(12, "Entering RunAction()", 0);
            LogItem outComing = new ActionInterface().RunAction(this, commandName, inComingData);
            // A "skip" message from the action keeps the previous ResultItem, and that older item
            // is returned.
            if(outComing.LogMessage != "skip")
            {
                ResultItem = outComing;
            }

            return ResultItem;
        }


        #endregion

        #region 3 methods of enumerating devices  reporting


        #region method 1 CIM/WMI

        /// <summary>
        /// Collects an Imanagement object using cim/wmc
        /// Will ask the factory for the type of CIM entity that we need.
        /// </summary>
        /// <returns>Returns a managementObject collection</returns>
        protected IList<System.Management.ManagementObject> DiscoverAllFromDeviceManager()
        {
            LogOut.Dbg3(13, "Entering DiscoverAllFromDeviceManager()", 0);
            DetectionWMI detectWMI = new DetectionWMI();
            IList<System.Management.ManagementObject> returnValue = detectWMI.DiscoverAllFromDeviceManager();
            ResultItem = LogOut.Normal(3, "detectWMI.DiscoverAllFromDeviceManager()", 0);
            LogOut.EventSender.OnNotify(new LoggerEventArgs(ResultItem));
            return returnValue;
        }

        protected string ReportAllFromDeviceManger(ReportTypes inComingType)
        {
            LogOut.Dbg3(14, string.Format("Entering ReportAllFromDeviceManger() Incoming type enum:{0}", inComingType), 0);
            DetectionWMI detectWMI = new DetectionWMI();
            return detectWMI.ReportAllFromDeviceManger(inComingType);
        }


        #endregion

        #region method 3 read and parse from USB tree
        protected string ReportAllFromUSB(ReportTypes inComingType)
        {
            LogOut.Dbg3(15, string.Format("Entering ReportAllFromUSB() Incoming type enum:{0}", inComingType), 0);
            return string.Empty;
        }

        #endregion

        #region Registry
        /// <summary>
        /// Returns the registry report in the requested format.
        /// </summary>
        /// <param name="inComingType">Xml, Json, PlainText, CSV, Table, other</param>
        /// <returns>the report as string</returns>
        protected string ReportAllFromRegistry(ReportTypes inComingType)
        {
            LogOut.Dbg3(16, string.Format("Entering ReportAllFromRegistry() Incoming type enum:{0}", inComingType), 0);
            DetectionRegistry detectReg = new DetectionRegistry();
            return detectReg.ReportAllFromRegistry(inComingType);
        }
        #endregion
        #endregion


        #region local processing to merge list
        #region merge

        /// <summary>
        /// This will take the WIN32_PNPENTITY table and fill the matching devices of the incoming list.
        /// </summary>
        /// <param name="inComing">the list to be filled</param>
        /// <returns>the filled list</returns>
        private IDeviceList MergeCIMToDeviceList(IDeviceList inComing, double percentageOffset = 0.001, double updateRange = 100.0)
        {
            LogOut.Dbg3(17, "Entering MergeCIMToDeviceList()", 0);
            ResultItem = LogOut.Notify(5, "Info_Message_Request_Windows_Device_Merge", 0);

            // Then we get all the pnPE entity list from cim
            IList<ItemProperties> win32_PNPEList = GetWin32PnpEntityList();
            ResultItem = LogOut.Notify(6, "Second list collected.", 0);
            int foundIndex;
            int count = 0;
            foreach (ItemProperties onePNPE in win32_PNPEList)
            {
               
                // Matched on the full device ID. WMI entries with no match are left out and do not
                // advance count.
                foundIndex = inComing.FindFirstIndexByFullDeviceID(onePNPE.GetValueByName("DeviceID"));
                if (foundIndex != -1)
                {
                    // increment count and process
                    count++;
                    // not all the pnpEntity items contains a device ID
                    // all sub devices the are connected to the dock have a Full id
                    // hubs and controllers connected to the dock will also have the full id
                    ((IDeviceItem)inComing[foundIndex]).OverwriteExcludingConnections(new DeviceItem(onePNPE));
                    // Progress counts matches against all WMI entries. For example, 30 matches out
                    // of 120 entries reaches only 30/120 of updateRange.
                    ResultItem = LogOut.SetUpdatePercentage(count, win32_PNPEList.Count, updateRange, percentageOffset);
                    ResultItem = LogOut.Notify(7, string.Format("Filled device: {0}", ((IDeviceItem)inComing[foundIndex]).Name), ResultItem.PercentComplete);

                }
                else
                {
                    foundIndex++;
                }
            }

            EndProgress(updateRange);
            return inComing;
        }



        #endregion
        #endregion




        /// <summary>
        /// Makes the SearchList from a fresh connection tree: the device with this device instance id,
        /// followed by the hubs and controller it hangs on, with their WMI data merged and their types assigned
        /// </summary>
        /// <param name="DeviceInstanceID">the device instance id of the device, the last part of its device instance path</param>
        public void ScanSingleDevice(string DeviceInstanceID)
        {
            LogOut.Dbg3(19, "Entering ScanSingleDevice()", 0);
            IDeviceList tempList = new DeviceList();
            // setup the providers
            DetectionSetupDI setupDI = new DetectionSetupDI();
            // use this detectSetupDI as the sender.
            setupDI.LogEventSender = LogOut.EventSender;

            // Make the list
            IDeviceList freshList = setupDI.MakeConnectionTree();
            // A full-range SetupDI scan with default arguments, which resets its own percentage to
            // 0 at the end.
            int foundIndex = freshList.FindIndexByDeviceInstanceID(DeviceInstanceID);
            if (foundIndex != -1)
            {
                tempList.Add(freshList[foundIndex]);
                // Parents found in the fresh list follow the device, in ParentIDList order, and
                // parents that are not found are skipped. An unknown instance ID leaves tempList
                // empty, so SearchList becomes empty.
                foreach (string tmpParentID in ((IDeviceItem)freshList[foundIndex]).ParentIDList)
                {
                    int parentIndex = freshList.FindFirstIndexByFullDeviceID(tmpParentID);
                    if (parentIndex != -1)
                    {
                        tempList.Add(freshList[parentIndex]);
                    }
                }
            }
            // The merge runs before typing, both with their default full range, so each closes its
            // own progress through EndProgress.
            SearchList = AssignDeviceType(MergeCIMToDeviceList(tempList));
            ResultItem = LogOut.Normal(20, string.Format("Scanned single device: {0}, {1} devices in the search list", DeviceInstanceID, SearchList.Count), 0);
        }
    }
}
