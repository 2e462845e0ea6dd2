// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.NfceWebServices.BA_100_NfceRecepcaoEvento
{
    /// <summary>
    /// The C# namespace is numbered 100 where the other proxies in this file use 310, and the
    /// endpoint sits under /webservices/sre/ rather than under a folder named after the service.
    /// The binding and namespace match every other RecepcaoEvento proxy.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        public RecepcaoEvento() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/sre/RecepcaoEvento.asmx"; }

        /// <summary>
        /// The header comes from nfeCabecMsgValue, and the Bare body carries only nfeDadosMsg in
        /// the RecepcaoEvento namespace. The reply node is read from nfeRecepcaoEventoResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // Chama gets the same operation name as the other event proxies, so requests differ
            // only in the target address.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Although the name is the same, this header class is distinct from the RecepcaoEvento headers
    /// in other namespaces; the ServicoSefaz type argument above picks this one by namespace scope.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.BA_310_NfceAutorizacao
{
    /// <summary>
    /// Authorization proxy on nfe.sefaz.ba.gov.br. The proxies of HomologaWebServices address Bahia
    /// through hnfe.sefaz.ba.gov.br instead.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeAutorizacao() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx"; }

        /// <summary>
        /// Single lot operation. The message node goes straight into the body as nfeDadosMsg, and
        /// the reply comes back from nfeAutorizacaoLoteResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            // The operation name passed to Chama matches the method name and the SOAPAction's last
            // segment.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header for the authorization binding. The XmlRoot namespace places the header element in
    /// NfeAutorizacao alongside the body element.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.BA_310_NfceConsulta
{
    /// <summary>
    /// The binding, namespace and pair of operations are the same as in the consultation proxy on
    /// hnfe.sefaz.ba.gov.br; only the host differs.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsultaSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
    public class NfeConsulta : ServicoSefaz<nfeCabecMsg>
    {
        public NfeConsulta() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeConsulta/NfeConsulta.asmx"; }

        /// <summary>
        /// First consultation operation. The reply is read from nfeConsultaNFResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta/nfeConsultaNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
        public XmlNode nfeConsultaNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeConsultaNF", nfeDadosMsg);
        }

        /// <summary>
        /// Second consultation operation. It sends the same nfeDadosMsg element, and its SOAPAction
        /// and result element carry the 2 suffix.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")] XmlNode nfeDadosMsg)
        {
            // Chama is named nfeConsultaNF2 here; giving it the name without the suffix would pair
            // this method with the other operation's name.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Consultation header class, qualified in the NfeConsulta namespace through both XmlType and
    /// XmlRoot.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.BA_310_NFceInutilizacao
{
    /// <summary>
    /// The C# namespace spells NFceInutilizacao with a capital F, unlike the other NFC-e namespaces
    /// in this file, so any using directive or qualified reference must match that spelling
    /// exactly.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
    public class NfeInutilizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeInutilizacao/NfeInutilizacao.asmx?wsdl"; }

        /// <summary>
        /// First inutilization operation. The body element stays in the NfeInutilizacao namespace,
        /// and the reply is read from nfeInutilizacaoNFResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF", nfeDadosMsg);
        }

        /// <summary>
        /// The NF2 variant goes to the same address with the same header; its SOAPAction and result
        /// element add the 2 suffix.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")] XmlNode nfeDadosMsg)
        {
            // The operation name given to Chama carries the suffix, in step with the method and
            // its SOAPAction.
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Inutilization header for this namespace. It is a separate type from the NfeInutilizacao2
    /// header used by the SCAN and ES proxies.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.BA_310_NfceRetAutorizacao
{
    /// <summary>
    /// Result query proxy exposing only nfeRetAutorizacaoLote, not the plain nfeRetAutorizacao
    /// operation that the SCAN proxy also offers.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public class NfeRetAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetAutorizacao() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeRetAutorizacao/NfeRetAutorizacao.asmx"; }

        /// <summary>
        /// The header comes from nfeCabecMsgValue. The reply node is read from
        /// nfeRetAutorizacaoLoteResult in the NfeRetAutorizacao namespace.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            // The node and the operation name pass to Chama as they are.
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header class qualified in NfeRetAutorizacao, the same namespace as the binding above.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.BA_310_NfceStatusServico
{
    /// <summary>
    /// Status proxy with the unversioned NfeStatusServico binding, the same one used by the
    /// hnfe-host status proxy.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServicoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
    public class NfeStatusServico : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico() { this.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeStatusServico/NfeStatusServico.asmx"; }

        /// <summary>
        /// The request is the header plus nfeDadosMsg, and the reply is read from
        /// nfeStatusServicoNFResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico/nfeStatusServicoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
        public XmlNode nfeStatusServicoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")] XmlNode nfeDadosMsg)
        {
            // The operation name passed to Chama matches nfeStatusServicoNF, the name used in the
            // SOAPAction.
            return this.Chama("nfeStatusServicoNF", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header for the status binding, qualified in the NfeStatusServico namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
