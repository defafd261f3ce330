// Stand-in for the maker's cloud client (Lorvomex.PL.Common.eArchive.*) and its cloud server: a small in-memory
// cloud, fed by the example or a test, holding KSeF invoices, eDocuments, their content, the import buffer,
// the cloud user, the client configuration and the sign-in token. Not the real client; it reaches no server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorvomex.Authorization.Application.Interfaces;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Exceptions;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.Company.Interfaces.Events;

namespace Lorvomex.PL.Common.eArchive.DTO.FA3
{
    /// <summary>Rola podmiotu trzeciego (schemat FA(3)).</summary>
    public enum RolaPodmiotu3V3 { Faktor = 1, Odbiorca = 2 }
}

namespace Lorvomex.PL.Common.eArchive.DTO
{
    public enum InvoiceBoundType { None, Sale, Purchase }

    public enum LorvomexEDokumentyDocumentStatus { Nowy, Ukryty }

    public enum TargetVisibilityValue { Visible, Hidden }

    public class InvoiceToGet
    {
        public Guid Id { get; set; }

        public DateTime? KsefDate { get; set; }

        public string KsefNumber { get; set; }

        public string KsefStatus { get; set; }

        public InvoiceBoundType InvoiceBound { get; set; }

        public string SchemaVersion { get; set; }

        public int? TemplateId { get; set; }

        public string DocumentNumber { get; set; }

        public RolaPodmiotu3V3? ThirdSubjectRole { get; set; }

        public bool IsThirdSubject { get; set; }
    }

    public class DocumentsListDtoV3
    {
        public Guid DocumentId { get; set; }

        public LorvomexEDokumentyDocumentStatus DocumentStatus { get; set; }

        public string DocumentStatusMessage { get; set; }
    }
}

namespace Lorvomex.PL.Common.eArchive.API.Const
{
    public static class EArchiveOperationNames
    {
        public const string ShowInvoicesListFromKsef = "ShowInvoicesListFromKsef";
    }
}

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class ExecuteEArchiveOperationArgs
    {
        public int id { get; set; }
    }

    public class KSeFInvoicesImportArgs
    {
        public bool ImportByXML { get; set; }

        public bool ClearSelectedInvoicesAfterImport { get; set; }
    }

    public class KSeFInvoicesImportResult
    {
        public int ImportedCount { get; set; }
    }
}

namespace Lorvomex.PL.Common.eArchive.API.Exceptions
{
    public class EArchiveException : Exception
    {
        public EArchiveException(string message, bool hasCloudResponseError) : base(message) => HasCloudResponseError = hasCloudResponseError;

        public bool HasCloudResponseError { get; }
    }
}

namespace Lorvomex.PL.Common.eArchive.API.Tools
{
    public class EArchiveExceptionInfo
    {
        private readonly string _text;

        public EArchiveExceptionInfo(string nip, string companyEnvironmentId, string organizationEnvironmentId, DateTime time, string userName) =>
            _text = $"NIP: {nip}{Environment.NewLine}Środowisko firmy: {companyEnvironmentId}{Environment.NewLine}" +
                $"Środowisko organizacji: {organizationEnvironmentId}{Environment.NewLine}Czas: {time:yyyy-MM-dd HH:mm:ss}{Environment.NewLine}Użytkownik: {userName}";

        public override string ToString() => _text;
    }
}

namespace Lorvomex.PL.Common.eArchive.API.Interfaces
{
    public interface ICloudConfigurationStatus
    {
        event EventHandler<CompanyDataChangedEventArgs> ConfigurationStatusChanged;

        bool IsConfigurationValid { get; }
    }

    public interface IClientConfig
    {
        string CompanyNip { get; }

        string CompanyEnvironmentId { get; }

        string OrganizationEnvironmentId { get; }

        bool IsCloudConnectionConfigurationSet();
    }

    public interface IKSeFInvoicesImportService
    {
        bool IsInvoicesImportInProgress { get; }

