/*
 * Plain data holder for a KSeF document kind: an Id, a card name and a document type.
 */
namespace Lorvomex.Business.Cloud.Interfaces.DTO
{
    /// <summary>
    /// Rodzaj dokumentu KSeF.
    /// </summary>
    public class KSeFDocumentKind
    {
        public int Id { get; set; }

        public string CardName { get; set; }

        public string DocumentType { get; set; }
    }
}
