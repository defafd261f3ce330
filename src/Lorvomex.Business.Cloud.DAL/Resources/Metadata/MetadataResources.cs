namespace Lorvomex.Business.Cloud.DAL.Resources.Metadata
{
    /// <summary>
    /// Metadane danych i formularzy modułu.
    /// </summary>
    public static class MetadataResources
    {
        /// <summary>
        /// Metadane danych ustawień importu faktur KSeF: pola z wartościami domyślnymi.
        /// </summary>
        public const string KSeFImportSettingsDataMetadata =
            "<DataMetadata Name=\"KSeFImportSettings\">" +
            "<Field Name=\"ImportByXML\" Type=\"Boolean\" DefaultValue=\"true\" />" +
            "<Field Name=\"ClearSelectedInvoicesAfterImport\" Type=\"Boolean\" DefaultValue=\"false\" />" +
            "</DataMetadata>";

        /// <summary>
        /// Metadane formularza ustawień importu faktur KSeF.
        /// </summary>
        public const string KSeFImportSettingsUIMetadata =
            "<UIMetadata Name=\"KSeFImportSettings\">" +
            "<CheckBox Field=\"ImportByXML\" Label=\"Wprowadzaj faktury na podstawie pliku XML\" />" +
            "<CheckBox Field=\"ClearSelectedInvoicesAfterImport\" Label=\"Odznacz faktury po wprowadzeniu do bufora\" />" +
            "</UIMetadata>";
    }
}
