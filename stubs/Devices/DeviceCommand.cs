// Stands in for the POS device control (Infor.Devices).
namespace Infor.Devices
{
    /// <summary>A command for one device of the client (or "MACHINE" for the client itself).</summary>
    public class DeviceCommand
    {
        public DeviceCommand(string deviceName, string command, object parameters)
        {
            DeviceName = deviceName;
            Command = command;
            Parameters = parameters;
        }

        public string DeviceName { get; private set; }
        public string Command { get; private set; }
        public object Parameters { get; private set; }
    }
}
