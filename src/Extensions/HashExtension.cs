using Newtonsoft.Json;

namespace Fluent.CacheControl.Extensions
{
    public static class HashExtension
    {
        /// <summary>
        /// Obtém o hashcode de um objeto.
        /// </summary>
        /// <param name="entity">Entidade a ter o hashcode gerado.</param>
        /// <returns>Hashcode gerado.</returns>
        public static string Hash(this object entity)
        {
            // string.GetHashCode is not stable across processes or runtimes, so this value should
            // not be stored or compared between them.
            return JsonConvert.SerializeObject(entity).GetHashCode().ToString();
        }
    }
}
