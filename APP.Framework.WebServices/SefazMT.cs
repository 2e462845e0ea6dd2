// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace APP.Framework.WebServices.MT_200_P_NfeCancelamento
{
    /// <summary>
    /// Ties the class to the NfeCancelamento2 SOAP 1.2 binding. The same namespace string appears
    /// again in the SOAP action, the parameter and result element attributes and the header type
    /// below. All of them have to change together, or the attributes on one proxy stop agreeing
    /// with one another.
    /// </summary>
    [WebServiceBinding(Name = "NfeCancelamento2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    public class NfeCancelamento2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Each new instance posts to the MT NF-e cancellation endpoint set here. A caller that
        /// needs another address can assign Url after construction, since nothing else in this
        /// class reads or resets it.
        /// </summary>
        public NfeCancelamento2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeCancelamento2?wsdl"; }

        /// <summary>
        /// SoapHeader names a member, not a type. The framework looks up the field or property
        /// called nfeCabecMsgValue on this proxy by reflection and sends its value as a header, so
        /// the string must match that inherited member exactly. Literal use with Bare parameters
        /// puts nfeDadosMsg straight into the body as its own element, with no wrapper element
        /// named after the operation.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2/nfeCancelamentoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeCancelamentoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
        public XmlNode nfeCancelamentoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")] XmlNode nfeDadosMsg)
        {
            // Hands the operation name and the caller's XML to the base class and returns its node
            // unchanged. The string equals the method name, the last segment of the SOAP action
            // and the stem of the result element, so when one of the four is edited the others
            // should follow.
            return this.Chama("nfeCancelamentoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// This header type adds nothing to CabecalhoSefaz and exists to give the header element this
    /// service's namespace. Every namespace in the file declares its own nfeCabecMsg, and the
    /// unqualified name in ServicoSefaz&lt;nfeCabecMsg&gt; resolves to the local one. Moving a
    /// proxy to another namespace therefore switches its header namespace without any compile
    /// error.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeConsultaCadastro
{
    /// <summary>
    /// Unlike its neighbours, this binding's namespace starts with Cad rather than Nfe, and the
    /// header class at the end of this namespace follows it.
    /// </summary>
    [WebServiceBinding(Name = "CadConsultaCadastro2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    public class CadConsultaCadastro2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// This uses the same MT NF-e host and path prefix as the other 200 proxies; only the last
        /// path segment changes.
        /// </summary>
        public CadConsultaCadastro2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/CadConsultaCadastro2?wsdl"; }

        /// <summary>
        /// The action and the result element both sit under CadConsultaCadastro2. The operation
        /// name, consultaCadastro2, has no nfe prefix, unlike every other operation in the file.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2/consultaCadastro2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("consultaCadastro2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
        public XmlNode consultaCadastro2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")] XmlNode nfeDadosMsg)
        {
            // Returns the reply node without inspecting it. Reading status fields and handling an
            // empty result is left to the caller.
            return this.Chama("consultaCadastro2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Repeats the header class in the CadConsultaCadastro2 namespace so the header element matches
    /// the binding above.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeConsultaNF
{
    /// <summary>
    /// The class is NfeConsulta2 while the enclosing namespace ends in NfeConsultaNF. The binding
    /// and the action use the class-style name.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeConsulta2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta2?wsdl"; }

        /// <summary>
        /// The operation is nfeConsultaNF2, with the NF2 suffix, while the service is NfeConsulta2.
        /// The result element follows the operation name, not the service name.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            // Passes the operation name, not the class name.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeInutilizacao
{
    /// <summary>
    /// The binding namespace carries the 2 suffix, and the class name, action and header namespace
    /// all repeat it.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeInutilizacao2?wsdl"; }

        /// <summary>
        /// The only per-call inputs are the inherited header member and one XML node. Everything
        /// specific to the request has to be inside nfeDadosMsg, and the header member has to be
        /// set, before this method is called.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            // There is no local validation, catch or retry here. Any exception raised by the base
            // call reaches the caller as it is.
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeRecepcao
{
    /// <summary>
    /// Only one operation, nfeRecepcaoLote2, is exposed here. The SCAN class of the same name also
    /// exposes nfeAutorizacaoLote.
    /// </summary>
    [WebServiceBinding(Name = "NfeRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    public class NfeRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Same host as the other 200 proxies, with a different final segment.
        /// </summary>
        public NfeRecepcao2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRecepcao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2/nfeRecepcaoLote2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoLote2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
        public XmlNode nfeRecepcaoLote2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")] XmlNode nfeDadosMsg)
        {
            // The string matches the action's last segment, nfeRecepcaoLote2, not the class name
            // NfeRecepcao2.
            return this.Chama("nfeRecepcaoLote2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeRecepcaoEvento
{
    /// <summary>
    /// This binding's namespace has no version suffix. The MT_310_P_NFC_RecepcaoEvento class
    /// further down uses the identical namespace and attributes, so the two classes differ only in
    /// Url.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        public RecepcaoEvento() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento?wsdl"; }

        /// <summary>
        /// The method name nfeRecepcaoEvento is shared with the SCAN NfeCancelamento2 proxy, but
        /// that one is declared in the NfeCancelamento2 namespace. The attributes on this method
        /// are the ones that set the action sent from this class.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // Forwards to the base class under the same name as the action's last segment.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// The header element takes the RecepcaoEvento namespace, matching the binding above.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeRetRecepcao
{
    /// <summary>
    /// The class, binding, action and operation names all share the NfeRetRecepcao2 stem, so the
    /// method name and the class name coincide here.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class NfeRetRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Each proxy instance carries its own Url and header member. Two instances of this class
        /// can be pointed at different addresses independently.
        /// </summary>
        public NfeRetRecepcao2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetRecepcao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetRecepcao2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetRecepcao2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetRecepcao2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            // The name passed here is also the class name. Elsewhere in the file the two usually
            // differ, so check which one a copied line refers to.
            return this.Chama("nfeRetRecepcao2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_200_P_NfeStatusServico
{
    /// <summary>
    /// The status binding has one operation on the 200 host and is mirrored by an NFC variant with
    /// identical attributes.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Only this line separates the 200 status proxy from
        /// MT_310_P_NFC_NfeStatusServico.NfeStatusServico2.
        /// </summary>
        public NfeStatusServico2() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            // The reply comes back as a raw XmlNode, like every method in the file; no typed
            // result is built here.
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_NfeAutorizacao
{
    /// <summary>
    /// The NFC namespaces reuse the NF-e binding names and namespaces unchanged.
    /// MT_310_P_NfeAutorizacao.NfeAutorizacao further down has the same attributes, so a caller
    /// picks the endpoint only by choosing which namespace's class to construct.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Targets a different host whose path has no v2 segment, unlike the NF-e proxies. This
        /// constructor line is the only difference from the NF-e twin.
        /// </summary>
        public NfeAutorizacao() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeAutorizacao?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            // nfeAutorizacaoLote is the operation name; the binding and class are NfeAutorizacao
            // without the Lote suffix.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    /// <summary>
    /// The header type is identical in shape to the NF-e twin's and lives in the same XML
    /// namespace. It is still a separate CLR type, so values from one proxy's header member cannot
    /// be assigned to the other's.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_NfeConsultaNF
{
    /// <summary>
    /// Same binding as MT_200_P_NfeConsultaNF.NfeConsulta2, reused for the NFC endpoint.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The NFC consultation endpoint, under the same nfcews/services path as the other NFC
        /// proxies.
        /// </summary>
        public NfeConsulta2() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeConsulta2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Local copy of the header class so this namespace's generic argument does not resolve
    /// elsewhere.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_NfeInutilizacao
{
    /// <summary>
    /// The binding name and namespace keep the 2 suffix even in the 310 NFC group.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The NFC endpoint; the attributes match the 200 inutilização proxy exactly.
        /// </summary>
        public NfeInutilizacao2() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeInutilizacao2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            // Same operation string as MT_200_P_NfeInutilizacao, with the request sent to a
            // different address.
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao
{
    /// <summary>
    /// Result-retrieval binding for the NFC group, paired by shape with MT_310_P_NfeRetAutorizacao.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public class NfeRetAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Only the host and path differ from the NF-e RetAutorizacao proxy below.
        /// </summary>
        public NfeRetAutorizacao() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            // nfeRetAutorizacaoLote carries the Lote suffix that the binding name
            // NfeRetAutorizacao lacks.
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_NfeStatusServico
{
    /// <summary>
    /// Status binding reused in the NFC group with the 2 suffix kept.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Points at the NFC host; every attribute matches the 200 status proxy.
        /// </summary>
        public NfeStatusServico2() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeStatusServico2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NFC_RecepcaoEvento
{
    /// <summary>
    /// Identical attributes to MT_200_P_NfeRecepcaoEvento.RecepcaoEvento; only the endpoint
    /// changes.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The NFC event endpoint, with no version segment in the path.
        /// </summary>
        public RecepcaoEvento() { this.Url = "https://nfce.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento?wsdl"; }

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

namespace APP.Framework.WebServices.MT_310_P_NfeAutorizacao
{
    /// <summary>
    /// NF-e counterpart of the NFC NfeAutorizacao proxy. The code is the same except the Url.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Back on the NF-e host under the v2 path shared with the 200 proxies.
        /// </summary>
        public NfeAutorizacao() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            // Same operation string as the NFC variant; which server receives it depends only on
            // Url.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.MT_310_P_NfeRetAutorizacao
{
    /// <summary>
    /// NF-e counterpart of MT_310_P_NFC_NfeRetAutorizacao.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public class NfeRetAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The NF-e host's v2 path, unlike the NFC twin.
        /// </summary>
        public NfeRetAutorizacao() { this.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            // The request node is passed through untouched; only the header member and Url vary
            // per instance.
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
