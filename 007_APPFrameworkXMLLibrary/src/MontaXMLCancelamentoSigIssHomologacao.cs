using APP.Framework.ModeloNFSe;
using System.Xml.Serialization;
using APP.Framework.WSHomologacaoNFSe.PR_H_Londrina103;


namespace APP.Framework.XMLLibrary
{
    public class MontaXMLCancelamentoSigIssHomologacao
    {
        private MDoctoNFSe docto;

        public MontaXMLCancelamentoSigIssHomologacao(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

    }
}
