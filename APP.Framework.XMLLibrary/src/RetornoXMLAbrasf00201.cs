namespace APP.Framework.XMLLibrary
{
    using System.Xml;

    /// <summary>
    /// Respostas ABRASF 2.01 de Vitória: a confirmação do cancelamento traz a DataHora (aaaa-mm-ddThh:mm:ss, talvez com
    /// fuso), que vira a DataCanc.
    /// </summary>
    public class RetornoXMLAbrasf00201 : RetornoXMLAbrasf
    {
        protected override string DataCancelamento(XmlElement confirmacao)
        {
            XmlNodeList dataHora = confirmacao.GetElementsByTagName("DataHora");
            string texto = dataHora.Count > 0 ? dataHora[0].InnerText.Trim() : string.Empty;
            // The first 19 characters drop any time-zone suffix. A shorter or missing DataHora
            // falls back to the base class value.
            return texto.Length >= 19 ? texto.Substring(0, 19) : base.DataCancelamento(confirmacao);
        }
    }
}
