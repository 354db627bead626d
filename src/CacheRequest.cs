using System;

namespace Fluent.CacheControl
{
    /// <summary>
    /// Sent across processes as JSON, so Content must survive a JSON round trip, and TimeOut of
    /// zero or less makes the entry expire at once.
    /// </summary>
    public class CacheRequest
    {
        /// <summary>
        /// ID do objeto do cache na memória.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Conteúdo a ser armazenado no cache quando for uma operação ADD.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Operação do cache a ser tratado pelo servidor do cache.
        /// </summary>
        public eOperationType OperationType { get; set; }

        /// <summary>
        /// Validade geral do cache.
        /// </summary>
        public TimeSpan TimeOut { get; set; }
    }
}
