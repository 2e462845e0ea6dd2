// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeCancelamento
{
    /// <summary>
    /// Proxy for the binding named NfeCancelamento2Soap12. That namespace reappears in the action
    /// URI, the parameter, the result element and the header type below, and all of them must stay
    /// identical because the request body, the header and the expected reply element are qualified
    /// with it. The type argument nfeCabecMsg resolves to the header class in this same C#
    /// namespace. That is how each proxy here gets a header in its own XML namespace, even though
    /// all the header classes share one name.
    /// </summary>
    [WebServiceBinding(Name = "NfeCancelamento2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    public class NfeCancelamento2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The endpoint is fixed in the constructor, so each new instance talks to this PR host.
        /// Pointing an instance elsewhere means assigning Url after construction.
        /// </summary>
        public NfeCancelamento2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeCancelamento2?wsdl"; }

        /// <summary>
        /// SoapHeader names nfeCabecMsgValue, a member this class does not declare, so it has to
        /// come from ServicoSefaz and hold the header sent with the call. Literal use with Bare
        /// parameter style places the caller's node inside an element named after the parameter,
        /// qualified with the namespace given on it, as the direct child of the SOAP body. The
        /// answer is read from the nfeCancelamentoNF2Result element.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2/nfeCancelamentoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeCancelamentoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
        public XmlNode nfeCancelamentoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")] XmlNode nfeDadosMsg)
        {
            // Chama gets this method's name as a string plus the caller's node unchanged, and
            // whatever it returns goes straight back. Nothing is built or checked here, so any
            // content the service needs must already be in the node. Keep the string in step with
            // the method name when renaming.
            return this.Chama("nfeCancelamentoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header type for this binding only. It adds nothing to CabecalhoSefaz; XmlType and XmlRoot
    /// are there to put the serialized header in the NfeCancelamento2 namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeConsultaProtocolo
{
    /// <summary>
    /// Consultation proxy in the PR_200 group, built the same way as the cancellation one. The
    /// class name NfeConsulta2 also exists under SP_310_H_NfeConsulta with the same binding, so the
    /// namespace a caller imports decides which host and which header type it gets.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Uses the nfe2 homologation host shared by all PR_200 proxies in this file, while the
        /// PR_310 proxies use the nfe host.
        /// </summary>
        public NfeConsulta2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeConsulta2?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            // Returns the reply node as Chama gives it. The SP proxy for the same binding also has
            // a second operation, nfeConsultaNF, but this class exposes only nfeConsultaNF2.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Same empty header class as the others, told apart only by its NfeConsulta2 namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeInutilizacao
{
    /// <summary>
    /// Proxy for NfeInutilizacao2 in the PR_200 group. The PR_310 group has NfeInutilizacao3, with
    /// a different binding namespace, operation name and host, so the two are not interchangeable.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeInutilizacao2?wsdl"; }

        /// <summary>
        /// The action, the result element and the Chama string all end in the same operation name,
        /// nfeInutilizacaoNF2.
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

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeRecepcao
{
    /// <summary>
    /// Proxy for NfeRecepcao2, whose single operation is nfeRecepcaoLote2. The reply is matched
    /// against its result element, nfeRecepcaoLote2Result, not against the binding name.
    /// </summary>
    [WebServiceBinding(Name = "NfeRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    public class NfeRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRecepcao2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2?wsdl"; }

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

namespace APP.Framework.HomologaWebServices.PR_200_H_NFeRecepcaoEvento
{
    /// <summary>
    /// The PR_200 event proxy. Its binding namespace, RecepcaoEvento, carries no version suffix and
    /// is identical to the one in PR_310_H_NfeRecepcaoEvento and SP_310_H_RecepcaoEvento. Only the
    /// C# namespace and the URL tell the three apart.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// Unlike the other PR_200 proxies, this endpoint sits under the nfe-evento path instead of
        /// nfe.
        /// </summary>
        public RecepcaoEvento() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe-evento/NFeRecepcaoEvento?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header qualified with the unversioned RecepcaoEvento namespace. The three event header
    /// classes in this document carry identical attributes and base, so they serialize the same
    /// way.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeRetRecepcao
{
    /// <summary>
    /// Proxy for NfeRetRecepcao2 in the PR_200 group, with the same layout as the others: one
    /// operation, one URL and one header type.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class NfeRetRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetRecepcao2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2?wsdl"; }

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

namespace APP.Framework.HomologaWebServices.PR_200_H_NfeStatusServico
{
    /// <summary>
    /// Status proxy for NfeStatusServico2 in the PR_200 group. SP_310_H_NfeStatusServico declares a
    /// class with the same name and binding but another host.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico2() { this.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeStatusServico2?wsdl"; }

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

namespace APP.Framework.HomologaWebServices.PR_310_H_ConsultaCadastro
{
    /// <summary>
    /// First PR_310 proxy. Its host is homologacao.nfe rather than nfe2, and its binding,
    /// CadConsultaCadastro2, matches the SP_310 class of the same name.
    /// </summary>
    [WebServiceBinding(Name = "CadConsultaCadastro2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    public class CadConsultaCadastro2 : ServicoSefaz<nfeCabecMsg>
    {
        public CadConsultaCadastro2() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/CadConsultaCadastro2?wsdl"; }

        /// <summary>
        /// The operation consultaCadastro2 starts with a lower-case c and has no nfe prefix. The
        /// action, the result element and the Chama string all use that exact spelling, which
        /// matters because XML element names are case-sensitive.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2/consultaCadastro2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("consultaCadastro2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
        public XmlNode consultaCadastro2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("consultaCadastro2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/CadConsultaCadastro2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_310_H_NfeAutorizacao
{
    /// <summary>
    /// Proxy for NfeAutorizacao3. Its operation, nfeAutorizacaoLote, carries no version suffix
    /// although the binding does, so the operation name cannot be derived from the class name.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
    public class NfeAutorizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeAutorizacao3() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_310_H_NfeInutilizacao
{
    /// <summary>
    /// NfeInutilizacao3 exposes nfeInutilizacaoNF, without the 2 that the PR_200 NfeInutilizacao2
    /// operation carries.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
    public class NfeInutilizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao3() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeInutilizacao3?wsdl"; }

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

namespace APP.Framework.HomologaWebServices.PR_310_H_NfeRecepcaoEvento
{
    /// <summary>
    /// Second RecepcaoEvento class in this file. It has the same binding and header namespace as
    /// the PR_200 one, but it points at the nfe host under the nfe path, rather than the nfe2 host
    /// under nfe-evento.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        public RecepcaoEvento() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeRecepcaoEvento?wsdl"; }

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

namespace APP.Framework.HomologaWebServices.PR_310_H_NfeRetAutorizacao
{
    /// <summary>
    /// Proxy for NfeRetAutorizacao3. Its operation is nfeRetAutorizacao, while the RS and SP
    /// proxies for the unversioned NfeRetAutorizacao binding name theirs nfeRetAutorizacaoLote.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    public class NfeRetAutorizacao3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetAutorizacao3() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeRetAutorizacao3?wsdl"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3/nfeRetAutorizacao", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
        public XmlNode nfeRetAutorizacao([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRetAutorizacao", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.HomologaWebServices.PR_310_H_NfeStatusServico
{
    /// <summary>
    /// Status proxy for NfeStatusServico3. Unlike its PR_200 counterpart, the names sent on the
    /// wire lack the 2 suffix.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    public class NfeStatusServico3 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico3() { this.Url = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeStatusServico3?wsdl"; }

        /// <summary>
        /// The action and the result element use nfeStatusServicoNF, while the C# method is named
        /// nfeStatusServicoNF2. The attributes, not the method name, fix the action and the reply
        /// element, and the Chama string follows the C# name.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3/nfeStatusServicoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico3", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
