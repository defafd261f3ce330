namespace Lorvomex.Business.Cloud.Interfaces.Services.Permissions
{
    /// <summary>
    /// Wynik sprawdzenia uprawnienia do operacji.
    /// </summary>
    public class OperationPermissionCheckResult
    {
        public bool Allowed { get; set; }

        public string Message { get; set; }

        public string Title { get; set; }
    }
}
