using Sage.PL.Common.Interfaces.CardIndex;
using Lorvomex.Business.Cloud.Interfaces.DTO;

namespace Lorvomex.Business.Cloud.ViewLayer.ViewModels.Plugins
{
    /// <summary>
    /// Górny panel kartoteki dokumentów chmurowych.
    /// </summary>
    public class SodCloudCardIndexTopPanelViewModel : ICardIndexPlugin<SodCloudCardIndexDto>
    {
    }
}
