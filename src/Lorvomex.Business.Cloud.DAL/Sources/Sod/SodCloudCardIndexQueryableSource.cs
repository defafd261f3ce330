/*
 * Exposes the cloud document repository's rows as a queryable list for the card index. Each
 * GetQueryable call reloads all rows through GetAll and keeps only those of type T. The result
 * wraps an in-memory list, so queries on it run as LINQ to Objects.
 */
using System.Linq;
using Sage.PL.App.Interfaces.Lists;
using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.Business.Cloud.Interfaces.Repositories;

namespace Lorvomex.Business.Cloud.DAL.Sources.Sod
{
    /// <summary>
    /// Źródło wierszy kartoteki dokumentów chmurowych.
    /// </summary>
    public class SodCloudCardIndexQueryableSource<T> : ICardIndexQueryableSource<T> where T : SodCloudCardIndexDto
    {
        private readonly ISodCloudCardIndexRepository _repository;

        public SodCloudCardIndexQueryableSource(ISodCloudCardIndexRepository repository)
        {
            _repository = repository;
        }

        /// <inheritdoc />
        public IQueryable<T> GetQueryable() => _repository.GetAll().OfType<T>().AsQueryable();
    }
}
