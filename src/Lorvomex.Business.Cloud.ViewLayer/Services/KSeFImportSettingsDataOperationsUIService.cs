using System.Linq;
using System.Xml.Linq;
using Sage.PL.Common.Interfaces.UserSettings;

namespace Lorvomex.Business.Cloud.ViewLayer.Services
{
    /// <summary>
    /// Operacje na danych ustawień importu faktur KSeF.
    /// </summary>
    public class KSeFImportSettingsDataOperationsUIService
    {
        private const string SettingsKey = "KSeFImportSettings";

        private readonly IUserSettingsService _userSettingsService;

        public KSeFImportSettingsDataOperationsUIService(IUserSettingsService userSettingsService)
        {
            _userSettingsService = userSettingsService;
        }

        /// <summary>
        /// Zapisane ustawienia, a przed pierwszym zapisem wartości domyślne z metadanych.
        /// </summary>
        /// <param name="dataMetadata">Metadane danych ustawień.</param>
        /// <returns>Dane ustawień (XML).</returns>
        public string SetInitialImportSettingsData(string dataMetadata)
        {
            var saved = _userSettingsService.GetSetting(SettingsKey);
            if (!string.IsNullOrWhiteSpace(saved))
            {
                return saved;
            }

            var metadata = XElement.Parse(dataMetadata);
            return new XElement((string)metadata.Attribute("Name"),
                metadata.Elements("Field").Select(field => new XElement((string)field.Attribute("Name"), (string)field.Attribute("DefaultValue"))))
                .ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Zapisuje ustawienia importu.
        /// </summary>
        /// <param name="settingsXml">Dane ustawień (XML).</param>
        public void SaveKSeFImportSettings(string settingsXml) => _userSettingsService.SaveSetting(SettingsKey, settingsXml);
    }
}
