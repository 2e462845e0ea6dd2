/*
 * Maps one fiscal integration record to and from XML through XmlSerializer: the class is the
 * procIntegracaoFiscal root and each property is a child element of the same name, all kept as
 * plain strings so no value is parsed or checked on the way in or out.
 */
using System.Xml.Serialization;

namespace APP.Framework.ModeloDistribuicao
{
    /// <summary>
    /// XmlSerializer relies on the implicit public parameterless constructor here, and a property
    /// left null is omitted from the output rather than written as an empty element.
    /// </summary>
    [XmlRoot("procIntegracaoFiscal")]
    public class MDistribuicao
    {

        [XmlElement("EmpresaFilial")]
        public string EmpresaFilial { get; set; }

        [XmlElement("Tipo")]
        public string Tipo { get; set; }

        [XmlElement("Serie")]
        public string Serie { get; set; }

        [XmlElement("Numero")]
        public string Numero { get; set; }

        [XmlElement("Operacao")]
        public string Operacao { get; set; }

        [XmlElement("NomeDestinatario")]
        public string NomeDestinatario { get; set; }

        [XmlElement("RazaoSocialDestinatario")]
        public string RazaoSocialDestinatario { get; set; }

        [XmlElement("CnpjEmitente")]
        public string CnpjEmitente { get; set; }

        [XmlElement("CpfCnpjDestinatario")]
        public string CpfCnpjDestinatario { get; set; }

        /// <summary>
        /// Held as text rather than as the Estados enum, so whatever code or abbreviation the XML
        /// carries is accepted unchanged.
        /// </summary>
        [XmlElement("UfDestino")]
        public string UfDestino { get; set; }

        [XmlElement("NumeroRecibo")]
        public string NumeroRecibo { get; set; }

        [XmlElement("DataRecibo")]
        public string DataRecibo { get; set; }

        [XmlElement("ChaveDocto")]
        public string ChaveDocto { get; set; }

        [XmlElement("ChaveConsultaDocto")]
        public string ChaveConsultaDocto { get; set; }

        [XmlElement("ArquivoDist")]
        public string ArquivoDist { get; set; }

    }
}
