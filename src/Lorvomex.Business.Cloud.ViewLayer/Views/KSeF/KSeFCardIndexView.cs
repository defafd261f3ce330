/*
 * Shows the KSeF invoice card index by filling the view with a new LeanCardIndexControl whose data
 * context is the given queryable source.
 */
using System.Windows.Controls;
using Sage.PL.App.Interfaces.Lists;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.ViewLayer.Controls;

namespace Lorvomex.Business.Cloud.ViewLayer.Views.KSeF
{
    /// <summary>
    /// Widok kartoteki faktur KSeF.
    /// </summary>
    public class KSeFCardIndexView : UserControl
    {
        public KSeFCardIndexView(ICardIndexQueryableSource<KSeFCardIndexDTO> source)
        {
            Content = new LeanCardIndexControl { DataContext = source };
        }
    }
}
