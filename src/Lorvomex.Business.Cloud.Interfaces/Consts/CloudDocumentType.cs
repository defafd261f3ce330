namespace Lorvomex.Business.Cloud.Interfaces.Consts
{
    /// <summary>
    /// Rodzaj dokumentu chmurowego.
    /// </summary>
    public enum CloudDocumentType
    {
        /// <summary>Faktura z KSeF.</summary>
        KSeF,

        /// <summary>eDokument (SOD).</summary>
        Sod
    }
}
