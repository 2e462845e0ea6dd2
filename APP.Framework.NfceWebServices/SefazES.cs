// Proxies dos web services da SEFAZ (NF-e/NFC-e) na forma de referência web, só com os membros que o programa usa.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using APP.Framework.WebServices;

namespace APP.Framework.NfceWebServices.ES_310_NfceAutorizacao
{
    /// <summary>
    /// Despite the ES namespaces, every proxy in this file points at the nfce.svrs.rs.gov.br host.
    /// This binding is the same NfeAutorizacao one used by the Bahia NFC-e authorization proxy, so
    /// only Url tells the two apart.
    /// </summary>
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class NfeAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeAutorizacao() { this.Url = "https://nfce.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"; }

        /// <summary>
        /// Lot submission. The header comes from nfeCabecMsgValue, and the reply node comes from
        /// nfeAutorizacaoLoteResult.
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

namespace APP.Framework.NfceWebServices.ES_310_NfceConsultaNF2
{
    /// <summary>
    /// Consultation here uses the NfeConsulta2 binding and namespace and has only the NF2
    /// operation, while the Bahia consultation proxies use NfeConsulta with both operations.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public class NfeConsulta2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeConsulta2() { this.Url = "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx"; }

        /// <summary>
        /// The SOAPAction, parameter namespace and result element are all in NfeConsulta2. Moving
        /// this method onto the NfeConsulta binding would change every one of them.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            // Chama gets nfeConsultaNF2, the only operation this proxy has.
            return this.Chama("nfeConsultaNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header class for NfeConsulta2. Its namespace differs from the NfeConsulta headers of the
    /// Bahia proxies, so the two cannot share one header type.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.ES_310_NfceInutilizacaoNF2
{
    /// <summary>
    /// Only the NF2 operation is exposed under the NfeInutilizacao2 namespace, whereas the SCAN
    /// proxy of the same binding also offers nfeInutilizacaoNF.
    /// </summary>
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : ServicoSefaz<nfeCabecMsg>
    {
        /// <summary>
        /// The path is all lowercase, while the authorization and result paths on the same host mix
        /// case; Url receives the string exactly as written.
        /// </summary>
        public NfeInutilizacao2() { this.Url = "https://nfce.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx"; }

        /// <summary>
        /// The reply is read from nfeInutilizacaoNF2Result, and the request element nfeDadosMsg is
        /// qualified in NfeInutilizacao2.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeInutilizacaoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeInutilizacaoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Inutilization header qualified in NfeInutilizacao2, matching the binding namespace above.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.ES_310_NfceRecepcaoEvento
{
    /// <summary>
    /// Event reception proxy. The binding, SOAPAction and elements are the same as in every other
    /// RecepcaoEvento proxy; only the lowercase endpoint differs.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : ServicoSefaz<nfeCabecMsg>
    {
        public RecepcaoEvento() { this.Url = "https://nfce.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // The operation name and node pass to Chama unchanged.
            return this.Chama("nfeRecepcaoEvento", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.ES_310_NfceRetAutorizacao
{
    /// <summary>
    /// Result query proxy with only the Lote operation, as in the Bahia NFC-e result proxy.
    /// </summary>
    [WebServiceBinding(Name = "NfeRetAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    public class NfeRetAutorizacao : ServicoSefaz<nfeCabecMsg>
    {
        public NfeRetAutorizacao() { this.Url = "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"; }

        /// <summary>
        /// The header comes from nfeCabecMsgValue, and the reply is read from
        /// nfeRetAutorizacaoLoteResult.
        /// </summary>
        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao/nfeRetAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeRetAutorizacaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
        public XmlNode nfeRetAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")] XmlNode nfeDadosMsg)
        {
            return this.Chama("nfeRetAutorizacaoLote", nfeDadosMsg);
        }
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeRetAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}

namespace APP.Framework.NfceWebServices.ES_310_NfceStatusServico
{
    /// <summary>
    /// Status uses the versioned NfeStatusServico2 binding, whose operation is nfeStatusServicoNF2
    /// and whose reply is read from nfeStatusServicoNF2Result. The Bahia status proxies use
    /// NfeStatusServico with nfeStatusServicoNF instead.
    /// </summary>
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : ServicoSefaz<nfeCabecMsg>
    {
        public NfeStatusServico2() { this.Url = "https://nfce.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx"; }

        [SoapHeader("nfeCabecMsgValue")]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeStatusServicoNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            // Chama receives the suffixed name, matching the SOAPAction of the NfeStatusServico2
            // binding.
            return this.Chama("nfeStatusServicoNF2", nfeDadosMsg);
        }
    }

    /// <summary>
    /// Header class qualified in NfeStatusServico2. Its namespace differs from every other status
    /// header in these files.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : CabecalhoSefaz { }
}
