// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.BA_310_H_NfeConsulta
{
    /// <summary>
    /// Consultation proxy with two operations on one binding. Both share the header member, the
    /// parameter element name and the namespace, and differ only in SOAPAction and result element.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsultaSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
    public class NfeConsulta : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Endpoint on the hnfe.sefaz.ba.gov.br host; the NFC-e Bahia proxies use
        /// nfe.sefaz.ba.gov.br for the same binding.
        /// </summary>
        public NfeConsulta() { this.Url = "https://hnfe.sefaz.ba.gov.br/webservices/NfeConsulta/NfeConsulta.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta/nfeConsultaNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
        public XmlNode nfeConsultaNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeConsultaNF", nfeDadosMsg);
        }

        /// <summary>
        /// Second operation: its SOAPAction ends in nfeConsultaNF2 and its reply is read from
        /// nfeConsultaNF2Result. Because both operations send an element named nfeDadosMsg, the
        /// caller chooses between them only by which method it calls.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")] XmlNode nfeDadosMsg)
        {
            // The name passed to Chama keeps the 2 suffix, so it matches both the method and its
            // SOAPAction.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.BA_310_H_NfeInutilizacao
{
    /// <summary>
    /// Inutilization proxy with only nfeInutilizacaoNF. The NFC-e Bahia proxy of the same binding
    /// also offers nfeInutilizacaoNF2.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
    public class NfeInutilizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao() { this.Url = "https://hnfe.sefaz.ba.gov.br/webservices/NfeInutilizacao/NfeInutilizacao.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.BA_310_H_NfeStatusServico
{
    /// <summary>
    /// Status proxy. The request carries the header and nfeDadosMsg, and the reply node is read
    /// from nfeStatusServicoNFResult.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServicoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
    public class NfeStatusServico : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico() { this.Url = "https://hnfe.sefaz.ba.gov.br/webservices/NfeStatusServico/NfeStatusServico.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico/nfeStatusServicoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
        public XmlNode nfeStatusServicoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeStatusServicoNF", nfeDadosMsg);
        }
    }

    /// <summary>
    /// A separate CLR type from the nfeCabecMsg classes of the other namespaces, even though all of
    /// them derive from CabecalhoSefaz and add nothing. Only the namespace given by XmlType and
    /// XmlRoot sets this one apart.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
