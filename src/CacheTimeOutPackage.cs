using System;

namespace Fluent.CacheControl
{
    /// <summary>
    /// Objeto que gerencia o pacote contendo o objeto para gerenciamento do prazo de validade interno no cache.
    /// </summary>
    /// <typeparam name="T">Tipo do objeto contido no pacote.</typeparam>
    public class CacheTimeOutPackage<T>
    {
        /// <summary>
        /// Prazo de validade limite até expirar o cache.
        /// </summary>
        public DateTime Validate { get; set; }

        /// <summary>
        /// Conteúdo do objeto a ser armazenado no cache.
        /// </summary>
        public T Content { get; set; }

        /// <summary>
        /// Indica se o objeto do cache foi expirado.
        /// </summary>
        public bool Expired { get => this.Validate < DateTime.Now; }
    }
}
