namespace APP.Framework.XMLLibrary.Sat
{
    /// <summary>Resposta de um comando ao equipamento SAT.</summary>
    public class MensagemSat
    {
        public string Mensagem { get; set; }
        /// <summary>
        /// This is a plain settable flag; nothing in this class keeps it consistent with Mensagem.
        /// </summary>
        public bool Sucesso { get; set; }
    }
}
