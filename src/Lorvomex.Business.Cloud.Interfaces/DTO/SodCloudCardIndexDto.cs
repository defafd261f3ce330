using System;

namespace Lorvomex.Business.Cloud.Interfaces.DTO
{
    /// <summary>
    /// Wiersz kartoteki dokumentów chmurowych.
    /// </summary>
    public class SodCloudCardIndexDto
    {
        public Guid IdDokumentu { get; set; }
    }
}
