using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A charge being paid: owner of the "ConversionFormula" formulas.
    /// </summary>
    public interface ICharge : IComponent
    {
    }

    /// <summary>
    /// A register transaction: owner of the "ReceiptFormula" formulas.
    /// </summary>
    public interface IRegisterTransaction : IComponent
    {
    }
}
