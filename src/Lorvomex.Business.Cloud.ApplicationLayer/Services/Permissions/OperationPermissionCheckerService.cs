/*
 * Turns the yes or no answer of IPermissionsManager into a result object. An allowed result
 * carries no title or message. A denied one has a fixed title and a message that names the
 * operation code and asks the user to contact the system administrator.
 */
using Sage.PL.Users.Interfaces.Services;
using Lorvomex.Business.Cloud.Interfaces.Services.Permissions;

namespace Lorvomex.Business.Cloud.ApplicationLayer.Services.Permissions
{
    /// <summary>
    /// Sprawdza uprawnienia użytkownika do operacji w uprawnieniach programu.
    /// </summary>
    public class OperationPermissionCheckerService : IOperationPermissionCheckerService
    {
        private const string NoPermissionTitle = "Brak uprawnień";

        private readonly IPermissionsManager _permissionsManager;

        public OperationPermissionCheckerService(IPermissionsManager permissionsManager)
        {
            _permissionsManager = permissionsManager;
        }

        /// <inheritdoc />
        public OperationPermissionCheckResult Check(string operationCode)
        {
            // Title and Message stay null on an allowed result, so callers should read them only
            // when Allowed is false.
            if (_permissionsManager.HasPermission(operationCode))
            {
                return new OperationPermissionCheckResult { Allowed = true };
            }

            return new OperationPermissionCheckResult
            {
                Allowed = false,
                Title = NoPermissionTitle,
                Message = $"Nie masz uprawnień do wykonania tej operacji ({operationCode}). Skontaktuj się ze swoim Administratorem systemu."
            };
        }
    }
}
