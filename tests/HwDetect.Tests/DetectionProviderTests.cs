/*
 * Exercises DetectionProvider against machines written with TestMachine.Write, whose WMI queries
 * are answered from the file that HWDETECT_MACHINE names, reread at every query. Each test writes
 * a machine, builds a provider, then checks scans, per-device updates, type assignment, change
 * detection, USB address paths, RunAction dispatch, events or reports. Because every query rereads
 * the file, a test can rewrite the machine between calls to plug or unplug devices without making
 * a new provider. TestMachine rows are string arrays whose first element is the device's full id,
 * which Find and the DUID checks match on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Xml;

using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXVEVO.Vision.HW.Detect.Tests
{
    public class DetectionProviderTests
    {
        /// <summary>
        /// Looks a device up by the first element of its TestMachine row; asserting the index is
        /// not -1 makes a missing device fail with a clear assertion instead of an indexer
        /// exception.
        /// </summary>
        private static IDeviceItem Find(IDeviceList inComingList, string[] inComingDevice)
        {
            int foundIndex = inComingList.FindFirstIndexByFullDeviceID(inComingDevice[0]);
            Assert.NotEqual(-1, foundIndex);
            return (IDeviceItem)inComingList[foundIndex];
        }

        [Fact]
        public void ScanDevicesAndAssignTypes_MergesTreeAndWmiDataAndTypesTheDock()
        {
            TestMachine.Write(TestMachine.All);
            IDeviceList devices = new DetectionProvider().ScanDevicesAndAssignTypes();

            // All holds six rows: controller, root hub, dock, Ethernet, audio and camera, in that
            // order.
            Assert.Equal(6, devices.Count);
            IDeviceItem ethernet = Find(devices, TestMachine.Ethernet);
            // Ethernet hangs on the dock, and its parent list runs nearest first up to the
            // controller.
            Assert.Equal(TestMachine.Dock[0], ethernet.GetProperty("ParentID"));
            Assert.Equal(new[] { TestMachine.Dock[0], TestMachine.RootHub[0], TestMachine.Controller[0] }, ethernet.ParentIDList);
            Assert.Equal(new[] { "USB\\VID_17EF&PID_A387" }, ethernet.HardwareIDs);
            Assert.Equal("OK", ethernet.Status);
            Assert.Equal("3", ethernet.DeviceProperties.GetValueByName("Address"));
            Assert.Equal("Net", ethernet.Type);
            // The controller sits at the top of the tree, so nothing is listed above it.
            Assert.Empty(Find(devices, TestMachine.Controller).ParentIDList);

            IDockItem dock = Assert.IsType<DockItem>(Find(devices, TestMachine.Dock));
            Assert.Equal("Dock", dock.Type);
            // The dock's sub-devices are the two rows that hang on it, in file order, and the
            // ChildIDList property carries the same ids.
            Assert.Equal(new[] { TestMachine.Ethernet[0], TestMachine.Audio[0] }, dock.SubDeviceIdCollection);
            Assert.Equal(new[] { TestMachine.Ethernet[0], TestMachine.Audio[0] }, (string[])dock.GetProperty("ChildIDList"));
        }

        [Fact]
        public void CimCollectionAndUpdates_FillDevicesFromWin32PnPEntity()
        {
            // This row gives the camera's id, its parent hub, two "Camera" values, address 5 and
            // an error description; the checks below read them back as Name, ClassName and
            // Address.
            TestMachine.Write(TestMachine.Controller, TestMachine.RootHub, new[] { TestMachine.Camera[0], TestMachine.RootHub[0], "Camera", "Camera", "5", "This device cannot start." });
            DetectionProvider provider = new DetectionProvider();

            IDeviceList collection = provider.GetCIMCollectionFromPNPEntity();
            Assert.Equal(new[] { "USB Controller", "Root Hub", "Camera" }, new[] { ((IDeviceItem)collection[0]).Name, ((IDeviceItem)collection[1]).Name, ((IDeviceItem)collection[2]).Name });

            // the list update fills the status data, and an error description only where there is one
            IDeviceList bareList = new DeviceList();
            bareList.Add(new DeviceItem { DeviceID = "USB\\ROOT_HUB30", DeviceInstanceID = "4&2A3B&0&0" });
            bareList.Add(new DeviceItem { DeviceID = "USB\\VID_04F2&PID_B6D9", DeviceInstanceID = "6&3A4B&0&0000" });
            // The bare items carry only ids, so everything else asserted below comes from
            // Win32_PnPEntity.
            provider.UpdateCIMDataFromPNPEntity(bareList);
            IDeviceItem hub = (IDeviceItem)bareList[0];
            IDeviceItem camera = (IDeviceItem)bareList[1];
            Assert.Equal(new[] { "USB\\ROOT_HUB30" }, hub.HardwareIDs);
            Assert.Equal("OK", hub.Status);
            // The hub's row has no error description, so the property stays null rather than
            // becoming an empty string.
            Assert.Null(hub.ErrorDescription);
            Assert.Equal("Error", camera.Status);
            Assert.Equal("This device cannot start.", camera.ErrorDescription);
            // The code "10" is not in the row written above; the update is expected to derive it
            // for a device whose status is Error.
            Assert.Equal("10", camera.DeviceProperties.GetValueByName("ConfigManagerErrorCode"));

            // the single update merges the device's whole row, found by its DUID
            DeviceItem single = new DeviceItem { DeviceID = "usb\\vid_04f2&pid_b6d9", DeviceInstanceID = "6&3A4B&0&0000" };
            single.MakeDUID();
            // The same instance comes back, filled in place.
            Assert.Same(single, provider.UpdateCIMDataFromPNPEntity(single));
            Assert.Equal("Camera", single.Name);
            Assert.Equal("5", single.DeviceProperties.GetValueByName("Address"));
            Assert.Equal("Camera", single.DeviceProperties.ClassName);

            // a machine whose WMI refuses Win32_PnPEntity gives no devices
            File.WriteAllText(Environment.GetEnvironmentVariable("HWDETECT_MACHINE"), "{}");
            Assert.Empty(provider.GetCIMCollectionFromPNPEntity());
        }

        [Fact]
        public void FillSubTableListByTable_GivesTheTableOrNullForAnUnknownOne()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();

            IList<ManagementObject> hubs = provider.FillSubTableListByTable("Win32_USBHub");
            ManagementObject hub = Assert.Single(hubs);
            Assert.Contains(hub.Properties, tmpData => tmpData.Name == "DeviceID" && (string)tmpData.Value == TestMachine.RootHub[0]);
            // The same exception for an unknown class is expected to come back as null rather than
            // an empty list.
            Assert.Null(provider.FillSubTableListByTable("Win32_NoSuchTable"));
        }

        [Fact]
        public void AssignDeviceType_MakesDocksDockItemsAndTypesTheRestByClass()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();

            IDeviceList devices = provider.AssignDeviceType(provider.GetCIMCollectionFromPNPEntity());
            Assert.IsType<DockItem>(devices[2]);
            // Only the dock becomes a DockItem; every other row gets its type from its class.
            Assert.Equal(new[] { "USB", "USB", "Dock", "Net", "MEDIA", "Camera" }, new[] { ((IDeviceItem)devices[0]).Type, ((IDeviceItem)devices[1]).Type, ((IDeviceItem)devices[2]).Type, ((IDeviceItem)devices[3]).Type, ((IDeviceItem)devices[4]).Type, ((IDeviceItem)devices[5]).Type });
        }

        [Fact]
        public void CheckForDroppedAndAddedDevices_AfterTheMachineChanged()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();
            IDeviceList before = provider.ScanDevicesAndAssignTypes();
            string[] keyboard = { "USB\\VID_046D&PID_C52B\\5&1F2E&0&6", TestMachine.RootHub[0], "HIDClass", "Keyboard", "6" };
            // The camera is left out and a keyboard on the root hub is added, so exactly one
            // device drops and one appears.
            TestMachine.Write(TestMachine.Controller, TestMachine.RootHub, TestMachine.Dock, TestMachine.Ethernet, TestMachine.Audio, keyboard);

            IDeviceItem dropped = (IDeviceItem)Assert.Single(provider.CheckForDroppedDevices(before));
            Assert.Equal(TestMachine.Camera[0], dropped.DUID);
            Assert.Equal(ConnectionStatus.dropped, dropped.ConnectionStatus);
            IDeviceItem added = (IDeviceItem)Assert.Single(provider.CheckForAddedDevices(before));
            Assert.Equal(keyboard[0], added.DUID);
            Assert.Equal(ConnectionStatus.added, added.ConnectionStatus);
            IDeviceList both = provider.CheckForDroppedAddedDevices(before);
            // The combined list puts dropped devices before added ones.
            Assert.Equal(new[] { TestMachine.Camera[0], keyboard[0] }, new[] { ((IDeviceItem)both[0]).DUID, ((IDeviceItem)both[1]).DUID });
        }

        [Fact]
        public void CheckForSpecificDevice_FindsPresentDevicesAndDocksWithAllTheirSubDevices()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();
            IDeviceList before = provider.ScanDevicesAndAssignTypes();
            IDeviceItem dock = Find(before, TestMachine.Dock);
            IDeviceItem camera = Find(before, TestMachine.Camera);
            Assert.True(provider.CheckForSpecificDevice(dock, before));
            Assert.True(provider.CheckForSpecificDevice(camera, before));

            // The dock itself stays present but loses its audio sub-device, so the dock check must
            // fail as well as the check for the removed camera.
            TestMachine.Write(TestMachine.Controller, TestMachine.RootHub, TestMachine.Dock, TestMachine.Ethernet);
            Assert.False(provider.CheckForSpecificDevice(dock, before));
            Assert.False(provider.CheckForSpecificDevice(camera, before));
        }

        [Fact]
        public void GetUSBAddressPath_JoinsTheAddressesFromTheRootHubDown()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();
            IDeviceList devices = provider.ScanDevicesAndAssignTypes();

            // Addresses are joined with colons from the root hub down: root hub 1, dock 2,
            // Ethernet 3 gives "1:2:3"; the camera hangs straight on the hub, giving "1:5".
            Assert.Equal("1:2:3", provider.GetUSBAddressPath(Find(devices, TestMachine.Ethernet), devices));
            Assert.Equal("1:5", provider.GetUSBAddressPath(Find(devices, TestMachine.Camera), devices));
            // The controller has no root hub above it, so its path is empty.
            Assert.Equal(string.Empty, provider.GetUSBAddressPath(Find(devices, TestMachine.Controller), devices));
        }

        [Fact]
        public void RunAction_RunsEachCommandAndRefusesAnUnknownOne()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();

            LogItem hubs = provider.RunAction("FillSubTableListByTable", "Win32_USBHub");
            // The return code is the logger's code offset plus the code, so success and failure
            // differ by their offsets; the test pins both.
            Assert.Equal("512000", hubs.ReturnCode);
            Assert.Single((IList<ManagementObject>)hubs.Data);
            LogItem noTable = provider.RunAction("FillSubTableListByTable", "Win32_NoSuchTable");
            Assert.Equal(LogSeverity.Error, noTable.Severity);
            Assert.Equal("912000", noTable.ReturnCode);
            // GetCIMCollectionFromPNPEntity returns the whole machine, six devices, as Data.
            Assert.Equal(6, ((IDeviceList)provider.RunAction("GetCIMCollectionFromPNPEntity", null).Data).Count);
            LogItem tree = provider.RunAction("MakeConnectionTree", null);
            Assert.Equal(typeof(IDeviceList), tree.DataType);
            Assert.Equal(6, ((IDeviceList)tree.Data).Count);

            LogItem unknown = provider.RunAction("NoSuchCommand", null);
            Assert.Equal(LogSeverity.Error, unknown.Severity);
            Assert.Equal("912000", unknown.ReturnCode);
            // An unknown command is not tied to any component, so the item names "None".
            Assert.Equal("None", unknown.Component);
        }

        [Fact]
        public void Scan_SendsProgressAndNotifyEventsOnTheEventSender()
        {
            TestMachine.Write(TestMachine.All);
            DetectionProvider provider = new DetectionProvider();
            // A fresh sender is set before subscribing, so the handlers attach to the sender the
            // provider's logger raises on.
            provider.EventSender = new LoggerEventSvc();
            List<string> messages = new List<string>();
            List<double> percentages = new List<double>();
            provider.EventSender.Notify += (sender, e) => messages.Add(e.ResultItem.LogMessage);
            provider.EventSender.PercentageUpdate += (sender, e) => percentages.Add(e.ResultItem.PercentComplete);

            provider.ScanDevicesAndAssignTypes();

            Assert.Contains("Filled device: Camera", messages);
            Assert.Contains("Initial Scan complete.", messages);
            Assert.Contains("Assigned type:Dock, to device:USB\\VID_17EF&PID_30A9", messages);
            Assert.Contains("Assign device type complete.", messages);
            // PercentageUpdate carries the value SetUpdatePercentage computed, and the scan is
            // expected to pass 50 and end on 100.
            Assert.Contains(50, percentages);
            Assert.Equal(100, percentages[percentages.Count - 1]);
        }

        [Fact]
        public void ReportDeviceList_GivesEveryDeviceInEachFormatAfterAScan()
        {
            TestMachine.Write(TestMachine.Controller, TestMachine.RootHub, TestMachine.Dock);
            DetectionProvider provider = new DetectionProvider();
            // Before any scan the provider has no list to report, so every format is expected to
            // give an empty string.
            Assert.Equal(string.Empty, provider.ReportDeviceList(ReportTypes.JSON));
            provider.ScanDevicesAndAssignTypes();

            JArray json = JArray.Parse(provider.ReportDeviceList(ReportTypes.JSON));
            string text = provider.ReportDeviceList(ReportTypes.TEXT);
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(provider.ReportDeviceList(ReportTypes.XML));
            // RemoveEmptyEntries drops the empty piece after the final newline, leaving one header
            // line and one line per device, four in all.
            string[] csv = provider.ReportDeviceList(ReportTypes.CSV).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, json.Count);
            Assert.Equal(3, xml.SelectNodes("/Devices/Device").Count);
            Assert.Equal(4, csv.Length);
            Assert.Contains("\"DeviceID\"", csv[0]);
            Assert.Contains("\"Name\"", csv[0]);
            // Array properties such as hardware ids are marked with [] in the CSV header.
            Assert.Contains("\"HardwareID[]\"", csv[0]);
            string[][] devices = { TestMachine.Controller, TestMachine.RootHub, TestMachine.Dock };
            for (int count = 0; count < devices.Length; count++)
            {
                Assert.Equal(devices[count][0], (string)json[count]["DeviceID"]);
                Assert.Equal(devices[count][3], (string)json[count]["Name"]);
                Assert.Contains("DeviceID: " + devices[count][0] + Environment.NewLine, text);
                Assert.Contains("Name: " + devices[count][3] + Environment.NewLine, text);
                Assert.Equal(devices[count][0], xml.SelectSingleNode(string.Format("/Devices/Device[{0}]/Property[@Name='DeviceID']", count + 1)).InnerText);
                Assert.Equal(devices[count][3], xml.SelectSingleNode(string.Format("/Devices/Device[{0}]/Property[@Name='Name']", count + 1)).InnerText);
                // CSV fields are quoted, so each value is searched for with its quotes.
                Assert.Contains("\"" + devices[count][0] + "\"", csv[count + 1]);
                Assert.Contains("\"" + devices[count][3] + "\"", csv[count + 1]);
            }
        }

        [Fact]
        public void ScanSingleDevice_SearchListHoldsThePluggedDeviceAndItsHubs()
        {
            // The provider is built on a machine without Ethernet and audio, then the machine is
            // rewritten, so those devices appear only after construction.
            TestMachine.Write(TestMachine.Controller, TestMachine.RootHub, TestMachine.Dock, TestMachine.Camera);
            DetectionProvider provider = new DetectionProvider();
            TestMachine.Write(TestMachine.All);

            LogItem result = provider.RunAction("ScanSingleDevice", "301014E00");
            Assert.Same(provider.ResultItem, result);
            Assert.Contains("301014E00", result.LogMessage);
            IDeviceList search = provider.SearchList;
            // The search list holds the plugged device first and then each hub above it up to the
            // controller, nearest first.
            Assert.Equal(new[] { TestMachine.Ethernet[0], TestMachine.Dock[0], TestMachine.RootHub[0], TestMachine.Controller[0] }, new[] { ((IDeviceItem)search[0]).DUID, ((IDeviceItem)search[1]).DUID, ((IDeviceItem)search[2]).DUID, ((IDeviceItem)search[3]).DUID });
            // Audio also appeared, but it is not on the path of the device searched for, so it is
            // left out.
            Assert.Equal(4, search.Count);
            Assert.Equal("3", ((IDeviceItem)search[0]).DeviceProperties.GetValueByName("Address"));
            Assert.Equal("Net", ((IDeviceItem)search[0]).Type);
            Assert.IsType<DockItem>(search[1]);

            // An id with no match leaves the search list empty instead of throwing.
            provider.ScanSingleDevice("NO&SUCH&0&1");
            Assert.Empty(provider.SearchList);
        }
    }
}
