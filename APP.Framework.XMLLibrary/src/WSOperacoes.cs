/*
 * Declares one void method per web-service operation, each taking the service object and its
 * message header as ref object, so an implementation can replace either reference and the caller
 * sees the new objects after the call. The operations fall into a main set, an SVC_RS set and an
 * SVC_AN set. All parameters are untyped, so an implementation must cast them to concrete service
 * classes itself.
 */
namespace APP.Framework.XMLLibrary
{
    public interface WSOperacoes
    {
        void ConsultaCadastro(ref object servico, ref object cabecMsg);
        void NfeRecepcao(ref object servico, ref object cabecMsg);
        void NfeRetRecepcao(ref object servico, ref object cabecMsg);
        void NfeCancelamento(ref object servico, ref object cabecMsg);
        void NfeInutilizacao(ref object servico, ref object cabecMsg);
        void NfeStatusServico(ref object servico, ref object cabecMsg);
        void NfeConsultaNF(ref object servico, ref object cabecMsg);
        void NfeRecepcaoEvento(ref object servico, ref object cabecMsg);
        void nfeRecepcaoEventoEPEC(ref object servico, ref object cabecMsg);
        void NfeRecepcaoEventoManifesto(ref object servico, ref object cabecMsg);
        void NfeConsultaNFEDest(ref object servico, ref object cabecMsg);
        void NfeDownloadNF(ref object objServico, ref object objCabecMsg);

        /// <summary>
        /// The SVC_RS and SVC_AN groups declare the same five operations under different prefixes,
        /// so an implementation must provide each one twice.
        /// </summary>
        void SVC_RS_NFEAutorizacao(ref object servico, ref object cabecMsg);
        void SVC_RS_NfeConsultaNF(ref object servico, ref object cabecMsg);
        void SVC_RS_NfeRetAutorizacao(ref object servico, ref object cabecMsg);

        void SVC_RS_NfeInutilizacao(ref object servico, ref object cabecMsg);
        void SVC_RS_NfeStatusServico(ref object servico, ref object cabecMsg);

        void SVC_AN_NFEAutorizacao(ref object servico, ref object cabecMsg);
        void SVC_AN_NfeConsultaNF(ref object servico, ref object cabecMsg);
        void SVC_AN_NfeRetAutorizacao(ref object servico, ref object cabecMsg);
        void SVC_AN_NfeInutilizacao(ref object servico, ref object cabecMsg);
        void SVC_AN_NfeStatusServico(ref object servico, ref object cabecMsg);


    }
}
