using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class TrataXmlns
    {
        /// <summary>
        /// Prefixo ("tc:", "ns2:" ...) do elemento raiz do arquivo XML, ou vazio se não tiver ou se os elementos dentro dele
        /// não o usam (o ReqEnvioLoteRPS do DSF: ns1 só na raiz, Lote sem prefixo).
        /// </summary>
        public static string VerificaXmlns(string arquivo)
        {
            XmlDocument documento = new XmlDocument();
            documento.Load(arquivo);
            string prefixo = documento.DocumentElement.Prefix;
            XmlElement filho = documento.DocumentElement.FirstChild as XmlElement;
            // Root "ns1:" with an unprefixed first child gives "", and root and child both "tc"
            // give "tc:". A text or comment first child keeps the root prefix.
            return prefixo == string.Empty || (filho != null && filho.Prefix != prefixo) ? string.Empty : prefixo + ":";
        }
    }
}
