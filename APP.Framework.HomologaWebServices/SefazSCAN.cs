// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.SCAN_310_H_NfeAutorizacao
{
    /// <summary>
    /// Lot submission proxy under the /SCAN/ path of the same host the national proxies use. The
    /// binding and namespace match the NFC-e NfeAutorizacao proxies, so only Url separates them.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeAutorizacao() { this.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeAutorizacao/NfeAutorizacao.asmx"; }

        /// <summary>
        /// The header comes from nfeCabecMsgValue. The body is the nfeDadosMsg element in the
        /// NfeAutorizacao namespace, and the reply is read from nfeAutorizacaoLoteResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.SCAN_310_H_NfeInutilizacao
{
    /// <summary>
    /// The class, the binding and the WSDL namespace carry a 2 suffix, but the C# namespace ends in
    /// NfeInutilizacao. Code that imports this namespace therefore gets NfeInutilizacao2, not
    /// NfeInutilizacao.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao2() { this.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeInutilizacao2/NfeInutilizacao2.asmx"; }

        /// <summary>
        /// First of two operations. Both post to the same Url with the same header and are told
        /// apart by the SOAPAction, nfeInutilizacaoNF versus nfeInutilizacaoNF2.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF", nfeDadosMsg);
        }

        /// <summary>
        /// The NF2 operation keeps the NfeInutilizacao2 namespace for its parameter and result
        /// elements; only the suffix on the action and on the result element changes.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.SCAN_310_H_NfeRetAutorizacao
{
    /// <summary>
    /// Result query proxy with two operations, nfeRetAutorizacao and nfeRetAutorizacaoLote. The
    /// NFC-e proxies of this binding expose only the Lote one.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public class NfeRetAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetAutorizacao() { this.Url = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRetAutorizacao/NfeRetAutorizacao.asmx"; }

        /// <summary>
        /// The plain operation. The reply is read from nfeRetAutorizacaoResult, not from the Lote
        /// result element.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacao", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacao([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRetAutorizacao", nfeDadosMsg);
        }

        /// <summary>
        /// The Lote operation shares the header, the endpoint and the parameter element with
        /// nfeRetAutorizacao; its SOAPAction and result element name both end in Lote.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header type for the result query binding. Its namespace must stay equal to the one in the
    /// WebServiceBinding above, or the header element goes out under a different namespace from the
    /// body.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
