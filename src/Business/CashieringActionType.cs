namespace Welririx.Cashiering
{
    /// <summary>
    /// The access ids of the cashiering setup actions, which the applets and TreeMenuFactory check.
    /// </summary>
    public enum CashieringActionType
    {
        /// <summary>
        /// These numbers are cast to int for HasAccess checks; changing one changes which right is
        /// checked.
        /// </summary>
        RegisterSetup = 36150,
        RegisterGroupSetup = 36151,
        ChargeSetup = 36152,
        PaymentProcessingSetup = 36153,
        GeneralSettings = 36154,
        RegisterHardware = 36155,
        CashieringCenterView = 36156
    }
}
