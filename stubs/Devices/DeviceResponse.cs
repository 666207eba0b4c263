// Stands in for the POS device control (Infor.Devices).
using System.Collections.Generic;

namespace Infor.Devices
{
    /// <summary>What a device answered to a command.</summary>
    public class DeviceResponse
    {
        public DeviceResponse(string testResponse)
        {
            TestResponse = testResponse;
        }

        public string TestResponse { get; }
    }

    /// <summary>The client machine's identity and the devices it has.</summary>
    public class MachineInformationResponse : DeviceResponse
    {
        public MachineInformationResponse(string machineName, string macId, string cpuSerial, DeviceSettings deviceSettings)
            : base(string.Empty)
        {
            MachineName = machineName;
            MACID = macId;
            CPUSerial = cpuSerial;
            DeviceSettings = deviceSettings;
        }

        public string MachineName { get; }
        public string MACID { get; }
        public string CPUSerial { get; }
        public DeviceSettings DeviceSettings { get; }
    }

    /// <summary>The device configuration of a client.</summary>
    public class DeviceSettings
    {
        public List<DeviceInfo> DeviceConfigCollection { get; } = new List<DeviceInfo>();
    }

    /// <summary>One device configured on a client.</summary>
    public class DeviceInfo
    {
        public DeviceInfo(string deviceName, string description)
        {
            DeviceName = deviceName;
            Description = description;
        }

        public string DeviceName { get; }
        public string Description { get; }
    }
}
