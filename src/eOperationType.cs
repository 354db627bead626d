namespace Fluent.CacheControl
{
    /// <summary>
    /// Tipos de operação no cache.
    /// </summary>
    public enum eOperationType
    {
        /// <summary>
        /// Adicionar um objeto no cache.
        /// </summary>
        ADD,

        /// <summary>
        /// Excluir um objeto do cache.
        /// </summary>
        DELETE,

        /// <summary>
        /// Obter um objeto do cache.
        /// </summary>
        GET
    }
}
