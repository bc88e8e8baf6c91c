/*
 * Turns the Setup API device tree into a flat device list. MakeConnectionTree fetches every
 * DeviceNode from DIConnections.AllClassConnections, builds one DeviceItem per node through
 * FillItemFromDeviceNode and FillPropertyFromData, and logs progress as it goes. Each event raised
 * by the class's own logger is raised again, with new LoggerEventArgs, on LogEventSender. Callers
 * such as DetectionProvider replace that service with their own so the progress reaches them.
 * ResultItem keeps the last LogItem, and callers read its PercentComplete after a scan to continue
 * their own progress range.
 */
using System;
using System.Collections.Generic;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;

namespace IXVEVO.Vision.HW.Detect
{
    class DetectionSetupDI
    {
        private ILogger LogOut;

        #region range update eventsend rec/sender
        public LogItem ResultItem { get; set; }

        /// <summary>
        /// Target of all forwarded events. The handlers read this property on each event, so
        /// assigning it after construction redirects every later event.
        /// </summary>
        public LoggerEventSvc LogEventSender { get; set; }
        // the percentage update holder
        private double currentPercentageHolder;

        /// <summary>
        /// Range of the current scan; each MakeConnectionTree call overwrites it with its
        /// updateRange.
        /// </summary>
        private double updateRangeHolder = 100;

        #endregion

        ///<summary>
        ///Constructor
        ///</summary>
        public DetectionSetupDI()
        {
            LogOut = new LoggerEngine("IXVEVO.Vision.HW.Detect.DetectionSetupDI", 0);
            // Logs with code 800000 + 12000 = 812000, and ResultItem starts as this entry.
            ResultItem = LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering DetectionSetupDI()", 0);


            // A default service gives the forwarding handlers a target even when the caller never
            // assigns LogEventSender.
            LogEventSender = new LoggerEventSvc();
            // LogOut's dedicated LogItemEventSvc
            LogOut.EventSender.Result += new LoggerEventHandler(OnResult);
            LogOut.EventSender.Notify += new LoggerEventHandler(OnNotify);
            LogOut.EventSender.Error += new LoggerEventHandler(OnError);
            LogOut.EventSender.Warning += new LoggerEventHandler(OnWarning);
            LogOut.EventSender.PercentageUpdate += new LoggerEventHandler(OnPercentageUpdate);
        }


        #region LoggerEventSender/rec event handeling

        /// <summary>
        /// Each forwarder wraps the incoming LogItem in fresh LoggerEventArgs and raises the same
        /// kind of event on LogEventSender.
        /// </summary>
        private void OnResult(object sender, LoggerEventArgs e)
        {

            LogEventSender.OnResult(new LoggerEventArgs(e.ResultItem));
        }
        private void OnNotify(object sender, LoggerEventArgs e)
        {

            LogEventSender.OnNotify(new LoggerEventArgs(e.ResultItem));
        }
        private void OnError(object sender, LoggerEventArgs e)
        {

            LogEventSender.OnError(new LoggerEventArgs(e.ResultItem));
        }
        private void OnWarning(object sender, LoggerEventArgs e)
        {

            LogEventSender.OnWarning(new LoggerEventArgs(e.ResultItem));
        }
        private void OnPercentageUpdate(object sender, LoggerEventArgs e)
        {

            LogEventSender.OnPercentageUpdate(new LoggerEventArgs(e.ResultItem));
        }
        #endregion



        /// <summary>
        /// MUST BE THE FIRSET PART OF THE DEVICE COLLECTION. It collects all DeviceNode info and fills as many fields 
        /// as possible and calculates the class and property of DeviceNode fields
        /// </summary>
        /// <returns>Array of IDevice Objects</returns>
        public IDeviceList MakeConnectionTree(double percentageOffset = 0.001, double updateRange = 100)
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering MakeConnectionTree()", 0);
            IDeviceList returnValue = new DeviceList();
            // Stored in fields so every per-node progress update uses the caller's offset and
            // range.
            currentPercentageHolder = percentageOffset;
            updateRangeHolder = updateRange;

            IDeviceItem tmpItem;
            int foundCount = 0;
            // create a list of device nodes that we can access later
            IList<DeviceNode> nodeList = DIConnections.AllClassConnections();
            ResultItem = LogOut.Normal(500000 + RtnCDetect.Code + 2, "MakeConnectionTree", currentPercentageHolder);

