using Sage.PL.Common.Metadata.API;
using Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD;

namespace Lorvomex.Business.Cloud.DAL.Extensions
{
    /// <summary>
    /// Odczyt wartości pól metadanych.
    /// </summary>
    public static class MetadataFieldExtensions
    {
        /// <summary>Rodzaj okresu wczytywania faktur KSeF.</summary>
        public static KSeFLoadPeriodType GetValue(this MetadataField<int?> field) => (KSeFLoadPeriodType)(field.Value ?? 0);
    }
}
