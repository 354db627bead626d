// Substituto (stand-in) do Fluent.ProcessCommunication, escrito a partir de quem o chama:
// envia pacotes em JSON por named pipes (System.IO.Pipes) ao servidor aberto no nome do cliente.
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Fluent.ProcessCommunication
{
    /// <summary>
    /// Envia pacotes ao servidor do cliente e responde a quem os enviou.
    /// </summary>
    public class ProcessCommunicationPost
    {
        // Prazo para alcançar o canal quando quem chama não dá um.
        private const int ConnectTimeOut = 10 * 1000;

        private string Client { get; set; }

        public ProcessCommunicationPost(string client)
        {
            this.Client = client;
        }

        /// <summary>
        /// Envia o conteúdo e aguarda a resposta do servidor; sem resposta no prazo lança TimeoutException.
        /// </summary>
        public T Post<T>(object content, int timeOut)
        {
            return (T)Post(typeof(T), content, timeOut);
        }

        /// <summary>
        /// Envia o conteúdo e aguarda a resposta do servidor; sem resposta no prazo lança TimeoutException.
        /// </summary>
        public object Post(Type returnType, object content, int timeOut)
        {
            var transportKey = Guid.NewGuid().ToString("N");
            using (var reply = new NamedPipeServerStream(transportKey, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var cancel = new CancellationTokenSource(timeOut))
            {
                Send(Client, new Package { Content = JsonConvert.SerializeObject(content), UseResponse = true, TransportKey = transportKey }, timeOut);
                try
                {
                    reply.WaitForConnectionAsync(cancel.Token).Wait();
                }
                catch (AggregateException)
                {
                    throw new TimeoutException($"O servidor do cliente {Client} não respondeu.");
                }
                using (var reader = new StreamReader(reply))
                {
                    return JsonConvert.DeserializeObject(reader.ReadToEnd(), returnType);
                }
            }
        }

        /// <summary>
        /// Envia o conteúdo sem aguardar resposta; sem servidor alcançável lança TimeoutException.
        /// </summary>
        public void PostAsync(object content)
        {
            Send(Client, new Package { Content = JsonConvert.SerializeObject(content) }, ConnectTimeOut);
        }

        /// <summary>
        /// Responde ao envio que aguarda no canal transportKey.
        /// </summary>
        public void Response(string transportKey, object content)
        {
            Send(transportKey, content, ConnectTimeOut);
        }

        private static void Send(string pipeName, object content, int timeOut)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                pipe.Connect(timeOut);
                using (var writer = new StreamWriter(pipe))
                {
                    writer.Write(JsonConvert.SerializeObject(content));
                }
            }
        }
    }
}
