namespace Lorvomex.Business.Cloud.Interfaces.Services.Permissions
{
    /// <summary>
    /// Sprawdza uprawnienie użytkownika do operacji.
    /// </summary>
    public interface IOperationPermissionCheckerService
    {
        /// <summary>
        /// Sprawdza uprawnienie do operacji o podanym kodzie.
        /// </summary>
        /// <param name="operationCode">Kod operacji, np. HMF2248.</param>
        OperationPermissionCheckResult Check(string operationCode);
    }
}
