/*
 * Keeps the NFSe document handed to the constructor in a private field and exposes nothing else.
 */
using APP.Framework.ModeloNFSe;
using System.Xml.Serialization;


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
