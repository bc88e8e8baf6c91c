/*
 * Builds a fake machine description in JSON and points HWDETECT_MACHINE at it. The description has
 * a Win32_PnPEntity array of the devices passed in and a Win32_USBHub array, and it goes to a
 * per-process temp file. The static arrays form one tree: a controller, a root hub below it, a
 * dock with Ethernet and audio, and a camera on the root hub.
 */
using System;
using System.IO;

using Newtonsoft.Json.Linq;
using Xunit;

// HWDETECT_MACHINE is process-wide: the tests run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Vision.HW.Detect.Tests
{
    /// <summary>
    /// Writes a small machine file and points HWDETECT_MACHINE at it
    /// </summary>
    internal static class TestMachine
    {
        // a device: full id, parent (null: the root), class, name, USB address, and an optional error description
        internal static readonly string[] Controller = { "PCI\\VEN_8086&DEV_A0ED\\3&11583659&0&A0", null, "USB", "USB Controller", null };
        /// <summary>
        /// Each child names its parent by reusing the parent's full id, so the tree links follow
        /// the ids.
        /// </summary>
        internal static readonly string[] RootHub = { "USB\\ROOT_HUB30\\4&2A3B&0&0", Controller[0], "USB", "Root Hub", "1" };
        internal static readonly string[] Dock = { "USB\\VID_17EF&PID_30A9\\5&1F2E&0&2", RootHub[0], "USB", "Dock", "2" };
        internal static readonly string[] Ethernet = { "USB\\VID_17EF&PID_A387\\301014E00", Dock[0], "Net", "Ethernet", "3" };
        internal static readonly string[] Audio = { "USB\\VID_17EF&PID_306F\\7&2B1C&0&0000", Dock[0], "MEDIA", "Audio", "4" };
        internal static readonly string[] Camera = { "USB\\VID_04F2&PID_B6D9\\6&3A4B&0&0000", RootHub[0], "Camera", "Camera", "5" };
        internal static readonly string[][] All = { Controller, RootHub, Dock, Ethernet, Audio, Camera };

        /// <summary>
        /// Each device array needs at least five entries, and a sixth turns it into an error device
        /// with that text as its description.
        /// </summary>
        internal static void Write(params string[][] devices)
        {
            JArray tmpEntities = new JArray();
            foreach (string[] tmpDevice in devices)
            {
                JObject tmpEntity = new JObject();
                tmpEntity["DeviceID"] = tmpDevice[0];
                tmpEntity["Parent"] = tmpDevice[1];
                tmpEntity["PNPClass"] = tmpDevice[2];
                tmpEntity["Name"] = tmpDevice[3];
                tmpEntity["Address"] = tmpDevice[4];
                // The same length check drives Status, ErrorDescription and
                // ConfigManagerErrorCode, so the three always agree.
                tmpEntity["Status"] = tmpDevice.Length > 5 ? "Error" : "OK";
                tmpEntity["ErrorDescription"] = tmpDevice.Length > 5 ? tmpDevice[5] : null;
                tmpEntity["ConfigManagerErrorCode"] = tmpDevice.Length > 5 ? "10" : "0";
                tmpEntity["Present"] = "True";
                // HardwareID is the full id without its instance part, so
                // USB\VID_17EF&PID_30A9\5&1F2E&0&2 gives USB\VID_17EF&PID_30A9. This relies on
                // every id holding a backslash.
                tmpEntity["HardwareID"] = new JArray(tmpDevice[0].Substring(0, tmpDevice[0].LastIndexOf('\\')));
                tmpEntity["CompatibleID"] = new JArray();
                tmpEntities.Add(tmpEntity);
            }
            JObject tmpMachine = new JObject();
            tmpMachine["Win32_PnPEntity"] = tmpEntities;
            // The hub list always holds RootHub, whichever devices were passed in.
            tmpMachine["Win32_USBHub"] = new JArray(new JObject { ["DeviceID"] = RootHub[0], ["Name"] = RootHub[3] });
            // The process id keeps separate test processes on separate files. Each Write in one
            // process overwrites the same file.
            string tmpPath = Path.Combine(Path.GetTempPath(), "hwdetect-test-" + Environment.ProcessId + ".json");
            File.WriteAllText(tmpPath, tmpMachine.ToString());
            Environment.SetEnvironmentVariable("HWDETECT_MACHINE", tmpPath);
        }
    }
}
