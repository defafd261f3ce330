/*
 * Shows the cloud documents card index in the same way: a new LeanCardIndexControl fills the view
 * and takes the given source as its data context.
 */
using System.Windows.Controls;
using Sage.PL.App.Interfaces.Lists;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.ViewLayer.Controls;

namespace Lorvomex.Business.Cloud.ViewLayer.Views.Sod
{
    /// <summary>
    /// Widok kartoteki dokumentów chmurowych.
    /// </summary>
    public class SodCloudCardIndexView : UserControl
    {
        public SodCloudCardIndexView(ICardIndexQueryableSource<SodCloudCardIndexDto> source)
        {
            Content = new LeanCardIndexControl { DataContext = source };
        }
    }
}
