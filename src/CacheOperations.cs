using Fluent.ProcessCommunication;
using System;
using System.Threading.Tasks;

namespace Fluent.CacheControl
{
    /// <summary>
    /// Provê operações com o cache.
    /// </summary>
    public class CacheOperations
    {
        /// <summary>
        /// Nome do cliente. Nesse nome será alocado um canal de comunicação para envio e resposta dos dados.
        /// </summary>
        public string Client { get; set; }

        /// <summary>
        /// Provê operações com o cache.
        /// </summary>
        /// <param name="client">Nome do cliente. Nesse nome será alocado um canal de comunicação para envio e resposta dos dados.</param>
        public CacheOperations(string client)
        {
            this.Client = client;
        }

        /// <summary>
        /// Método que abre o canal de comunicação com o servidor de cache. É necessário chamar esse método na main de cada executável que precisa utilizar o cache.
        /// </summary>
        public void Init()
        {
            new FluentCacheControCallback().Init(Client);
        }

        /// <summary>
        /// Adiciona um item no cache, caso com o mesmo ID ele sobrescreve.
        /// </summary>
        /// <param name="key">ID do cache.</param>
        /// <param name="content">Conteúdo a ser salvo.</param>
        /// <param name="timeOut">Tempo de validade do item do cache, após esse prazo ele é excluído do cache.</param>
        /// <returns>Processamento remoto do cache realizado em outro processo ou thread.</returns>
        public OperationReturn Add(string key, object content, TimeSpan timeOut)
        {
            try
            {
                var request = new CacheRequest { Content = content, Key = key, OperationType = eOperationType.ADD, TimeOut = timeOut };
                // Waits up to 10 * 1000 ms (10 seconds); a timeout comes back as an
                // OperationReturn with TIMEOUT instead of an exception.
                return new ProcessCommunicationPost(Client).Post<OperationReturn>(request, 10 * 1000);
            }
            catch (TimeoutException) { return new OperationReturn(eOperationReturn.TIMEOUT); }
        }
        /// <summary>
        /// Adiciona um item no cache, caso com o mesmo ID ele sobrescreve.
        /// </summary>
        /// <param name="key">ID do cache.</param>
        /// <param name="content">Conteúdo a ser salvo.</param>
        /// <param name="timeOut">Tempo de validade do item do cache, após esse prazo ele é excluído do cache.</param>
        public void AddAsync(string key, object content, TimeSpan timeOut)
        {
            var cache = new CacheRequest { Content = content, Key = key, OperationType = eOperationType.ADD, TimeOut = timeOut };
            // Fire-and-forget: the caller returns at once, and only TimeoutException is swallowed
            // inside the task.
            Task.Run(() =>
            {
                try
                {
                    // PostAsync gives no reply, so an unreachable cache host goes unnoticed and
                    // the item is simply not stored.
                    new ProcessCommunicationPost(Client).PostAsync(cache);
                }
                catch (TimeoutException) { }
            });
        }

        /// <summary>
        /// Obtém um item do cache.
        /// </summary>
        /// <typeparam name="T">Tipo da instância do item do cache.</typeparam>
        /// <param name="key">ID do cache.</param>
        /// <returns>Instância do objeto do cache.</returns>
        public T Get<T>(string key)
        {
            try
            {
                // A timeout yields default(T), so for a reference type a missing item and an
                // unreachable cache look the same.
                return (T)Get(typeof(T), key);
            }
            catch (TimeoutException) { return default(T); }
        }

        /// <summary>
        /// Obtém um item do cache.
        /// </summary>
        /// <param name="returnType">Tipo de retorno.</param>
        /// <param name="key">ID do cache.</param>
        /// <returns>Instância do objeto do cache.</returns>
        public object Get(Type returnType, string key)
        {
            var request = new CacheRequest { Key = key, OperationType = eOperationType.GET };
            // TimeoutException is not caught here, so callers of this overload must handle it
            // themselves.
            return new ProcessCommunicationPost(Client).Post(returnType, request, 10 * 1000);
        }

