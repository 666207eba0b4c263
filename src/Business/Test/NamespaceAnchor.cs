namespace Welririx.Cashiering.Test
{
    /// <summary>
    /// Gives the namespace RegisterHardwareApplet imports (nothing in it is used).
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
