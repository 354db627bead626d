// Substituto (stand-in) do Fluent.ProcessCommunication, escrito a partir de quem o chama.
namespace Fluent.ProcessCommunication
{
    /// <summary>
    /// Pacote que trafega pelo canal de comunicação entre processos.
    /// </summary>
    public class Package
    {
        /// <summary>
        /// Conteúdo enviado, serializado em JSON.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Indica se quem enviou aguarda uma resposta.
        /// </summary>
        public bool UseResponse { get; set; }

        /// <summary>
        /// Nome do canal em que quem enviou aguarda a resposta.
        /// </summary>
        public string TransportKey { get; set; }
    }
}
