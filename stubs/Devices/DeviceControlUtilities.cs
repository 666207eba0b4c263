// Stands in for the POS device control (Infor.Devices).
using System.Xml;

namespace Infor.Devices
{
    /// <summary>Plain XML form of the commands and responses passed between server and device control.</summary>
    public static class DeviceControlUtilities
    {
        public static string Serialize(DeviceCommand command)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = Append(doc, doc, "DeviceCommand");
            root.SetAttribute("device", command.DeviceName);
            root.SetAttribute("command", command.Command);
            return doc.OuterXml;
        }

        public static string Serialize(DeviceResponse response)
        {
            XmlDocument doc = new XmlDocument();
            MachineInformationResponse machine = response as MachineInformationResponse;
            XmlElement root = Append(doc, doc, machine != null ? "MachineInformationResponse" : "DeviceResponse");
            if (machine == null)
                root.SetAttribute("testResponse", response.TestResponse);
            else
            {
                root.SetAttribute("machineName", machine.MachineName);
                root.SetAttribute("macId", machine.MACID);
                root.SetAttribute("cpuSerial", machine.CPUSerial);
                foreach (DeviceInfo device in machine.DeviceSettings.DeviceConfigCollection)
                {
                    XmlElement node = Append(doc, root, "Device");
                    node.SetAttribute("name", device.DeviceName);
                    node.SetAttribute("description", device.Description);
                }
            }
            return doc.OuterXml;
        }

        /// <summary>Gives back the DeviceCommand, DeviceResponse or MachineInformationResponse the text holds.</summary>
        public static object Deserialize(string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);
            XmlElement root = doc.DocumentElement;
            switch (root.Name)
            {
                case "DeviceCommand":
                    return new DeviceCommand(root.GetAttribute("device"), root.GetAttribute("command"), null);
                case "MachineInformationResponse":
                    DeviceSettings settings = new DeviceSettings();
                    foreach (XmlElement node in root.SelectNodes("Device"))
                        settings.DeviceConfigCollection.Add(new DeviceInfo(node.GetAttribute("name"), node.GetAttribute("description")));
                    return new MachineInformationResponse(root.GetAttribute("machineName"), root.GetAttribute("macId"),
                        root.GetAttribute("cpuSerial"), settings);
                default:
                    return new DeviceResponse(root.GetAttribute("testResponse"));
            }
        }

        private static XmlElement Append(XmlDocument doc, XmlNode parent, string name)
        {
            return (XmlElement)parent.AppendChild(doc.CreateElement(name));
        }
    }
}
