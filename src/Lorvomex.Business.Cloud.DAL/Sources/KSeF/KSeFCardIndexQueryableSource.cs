/*
 * Serves the KSeF invoice card index with rows from the repository and keeps the list from the
 * last GetQueryable call. The flag queries therefore answer about exactly the rows the card index
 * was given. Until GetQueryable is first called that list is empty, so no update is reported as
 * needed and no rows match.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.App.Interfaces.Lists;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Enums;
using Lorvomex.Business.Cloud.Interfaces.Repositories;
using Lorvomex.Business.Cloud.ViewLayer.Interfaces.Providers;

namespace Lorvomex.Business.Cloud.DAL.Sources.KSeF
{
    /// <summary>
    /// Źródło wierszy kartoteki faktur KSeF; zna wiersze, które wydało kartotece.
    /// </summary>
    public class KSeFCardIndexQueryableSource<T> : ICardIndexQueryableSource<T>, IKSeFCardIndexDataProvider where T : KSeFCardIndexDTO
    {
        private readonly IKSeFCardIndexRepository _repository;
        private List<T> _rows = new List<T>();

        public KSeFCardIndexQueryableSource(IKSeFCardIndexRepository repository)
        {
            _repository = repository;
        }

        /// <inheritdoc />
        public bool IsCloudLinksUpdateNeeded => _rows.Any(row => row.LocalFlags.HasFlag(KSeFCardIndexDTOLocalFlags.CloudBoundApproved));

        /// <inheritdoc />
        public IQueryable<T> GetQueryable()
        {
            // Each call replaces the kept list; OfType<T> drops repository rows that are not of
            // type T.
            _rows = _repository.GetAll().OfType<T>().ToList();
            return _rows.AsQueryable();
        }

        /// <inheritdoc />
        public IEnumerable<KSeFCardIndexDTO> GetRowsWithLocalFlags(KSeFCardIndexDTOLocalFlags flags) =>
            _rows.Where(row => (row.LocalFlags & flags) == flags).ToList();
    }
}
