namespace APP.Framework.XMLLibrary
{
    using System.Xml;

    /// <summary>
    /// Respostas ABRASF 1.00 de Foz do Iguaçu: o serviço devolve um nó (RecebeLoteRPSResult ...) e quem chama passa o
    /// OuterXml dele; quando a resposta vem como texto dentro desse nó, é ela que se lê.
    /// </summary>
    public class RetornoXMLAbrasf004 : RetornoXMLAbrasf
    {
        protected override XmlDocument Carrega(string xmlRetorno)
        {
            XmlDocument doc = base.Carrega(xmlRetorno);
            XmlElement raiz = doc.DocumentElement;
            // Parses again only when the root has no child elements and its text starts with "<",
            // meaning the response came as escaped text inside the result node.
            if (raiz.SelectSingleNode("*") == null && raiz.InnerText.Trim().StartsWith("<"))
                doc = base.Carrega(raiz.InnerText.Trim());
            return doc;
        }

        public string ConsultarSituacaoLoteRpsResposta(string xmlRetorno, ref string situacao)
        {
            return this.LeSituacaoLote(xmlRetorno, ref situacao);
        }
    }
}