        List<InvoiceToGet> GetInvoices();

        Task<KSeFInvoicesImportResult> ImportInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args, CancellationToken cancellationToken, IProgress<int> progress);

        Task ProcessKseFInvoicesImportedToBufferAsync();

        Task ProcessKseFInvoiceDeletedFromBufferAsync(Guid invoiceId);
    }

    public interface ILorvomexCloudInvoiceFileService
    {
        Task<byte[]> GetInvoicePdfFromLorvomexCloudAsync(Guid eArchiveGuid);

        string GetInvoiceXml(Guid invoiceId);
    }

    public interface IeArchiveOperationService
    {
        void ExecuteOperation(string operationName, ExecuteEArchiveOperationArgs args);
    }

    public interface ICurrentUserLorvomexIdService
    {
        string UserName { get; }
    }

    public interface ICurrentUserLorvomexIdController
    {
        Task ChangeUser(bool showLoginWindow);
    }

    public interface ISodCloudApiClient
    {
        Task<bool> IsUserLoggedInAsync();

        List<DocumentsListDtoV3> GetDocuments();

        string GetDocumentContent(Guid documentId);
    }

    public interface ISodCloudService
    {
        Task<string> GetDocumentUrlByGuidAsync(Guid documentGuid);
    }

    public interface ILorvomexSodInvoiceImportService
    {
        Task ImportInvoicesAsync(IEnumerable<Guid> documentGuids);

        Task SetDocumentsStatusAsync(TargetVisibilityValue visibility, IEnumerable<DocumentsListDtoV3> documents);
    }
}

