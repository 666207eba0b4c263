using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A page showing a charge's details (search or display page): the class of its page and its description.
    /// </summary>
    public interface ICashieringDetailType : IComponent
    {
        /// <summary>
        /// CashieringSetupApplet treats a key of 1 as no detail type of its own and adds a new one
        /// before writing to it.
        /// </summary>
        int CashieringDetailTypeKey { get; }
        /// <summary>
        /// Settable through the interface because the applet writes the chosen page class here and
        /// then calls Update.
        /// </summary>
        string ClassName { get; set; }
        string Description { get; }
    }

    /// <summary>
    /// The detail types.
    /// </summary>
    public interface ICashieringDetailTypeCollection : System.Collections.IEnumerable
    {
        Result Load();
    }

    /// <summary>
    /// A charge detail type: the page (class, path) showing a charge's details, its right and its dates.
    /// </summary>
    public class CashieringDetailType : CashieringComponent, ICashieringDetailType
    {
        #region Properties
        public int CashieringDetailTypeKey { get; set; }
        public string ClassName { get; set; } = "";
        public string Description { get; set; } = "";
        public string PagePath { get; set; } = "";
        public int AccessId { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        #endregion
    }
}
