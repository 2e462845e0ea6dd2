// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace APP.Framework.WebServices.SCAN_200_P_NfeCancelamento
{
    /// <summary>
    /// Two operations share one endpoint and the inherited header member. A header value set for
    /// one call stays on the instance and is sent again with the next call unless it is replaced.
    /// </summary>
    [WebServiceBinding(Name = "NfeCancelamento2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    public class NfeCancelamento2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The SCAN proxies post to .asmx addresses on a national host rather than the MT hosts.
        /// Where a same-named MT class has matching attributes, Url is the only thing
        /// distinguishing the two.
        /// </summary>
        public NfeCancelamento2() { this.Url = "https://www.scan.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx"; }

        /// <summary>
        /// This method's attributes are identical to the MT_200 NfeCancelamento2 method; only the
        /// endpoint differs.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2/nfeCancelamentoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeCancelamentoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
        public XmlNode nfeCancelamentoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeCancelamentoNF2", nfeDadosMsg);
        }

        /// <summary>
        /// Here nfeRecepcaoEvento belongs to the NfeCancelamento2 namespace. Its SOAP action,
        /// result element and parameter element all use that namespace rather than the
        /// RecepcaoEvento namespace of the MT event proxies, so the two same-named methods send
        /// different actions.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")] XmlNode nfeDadosMsg)
        {
            // Each method passes its own name. Adding an operation by copying a method means
            // changing this string, the action and the result element together.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    /// <summary>
    /// One header class serves both operations of this proxy.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.SCAN_200_P_NfeConsultaNF
{
    /// <summary>
    /// Two consultation operations share this binding and the header member.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// A SCAN .asmx endpoint; both methods below post to it.
        /// </summary>
        public NfeConsulta2() { this.Url = "https://www.scan.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }

        /// <summary>
        /// nfeConsultaNF (without the 2) and nfeConsultaNF2 below differ only in action, result
        /// element and the string given to Chama. Both go to the same Url with the same header.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            // Passes the name without the 2 suffix, matching this method's own action.
            return this.Chama("nfeConsultaNF", nfeDadosMsg);
        }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            // Same operation string as the MT NfeConsulta2 proxies, sent to the SCAN address.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.SCAN_200_P_NfeInutilizacao
{
    /// <summary>
    /// Like the consultation proxy, this one carries an operation with the suffix and one without.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeInutilizacao2() { this.Url = "https://www.scan.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }

        /// <summary>
        /// nfeInutilizacaoNF and nfeInutilizacaoNF2 share the endpoint and header and differ in the
        /// SOAP action and result element only.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            // The unsuffixed name, matching the action above.
            return this.Chama("nfeInutilizacaoNF", nfeDadosMsg);
        }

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

namespace APP.Framework.WebServices.SCAN_200_P_NfeRecepcao
{
    [WebServiceBinding(Name = "NfeRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    public class NfeRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRecepcao2() { this.Url = "https://www.scan.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"; }

        /// <summary>
        /// nfeAutorizacaoLote is declared here under the NfeRecepcao2 namespace. Its action and
        /// result element therefore differ from the method of the same name on the MT_310
        /// NfeAutorizacao proxies, and swapping one class for the other changes what is sent.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")] XmlNode nfeDadosMsg)
        {
            // Sent to the NfeRecepcao2 endpoint, not to a separate NfeAutorizacao address.
            return this.Chama("nfeAutorizacaoLote", nfeDadosMsg);
        }

        /// <summary>
        /// The same operation the MT_200 NfeRecepcao2 proxy exposes, with matching attributes.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2/nfeRecepcaoLote2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoLote2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
        public XmlNode nfeRecepcaoLote2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRecepcaoLote2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header class for both operations of this SCAN reception proxy.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.SCAN_200_P_NfeRetRecepcao
{
    /// <summary>
    /// Three operations share this endpoint and header.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetRecepcao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    public class NfeRetRecepcao2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetRecepcao2() { this.Url = "https://www.scan.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }

        /// <summary>
        /// nfeRetAutorizacao, nfeRetAutorizacaoLote and nfeRetRecepcao2 are all declared under the
        /// NfeRetRecepcao2 namespace. They differ from one another only in action, result element
        /// and the name passed on.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetAutorizacao", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetAutorizacao([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            // The shortest of the three names, without Lote or 2; it must stay paired with its own
            // action.
            return this.Chama("nfeRetAutorizacao", nfeDadosMsg);
        }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            // The Lote variant; its action is NfeRetRecepcao2-qualified, unlike the MT
            // NfeRetAutorizacao proxies.
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2/nfeRetRecepcao2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetRecepcao2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
        public XmlNode nfeRetRecepcao2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")] XmlNode nfeDadosMsg)
        {
            // Matches the single operation of the MT_200 NfeRetRecepcao2 proxy.
            return this.Chama("nfeRetRecepcao2", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetRecepcao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.WebServices.SCAN_200_P_NfeStatusServico
{
    /// <summary>
    /// A single-operation status proxy, the only SCAN class with one method.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The SCAN status endpoint. The attributes below match the MT status proxies, so this line
        /// selects the server.
        /// </summary>
        public NfeStatusServico2() { this.Url = "https://www.scan.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            // The same operation string as every other status proxy in the two files.
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header class in the NfeStatusServico2 namespace. It is declared again here because each SCAN
    /// namespace needs its own local nfeCabecMsg.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
