/*
 * Names the NF-e and NFC-e web-service operations, numbered in declaration order from 0 for
 * ConsultaCadastro to 10 for NfceRecepcaoEvento.
 */
using NFeWS = APP.Framework.NfceWebServices;
using NFeWSHomologa = APP.Framework.HomologaWebServices;

namespace APP.Framework.XMLLibrary
{
    public enum OperacoesWebNFeEnum
    {
        ConsultaCadastro,
        NfeRecepcao,
        NfeRetRecepcao,
        NfeCancelamento,
        NfeInutilizacao,
        NfeStatusServico,
        NfeConsultaNF,
        NfeRecepcaoEvento,
        NfeConsultaNFEDest,
        NfceEnvio,
        NfceRecepcaoEvento
    }
}
