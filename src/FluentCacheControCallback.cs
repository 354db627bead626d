/*
 * Receives cache requests over a named process channel and applies them to an in-memory store.
 * Init rejects a blank client name, creates the store, then starts a server on the channel
 * "post-{client}". Its handler turns each packet's JSON into a CacheRequest, dispatches on
 * OperationType to the private helpers, and replies only when the packet asks for a response.
 */
using Fluent.ProcessCommunication;
using Newtonsoft.Json;
using System;

namespace Fluent.CacheControl
{
    public class FluentCacheControCallback
    {
        private FluentCacheControl LocalFluentCacheControl { get; set; }

        internal void Init(string client)
        {
            if (String.IsNullOrWhiteSpace(client))
            {
                throw new Exception("Não foi possível abrir um canal de comunicação, pois o nome do cliente está vazio.");
            }

            this.LocalFluentCacheControl = new FluentCacheControl();

            // Declared before assignment so the handler lambda can capture it and send replies.
            ProcessCommunicationServer process = null;
            process = new ProcessCommunicationServer($"post-{client}", client, (pacote) =>
            {

                var cache = JsonConvert.DeserializeObject<CacheRequest>(pacote.Content);

                // An unrecognized operation type leaves this null, so any reply carries null.
                object ret = null;
                if (cache.OperationType == eOperationType.ADD)
                {
                    ret = this.AddInterno(cache);
                }
                else if (cache.OperationType == eOperationType.GET)
                {
                    ret = this.GetInterno(cache.Key);
                }
                else if (cache.OperationType == eOperationType.DELETE)
                {
                    ret = this.DeleteInterno(cache.Key);
                }

                if (pacote.UseResponse)
                    process.ProcessCommunicationPost.Response(pacote.TransportKey, ret);
            });

            process.Init();
        }

        private OperationReturn AddInterno(CacheRequest cacheContent)
        {
            // An existing entry with the same key is replaced, so repeated ADDs also report
            // SUCCESS.
            this.LocalFluentCacheControl.Add(cacheContent.Key, cacheContent.Content, cacheContent.TimeOut);
            return new OperationReturn(eOperationReturn.SUCCESS);
        }

        private OperationReturn DeleteInterno(string id)
        {
            this.LocalFluentCacheControl.Remove(id);
            return new OperationReturn(eOperationReturn.SUCCESS);
        }

        private object GetInterno(string id)
        {
            return this.LocalFluentCacheControl.Get(id);
        }
    }
}
