/*
 * Holds one row of the KSeF invoice card index as plain settable properties with no logic or
 * validation, so any value, including the nullable date, template id and third-subject role, may
 * be unset.
 */
using System;
using Lorvomex.Business.Cloud.Interfaces.Enums;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;

namespace Lorvomex.Business.Cloud.Interfaces.DTO
{
    /// <summary>
    /// Wiersz kartoteki faktur KSeF.
    /// </summary>
    public class KSeFCardIndexDTO
    {
        public Guid Guid { get; set; }

        public DateTime? IssueDateKSeF { get; set; }

        public string DocumentNumberKSeF { get; set; }

        public string StatusKSeF { get; set; }

        public InvoiceBoundType InvoiceBoundType { get; set; }

        public string SchemaVersion { get; set; }

        public int? TemplateId { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// Nothing here keeps this role consistent with IsThirdSubject; the two are set
        /// independently.
        /// </summary>
        public RolaPodmiotu3V3? ThirdSubjectRole { get; set; }

        public bool IsThirdSubject { get; set; }

        /// <summary>Lokalne znaczniki wiersza.</summary>
        public KSeFCardIndexDTOLocalFlags LocalFlags { get; set; }
    }
}
