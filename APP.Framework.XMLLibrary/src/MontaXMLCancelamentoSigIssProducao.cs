/*
 * Builds the production cancellation request object for the document's note. It combines company
 * settings from the shared XMLDatabase configuration with the document's number and the taker's
 * e-mail.
 */
using System;
using APP.Framework.ModeloNFSe;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe.PR_P_Londrina103;


namespace APP.Framework.XMLLibrary
{
    public class MontaXMLCancelamentoSigIssProducao
    {
        private MDoctoNFSe docto;

        public MontaXMLCancelamentoSigIssProducao(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public tcDescricaoCancelaNota Rps()
        {
            // Convert.ToInt32 turns a null value into 0 and throws FormatException when the
            // city-hall code or note number is non-numeric text. The cancellation code is fixed at
            // 2.
            return new tcDescricaoCancelaNota()
            {
                ccm = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura),
                cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                cpf = APP.Database.XMLDatabase.Empresa.CpfContribuinte,
                senha = APP.Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura,
                email = docto.Tomador.Email,
                cod_cancelamento = 2,
                nota = System.Convert.ToInt32(docto.Numero)
            };
        }

    }
}
