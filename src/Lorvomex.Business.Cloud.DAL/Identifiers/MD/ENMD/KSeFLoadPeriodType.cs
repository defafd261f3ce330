namespace Lorvomex.Business.Cloud.DAL.Identifiers.MD.ENMD
{
    /// <summary>
    /// Rodzaj okresu wczytywania faktur KSeF.
    /// </summary>
    public enum KSeFLoadPeriodType
    {
        /// <summary>Ostatnie dni.</summary>
        Days = 1,

        /// <summary>Okres.</summary>
        Period = 2,

        /// <summary>Wskazany okres (od - do).</summary>
        SpecifiedPeriod = 3
    }
}
