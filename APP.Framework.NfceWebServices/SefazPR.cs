// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.NfceWebServices.PR_310_NfceAutorizacaoLote
{
    /// <summary>
    /// The binding and namespace carry a 3 suffix, so the action, request element and header type
    /// here all differ from the unsuffixed authorization proxies in the other files, even though
    /// the C# method name nfeAutorizacaoLote is the same.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
    public class NfeAutorizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The only Url this class sets; the PR namespaces have a single class per service, with no
        /// separate environment variant.
        /// </summary>
        public NfeAutorizacao3() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3?wsdl"; }

        /// <summary>
        /// The operation is still nfeAutorizacaoLote; only the namespace prefix carries the 3.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")] XmlNode nfeDadosMsg)
        {
            // Returns Chama's result unchanged, passing the C# method name.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Its namespace ends in NfeAutorizacao3, so this header is not interchangeable with the
    /// authorization headers in the other files.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.PR_310_NfceConsultarNF2
{
    /// <summary>
    /// The operation is nfeConsultaNF under NfeConsulta3, and the C# method is named to match, so
    /// code written against the nfeConsultaNF2 proxies calls a different method here.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3")]
    public class NfeConsulta3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeConsulta3() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeConsulta3?wsdl"; }

        /// <summary>
        /// The result element nfeConsultaNFResult likewise drops the 2 used elsewhere.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3/nfeConsultaNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3")]
        public XmlNode nfeConsultaNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeConsultaNF", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header for the NfeConsulta3 namespace; its XML element name is still nfeCabecMsg.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.PR_310_NfceInutilizacaoNF2
{
    /// <summary>
    /// Inutilização binding with the 3 suffix; the operation nfeInutilizacaoNF also drops the 2.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
    public class NfeInutilizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao3() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeInutilizacao3?wsdl"; }

        /// <summary>
        /// The action, the result element and the method name agree on nfeInutilizacaoNF under the
        /// NfeInutilizacao3 namespace.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.PR_310_NfceRetAutorizacaoLote
{
    /// <summary>
    /// The retAutorização operation here is nfeRetAutorizacao, without the Lote suffix used in the
    /// other files, and the binding carries the 3.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    public class NfeRetAutorizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetAutorizacao3() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRetAutorizacao3?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3/nfeRetAutorizacao", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
        public XmlNode nfeRetAutorizacao([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")] XmlNode nfeDadosMsg)
        {
            // The Chama string follows the C# method name nfeRetAutorizacao.
            return this.Chama("nfeRetAutorizacao", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.PR_310_NfceStatusServicoNF2
{
    /// <summary>
    /// Here the C# method is nfeStatusServicoNF2, while the action and result element use
    /// nfeStatusServicoNF; the wire names come from the attributes, so the method name and the
    /// operation do not need to match.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    public class NfeStatusServico3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico3() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeStatusServico3?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3/nfeStatusServicoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")] XmlNode nfeDadosMsg)
        {
            // The string passed to Chama follows the C# method name nfeStatusServicoNF2, not the
            // action's nfeStatusServicoNF.
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header for the NfeStatusServico3 namespace, distinct from the NfeStatusServico2 headers in
    /// the other files.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.PR_310_RecepcaoEvento
{
    /// <summary>
    /// The event binding keeps the unsuffixed RecepcaoEvento namespace shared with the other files,
    /// unlike the other services in this file.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The endpoint path segment is NFeRecepcaoEvento, while the binding and action paths use
        /// RecepcaoEvento.
        /// </summary>
        public RecepcaoEvento() { this.Url = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeRecepcaoEvento?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Serialized under the event namespace, so it matches the event headers in the other files
    /// except for the C# type it belongs to.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