            foreach (DeviceNode tmpNode in nodeList)
            {
                // Counted before the update, so the last node reports nodeList.Count of
                // nodeList.Count, e.g. 40 of 40.
                foundCount++;
                tmpItem = FillItemFromDeviceNode(tmpNode);
                    returnValue.Add(tmpItem);

                    // Progress is skipped when the offset is 0 or less. The default 0.001 keeps it
                    // on; otherwise Notify reuses the last PercentComplete.
                    if (currentPercentageHolder > 0)
                    {
                        ResultItem = LogOut.SetUpdatePercentage(foundCount, nodeList.Count, updateRangeHolder, currentPercentageHolder);
                    }
                    ResultItem = LogOut.Notify(700000 + RtnCDetect.Code + 14, string.Format("Filled device: {0}", tmpItem.Name), ResultItem.PercentComplete);

            }
            // Only a full 100 range closes progress: it reports 100 percent, then resets
            // PercentComplete to 0 for the next stage. With a partial range, such as the 50 that
            // DetectionProvider.MakeConnectionTree passes by default, the last percentage stays so
            // the caller can carry on from it.
            if (updateRange == 100)
            {
                ResultItem = LogOut.SetUpdatePercentage(100, 100, 100, 0);
                ResultItem.PercentComplete = 0;
            }
            return returnValue;
        }

        #region private helpers

        /// <summary>
        /// From a DI freehand DeviceNode this function will use the necessary filling mechanisims to create a 
        /// complete device Item.
        /// This fills as many fields as possible and calculates fields like:
        /// class, property and small subset of class elements needed to form a device item.
        /// </summary>
        /// <param name="inComing"></param>
        /// <returns></returns>
        private IDeviceItem FillItemFromDeviceNode(DeviceNode inComing)
        {

            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FillItemFromDeviceNode()", 0);

            IDeviceItem returnValue = new DeviceItem();
           
            string[] children = new string[inComing.Children.Count];

            // all these are direct fills from DeviceNode
            string tmpIDAndInstanceID = string.Empty;
            

            // Collects each child's full device ID; a node with no children gets no ChildIDList
            // property at all.
            for(int count = 0; count < inComing.Children.Count; count++)
            {
                children[count] = inComing.Children[count].GetDeviceID();
            }
            if(inComing.Children.Count > 0)
            {
                returnValue.DeviceProperties.Add(FillPropertyFromData("ChildIDList", children, "string[]"));
            }
            returnValue.DeviceProperties.ClassName = inComing.Class;
            returnValue.ClassGUID = inComing.ClassGuid.ToString();
            
            returnValue.Description = inComing.Description;
            returnValue.DevInst = inComing.DevInst;
            returnValue.DeviceProperties.Add(FillPropertyFromData("Driver", inComing.Driver, "string"));
            returnValue.Name = inComing.FriendlyName;

            // Formatting splits the full ID string into DeviceID and DeviceInstanceID. MakeDUID
            // runs after both are set, and the DUID is what CheckForSpecificDevice and
            // AreDockSubSystemsDetected compare.
            tmpIDAndInstanceID = inComing.GetDeviceID();
            // use the last device instance ID
            returnValue.DeviceID = Formatting.CollectOnlyDeviceID(tmpIDAndInstanceID);
            returnValue.DeviceInstanceID = Formatting.CollectDeviceInstanceID(tmpIDAndInstanceID);
            returnValue.MakeDUID();
            returnValue.LocationInfo = inComing.LocationInfo;
            returnValue.Manufacturer = inComing.Manufacturer;
            // ParentID keeps the parent's full ID string, which GetUSBAddressPath splits again to
            // locate the parent in a list.
            returnValue.DeviceProperties.Add(FillPropertyFromData("ParentID", inComing.ParentDevice.GetDeviceID(), "string"));
            returnValue.DeviceProperties.Add(FillPropertyFromData("PhysicalDeviceObjectName", inComing.PhysicalDeviceObjectName, "string"));
            returnValue.Service = inComing.Service;
            // ParentIDList is set only when the node has parents; ScanSingleDevice walks it to add
            // each parent found in the fresh list.
            if (inComing.ParentList.Length != 0)
            {
                returnValue.ParentIDList = inComing.ParentList;
            }
            return returnValue;


        }


        /// <summary>
        /// use the data from a format type to fill a property
        /// </summary>
        /// <param name="inComingName"></param>
        /// <param name="inComingValue"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private PropertyItem FillPropertyFromData(string inComingName, object inComingValue, string type)
        {
            LogOut.Dbg3(800000 + RtnCDetect.Code, "Entering FillPropertyFromData()", 0);
            PropertyItem returnValue = new PropertyItem();

            returnValue.CIMType = type;
            returnValue.Type = type;
            returnValue.Name = inComingName;
            // Any type text containing "[]" is stored as an array: ChildIDList with "string[]"
            // goes to ValueArray, while Driver with "string" goes to Value. A non-null value of
            // another runtime type throws InvalidCastException.
            if (type.Contains("[]"))
            {
                returnValue.IsArray = true;
                returnValue.ValueArray = (string[])inComingValue;
            }
            else
            {
                returnValue.Value = (string)inComingValue;
            }

            return returnValue;

        }
        #endregion

    }
}
