using System;

namespace Lorvomex.Business.Cloud.Interfaces.Enums
{
    /// <summary>
    /// Lokalne znaczniki wiersza kartoteki faktur KSeF.
    /// </summary>
    [Flags]
    public enum KSeFCardIndexDTOLocalFlags
    {
        None = 0,

        /// <summary>Powiązanie z Chmurą zatwierdzone lokalnie, do aktualizacji w Chmurze.</summary>
        CloudBoundApproved = 1
    }
}
