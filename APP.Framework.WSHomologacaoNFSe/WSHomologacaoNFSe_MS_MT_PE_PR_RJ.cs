// Proxies dos web services de NFS-e das prefeituras (homologação: MS, MT, PE, PR, RJ), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLeste
{
    /// <summary>
    /// This class fixes only a binding name and namespace and declares no operations of its own.
    /// The address is passed to the ServicoNFSe constructor instead of being assigned to Url as in
    /// the SEFAZ proxies.
    /// </summary>
    [WebServiceBinding(Name = "RecepcionarLoteRPSSoapBinding", Namespace = "NFSe")]
    public class RecepcionarLoteRPS : ServicoNFSe
    {
        /// <summary>
        /// The full address, including its query string, is handed to the base constructor
        /// unchanged.
        /// </summary>
        public RecepcionarLoteRPS() : base("http://homologa.e-nfs.com.br/primavera/servlet/arecepcionarloterps?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCanc
{
    /// <summary>
    /// This follows the same pattern for the same server: one class per operation, each with its
    /// own binding name and address, and no methods.
    /// </summary>
    [WebServiceBinding(Name = "CancelarNfseSoapBinding", Namespace = "NFSe")]
    public class CancelarNfse : ServicoNFSe
    {
        /// <summary>
        /// Only the address passed to base distinguishes this class, apart from its binding name.
        /// </summary>
        public CancelarNfse() : base("http://homologa.e-nfs.com.br/primavera/servlet/acancelarnfse?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteCons
{
    /// <summary>
    /// Batch status query with the same shape: a binding name, an address, and no methods.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarSituacaoLoteRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarSituacaoLoteRps : ServicoNFSe
    {
        public ConsultarSituacaoLoteRps() : base("http://homologa.e-nfs.com.br/primavera/servlet/aconsultarsituacaoloterps?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsLoteRps
{
    /// <summary>
    /// Batch query proxy, again with only a binding name and an address.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarLoteRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarLoteRps : ServicoNFSe
    {
        public ConsultarLoteRps() : base("http://homologa.e-nfs.com.br/primavera/servlet/aconsultarloterps?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfse
{
    /// <summary>
    /// NFS-e query proxy, following the same single-address pattern.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarNfseSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfse : ServicoNFSe
    {
        public ConsultarNfse() : base("http://homologa.e-nfs.com.br/primavera/servlet/aconsultarnfse?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLesteConsNfsePorRps
{
    /// <summary>
    /// The last of this server's proxies: a binding name and address only.
    /// </summary>
    [WebServiceBinding(Name = "ConsultarNfsePorRpsSoapBinding", Namespace = "NFSe")]
    public class ConsultarNfsePorRps : ServicoNFSe
    {
        public ConsultarNfsePorRps() : base("http://homologa.e-nfs.com.br/primavera/servlet/aconsultarnfseporrps?wsdl") { }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana
{
    /// <summary>
    /// Unlike the single-operation classes above, this binding groups five operations in one class.
    /// All of them post to the same address and send the header and the data as two separate
    /// strings.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class Nfse : ServicoNFSe
    {
        public Nfse() : base("https://apucarana.atende.net/nfse-homologacao/Nfse") { }

        /// <summary>
        /// Wrapped style with explicit element names: both strings travel inside one
        /// RecepcionarLoteRpsRequest element as children with no namespace (Unqualified). The
        /// answer is read from the outputXML child of RecepcionarLoteRpsResponse.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Chama returns an array of results, and the first entry is the outputXML string. A
            // null entry casts to null, while an entry of another type throws
            // InvalidCastException.
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Same wrapping as above, with the request and response element names built from
        /// ConsultarSituacaoLoteRps.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The header and data strings are passed to Chama in parameter order.
            return (string)Chama("ConsultarSituacaoLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Query by RPS: the same two unqualified string children, and the reply is again read from
        /// outputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Batch query with the same element naming rule: the Request and Response suffixes on the
        /// operation name.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Cancellation shares the header-plus-data signature and the outputXML reply element.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The first result entry is cast to string, as in the other four operations of this
            // class.
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel
{
    /// <summary>
    /// In this binding, every operation takes a single xml string. There is no separate header
    /// parameter.
    /// </summary>
    [WebServiceBinding(Name = "ServicosSoapBinding", Namespace = "http://www.issnetonline.com.br/webservice/nfd")]
    public class Servicos : ServicoNFSe
    {
        /// <summary>
        /// The address goes to the base constructor, and every operation of this class posts to it.
        /// </summary>
        public Servicos() : base("http://www.issnetonline.com.br/webserviceabrasf/homologacao/servicos.asmx") { }

        /// <summary>
        /// No RequestElementName is given, so the wrapper element takes the method name,
        /// RecepcionarLoteRps, in the namespace named here.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/RecepcionarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // The single string is passed to Chama, and the first result entry is cast back to
            // string.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// The C# method name (Consultar...) differs from the service's element name (Consulta...),
        /// so the request and response element names are set explicitly. Without them, the wrapper
        /// would be named ConsultarSituacaoLoteRPS.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultaSituacaoLoteRPS", RequestElementName = "ConsultaSituacaoLoteRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseElementName = "ConsultaSituacaoLoteRPSResponse", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultaSituacaoLoteRPSResult")]
        public string ConsultarSituacaoLoteRPS(string xml)
        {
            // The name given to Chama follows the C# method name, not the Consulta spelling used
            // in the SOAP elements.
            return (string)Chama("ConsultarSituacaoLoteRPS", xml)[0];
        }

        /// <summary>
        /// Here the default wrapper name, taken from the method, is ConsultarNFSePorRPS, with the
        /// capitalization as written.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarNFSePorRPS", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSePorRPSResult")]
        public string ConsultarNFSePorRPS(string xml)
        {
            return (string)Chama("ConsultarNFSePorRPS", xml)[0];
        }

        /// <summary>
        /// Default element names apply here too: ConsultarLoteRps for the request and
        /// ConsultarLoteRpsResponse for the reply.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/ConsultarLoteRps", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }

        /// <summary>
        /// The result is read from CancelarNfseResult inside the default CancelarNfseResponse
        /// wrapper.
        /// </summary>
        [SoapDocumentMethod("http://www.issnetonline.com.br/webservice/nfd/CancelarNfse", RequestNamespace = "http://www.issnetonline.com.br/webservice/nfd", ResponseNamespace = "http://www.issnetonline.com.br/webservice/nfd", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            // The string result is taken from the first array entry.
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu
{
    /// <summary>
    /// This provider exchanges XmlNode values instead of strings, in both directions.
    /// </summary>
    [WebServiceBinding(Name = "NFSEWSSoapBinding", Namespace = "http://tempuri.org/")]
    public class NFSEWS : ServicoNFSe
    {
        public NFSEWS() : base("https://nfse.pmfi.pr.gov.br/nfsewshomologacao/nfsews.asmx") { }

        /// <summary>
        /// Wrapped with default element names: the XmlNode goes inside a RecebeLoteRPS element in
        /// the binding namespace.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecebeLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecebeLoteRPSResult")]
        public XmlNode RecebeLoteRPS(XmlNode xml)
        {
            // The first result entry is cast to XmlNode, so an entry of any other type in that
            // slot throws.
            return (XmlNode)Chama("RecebeLoteRPS", xml)[0];
        }

        /// <summary>
        /// Same XmlNode-in, XmlNode-out shape for the batch status query.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarSituacaoLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRPSResult")]
        public XmlNode ConsultarSituacaoLoteRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarSituacaoLoteRPS", xml)[0];
        }

        /// <summary>
        /// The query by RPS uses the NFSE spelling in its action, its result element and the name
        /// passed to Chama.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarNFSEPorRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSEPorRPSResult")]
        public XmlNode ConsultarNFSEPorRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarNFSEPorRPS", xml)[0];
        }

        /// <summary>
        /// Batch query with an XmlNode payload, wrapped in a ConsultarLoteRPS element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarLoteRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRPSResult")]
        public XmlNode ConsultarLoteRPS(XmlNode xml)
        {
            return (XmlNode)Chama("ConsultarLoteRPS", xml)[0];
        }

        /// <summary>
        /// Cancellation here is named CancelamentoNFSE, and that name is used consistently in the
        /// action, the result element and the call to Chama.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelamentoNFSE", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelamentoNFSEResult")]
        public XmlNode CancelamentoNFSE(XmlNode xml)
        {
            return (XmlNode)Chama("CancelamentoNFSE", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais
{
    /// <summary>
    /// This binding mixes two signatures. The V3 operations take a header string plus the data,
    /// while ConsultarNFSePorRPS and CancelarNfse take only the data.
    /// </summary>
    [WebServiceBinding(Name = "nfseSoapBinding", Namespace = "http://tempuri.org/")]
    public class nfse : ServicoNFSe
    {
        public nfse() : base("https://nfe.sjp.pr.gov.br/servicos/issOnline2/homologacao/ws/nfse.asmx") { }

        /// <summary>
        /// The wrapper element is named RecepcionarLoteRpsV3 by default, with cabecalho and xml as
        /// its children in that order.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsV3Result")]
        public string RecepcionarLoteRpsV3(string cabecalho, string xml)
        {
            // The header and data are passed to Chama in the same order as the parameters.
            return (string)Chama("RecepcionarLoteRpsV3", cabecalho, xml)[0];
        }

        /// <summary>
        /// V3 status query: header plus data, with the result read from
        /// ConsultarSituacaoLoteRpsV3Result.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarSituacaoLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsV3Result")]
        public string ConsultarSituacaoLoteRpsV3(string cabecalho, string xml)
        {
            return (string)Chama("ConsultarSituacaoLoteRpsV3", cabecalho, xml)[0];
        }

        /// <summary>
        /// Here there is no header parameter and no V3 suffix, unlike the batch operations of this
        /// class.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarNFSePorRPS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNFSePorRPSResult")]
        public string ConsultarNFSePorRPS(string xml)
        {
            return (string)Chama("ConsultarNFSePorRPS", xml)[0];
        }

        /// <summary>
        /// V3 batch query with the same header-plus-data pair.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarLoteRpsV3", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsV3Result")]
        public string ConsultarLoteRpsV3(string cabecalho, string xml)
        {
            return (string)Chama("ConsultarLoteRpsV3", cabecalho, xml)[0];
        }

        /// <summary>
        /// Cancellation takes only the data string, like ConsultarNFSePorRPS.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            // The first result entry is cast to string.
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi
{
    /// <summary>
    /// Besides five string-based operations, this class carries three typed operations with their
    /// own request namespace. All of them are sent to the same address.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        public NfseServices() : base("https://www3.webiss.com.br/niteroirj_wsnfse_homolog/NfseServices.svc") { }

        /// <summary>
        /// The SOAPAction includes the INfseServices/ contract path, while the body elements use
        /// the plain binding namespace.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            // The cabec and msg strings go to Chama in that order, and the first result entry is
            // returned as a string.
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// The same cabec/msg pair and action prefix as RecepcionarLoteRps.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Query by RPS, with the INfseServices/ prefix in its action.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        /// <summary>
        /// Batch query with the same two-string shape.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Cancellation by the string-based signature; the typed cancelarNfse further down is a
        /// separate method.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }

        /// <summary>
        /// This overload is chosen by argument type: a typed GerarNfseEnvio selects it, and two
        /// strings select the method above. It has no SOAP attribute of its own and only forwards
        /// to GerarNfse, returning its typed response.
        /// </summary>
        public global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.GerarNfseResposta RecepcionarLoteRps(global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.GerarNfseEnvio GerarNfseEnvio)
        {
            return GerarNfse(GerarNfseEnvio);
        }

        /// <summary>
        /// This uses its own request and response namespaces instead of the binding's. The typed
        /// request and response are serialized as elements in the namespace given on XmlElement.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/GerarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GerarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.GerarNfseResposta GerarNfse([XmlElement("GerarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.GerarNfseEnvio GerarNfseEnvio)
        {
            // The single typed argument goes to Chama, and the first result entry is cast to the
            // GerarNfseResposta type.
            return (global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.GerarNfseResposta)Chama("GerarNfse", GerarNfseEnvio)[0];
        }

        /// <summary>
        /// C# names are case-sensitive, so consultarNfsePorRps is a different method from
        /// ConsultarNfsePorRps above. Its action and the string given to Chama keep the lower-case
        /// spelling.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/consultarNfsePorRps", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfseRpsResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.ConsultarNfseRpsResposta consultarNfsePorRps([XmlElement("ConsultarNfseRpsEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The username and password travel as unqualified body elements next to the typed
            // request, in the order they are passed to Chama.
            return (global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.ConsultarNfseRpsResposta)Chama("consultarNfsePorRps", ConsultarNfseRpsEnvio, username, password)[0];
        }

        /// <summary>
        /// The same case rule applies: cancelarNfse here is distinct from the string-based
        /// CancelarNfse above.
        /// </summary>
        [SoapDocumentMethod("http://ws.issweb.fiorilli.com.br/cancelarNfse", RequestNamespace = "http://ws.issweb.fiorilli.com.br/", ResponseNamespace = "http://ws.issweb.fiorilli.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResposta", Namespace = "http://www.abrasf.org.br/nfse.xsd")]
        public global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.CancelarNfseResposta cancelarNfse([XmlElement("CancelarNfseEnvio", Namespace = "http://www.abrasf.org.br/nfse.xsd")] global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.CancelarNfseEnvio CancelarNfseEnvio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            // The three arguments go to Chama in parameter order, and the first result entry is
            // cast to CancelarNfseResposta.
            return (global::APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro.CancelarNfseResposta)Chama("cancelarNfse", CancelarNfseEnvio, username, password)[0];
        }
    }
}
