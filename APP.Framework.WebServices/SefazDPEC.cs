// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace APP.Framework.WebServices.DPEC_200_P_NfeConsultaDPEC
{
    /// <summary>
    /// Unlike the nfeCabecMsg proxies, these two use a header type named sceCabecMsg and declare
    /// the header property themselves.
    /// </summary>
    [WebServiceBinding(Name = "SCEConsultaRFBSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB")]
    public class SCEConsultaRFB : ServicoSefaz<sceCabecMsg>
    {
        /// <summary>
        /// Both endpoints in this file are on the same host and end in .asmx.
        /// </summary>
        public SCEConsultaRFB() { this.Url = "https://www.nfe.fazenda.gov.br/SCEConsultaRFB/SCEConsultaRFB.asmx"; }

        /// <summary>
        /// SoapHeader below names this property, so the value assigned here before calling
        /// sceConsultaDPEC is what gets serialized as the request header.
        /// </summary>
        public sceCabecMsg sceCabecMsgValue { get; set; }

        /// <summary>
        /// Action URI and body element share the SCEConsultaRFB namespace; the parameter is still
        /// called nfeDadosMsg, and with Bare style that name becomes the body element.
        /// </summary>
        [SoapHeader("sceCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB/sceConsultaDPEC", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("sceConsultaDPECResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB")]
        public XmlNode sceConsultaDPEC([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB")] XmlNode nfeDadosMsg)
        {
            return this.Chama("sceConsultaDPEC", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Its namespace matches the binding's, so the header element sits in SCEConsultaRFB beside the
    /// body.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCEConsultaRFB", IsNullable = false)]
    public class sceCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.DPEC_200_P_NfeRecepcaoDPEC
{
    [WebServiceBinding(Name = "SCERecepcaoRFBSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")]
    public class SCERecepcaoRFB : ServicoSefaz<sceCabecMsg>
    {
        public SCERecepcaoRFB() { this.Url = "https://www.nfe.fazenda.gov.br/SCERecepcaoRFB/SCERecepcaoRFB.asmx"; }

        /// <summary>
        /// Same role as the property in SCEConsultaRFB: named by the SoapHeader attribute and
        /// assigned before sceRecepcaoDPEC is called.
        /// </summary>
        public sceCabecMsg sceCabecMsgValue { get; set; }

        [SoapHeader("sceCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB/sceRecepcaoDPEC", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("sceRecepcaoDPECResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")]
        public XmlNode sceRecepcaoDPEC([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")] XmlNode nfeDadosMsg)
        {
            return this.Chama("sceRecepcaoDPEC", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Differs from the consult header type only by its XML namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/SCERecepcaoRFB", IsNullable = false)]
    public class sceCabecMsg : CabecalhoSefaz { }
}
