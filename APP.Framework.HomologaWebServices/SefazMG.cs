// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.MG_200_H_NfeRecepcaoEvento
{
    /// <summary>
    /// Same binding name and namespace as the RecepcaoEvento proxy on hom.nfe.fazenda.gov.br, so
    /// the request and reply elements are identical; only Url differs.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Unlike the other proxies in these files, the path ends at the service name with no .asmx
        /// file.
        /// </summary>
        public RecepcaoEvento() { this.Url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // The event message node passes through to Chama unchanged, under the operation name
            // nfeRecepcaoEvento.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
