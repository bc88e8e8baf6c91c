/*
 * Checks two rules of the device model: merging one DeviceItem into another copies plain fields
 * and properties but keeps the target's connection data, and the DeviceList finders compare IDs
 * case-insensitively and treat a full device ID as DeviceID plus DeviceInstanceID split at the
 * last backslash.
 */
using IXVEVO.Vision.HW.Devices;
using Xunit;

namespace IXVEVO.Vision.HW.Detect.Tests
{
    public class DeviceRulesTests
    {
        [Fact]
        public void OverwriteExcludingConnections_KeepsTheConnectionsAndSkipsMissingValues()
        {
            DeviceItem treeItem = new DeviceItem { DeviceID = "USB\\VID_1", DeviceInstanceID = "5&1", Name = "Tree name", Status = "OK", DevInst = 7, ParentIDList = new[] { "USB\\ROOT_HUB30\\4&1" } };
            treeItem.DeviceProperties.Add(new PropertyItem { Name = "ParentID", Value = "USB\\ROOT_HUB30\\4&1" });
            // The source carries a different parent, a DevInst and an added status, so the asserts
            // can show that none of these connection values reach the target.
            DeviceItem other = new DeviceItem { Name = "WMI name", Status = "NULL", ErrorDescription = string.Empty, DevInst = 9, ConnectionStatus = ConnectionStatus.added, ParentIDList = new[] { "X\\1" } };
            other.DeviceProperties.Add(new PropertyItem { Name = "ParentID", Value = "X\\1" });
            // The text "NULL" stands for a missing value, so this property should not be copied
            // over.
            other.DeviceProperties.Add(new PropertyItem { Name = "Address", Value = "NULL" });
            other.DeviceProperties.Add(new PropertyItem { Name = "Present", Value = "True" });

            treeItem.OverwriteExcludingConnections(other);

            Assert.Equal("WMI name", treeItem.Name);
            // Status "NULL" and an empty ErrorDescription count as missing, so the target keeps
            // "OK" and its null description.
            Assert.Equal("OK", treeItem.Status);
            Assert.Null(treeItem.ErrorDescription);
            // DevInst, ConnectionStatus, ParentIDList and the ParentID property are connection
            // data and keep the target's values.
            Assert.Equal(7u, treeItem.DevInst);
            Assert.Equal(ConnectionStatus.none, treeItem.ConnectionStatus);
            Assert.Equal(new[] { "USB\\ROOT_HUB30\\4&1" }, treeItem.ParentIDList);
            Assert.Equal("USB\\ROOT_HUB30\\4&1", treeItem.GetProperty("ParentID"));
            Assert.Null(treeItem.GetProperty("Address"));
            Assert.Equal("True", treeItem.GetProperty("Present"));
        }

        [Fact]
        public void DeviceListFinders_IgnoreCaseAndSplitAtTheLastBackslash()
        {
            DeviceList devices = new DeviceList();
            devices.Add(new DeviceItem { DeviceID = "USB\\VID_17EF&PID_30A9", DeviceInstanceID = "5&1F2E&0&2" });
            devices.Add(new DeviceItem { DeviceID = "ROOT", DeviceInstanceID = string.Empty });

            // The lookup is lower case while the stored parts are upper case, and the stored
            // DeviceID and DeviceInstanceID join at the last backslash.
            Assert.Equal(0, devices.FindFirstIndexByFullDeviceID("usb\\vid_17ef&pid_30a9\\5&1f2e&0&2"));
            Assert.Equal(0, devices.FindIndexByDeviceInstanceID("5&1f2e&0&2"));
            // A full ID with no backslash matches a DeviceID with an empty instance ID.
            Assert.Equal(1, devices.FindFirstIndexByFullDeviceID("ROOT"));
            // Only the last character of the instance ID differs, and that alone makes the lookup
            // miss.
            Assert.Equal(-1, devices.FindFirstIndexByDeviceIDAndDeviceInstanceID("USB\\VID_17EF&PID_30A9", "5&1F2E&0&3"));
        }
    }
}
