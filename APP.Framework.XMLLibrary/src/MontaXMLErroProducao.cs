/*
 * Returns a placeholder production error structure with empty descriptions and id "1". MsgErroProd
 * builds it from constants only, even though the constructor stores a document.
 */
using APP.Framework.ModeloNFSe;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe.PR_P_Londrina103;


namespace APP.Framework.XMLLibrary
{
    public class MontaXMLErroProducao
    {
        private MDoctoNFSe docto;

        public MontaXMLErroProducao(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public tcEstruturaDescricaoErros MsgErroProd()
        {
            return new tcEstruturaDescricaoErros()
            {
                DescricaoErro = "",
                DescricaoProcesso = "",
                id = "1"
            };
        }
    }
}