        /// <summary>
        /// Exclui um item do cache.
        /// </summary>
        /// <param name="key">ID do cache.</param>
        /// <returns>Processamento remoto do cache realizado em outro processo ou thread.</returns>
        public OperationReturn Delete(string key)
        {
            try
            {
                var request = new CacheRequest { Key = key, OperationType = eOperationType.DELETE };
                // Same 10-second wait as Add; a timeout maps to TIMEOUT and any other failure
                // propagates.
                return new ProcessCommunicationPost(Client).Post<OperationReturn>(request, 10 * 1000);
            }
            catch (TimeoutException) { return new OperationReturn(eOperationReturn.TIMEOUT); }
        }

        /// <summary>
        /// Método que obtém um item novo a partir do cache ou não obtém um item novo a partir de uma função no caso de o item no cache ter expiração. Por exemplo, caso um item no cache tenha expirado então o item é renovado automaticamente.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto do cache.</typeparam>
        /// <param name="key">ID do cache.</param>
        /// <param name="timeout">Tempo de validade para renovação do item no cache.</param>
        /// <param name="func">Função que renova o item do cache.</param>
        /// <returns>Retorna o conteúdo do item no cache.</returns>
        public T GetPackage<T>(string key, TimeSpan timeout, Func<T> func)
        {
            // Adapts a parameterless function to the object[] overload; the array it receives is
            // ignored.
            return GetPackage(key, timeout, (object[] parameters) => func.Invoke());
        }

        /// <summary>
        /// Método que obtém um item novo a partir do cache ou não obtém um item novo a partir de uma função no caso de o item no cache ter expiração. Por exemplo, caso um item no cache tenha expirado então o item é renovado automaticamente.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto do cache.</typeparam>
        /// <param name="key">ID do cache.</param>
        /// <param name="timeout">Tempo de validade para renovação do item no cache.</param>
        /// <param name="func">Função que renova o item do cache.</param>
        /// <param name="param">Parâmetro que será repassado para a função func, caso ela seja utilizada.</param>
        /// <returns>Retorna o conteúdo do item no cache.</returns>
        public T GetPackage<T>(string key, TimeSpan timeout, Func<object, T> func, object param)
        {
            // Wraps the single parameter in a one-element array so the object[] overload can pass
            // it back at index 0.
            return GetPackage(key, timeout, (object[] localParam) => func(localParam[0]), new object[] { param });
        }

        /// <summary>
        /// Método que obtém um item novo a partir do cache ou não obtém um item novo a partir de uma função no caso de o item no cache ter expiração. Por exemplo, caso um item no cache tenha expirado então o item é renovado automaticamente.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto do cache.</typeparam>
        /// <param name="key">ID do cache.</param>
        /// <param name="timeout">Tempo de validade para renovação do item no cache.</param>
        /// <param name="func">Função que renova o item do cache.</param>
        /// <param name="param">Parâmetros que será repassado para a função func, caso ela seja utilizada.</param>
        /// <returns>Retorna o conteúdo do item no cache.</returns>
        public T GetPackage<T>(string key, TimeSpan timeout, Func<object[], T> func, params object[] param)
        {
            // A timeout here returns null, which is handled like a cache miss, so func runs in the
            // caller's thread.
            var cache = Get<CacheTimeOutPackage<T>>(key);
            if (cache == null)
            {
                // Validate marks when the package becomes stale and should refresh, which comes
                // before the server-side expiry.
                cache = new CacheTimeOutPackage<T>() { Validate = DateTime.Now.Add(timeout) };
                cache.Content = func(param);
                // The server keeps the entry for twice the timeout, so for a 5-minute timeout the
                // package goes stale after 5 minutes but stays stored for 10. During that window
                // stale reads still return content while a refresh runs.
                AddAsync(key, cache, timeout.Add(timeout));
            }
            else if (cache.Expired)
                Task.Run(() =>
                {
                    // This mutates the same instance whose Content is returned below, on another
                    // thread. Concurrent callers that see it expired each start their own refresh.
                    cache.Content = func(param);
                    cache.Validate = DateTime.Now.Add(timeout);
                    AddAsync(key, cache, timeout.Add(timeout));
                });
            // When the package has expired, the old content is returned immediately and the
            // refreshed value only serves later reads.
            return cache.Content;
        }
    }
}
