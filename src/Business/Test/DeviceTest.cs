namespace Welririx.Cashiering.Test
{
    /// <summary>
    /// The device client commands the register hardware page sends to test and read devices.
    /// </summary>
    public static class DeviceTest
    {
        public const string MACHINE = "MACHINE";
        public const string GET_MACHINE_INFORMATION = "GetMachineInformation";
        public const string TEST_DEVICE = "TestDevice";
    }
}
