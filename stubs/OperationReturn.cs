// Substituto (stand-in) do Fluent.ProcessCommunication, escrito a partir de quem o chama.
namespace Fluent.ProcessCommunication
{
    /// <summary>
    /// Resultados de uma operação remota.
    /// </summary>
    public enum eOperationReturn
    {
        SUCCESS,
        TIMEOUT
    }

    /// <summary>
    /// Retorno de uma operação remota.
    /// </summary>
    public class OperationReturn
    {
        public OperationReturn(eOperationReturn result)
        {
            this.Result = result;
        }

        public eOperationReturn Result { get; }
    }
}
