// Proxies dos web services de NFS-e das prefeituras (produção: MS, MT, PE, PR, RJ), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APP.Framework.WSProducaoNFSe.MS_P_Aquidauana
{
    /// <summary>
    /// Client for one municipal endpoint whose four operations each send a single XML document as
    /// text and return the server's reply as text. Every method has the same shape: the attributes
    /// describe the SOAP envelope, and the body hands its arguments to Chama and casts element 0 of
    /// the array it returns.
    /// </summary>
    [WebServiceBinding(Name = "IWSPortalIntegserviceSoapBinding", Namespace = "urn:WSPortalIntegIntf-IWSPortalInteg")]
    public class IWSPortalIntegservice : ServicoNFSe
    {
        /// <summary>
        /// Passes a fixed endpoint to ServicoNFSe. The class keeps no other state, so every
        /// instance talks to the same address and any instance can serve any caller.
        /// </summary>
        public IWSPortalIntegservice() : base("http://aquidauana.issonline.aegisistemas.com.br/WSPortalInteg/soap/IWSPortalInteg") { }

        /// <summary>
        /// Wrapped style without RequestElementName means the body element takes this method's name
        /// in the request namespace. The unqualified "xml" child carries the document as escaped
        /// text, and the unqualified "return" child of the response is read back as the result.
        /// </summary>
        [SoapDocumentMethod("urn:WSPortalIntegIntf-IWSPortalInteg#RecepcionarLoteRpsSincrono", RequestNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", ResponseNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsSincrono([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml)
        {
            // The name given to Chama is this method's own C# name, as in every Chama call in this
            // file. Element 0 of the returned array is the decoded result, and if that slot is
            // null the string cast yields null instead of throwing.
            return (string)Chama("RecepcionarLoteRpsSincrono", xml)[0];
        }

        /// <summary>
        /// Same envelope shape as RecepcionarLoteRpsSincrono, with only the SOAPAction and the
        /// wrapper name changed. Another operation here would need these same three attributes plus
        /// its own name passed to Chama.
        /// </summary>
        [SoapDocumentMethod("urn:WSPortalIntegIntf-IWSPortalInteg#ConsultarLoteRps", RequestNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", ResponseNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml)
        {
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }

        [SoapDocumentMethod("urn:WSPortalIntegIntf-IWSPortalInteg#ConsultarNfsePorRps", RequestNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", ResponseNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml)
        {
            return (string)Chama("ConsultarNfsePorRps", xml)[0];
        }

        /// <summary>
        /// Cancellation uses the same one-string request and one-string reply, so the cancel
        /// document is built and interpreted entirely by the caller.
        /// </summary>
        [SoapDocumentMethod("urn:WSPortalIntegIntf-IWSPortalInteg#CancelarNfse", RequestNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", ResponseNamespace = "urn:WSPortalIntegIntf-IWSPortalInteg", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml)
        {
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MS_P_TresLagoas
{
    /// <summary>
    /// Bare parameters set this client apart: each operation takes and returns a small object whose
    /// class, declared below, is itself the SOAP body element. That object's children carry the
    /// header and data strings.
    /// </summary>
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseWSService : ServicoNFSe
    {
        public NfseWSService() : base("http://nfse.treslagoas.ms.gov.br/pmtlsnfseletronica/ServicoWeb?wsdl") { }

        /// <summary>
        /// With Bare style, the parameter's XmlElement attribute names the body element, not the
        /// method. A RecepcionarLoteRps whose nfseCabecMsg is "&lt;c/&gt;" goes out as a
        /// RecepcionarLoteRps element holding unqualified nfseCabecMsg and nfseDadosMsg children,
        /// with that markup escaped as text.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("RecepcionarLoteRpsResponse", Namespace = "http://nfse.abrasf.org.br")]
        public RecepcionarLoteRpsResponse RecepcionarLoteRps([XmlElement("RecepcionarLoteRps", Namespace = "http://nfse.abrasf.org.br")] RecepcionarLoteRps RecepcionarLoteRps)
        {
            // The object at index 0 is the whole response wrapper, not the reply text; callers
            // read its @return property to get the server's answer.
            return (RecepcionarLoteRpsResponse)Chama("RecepcionarLoteRps", RecepcionarLoteRps)[0];
        }

        /// <summary>
        /// The request and response types for this operation are declared below. Its response class
        /// accepts two alternative child elements, unlike the other three responses.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ConsultarNfsePorRpsResponse", Namespace = "http://nfse.abrasf.org.br")]
        public ConsultarNfsePorRpsResponse ConsultarNfsePorRps([XmlElement("ConsultarNfsePorRps", Namespace = "http://nfse.abrasf.org.br")] ConsultarNfsePorRps ConsultarNfsePorRps)
        {
            return (ConsultarNfsePorRpsResponse)Chama("ConsultarNfsePorRps", ConsultarNfsePorRps)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ConsultarLoteRpsResponse", Namespace = "http://nfse.abrasf.org.br")]
        public ConsultarLoteRpsResponse ConsultarLoteRps([XmlElement("ConsultarLoteRps", Namespace = "http://nfse.abrasf.org.br")] ConsultarLoteRps ConsultarLoteRps)
        {
            return (ConsultarLoteRpsResponse)Chama("ConsultarLoteRps", ConsultarLoteRps)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("CancelarNfseResponse", Namespace = "http://nfse.abrasf.org.br")]
        public CancelarNfseResponse CancelarNfse([XmlElement("CancelarNfse", Namespace = "http://nfse.abrasf.org.br")] CancelarNfse CancelarNfse)
        {
            return (CancelarNfseResponse)Chama("CancelarNfse", CancelarNfse)[0];
        }
    }

    /// <summary>
    /// Request wrapper; the other three request classes below have the same shape. The two strings
    /// are written as unqualified children in declaration order, header first, then data, and a
    /// property left null is omitted from the element rather than sent empty.
    /// </summary>
    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class RecepcionarLoteRps
    {
        /// <summary>
        /// Header XML, sent as text. Its content is escaped on the wire, so the caller passes raw
        /// markup, not text that has already been escaped.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        /// <summary>
        /// Data XML for the operation, also sent as escaped text right after the header.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class ConsultarNfsePorRps
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class ConsultarLoteRps
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class CancelarNfse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    /// <summary>
    /// Response wrapper whose reply arrives in the unqualified "return" child. The @ only escapes
    /// the C# keyword, so the element on the wire is plain "return".
    /// </summary>
    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class RecepcionarLoteRpsResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class ConsultarNfsePorRpsResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
        /// <summary>
        /// The reply may come as either a "return" or a ConsultarNfsePorRpsResposta child.
        /// Whichever the server sends is filled and the other stays null, so a caller has to check
        /// both.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string ConsultarNfsePorRpsResposta { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class ConsultarLoteRpsResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }

    [XmlType(Namespace = "http://nfse.abrasf.org.br")]
    public class CancelarNfseResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_Cuiaba
{
    /// <summary>
    /// Wrapped client in which each operation sends one XML string and reads text back from a
    /// "Result" element. The parameter and result have no Form setting, so they are written
    /// qualified in the request namespace, unlike the unqualified elements several other clients in
    /// this file use.
    /// </summary>
    [WebServiceBinding(Name = "ServicosSoapBinding", Namespace = "http://www.issnetonline.com.br/webservice/nfd")]
    public class Servicos : ServicoNFSe
    {
        /// <summary>
        /// The Cascavel client further down has the same operations and attributes with a different
        /// endpoint. A change to one operation here usually needs the same change there.
        /// </summary>
        public Servicos() : base("http://www.issnetonline.com.br/webserviceabrasf/cuiaba/servicos.asmx") { }

        /// <summary>
        /// No RequestElementName is given, so the wrapper is named after the method. The string
        /// parameter travels as an escaped "xml" element.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/RecepcionarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// The C# name differs from the remote one. RequestElementName and ResponseElementName map
        /// this method to the ConsultaSituacaoLoteRPS wrapper and its response, while the name
        /// passed to Chama stays ConsultarSituacaoLoteRPS, the method's own name.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultaSituacaoLoteRPS", RequestElementName = "ConsultaSituacaoLoteRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseElementName = "ConsultaSituacaoLoteRPSResponse", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultaSituacaoLoteRPSResult")]
        public string ConsultarSituacaoLoteRPS(string xml)
        {
            return (string)Chama("ConsultarSituacaoLoteRPS", xml)[0];
        }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarNFSePorRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSePorRPSResult")]
        public string ConsultarNFSePorRPS(string xml)
        {
            return (string)Chama("ConsultarNFSePorRPS", xml)[0];
        }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancellation takes the same single document string as the other operations, and the
        /// reply text comes from CancelarNfseResult.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/CancelarNfse", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLeste
{
    /// <summary>
    /// Each service of this provider is a separate class with its own endpoint and a single Execute
    /// method. The Execute classes that follow repeat this shape and differ only in endpoint,
    /// SOAPAction and wrapper names, so one instance reaches one service only.
    /// </summary>
    [WebServiceBinding(Name = "RecepcionarLoteRPSSoapBinding", Namespace = "NFSe")]
    public class RecepcionarLoteRPS : ServicoNFSe
    {
        public RecepcionarLoteRPS() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/arecepcionarloterps") { }

        /// <summary>
        /// The wrapper element name RecepcionarLoteRPS.Execute contains a dot, which a C# method
        /// name can't, so RequestElementName supplies it. Header and data go as two children
        /// qualified in the request namespace, Nfsecabecmsg first, and the reply is read as text
        /// from Outputxml.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ARECEPCIONARLOTERPS.Execute", RequestElementName = "RecepcionarLoteRPS.Execute", RequestNamespace = "NFSe", ResponseElementName = "RecepcionarLoteRPS.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            // Both strings are passed to Chama in parameter order, so the header argument must
            // come first here too.
            return (string)Chama("Execute", Nfsecabecmsg, Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteCanc
{
    [WebServiceBinding(Name = "CancelarNfseSoapBinding", Namespace = "NFSe")]
    public class CancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Cancellation lives at its own endpoint, so cancelling needs an instance of this class,
        /// separate from the one used to send lots.
        /// </summary>
        public CancelarNfse() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/acancelarnfse") { }

        /// <summary>
        /// Same message shape as the lot-sending service. Only the SOAPAction and the
        /// CancelarNfse.Execute wrapper names differ, and the reply again comes back as text in
        /// Outputxml.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACANCELARNFSE.Execute", RequestElementName = "CancelarNfse.Execute", RequestNamespace = "NFSe", ResponseElementName = "CancelarNfse.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Chama("Execute", Nfsecabecmsg, Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteCons
{
    [WebServiceBinding(Name = "ConsultarSituacaoLoteRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarSituacaoLoteRps : ServicoNFSe
    {
        public ConsultarSituacaoLoteRps() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarsituacaoloterps") { }

        /// <summary>
        /// Lot-status query with the same two-string request. The wrapper names again carry the
        /// dotted Execute suffix.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACONSULTARSITUACAOLOTERPS.Execute", RequestElementName = "ConsultarSituacaoLoteRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "ConsultarSituacaoLoteRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Chama("Execute", Nfsecabecmsg, Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsLoteRps
{
    [WebServiceBinding(Name = "ConsultarLoteRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarLoteRps : ServicoNFSe
    {
        public ConsultarLoteRps() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarloterps") { }

        /// <summary>
        /// Lot query by the same pattern. Swapping this class for another Execute class changes
        /// only which remote service is reached.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACONSULTARLOTERPS.Execute", RequestElementName = "ConsultarLoteRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "ConsultarLoteRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Chama("Execute", Nfsecabecmsg, Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfse
{
    [WebServiceBinding(Name = "ConsultarNfseSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfse : ServicoNFSe
    {
        public ConsultarNfse() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarnfse?wsdl") { }
    }
}

namespace APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLesteConsNfsePorRps
{
    [WebServiceBinding(Name = "ConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfsePorRps : ServicoNFSe
    {
        public ConsultarNfsePorRps() : base("https://www.e-nfs.com.br/e-nfs_primavera/servlet/aconsultarnfseporrps") { }

        /// <summary>
        /// Query of a note by its RPS, again a header plus data pair answered through Outputxml.
        /// </summary>
        [SoapDocumentMethod("NFSeaction/ACONSULTARNFSEPORRPS.Execute", RequestElementName = "ConsultarNfsePorRps.Execute", RequestNamespace = "NFSe", ResponseElementName = "ConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "NFSe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Chama("Execute", Nfsecabecmsg, Nfsedadosmsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.PE_P_Recife
{
    /// <summary>
    /// Each operation sends one document as inputXML inside a wrapper whose name adds "Request" to
    /// the operation name. The reply is read from outputXML inside the matching "Response" element.
    /// </summary>
    [WebServiceBinding(Name = "Nfse_v01SoapBinding", Namespace = "http://nfse.recife.pe.gov.br/")]
    public class Nfse_v01 : ServicoNFSe
    {
        public Nfse_v01() : base("https://nfse.recife.pe.gov.br/wsnacional/nfse_v01.asmx") { }

        /// <summary>
        /// For example, RecepcionarLoteRps("&lt;x/&gt;") yields a RecepcionarLoteRpsRequest body
        /// holding an inputXML element in the request namespace whose text is the escaped
        /// "&lt;x/&gt;". The answer is the text of outputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.recife.pe.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.recife.pe.gov.br/", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.recife.pe.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string RecepcionarLoteRps(string inputXML)
        {
            return (string)Chama("RecepcionarLoteRps", inputXML)[0];
        }

        /// <summary>
        /// Lot-status query, unlike the single-call pattern of the lot sender. The caller sends the
        /// query document and reads the status XML from outputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.recife.pe.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://nfse.recife.pe.gov.br/", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://nfse.recife.pe.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarSituacaoLoteRps(string inputXML)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", inputXML)[0];
        }

        [SoapDocumentMethod("http://nfse.recife.pe.gov.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.recife.pe.gov.br/", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.recife.pe.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarNfsePorRps(string inputXML)
        {
            return (string)Chama("ConsultarNfsePorRps", inputXML)[0];
        }

        [SoapDocumentMethod("http://nfse.recife.pe.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.recife.pe.gov.br/", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.recife.pe.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarLoteRps(string inputXML)
        {
            return (string)Chama("ConsultarLoteRps", inputXML)[0];
        }

        /// <summary>
        /// Cancel request in the same Request/Response wrapper form, with the cancel document in
        /// inputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.recife.pe.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.recife.pe.gov.br/", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.recife.pe.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string CancelarNfse(string inputXML)
        {
            return (string)Chama("CancelarNfse", inputXML)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.PR_P_Apucarana
{
    /// <summary>
    /// Uses the Request/Response wrapper naming of the Recife client but a different namespace.
    /// Each operation sends two unqualified children, nfseCabecMsg then nfseDadosMsg, and reads an
    /// unqualified outputXML.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class Nfse : ServicoNFSe
    {
        public Nfse() : base("https://apucarana.atende.net/nfse/Nfse") { }

        /// <summary>
        /// Both parameters are unqualified strings, so the header and data documents appear as
        /// escaped text in child elements that carry no namespace prefix.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The header argument is passed to Chama before the data, matching the parameter order
            // and so the order of the elements in the message.
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Cancellation also needs the header alongside the cancel document. Omitting it (passing
        /// null) leaves that element out of the request.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.PR_P_Cascavel
{
    /// <summary>
    /// Mirrors the Cuiaba client operation for operation, including the renamed lot-status query;
    /// only the endpoint differs.
    /// </summary>
    [WebServiceBinding(Name = "ServicosSoapBinding", Namespace = "http://www.issnetonline.com.br/webservice/nfd")]
    public class Servicos : ServicoNFSe
    {
        public Servicos() : base("http://www.issnetonline.com.br/webserviceabrasf/cascavel/servicos.asmx") { }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/RecepcionarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// As in the Cuiaba client, the ConsultaSituacaoLoteRPS wrapper is mapped onto a method
        /// spelled ConsultarSituacaoLoteRPS, and that method name is what Chama receives.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultaSituacaoLoteRPS", RequestElementName = "ConsultaSituacaoLoteRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseElementName = "ConsultaSituacaoLoteRPSResponse", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultaSituacaoLoteRPSResult")]
        public string ConsultarSituacaoLoteRPS(string xml)
        {
            return (string)Chama("ConsultarSituacaoLoteRPS", xml)[0];
        }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarNFSePorRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSePorRPSResult")]
        public string ConsultarNFSePorRPS(string xml)
        {
            return (string)Chama("ConsultarNFSePorRPS", xml)[0];
        }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }

        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/CancelarNfse", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.PR_P_FozIguacu
{
    /// <summary>
    /// Parameters and results here are typed XmlNode rather than string. The document therefore
    /// travels as markup inside the wrapper element instead of as escaped text, and the reply comes
    /// back as a node the caller navigates.
    /// </summary>
    [WebServiceBinding(Name = "NFSEWSSoapBinding", Namespace = "http://tempuri.org/")]
    public class NFSEWS : ServicoNFSe
    {
        public NFSEWS() : base("https://nfse.pmfi.pr.gov.br/nfsews/nfsews.asmx") { }

        /// <summary>
        /// The caller builds the request as a DOM node first, for example with XmlDocument. The
        /// result element's content is returned at index 0 and cast to XmlNode.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecebeLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecebeLoteRPSResult")]
        public XmlNode RecebeLoteRPS(XmlNode xml)
        {
            return (XmlNode)Chama("RecebeLoteRPS", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ConsultarSituacaoLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRPSResult")]
        public XmlNode ConsultarSituacaoLoteRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarSituacaoLoteRPS", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ConsultarNFSEPorRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSEPorRPSResult")]
        public XmlNode ConsultarNFSEPorRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarNFSEPorRPS", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ConsultarLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRPSResult")]
        public XmlNode ConsultarLoteRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarLoteRPS", xml)[0];
        }

        /// <summary>
        /// Cancellation is named CancelamentoNFSE here, in both the SOAPAction and the C# method,
        /// rather than CancelarNfse as in the other clients.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelamentoNFSE", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelamentoNFSEResult")]
        public XmlNode CancelamentoNFSE(XmlNode xml)
        {
            return (XmlNode)Chama("CancelamentoNFSE", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.PR_P_Londrina103
{
    /// <summary>
    /// Sends typed objects rather than XML strings: each property maps to an unqualified child
    /// element. Each operation returns a result object plus an array of error descriptions through
    /// an out parameter.
    /// </summary>
    [WebServiceBinding(Name = "ModuloEmissorNFSeSoapBinding", Namespace = "urn:sigiss_ws")]
    public class ModuloEmissorNFSe : ServicoNFSe
    {
        public ModuloEmissorNFSe() : base("https://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl") { }

        /// <summary>
        /// The DescricaoErros out parameter becomes a second element of the response, not part of
        /// the request, so GerarNota sends only DescricaoRps.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#GerarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota GerarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDescricaoRps DescricaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // Only the input object is passed to Chama; out arguments never go into the request
            // array.
            object[] r = Chama("GerarNota", DescricaoRps);
            // Element 1 of the returned array holds the out value, after the RetornoNota result at
            // element 0. If that slot is null, DescricaoErros is null rather than an empty array,
            // so callers check for null before iterating.
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (tcRetornoNota)r[0];
        }

        /// <summary>
        /// Same two-part reply as GerarNota: a RetornoNota result plus any error descriptions
        /// through the out parameter.
        /// </summary>
        [SoapDocumentMethod("urn:sigiss_ws#CancelarNota", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public tcRetornoNota CancelarNota([XmlElement(Form = XmlSchemaForm.Unqualified)] tcDescricaoCancelaNota DescricaoCancelaNota, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            object[] r = Chama("CancelarNota", DescricaoCancelaNota);
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (tcRetornoNota)r[0];
        }

        [SoapDocumentMethod("urn:sigiss_ws#ConsultarNfseServicoPrestado", RequestNamespace = "urn:sigiss_ws", ResponseNamespace = "urn:sigiss_ws", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoNota", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfseServicoPrestado([XmlElement(Form = XmlSchemaForm.Unqualified)] tcConsultarNfseServicoPrestadoEnvio ConsultarNfseServicoPrestadoEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] out tcEstruturaDescricaoErros[] DescricaoErros)
        {
            // Here the RetornoNota element is read as text rather than as a tcRetornoNota object,
            // so the caller gets the raw content.
            object[] r = Chama("ConsultarNfseServicoPrestado", ConsultarNfseServicoPrestadoEnvio);
            DescricaoErros = (tcEstruturaDescricaoErros[])r[1];
            return (string)r[0];
        }
    }

    /// <summary>
    /// Request object for GerarNota; each property becomes one unqualified child in declaration
    /// order. Null strings are omitted, while int properties without a companion Specified flag are
    /// always written, as 0 if never set.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDescricaoRps
    {
        /// <summary>
        /// A plain int, so it is always sent; leaving it unset sends 0 rather than omitting the
        /// element.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        /// <summary>
        /// Rate and amounts are strings, so their text goes out exactly as set and the caller
        /// decides the number format, such as the decimal separator; nothing here converts numbers.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string aliquota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int servico { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string situacao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string valor { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the element is written as "base".
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @base { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string descricaoNF { get; set; }
        /// <summary>
        /// Always written as an int, like ccm and servico, because it has no Specified flag.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int tomador_tipo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_email { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_ie { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_im { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_razao { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_endereco { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_complemento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_bairro { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_CEP { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_cod_cidade { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_fone { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_ramal { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string tomador_fax { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string rps_serie { get; set; }
        /// <summary>
        /// Ints paired with a Specified flag follow the XmlSerializer convention: the element is
        /// written only when the flag is true. Setting rps_num to 42 while leaving rps_numSpecified
        /// false sends no rps_num element at all.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_num { get; set; }
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the message. It defaults to false, so each
        /// optional number must be switched on explicitly.
        /// </summary>
        [XmlIgnore] public bool rps_numSpecified { get; set; }
        /// <summary>
        /// Day, month and year of the RPS are separate optional ints, and each needs its own flag
        /// set to true to be sent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_dia { get; set; }
        [XmlIgnore] public bool rps_diaSpecified { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_mes { get; set; }
        [XmlIgnore] public bool rps_mesSpecified { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_ano { get; set; }
        [XmlIgnore] public bool rps_anoSpecified { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string retencao_iss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string pis { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cofins { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string inss { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string csll { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cpf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string ir { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cod_municipio_prestacao_servico { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cod_municipio_incidencia { get; set; }
        /// <summary>
        /// Same optional pattern: rps_tipo is omitted unless rps_tipoSpecified is true.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int rps_tipo { get; set; }
        [XmlIgnore] public bool rps_tipoSpecified { get; set; }
    }

    /// <summary>
    /// Request for CancelarNota. None of its ints has a Specified flag, so ccm, nota and
    /// cod_cancelamento are always sent, as 0 if forgotten.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcDescricaoCancelaNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cpf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string email { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int cod_cancelamento { get; set; }
    }

    /// <summary>
    /// Request for ConsultarNfseServicoPrestado, identifying the note by numero_nfse together with
    /// the same ccm, document and password fields used in the other requests.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcConsultarNfseServicoPrestadoEnvio
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cpf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero_nfse { get; set; }
    }

    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcConsultarRpsServicoPrestadoEnvio
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ccm { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cnpj { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string cpf { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string senha { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero_rps { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int dia_rps { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int mes_rps { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int ano_rps { get; set; }
    }

    /// <summary>
    /// One entry of the error list returned through DescricaoErros; each repeated element of this
    /// type becomes one array item.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcEstruturaDescricaoErros
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoProcesso { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string DescricaoErro { get; set; }
    }

    /// <summary>
    /// Result of GerarNota and CancelarNota. Resultado and Nota are ints, so an element missing
    /// from the reply reads as 0 rather than null, while autenticidade stays null.
    /// </summary>
    [XmlType(Namespace = "urn:sigiss_ws")]
    public class tcRetornoNota
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Resultado { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int Nota { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string autenticidade { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais
{
    /// <summary>
    /// The V3 operations take a header string before the document, while ConsultarNFSePorRPS and
    /// CancelarNfse take only the document. All elements are qualified in the request namespace,
    /// and replies come back as text in "Result" elements.
    /// </summary>
    [WebServiceBinding(Name = "nfseSoapBinding", Namespace = "http://tempuri.org/")]
    public class nfse : ServicoNFSe
    {
        public nfse() : base("https://nfe.sjp.pr.gov.br/servicos/issOnline2/ws/nfse.asmx") { }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsV3Result")]
        public string RecepcionarLoteRpsV3(string cabecalho, string xml)
        {
            // The header is passed to Chama before the document, following the parameter order.
            return (string)Chama("RecepcionarLoteRpsV3", cabecalho, xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ConsultarSituacaoLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsV3Result")]
        public string ConsultarSituacaoLoteRpsV3(string cabecalho, string xml)
        {
            return (string)Chama("ConsultarSituacaoLoteRpsV3", cabecalho, xml)[0];
        }

        /// <summary>
        /// This query takes no header, so callers can't reuse the two-argument pattern of the V3
        /// operations here.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarNFSePorRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSePorRPSResult")]
        public string ConsultarNFSePorRPS(string xml)
        {
            return (string)Chama("ConsultarNFSePorRPS", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ConsultarLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsV3Result")]
        public string ConsultarLoteRpsV3(string cabecalho, string xml)
        {
            return (string)Chama("ConsultarLoteRpsV3", cabecalho, xml)[0];
        }

        /// <summary>
        /// Cancellation also takes only the document string, with no separate header.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis
{
    /// <summary>
    /// Same namespace and wrapper naming as the Apucarana client, but each operation sends only
    /// nfseDadosMsg. Code moved between the two has to add or drop the header argument.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class Nfse : ServicoNFSe
    {
        public Nfse() : base("https://nfse.angra.rj.gov.br/nfseservice/Nfse") { }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The single data argument is all that reaches Chama, so no header element is written.
            return (string)Chama("RecepcionarLoteRps", nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarLoteRps", nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("CancelarNfse", nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.RJ_P_Niteroi
{
    /// <summary>
    /// Carries two sets of operations. The first five send a header and message string pair and
    /// read "Result" text. The three after the forwarding overload use a second namespace, send an
    /// object and, for the queries, a username and password, and return the "return" element as
    /// object.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        public NfseServices() : base("https://www3.webiss.com.br/niteroirj_wsnfse/NfseServices.svc") { }

        /// <summary>
        /// The two strings go as qualified cabec and msg children, in that order, and the reply is
        /// the text of RecepcionarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }

        /// <summary>
        /// Single-argument overload that only forwards to GerarNfse. C# overload resolution picks
        /// it for any one-argument call, even a single string, because string converts to object;
        /// two strings select the cabec/msg version above.
        /// </summary>
        public object RecepcionarLoteRps(object GerarNfseEnvio)
        {
            return GerarNfse(GerarNfseEnvio);
        }

        /// <summary>
        /// Parameter and result are typed object, so the caller supplies the instance to be
        /// serialized, and the value at index 0 is returned without being cast to any specific
        /// type.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/GerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public object GerarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] object GerarNfseEnvio)
        {
            return (object)Chama("GerarNfse", GerarNfseEnvio)[0];
        }

        /// <summary>
        /// Credentials travel as plain unqualified elements after the request object, in the order
        /// object, username, password, as passed to Chama.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public object consultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] object ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            return (object)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// This differs from CancelarNfse above only by its lowercase first letter. The two are
        /// separate methods with different SOAPActions and parameters, so callers pick one by exact
        /// name.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public object cancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] object CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            return (object)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }
}
