// Substituto (stand-in) do Fluent.ProcessCommunication, escrito a partir de quem o chama:
// escuta o named pipe do cliente e entrega cada pacote recebido ao callback.
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Fluent.ProcessCommunication
{
    /// <summary>
    /// Servidor que recebe os pacotes enviados ao nome do cliente.
    /// </summary>
    public class ProcessCommunicationServer
    {
        private string Name { get; set; }

        private string Client { get; set; }

        private Action<Package> Callback { get; set; }

        /// <summary>
        /// Canal para responder a quem enviou um pacote.
        /// </summary>
        public ProcessCommunicationPost ProcessCommunicationPost { get; private set; }

        public ProcessCommunicationServer(string name, string client, Action<Package> callback)
        {
            this.Name = name;
            this.Client = client;
            this.Callback = callback;
            this.ProcessCommunicationPost = new ProcessCommunicationPost(client);
        }

        /// <summary>
        /// Abre o canal e passa a escutá-lo em segundo plano.
        /// </summary>
        public void Init()
        {
            var first = Listen();
            new Thread(() => Serve(first)) { Name = Name, IsBackground = true }.Start();
        }

        private NamedPipeServerStream Listen()
        {
            return new NamedPipeServerStream(Client, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            while (true)
            {
                pipe.WaitForConnection();
                var connected = pipe;
                Task.Run(() => Receive(connected));
                pipe = Listen();
            }
        }

        private void Receive(NamedPipeServerStream pipe)
        {
            using (var reader = new StreamReader(pipe))
            {
                Callback(JsonConvert.DeserializeObject<Package>(reader.ReadToEnd()));
            }
        }
    }
}
