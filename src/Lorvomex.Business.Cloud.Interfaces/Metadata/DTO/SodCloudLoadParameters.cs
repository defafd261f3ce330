/*
 * Holds the settings for loading cloud documents as nullable metadata fields. Each field is
 * created with the object and has no setter, so callers change field values but never replace a
 * field.
 */
using System;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry wczytywania dokumentów chmurowych.
    /// </summary>
    public class SodCloudLoadParameters : MetadataDTO
    {
        public MetadataField<int?> PeriodType { get; } = new MetadataField<int?>();

        public MetadataField<int?> LastDays { get; } = new MetadataField<int?>();

        public MetadataField<int?> Period { get; } = new MetadataField<int?>();

        public MetadataField<DateTime?> PeriodFrom { get; } = new MetadataField<DateTime?>();

        public MetadataField<DateTime?> PeriodTo { get; } = new MetadataField<DateTime?>();
    }
}
