/*
 * Declares six NFC_-prefixed web-service operations with the same ref object service and header
 * signature as WSOperacoes, so an implementation may replace either object during the call.
 */
namespace APP.Framework.XMLLibrary
{
    public interface WSOperacoesNfce
    {
        void NFC_NfeAutorizacao(ref object objServico, ref object objCabecMsg);
        void NFC_NfeConsulta(ref object objServico, ref object objCabecMsg);
        void NFC_NfeInutilizacao(ref object objServico, ref object objCabecMsg);
        void NFC_NfeRetAutorizacao(ref object objServico, ref object objCabecMsg);
        void NFC_NfeStatusServico(ref object objServico, ref object objCabecMsg);
        void NFC_RecepcaoEvento(ref object objServico, ref object objCabecMsg);
    }
}
