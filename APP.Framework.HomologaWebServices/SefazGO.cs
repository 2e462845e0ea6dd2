// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeCancelamento
{
    // Em GO o cancelamento vai como evento (ConfiguracaoEmpresa.MetodoCancelamento "nfeRecepcaoEvento"): este proxy chama a recepção de eventos.
    [WebServiceBinding(Name = "NfeCancelamento2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class NfeCancelamento2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The constructor points this proxy at the Goiás homologation event-reception endpoint,
        /// the same address that GO_200_H_NfeRecepcaoEvento.NfeRecepcaoEvento uses. The SOAP action
        /// and namespace are also the same as that class, so a cancellation sent here travels as an
        /// event message. A caller can still replace Url after construction, as the event selector
        /// does for other proxies.
        /// </summary>
        public NfeCancelamento2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRecepcaoEvento?wsdl"; }

        /// <summary>
        /// The SoapHeader attribute sends whatever the member nfeCabecMsgValue holds at call time
        /// as the SOAP header. This class does not declare that member, so it comes from
        /// ServicoSefaz, whose type argument here is this namespace's own nfeCabecMsg.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // The operation name given to Chama is the same as this method's own name. The
            // response node is read back from the element named in the return attribute.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Every namespace in this file declares its own nfeCabecMsg so the header is serialized in
    /// that service's XML namespace. The type adds no members, so every header field comes from
    /// CabecalhoSefaz.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeConsultaNF
{
    /// <summary>
    /// This proxy follows the same pattern as the others here: a binding name, a constructor that
    /// fixes the Goiás homologation endpoint, and one document-literal method that forwards to
    /// Chama.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeConsulta2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeConsulta2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// This class is a different type from the nfeCabecMsg classes in the other namespaces, even
    /// though the name and base class are the same. A header for this proxy must therefore be this
    /// namespace's type.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeInutilizacao
{
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// This endpoint is fixed at construction. Nothing in this file changes it afterwards.
        /// </summary>
        public NfeInutilizacao2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeInutilizacao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            // The body is passed through unchanged, and the returned node is whatever Chama gives
            // back for the inutilization call.
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcao
{
    [WebServiceBinding(Name = "NfeRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    public class NfeRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The batch-reception endpoint. The result comes back under the element
        /// nfeRecepcaoLote2Result in the NfeRecepcaoLote2 namespace.
        /// </summary>
        public NfeRecepcao2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRecepcao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2/nfeRecepcaoLote2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoLote2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
        public XmlNode nfeRecepcaoLote2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoLote2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeRecepcaoEvento
{
    [WebServiceBinding(Name = "NfeRecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class NfeRecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The event selector in WSOperacoes_v310 builds this class for state GO in homologation
        /// and keeps this Url unchanged.
        /// </summary>
        public NfeRecepcaoEvento() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRecepcaoEvento?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// The event selector creates this header type together with the proxy above, so the header and
    /// the proxy always share one namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeRetRecepcao
{
    [WebServiceBinding(Name = "NfeRetRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class NfeRetRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The endpoint for fetching the result of a submitted batch.
        /// </summary>
        public NfeRetRecepcao2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRetRecepcao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetRecepcao2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetRecepcao2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetRecepcao2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRetRecepcao2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_200_H_NfeStatusServico
{
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The endpoint for the service-status query. It takes the same kind of message node and
        /// header as the other proxies.
        /// </summary>
        public NfeStatusServico2() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeStatusServico2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            // The operation name matches the method name nfeStatusServicoNF2 and the action in the
            // SoapDocumentMethod attribute.
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.GO_310_H_NfeAutorizacao
{
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The authorization proxy sits in a namespace carrying 310, while its endpoint path sits
        /// under the same v2 folder as the other services in this file.
        /// </summary>
        public NfeAutorizacao() { this.Url = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            // The lot is sent as the body node, and the node for the nfeAutorizacaoLoteResult
            // element is returned to the caller.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
