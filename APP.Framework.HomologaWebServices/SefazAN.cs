// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.AN_200_H_NFeConsultaDest
{
    /// <summary>
    /// The binding namespace reappears as the SOAPAction prefix, as the namespace of the parameter
    /// and result elements, and on the header class below. Changing the service version means
    /// editing all four together.
    /// </summary>
    [WebServiceBinding(Name = "NFeConsultaDestSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
    public class NFeConsultaDest : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The endpoint is fixed here, but Url stays assignable, so a caller can point an instance
        /// elsewhere after construction.
        /// </summary>
        public NFeConsultaDest() { this.Url = "https://hom.nfe.fazenda.gov.br/NFeConsultaDest/NFeConsultaDest.asmx"; }

        /// <summary>
        /// The value held in the nfeCabecMsgValue member goes out as the SOAP header of this call.
        /// In Bare style, nfeDadosMsg sits directly in the body with no operation wrapper, and the
        /// reply node is taken from nfeConsultaNFDestResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest/nfeConsultaNFDest", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFDestResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
        public XmlNode nfeConsultaNFDest([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")] XmlNode nfeDadosMsg)
        {
            // The operation name passed to Chama is the method's own name, followed by the message
            // node unchanged.
            return this.Chama("nfeConsultaNFDest", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Each service namespace declares its own nfeCabecMsg, so the unqualified name here, including
    /// the ServicoSefaz type argument, binds to this class. XmlType and XmlRoot put the header
    /// element and the members it inherits from CabecalhoSefaz in this service's namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaDest", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.AN_200_H_NfeDownloadNF
{
    /// <summary>
    /// Download proxy on the same host as NFeConsultaDest, with its own binding namespace and its
    /// own header class, which adds no members of its own.
    /// </summary>
    [WebServiceBinding(Name = "NfeDownloadNFSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
    public class NfeDownloadNF : ServicoSefaz<nfeCabecMsg>
    {
        public NfeDownloadNF() { this.Url = "https://hom.nfe.fazenda.gov.br/NfeDownloadNF/NfeDownloadNF.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF/nfeDownloadNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeDownloadNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
        public XmlNode nfeDownloadNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeDownloadNF", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.AN_200_H_NfeRecepcaoEvento
{
    /// <summary>
    /// The binding name and namespace are the same as in the MG event proxy, so both send and read
    /// identical elements; only the endpoint differs.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        public RecepcaoEvento() { this.Url = "https://hom.nfe.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
