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
        }

        public string DeviceName { get; }
        public string Command { get; }
    }
}
