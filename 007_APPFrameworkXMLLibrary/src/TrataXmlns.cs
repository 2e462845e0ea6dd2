using System.Xml;

namespace APP.Framework.XMLLibrary
{
    public class TrataXmlns
    {
        /// <summary>Prefixo ("tc:", "ns2:" ...) do elemento raiz do arquivo XML, ou vazio se não tiver.</summary>
        public static string VerificaXmlns(string arquivo)
        {
            XmlDocument documento = new XmlDocument();
            documento.Load(arquivo);
            string prefixo = documento.DocumentElement.Prefix;
            return prefixo == string.Empty ? string.Empty : prefixo + ":";
        }
    }
}
