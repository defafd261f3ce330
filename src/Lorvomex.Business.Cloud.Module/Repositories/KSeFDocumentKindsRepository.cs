/*
 * Serves a fixed, in-memory list of seven KSeF invoice kinds, each pairing an Id with a display
 * name and a document type code, through the card index kind repository interface. Reads hand out
 * copies, so a caller editing a GetById result leaves the stored entries unchanged.
 */
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Interfaces;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using System.Collections.Generic;

namespace Lorvomex.Business.Cloud.Module.Repositories
{
    /// <summary>
    /// Repositorium KSeFDocumentKind
    /// </summary>
    public class KSeFDocumentKindsRepository : ICardIndexKindRepository<KSeFDocumentKind>
    {
        /// <summary>
        /// Ids run 1 to 7 with no gaps. GetById matches on Id alone, so a duplicate Id here would
        /// make the later entry unreachable.
        /// </summary>
        private readonly List<KSeFDocumentKind> _collection = new List<KSeFDocumentKind>()
        {
             new KSeFDocumentKind { Id = 1, CardName = "VAT - Faktury podstawowe", DocumentType="VAT" },
             new KSeFDocumentKind { Id = 2, CardName = "KOR - Faktury korygujące", DocumentType="KOR" },
             new KSeFDocumentKind { Id = 3, CardName = "ZAL - Faktury zaliczkowe", DocumentType="ZAL" },
             new KSeFDocumentKind { Id = 4, CardName = "ROZ - Faktury rozliczające", DocumentType="ROZ" },
             new KSeFDocumentKind { Id = 5, CardName = "UPR - Faktury uproszczone", DocumentType="UPR" },
             new KSeFDocumentKind { Id = 6, CardName = "KOR_ZAL - Korekty faktur zaliczkowych", DocumentType="KOR_ZAL" },
             new KSeFDocumentKind { Id = 7, CardName = "KOR_ROZ - Korekty faktur rozliczających", DocumentType="KOR_ROZ" },
        };

        /// <summary>
        /// Pobranie wszystkich obiektów
        /// </summary>
        /// <returns>Zwraca listę obiektów</returns>
        public List<KSeFDocumentKind> GetAll()
        {
            // Only the list is copied, so adding or removing entries in the result leaves the
            // repository untouched. The items are the same objects as the stored ones.
            return new List<KSeFDocumentKind>(_collection);
        }

        /// <summary>
        /// Pobranie obiektu po Id
        /// </summary>
        /// <param name="id">Id obiektu</param>
        /// <returns>Zwraca instancę obiektu lub null, jeżeli nie istnieje</returns>
        public KSeFDocumentKind GetById(int id)
        {
            // Find returns the first item with a matching Id, or null when none matches, for
            // example for id 0 or 8.
            var item = _collection.Find(it => it.Id == id);

            // A new object is built field by field, so changes to the returned instance never
            // reach the stored entry.
            if (item != null)
                return new KSeFDocumentKind
                {
                    Id = item.Id,
                    CardName = item.CardName,
                    DocumentType = item.DocumentType
                };

            return null;
        }

        public void Delete(int id)
        {
            throw new System.NotImplementedException();
        }

        public void SetKinds(IEnumerable<int> CardItemIds, int kindId)
        {
            throw new System.NotImplementedException();
        }

        public void SetKinds(ICardIndexQueryFilter query, int kindId)
        {
            throw new System.NotImplementedException();
        }
    }
}
