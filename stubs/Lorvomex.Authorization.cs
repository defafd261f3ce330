// Stand-in for the maker's sign-in service (Lorvomex.Authorization.*): the token is the one the in-memory cloud holds.
using System.Threading.Tasks;

namespace Lorvomex.Authorization.Application.Interfaces
{
    public interface IAuthSessionManager
    {
        Task<string> GetTokenAsync(bool forceRefresh);
    }
}
