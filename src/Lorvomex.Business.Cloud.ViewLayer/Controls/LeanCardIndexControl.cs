using System.Windows.Controls;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Lorvomex.Business.Cloud.ViewLayer.Controls
{
    /// <summary>
    /// Kontrolka kartoteki z siatką wierszy.
    /// </summary>
    public class LeanCardIndexControl : Control
    {
        /// <summary>Siatka kartoteki.</summary>
        public ICardIndexGrid CardIndexGrid { get; set; }
    }
}
