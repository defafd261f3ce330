using System;
using Sage.PL.Common.Application.LifetimeManagement;
using Sage.PL.Users.Interfaces.Services;

namespace Lorvomex.Business.Cloud.Module.Tools
{
    /// <summary>
    /// Po wylogowaniu użytkownika z aplikacji likwiduje tworzone instancje obiektów.
    /// </summary>
    public class UserLogOffCacheReset : LifetimeControlMediator
    {
        /// <summary>
        /// Konstruktor UserLogOffCacheReset.
        /// </summary>
        public UserLogOffCacheReset(ILoginService loginService)
        {
            // Resets only follow log-offs raised after this object is constructed.
            loginService.UserLoggedOff += LoginService_UserLoggedOff;
        }

        private void LoginService_UserLoggedOff(object sender, EventArgs e)
        {
            // Drops the tracked instances so the next user starts with new ones.
            UnloadCurrentInstances();
        }
    }
}
