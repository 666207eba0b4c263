// Stands in for the POS device control (Infor.Devices): the browser-side client that answers device commands.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Infor.Devices
{
    /// <summary>Answers the commands the server sends to this client's devices (devices listed in Settings/Devices.xml).</summary>
    public static class DeviceClient
    {
        /// <summary>Runs a serialized DeviceCommand and returns the serialized response.</summary>
        public static string Respond(string serializedCommand)
        {
            DeviceCommand command = (DeviceCommand)DeviceControlUtilities.Deserialize(serializedCommand);
            return DeviceControlUtilities.Serialize(command.Command == "GetMachineInformation"
                ? new MachineInformationResponse(Environment.MachineName, GetMacId(), GetCpuSerial(), LoadSettings())
                : TestDevice(command.DeviceName));
        }

        private static DeviceResponse TestDevice(string deviceName)
        {
            XmlElement device = (XmlElement)SettingsRoot().SelectSingleNode("device[@name='" + deviceName + "']");
            if (device == null)
                return new DeviceResponse(deviceName + ": the device is not connected to this client.");
            return new DeviceResponse(deviceName + " (" + device.GetAttribute("description") + "): " + device.GetAttribute("test") + ".");
        }

        private static DeviceSettings LoadSettings()
        {
            DeviceSettings settings = new DeviceSettings();
            foreach (XmlElement device in SettingsRoot().SelectNodes("device"))
                settings.DeviceConfigCollection.Add(new DeviceInfo(device.GetAttribute("name"), device.GetAttribute("description")));
            return settings;
        }

        private static XmlElement SettingsRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", "Devices.xml"));
            return doc.DocumentElement;
        }

        private static string GetMacId()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            return nic != null ? nic.GetPhysicalAddress().ToString() : "000000000000";
        }

        /// <summary>A CPU id: the hash of the processor's serial (or its model and count) in /proc/cpuinfo.</summary>
        private static string GetCpuSerial()
        {
            string source = "cpus:" + Environment.ProcessorCount;
            if (File.Exists("/proc/cpuinfo"))
            {
                string[] lines = File.ReadAllLines("/proc/cpuinfo");
                string line = lines.FirstOrDefault(l => l.StartsWith("Serial")) ?? lines.FirstOrDefault(l => l.StartsWith("model name"));
                if (line != null)
                    source = line.Substring(line.IndexOf(':') + 1).Trim() + "/" + source;
            }
            using (SHA1 sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(source)), 0, 8).Replace("-", "");
        }
    }
}
