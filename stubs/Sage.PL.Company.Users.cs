// Stand-in for the host ERP shell's company and user services (Sage.PL.Company.*, Sage.PL.Users.*):
// log-on state and operation permissions as set by the example or a test. Not the real shell.
using System;
using System.Collections.Generic;

namespace Sage.PL.Company.Interfaces.Events
{
    public class CompanyDataChangedEventArgs : EventArgs { }
}

namespace Sage.PL.Company.Interfaces.Services
{
    public interface ICompanyDataService { }
}

namespace Sage.PL.Users.Interfaces.Services
{
    public interface ILoginService
    {
        event EventHandler UserLoggedOff;

        bool IsUserLoggedOn();
    }

    public interface IPermissionsManager
    {
        bool IsAdmin { get; }

        bool HasPermission(string operationCode);
    }

    public class LoginService : ILoginService
    {
        public event EventHandler UserLoggedOff;

        public bool LoggedOn { get; set; }

        public bool IsUserLoggedOn() => LoggedOn;

        public void LogOff()
        {
            LoggedOn = false;
            UserLoggedOff?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Every operation is allowed but those in <see cref="Denied"/>.</summary>
    public class PermissionsManager : IPermissionsManager
    {
        public bool IsAdmin { get; set; }

        public HashSet<string> Denied { get; } = new HashSet<string>();

        public bool HasPermission(string operationCode) => !Denied.Contains(operationCode);
    }
}
