/*
 * Builds the XML of SodCloudLoadParameters after clearing the date fields that the chosen period
 * type does not use. SetInitialData takes the given parameters or creates them through the
 * metadata DTO factory, then passes them to ResetDefaultValues, and only after that reads their
 * Xml.
 */
namespace Lorvomex.Business.Cloud.Module.Services
{
    using Sage.PL.Common.Metadata.API.Services;
    using Sage.PL.Common.Metadata.ApplicationLayer.Server.Repositories;
    using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
    using Sage.PL.Common.Interfaces;
    using Lorvomex.Business.Cloud.DAL.Extensions;
    using Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD;
    using Lorvomex.Business.Cloud.Interfaces.Metadata.DTO;
    using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Services;

    public class SodCloudCardIndexViewUIService : ISodCloudCardIndexViewUIService
    {
        private readonly IPopupUIService popupUIService;
        private readonly IDataMetadataService dataMetadataService;
        private readonly IServiceFactory serviceFactory;
        private readonly IUIMetadataRepository uIMetadataRepository;
        private readonly IShowMessage showMessage;
        private readonly IMetadataDTOFactory metadataDTOFactory;

        public SodCloudCardIndexViewUIService(
            IPopupUIService popupUIService,
            IDataMetadataService dataMetadataService,
            IServiceFactory serviceFactory,
            IUIMetadataRepository uIMetadataRepository,
            IShowMessage showMessage,
            IMetadataDTOFactory metadataDTOFactory)
        {
            this.popupUIService = popupUIService;
            this.dataMetadataService = dataMetadataService;
            this.serviceFactory = serviceFactory;
            this.uIMetadataRepository = uIMetadataRepository;
            this.showMessage = showMessage;
            this.metadataDTOFactory = metadataDTOFactory;
        }

        /// <summary>
        /// The parameter is optional. When it is null, a new object is created from the metadata
        /// definition, so callers may omit it.
        /// </summary>
        private string SetInitialData(SodCloudLoadParameters sodCloudLoadParameters = null)
        {
            if (sodCloudLoadParameters == null)
            {
                sodCloudLoadParameters = this.metadataDTOFactory.Create<SodCloudLoadParameters>("SodCloudLoadParameters", true);
            }

            // The reset runs before Xml is read, so the returned XML is taken after the fields are
            // cleared. Swapping the two steps would return the values as they stood.
            this.ResetDefaultValues(sodCloudLoadParameters);

            return sodCloudLoadParameters.Xml;
        }

        private void ResetDefaultValues(SodCloudLoadParameters sodCloudLoadParameters)
        {
            // Only the three listed period types change anything, and any other value leaves every
            // field as it is. For example, SpecifiedPeriod clears Period and LastDays but keeps
            // PeriodFrom and PeriodTo.
            switch (sodCloudLoadParameters.PeriodType.GetValue())
            {
                case KSeFLoadPeriodType.Days:
                    sodCloudLoadParameters.LastDays.Value = null;
                    sodCloudLoadParameters.PeriodFrom.Value = null;
                    sodCloudLoadParameters.PeriodTo.Value = null;
                    break;
                // Period keeps its Period and LastDays values and clears only the explicit date
                // range.
                case KSeFLoadPeriodType.Period:
                    sodCloudLoadParameters.PeriodFrom.Value = null;
                    sodCloudLoadParameters.PeriodTo.Value = null;
                    break;
                case KSeFLoadPeriodType.SpecifiedPeriod:
                    sodCloudLoadParameters.Period.Value = null;
                    sodCloudLoadParameters.LastDays.Value = null;
                    break;
            }
        }
    }
}