namespace Lorvomex.PL.Common.eArchive
{
    /// <summary>The cloud, in memory: what the example or a test puts in, and what the module does to it.</summary>
    public class InMemoryCloud : ICloudConfigurationStatus, IClientConfig, IKSeFInvoicesImportService, ILorvomexCloudInvoiceFileService,
        IeArchiveOperationService, ICurrentUserLorvomexIdService, ICurrentUserLorvomexIdController, ISodCloudApiClient, ISodCloudService,
        ILorvomexSodInvoiceImportService, IAuthSessionManager
    {
        private bool _isConfigured;

        public event EventHandler<CompanyDataChangedEventArgs> ConfigurationStatusChanged;

        /// <summary>Whether the cloud connection is configured; a change is announced.</summary>
        public bool IsConfigured
        {
            get => _isConfigured;
            set
            {
                if (_isConfigured != value)
                {
                    _isConfigured = value;
                    ConfigurationStatusChanged?.Invoke(this, new CompanyDataChangedEventArgs());
                }
            }
        }

        public string CompanyNip { get; set; }

        public string CompanyEnvironmentId { get; set; }

        public string OrganizationEnvironmentId { get; set; }

        /// <summary>The cloud user that <see cref="ChangeUser"/> logs in.</summary>
        public string ConfiguredUser { get; set; }

        public string UserName { get; set; }

        public string Token { get; set; }

        /// <summary>Base address of the eDocuments application (a setting).</summary>
        public string BaseAddress { get; set; }

        public List<InvoiceToGet> Invoices { get; } = new List<InvoiceToGet>();

        public List<DocumentsListDtoV3> Documents { get; } = new List<DocumentsListDtoV3>();

        public Dictionary<Guid, string> Contents { get; } = new Dictionary<Guid, string>();

        public List<InvoiceToGet> Buffer { get; } = new List<InvoiceToGet>();

        public List<InvoiceToGet> Processed { get; } = new List<InvoiceToGet>();

        public List<Guid> ImportedDocuments { get; } = new List<Guid>();

        public List<KeyValuePair<string, ExecuteEArchiveOperationArgs>> Operations { get; } = new List<KeyValuePair<string, ExecuteEArchiveOperationArgs>>();

        public bool IsConfigurationValid => IsConfigured;

        public bool IsInvoicesImportInProgress { get; private set; }

        public bool IsCloudConnectionConfigurationSet() => IsConfigured;

        public List<InvoiceToGet> GetInvoices() => Invoices.ToList();

        public List<DocumentsListDtoV3> GetDocuments() => Documents.ToList();

        public string GetInvoiceXml(Guid invoiceId) => Contents.TryGetValue(invoiceId, out var content) ? content : null;

        public string GetDocumentContent(Guid documentId) => GetInvoiceXml(documentId);

        public Task<KSeFInvoicesImportResult> ImportInvoicesAsync(List<InvoiceToGet> invoices, KSeFInvoicesImportArgs args, CancellationToken cancellationToken, IProgress<int> progress) => Run(() =>
        {
            IsInvoicesImportInProgress = true;
            try
            {
                var missing = invoices.FirstOrDefault(invoice => Invoices.All(held => held.Id != invoice.Id));
                if (missing != null)
                {
                    throw new EArchiveException($"Chmura nie zawiera faktury {missing.KsefNumber}.", true);
                }
                Buffer.AddRange(invoices.Where(invoice => Buffer.All(buffered => buffered.Id != invoice.Id)));
                return new KSeFInvoicesImportResult { ImportedCount = invoices.Count };
            }
            finally
            {
                IsInvoicesImportInProgress = false;
            }
        });

        public Task ProcessKseFInvoicesImportedToBufferAsync() => Run(() =>
        {
            if (!IsConfigured)
            {
                throw new EArchiveException("Połączenie z Chmurą nie jest skonfigurowane.", false);
            }
            Processed.AddRange(Buffer);
            Buffer.Clear();
            return true;
        });

        public Task ProcessKseFInvoiceDeletedFromBufferAsync(Guid invoiceId) => Run(() =>
            Buffer.RemoveAll(invoice => invoice.Id == invoiceId) > 0 ? true : throw new EArchiveException($"Bufor nie zawiera faktury {invoiceId}.", false));

        public Task<byte[]> GetInvoicePdfFromLorvomexCloudAsync(Guid eArchiveGuid) =>
            Task.FromResult(GetInvoiceXml(eArchiveGuid) is string content ? Encoding.UTF8.GetBytes(content) : null);

        public void ExecuteOperation(string operationName, ExecuteEArchiveOperationArgs args) =>
            Operations.Add(new KeyValuePair<string, ExecuteEArchiveOperationArgs>(operationName, args));

        public Task ChangeUser(bool showLoginWindow) => Run(() =>
            UserName = ConfiguredUser ?? throw new EArchiveException("Nie skonfigurowano użytkownika Chmury Pridavan.", false));

        public Task<bool> IsUserLoggedInAsync() => Task.FromResult(UserName != null);

        public Task<string> GetDocumentUrlByGuidAsync(Guid documentGuid) => Task.FromResult($"{BaseAddress?.TrimEnd('/')}/{documentGuid}");

        public Task ImportInvoicesAsync(IEnumerable<Guid> documentGuids) => Run(() =>
        {
            var missing = documentGuids.Where(id => Documents.All(document => document.DocumentId != id)).ToList();
            if (missing.Any())
            {
                throw new EArchiveException($"Chmura nie zawiera dokumentu {missing[0]}.", true);
            }
            ImportedDocuments.AddRange(documentGuids);
            return true;
        });

        public Task SetDocumentsStatusAsync(TargetVisibilityValue visibility, IEnumerable<DocumentsListDtoV3> documents) => Run(() =>
        {
            foreach (var change in documents)
            {
                foreach (var document in Documents.Where(document => document.DocumentId == change.DocumentId))
                {
                    document.DocumentStatus = change.DocumentStatus;
                    document.DocumentStatusMessage = change.DocumentStatusMessage;
                }
            }
            return true;
        });

        public Task<string> GetTokenAsync(bool forceRefresh) => Task.FromResult(Token);

        private static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }
}
