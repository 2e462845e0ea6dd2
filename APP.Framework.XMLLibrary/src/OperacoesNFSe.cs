/*
 * Contract for NFSe service operations that an implementation must provide, such as sending a
 * batch, querying, cancelling and reading the replies. Each operation takes the service as an
 * untyped object.
 */
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public interface OperacoesNFSe
    {
        bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno);
        bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno);
        /// <summary>
        /// Unlike the other calls it returns nothing and also takes arqRetorno, so its results can
        /// only surface through arguments or side effects.
        /// </summary>
        void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno);
        bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno);
        string LeReciboEnvio(string retorno);
        string LeReciboConsultaLote(object servicoNFe, string retorno);
        string LeRetornoCancelamento(object servicoNFe, string retorno);
        bool VerificaRPSJaInformado(string retorno);
        void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio);
    }
}
