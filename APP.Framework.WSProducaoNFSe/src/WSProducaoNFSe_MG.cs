// Proxies dos web services de NFS-e das prefeituras (produção: MG), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APP.Framework.WSProducaoNFSe.MG_P_Alfenas
{
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class NfseWSService : ServicoNFSe
    {
        /// <summary>
        /// The only state this class sets itself is the endpoint address it passes to ServicoNFSe's
        /// constructor; every operation below goes through that base class's Chama.
        /// </summary>
        public NfseWSService() : base("http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl") { }

        /// <summary>
        /// An empty action string means the SOAPAction header goes out empty. Bare style means the
        /// single parameter is written directly as the SOAP body element, named by its XmlElement
        /// attribute rather than by the method, so the body root here is RecepcionarLoteRps in the
        /// binding namespace.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("RecepcionarLoteRpsResponse", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
        public RecepcionarLoteRpsResponse RecepcionarLoteRps([XmlElement("RecepcionarLoteRps", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")] RecepcionarLoteRps RecepcionarLoteRps)
        {
            // The string passed to Chama is this method's own name, and the argument follows the
            // parameter list. The first element of Chama's result is cast, so an object of another
            // type there throws InvalidCastException, while a null element comes back as null.
            return (RecepcionarLoteRpsResponse)Chama("RecepcionarLoteRps", RecepcionarLoteRps)[0];
        }

        /// <summary>
        /// Same Bare shape as reception: the request root is ConsultarNfsePorRps, and the reply is
        /// read from a ConsultarNfsePorRpsResponse element whose only mapped child is the return
        /// string.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ConsultarNfsePorRpsResponse", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
        public ConsultarNfsePorRpsResponse ConsultarNfsePorRps([XmlElement("ConsultarNfsePorRps", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")] ConsultarNfsePorRps ConsultarNfsePorRps)
        {
            // The reply text is handed back unparsed; reading the result XML is left to the
            // caller.
            return (ConsultarNfsePorRpsResponse)Chama("ConsultarNfsePorRps", ConsultarNfsePorRps)[0];
        }

        /// <summary>
        /// The lot query follows the same pattern, with header and data strings travelling inside
        /// ConsultarLoteRps as unqualified children.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("ConsultarLoteRpsResponse", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
        public ConsultarLoteRpsResponse ConsultarLoteRps([XmlElement("ConsultarLoteRps", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")] ConsultarLoteRps ConsultarLoteRps)
        {
            return (ConsultarLoteRpsResponse)Chama("ConsultarLoteRps", ConsultarLoteRps)[0];
        }

        /// <summary>
        /// Cancellation sends CancelarNfse with the same two strings, and its outcome is text in
        /// the response's return element.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("CancelarNfseResponse", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
        public CancelarNfseResponse CancelarNfse([XmlElement("CancelarNfse", Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")] CancelarNfse CancelarNfse)
        {
            return (CancelarNfseResponse)Chama("CancelarNfse", CancelarNfse)[0];
        }
    }

    /// <summary>
    /// Request body for reception. XmlType puts the type in the binding namespace while its two
    /// members are written unqualified, matching what the Bare signature expects.
    /// </summary>
    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class RecepcionarLoteRps
    {
        /// <summary>
        /// The header message travels as text: XmlSerializer escapes markup in a string, so
        /// "&lt;a&gt;" is written as "&amp;lt;a&amp;gt;" and the server receives the XML as
        /// character content, not as child elements.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        /// <summary>
        /// The data message is escaped the same way; a null value leaves the element out of the
        /// request, because no IsNullable is set.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    /// <summary>
    /// Same two-member layout as RecepcionarLoteRps. It stays a distinct type because each
    /// operation's signature names its own request class.
    /// </summary>
    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class ConsultarNfsePorRps
    {
        /// <summary>
        /// Unqualified, like the header of every request class in this namespace.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    /// <summary>
    /// Request body for the lot query, identical in layout to the other three request classes.
    /// </summary>
    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class ConsultarLoteRps
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    /// <summary>
    /// Request body for cancellation; the cancellation details travel inside nfseDadosMsg as text.
    /// </summary>
    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class CancelarNfse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseCabecMsg { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string nfseDadosMsg { get; set; }
    }

    /// <summary>
    /// Response wrapper: the server's answer is a single string in an unqualified return element,
    /// left for the caller to parse.
    /// </summary>
    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class RecepcionarLoteRpsResponse
    {
        /// <summary>
        /// The @ prefix lets the C# keyword return serve as the property name, so the serializer
        /// maps it to an element literally named return; if that element is missing the property
        /// stays null.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }

    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class ConsultarNfsePorRpsResponse
    {
        /// <summary>
        /// Same single return string as the reception response.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }

    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class ConsultarLoteRpsResponse
    {
        /// <summary>
        /// Same single return string; an empty or absent element gives an empty string or null
        /// respectively.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }

    [XmlType(Namespace = "http://www.betha.com.br/e-nota-contribuinte-ws")]
    public class CancelarNfseResponse
    {
        /// <summary>
        /// Cancellation result, read from the return element like the other three responses.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string @return { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte
{
    /// <summary>
    /// Unlike the Alfenas binding, calls here use Wrapped style, so the two strings are ordinary
    /// method parameters and no message classes are needed.
    /// </summary>
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://ws.bhiss.pbh.gov.br")]
    public class NfseWSService : ServicoNFSe
    {
        /// <summary>
        /// The address is fixed at construction; nothing in this class changes it afterwards.
        /// </summary>
        public NfseWSService() : base("https://bhissdigital.pbh.gov.br/bhiss-ws/nfse") { }

        /// <summary>
        /// Wrapped with RequestElementName makes the body root RecepcionarLoteRpsRequest in the
        /// binding namespace, holding nfseCabecMsg and nfseDadosMsg as unqualified children in
        /// parameter order. The reply is taken from an unqualified outputXML child of
        /// RecepcionarLoteRpsResponse, and the action is a full URI rather than empty.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Chama receives both strings in the same order as the parameters; since string is a
            // reference type, a null first element is returned as null without an exception.
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// The situation query is a separate operation from ConsultarLoteRps further down. The two
        /// differ only in action and element names, so confusing them sends a well-formed request
        /// to the wrong operation.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Returns the raw outputXML text for the lot situation.
            return (string)Chama("ConsultarSituacaoLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Query by RPS, with the same Request/Response naming rule and outputXML reply as the
        /// other operations of this binding.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Lot query by protocol, same wrapper pattern; the protocol itself goes inside
        /// nfseDadosMsg as text.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Cancellation, again two escaped strings in and one outputXML string out.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Contagem
{
    /// <summary>
    /// Contagem splits its operations over two services at different addresses, with queries here
    /// and reception and cancellation in basic_INFSEGeracao, so a caller needs an instance of each
    /// class.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultasSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : ServicoNFSe
    {
        /// <summary>
        /// Address of the query service; the generation service below uses a different one.
        /// </summary>
        public basic_INFSEConsultas() : base("https://nfse.contagem.mg.gov.br/NFSEWS/Services/NFSEConsultas.svc") { }

        /// <summary>
        /// Without an XmlElement attribute, the parameter name xml is also the element name inside
        /// the wrapper. With no RequestElementName, the wrapper takes the method name, so renaming
        /// either the method or the parameter changes the request.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string xml)
        {
            // A single XML string goes in and a single string comes back from
            // ConsultarSituacaoLoteRpsResult.
            return (string)Chama("ConsultarSituacaoLoteRps", xml)[0];
        }

        /// <summary>
        /// The action names the INFSEConsultas contract, so this operation only matches the query
        /// endpoint set in the constructor.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string xml)
        {
            return (string)Chama("ConsultarNfsePorRps", xml)[0];
        }

        /// <summary>
        /// Lot query on the same endpoint; the reply element is ConsultarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }
    }

    /// <summary>
    /// Second Contagem service, holding the operations that create or cancel notes.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracaoSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : ServicoNFSe
    {
        /// <summary>
        /// Points at the generation service, distinct from basic_INFSEConsultas' address.
        /// </summary>
        public basic_INFSEGeracao() : base("https://nfse.contagem.mg.gov.br/NFSEWS/Services/NFSEGeracao.svc") { }

        /// <summary>
        /// Action under INFSEGeracao; the whole lot goes as one escaped string in the xml element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancellation lives on this generation endpoint, not on the query one.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Extrema
{
    /// <summary>
    /// The same shape is repeated for Passos and Uberaba: each class is named NfseServices and is
    /// told apart only by its namespace and the address its constructor passes on.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        /// <summary>
        /// The address is the only difference from the Passos and Uberaba classes.
        /// </summary>
        public NfseServices() : base("https://www4.webiss.com.br/extremamg_wsnfse/NfseServices.svc") { }

        /// <summary>
        /// The two plain string parameters, cabec and msg, become wrapper children under those
        /// names, so the header goes first and the data second; the result is read from
        /// RecepcionarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            // Argument order must match the parameter order, since both are strings and a swap
            // would still compile.
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Situation query, distinct from ConsultarLoteRps only by action and element names.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Query by RPS, with the reply in ConsultarNfsePorRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        /// <summary>
        /// Lot query by protocol, with the protocol carried inside msg.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Cancellation with the same header/data pair.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Ganhaes
{
    /// <summary>
    /// Unlike the other bindings, this service has a login operation and a session-closing
    /// operation, and it returns typed objects for lots and notes instead of raw strings.
    /// </summary>
    [WebServiceBinding(Name = "RpsServiceServiceSoapBinding", Namespace = "http://nfse.el.com.br/")]
    public class RpsServiceService : ServicoNFSe
    {
        /// <summary>
        /// The endpoint has no query string; the element namespace comes from the binding, not the
        /// address.
        /// </summary>
        public RpsServiceService() : base("https://guanhaes.nfse-mg.com.br/el-nfse/RpsServiceService") { }

        /// <summary>
        /// Every action here is empty and every parameter unqualified, so the server tells
        /// operations apart only by the wrapper element name, which defaults to the method name;
        /// changing the case of autenticarContribuinte would change the request.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string autenticarContribuinte([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string senha)
        {
            // Sends the provider identification and password in that order and returns the string
            // in the return element.
            return (string)Chama("autenticarContribuinte", identificacaoPrestador, senha)[0];
        }

        /// <summary>
        /// Takes only hashIdentificador; the same parameter name appears on EnviarLoteRpsEnvio.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public bool finalizarSessao([XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador)
        {
            // The unboxing cast (bool) throws NullReferenceException when the first element is
            // null, so an empty reply raises an exception instead of reading as false.
            return (bool)Chama("finalizarSessao", hashIdentificador)[0];
        }

        /// <summary>
        /// Three strings in order: provider identification, hash, then the lot file as text, which
        /// is escaped like any other string.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta EnviarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arquivo)
        {
            // The reply is deserialized into loteRpsResposta from the return element.
            return (loteRpsResposta)Chama("EnviarLoteRpsEnvio", identificacaoPrestador, hashIdentificador, arquivo)[0];
        }

        /// <summary>
        /// The RPS identification comes first here and the provider second, the reverse of the
        /// other methods that take identificacaoPrestador. Both are strings, so swapped arguments
        /// compile without error.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta ConsultarNfseRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador)
        {
            // The result is a nfseRpsResposta, the same type CancelarNfseEnvio returns.
            return (nfseRpsResposta)Chama("ConsultarNfseRpsEnvio", identificacaoRps, identificacaoPrestador)[0];
        }

        /// <summary>
        /// Lot query by protocol number, returning the same loteRpsResposta shape as sending.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta ConsultarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroProtocolo)
        {
            return (loteRpsResposta)Chama("ConsultarLoteRpsEnvio", identificacaoPrestador, numeroProtocolo)[0];
        }

        /// <summary>
        /// Cancellation by note number; the reply shares nfseRpsResposta with the RPS query.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta CancelarNfseEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroNfse)
        {
            return (nfseRpsResposta)Chama("CancelarNfseEnvio", identificacaoPrestador, numeroNfse)[0];
        }
    }

    /// <summary>
    /// Reply shape for sending and querying a lot, with all elements unqualified under the binding
    /// namespace.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class loteRpsResposta
    {
        /// <summary>
        /// XmlElement on an array writes each message as a repeated mensagens element with no
        /// wrapping element.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// As a value type, dataRecebimento stays DateTime.MinValue rather than null when the
        /// element is absent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DateTime dataRecebimento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroLote { get; set; }
        /// <summary>
        /// The protocol is text, so leading zeros are kept as sent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroProtocolo { get; set; }
        /// <summary>
        /// Notes arrive as repeated notasFiscais elements, each mapped to a notaFiscal.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal[] notasFiscais { get; set; }
    }

    /// <summary>
    /// Reply for the RPS query and for cancellation: messages plus at most one note.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class nfseRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// A single note rather than an array; it stays null when the element is absent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal nfeRpsNotaFiscal { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class notaFiscal
    {
        /// <summary>
        /// An absent numero stays 0, and non-integer text makes deserialization fail.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero { get; set; }
        /// <summary>
        /// The RPS id is text, so it is compared as returned by the server.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string idRps { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba
{
    /// <summary>
    /// One endpoint answers two groups of operations. The first two use tempuri actions and
    /// namespace, the rest use urn: actions with the eISS request namespace and types from the
    /// PatosDeMinas namespace.
    /// </summary>
    [WebServiceBinding(Name = "eSiatSoapBinding", Namespace = "http://tempuri.org/")]
    public class eSiat : ServicoNFSe
    {
        public eSiat() : base("http://201.48.3.165:8080/wsgoverna/esiat.asmx") { }

        /// <summary>
        /// The lot goes as one escaped string, and the reply is RecepcionarLoteRpsResult text.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancellations are sent as a lot in one XML string, separate from CancelaNFe further
        /// down, which cancels one note at a time.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteNotasCanceladas", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteNotasCanceladasResult")]
        public string RecepcionarLoteNotasCanceladas(string xml)
        {
            return (string)Chama("RecepcionarLoteNotasCanceladas", xml)[0];
        }

        /// <summary>
        /// The ints are written as XML integers, and [XmlElement] on rps flattens the array into
        /// repeated rps elements with no wrapper. The global:: qualification resolves the
        /// PatosDeMinas types from the root, independently of this namespace.
        /// </summary>
        [SoapDocumentMethod("urn:ValidaRPS", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoValidaRPS ValidaRPS(int ccm, string senha, int dataInicial, int dataFinal, int quantidade, [XmlElement] global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RPSInfo[] rps)
        {
            // All six values go to Chama in declaration order; the result is cast to the
            // PatosDeMinas return type.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoValidaRPS)Chama("ValidaRPS", ccm, senha, dataInicial, dataFinal, quantidade, rps)[0];
        }

        /// <summary>
        /// Same argument list as ValidaRPS; only the action, wrapper name and return type differ.
        /// </summary>
        [SoapDocumentMethod("urn:ProcessaRPS", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoProcessaRPS ProcessaRPS(int ccm, string senha, int dataInicial, int dataFinal, int quantidade, [XmlElement] global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RPSInfo[] rps)
        {
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoProcessaRPS)Chama("ProcessaRPS", ccm, senha, dataInicial, dataFinal, quantidade, rps)[0];
        }

        /// <summary>
        /// Queries a note by number and verification code, both typed int here.
        /// </summary>
        [SoapDocumentMethod("urn:ConsultaNFe", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoEmiteNFe ConsultaNFe(int ccm, string senha, int numNota, int codigoVerificacao)
        {
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoEmiteNFe)Chama("ConsultaNFe", ccm, senha, numNota, codigoVerificacao)[0];
        }

        /// <summary>
        /// Single-note cancellation, with the reason sent as text; the reply uses
        /// eISSWService_RetornoCancelaNFe declared in PatosDeMinas.
        /// </summary>
        [SoapDocumentMethod("urn:CancelaNFe", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoCancelaNFe CancelaNFe(int ccm, string senha, int numNota, string motivo)
        {
            // An incompatible first element throws InvalidCastException at this cast.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoCancelaNFe)Chama("CancelaNFe", ccm, senha, numNota, motivo)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_MontesClaros
{
    /// <summary>
    /// Montes Claros uses the same Wrapped ...Request/...Response naming and outputXML reply as
    /// Belo Horizonte, apart from namespace and address.
    /// </summary>
    [WebServiceBinding(Name = "NfseWebServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseWebService : ServicoNFSe
    {
        /// <summary>
        /// The endpoint address is set once here.
        /// </summary>
        public NfseWebService() : base("https://nfse.montesclaros.mg.gov.br/nfse-ws/NfseWebService") { }

        /// <summary>
        /// Body root RecepcionarLoteRpsRequest with unqualified nfseCabecMsg and nfseDadosMsg; the
        /// reply comes from outputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Query by RPS, same wrapper rule.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Lot query, same wrapper rule; this binding has no situation query.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Cancellation, the last of four operations on this service.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Paracatu
{
    /// <summary>
    /// Paracatu exposes GerarNfse instead of lot reception and has no lot query, so callers cannot
    /// reuse the lot flow of the other bindings here.
    /// </summary>
    [WebServiceBinding(Name = "NfseServiceImplPctuServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseServiceImplPctuService : ServicoNFSe
    {
        /// <summary>
        /// The address includes a query string and is passed to the base class unchanged.
        /// </summary>
        public NfseServiceImplPctuService() : base("https://ws.govdigital.com.br/ws/pctu?wsdl") { }

        /// <summary>
        /// GerarNfse follows the Request/Response wrapper rule, with the reply in outputXML.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/GerarNfse", RequestElementName = "GerarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "GerarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string GerarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("GerarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Query by RPS with the same two unqualified strings.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        /// <summary>
        /// Cancellation on the same service.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Passos
{
    /// <summary>
    /// Same layout as the Extrema and Uberaba classes; only the constructor's address differs.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        public NfseServices() : base("https://www5.webiss.com.br/passosmg_wsnfse/NfseServices.svc") { }

        /// <summary>
        /// Header first, data second, with the reply in RecepcionarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Situation query, separate from ConsultarLoteRps.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Query by RPS.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        /// <summary>
        /// Lot query by protocol.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Cancellation.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas
{
    /// <summary>
    /// RPS record for the eISS operations. Its XmlType namespace differs from the request namespace
    /// used by the Ituiutaba methods that send it.
    /// </summary>
    [XmlType(Namespace = "http://eISS/xsd")]
    public class eISSWService_RPSInfo
    {
        /// <summary>
        /// Value-type members are paired with an XmlIgnore'd ...Specified flag: XmlSerializer
        /// writes aliq only when aliqSpecified is true, so setting aliq = 2.5 alone sends nothing
        /// for it.
        /// </summary>
        public double aliq { get; set; }
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML; on deserialization the serializer sets
        /// it to true when the element is present.
        /// </summary>
        [XmlIgnore] public bool aliqSpecified { get; set; }
        /// <summary>
        /// IsNullable = true makes a null bairro go out as an element marked xsi:nil="true" instead
        /// of being left out.
        /// </summary>
        [XmlElement(IsNullable = true)] public string bairro { get; set; }
        [XmlElement(IsNullable = true)] public string cep { get; set; }
        [XmlElement(IsNullable = true)] public string cidade { get; set; }
        /// <summary>
        /// Needs codAtivSpecified set to be sent, like every int, long and double member here.
        /// </summary>
        public int codAtiv { get; set; }
        [XmlIgnore] public bool codAtivSpecified { get; set; }
        public int competencia { get; set; }
        [XmlIgnore] public bool competenciaSpecified { get; set; }
        /// <summary>
        /// Each description is a repeated descServicos element; a null entry is written as a nil
        /// element.
        /// </summary>
        [XmlElement(IsNullable = true)] public string[] descServicos { get; set; }
        public int dtEmissaoRPS { get; set; }
        [XmlIgnore] public bool dtEmissaoRPSSpecified { get; set; }
        [XmlElement(IsNullable = true)] public string email { get; set; }
        [XmlElement(IsNullable = true)] public string endereco { get; set; }
        /// <summary>
        /// Typed double, so it is written through XmlConvert in invariant form and follows the
        /// Specified rule.
        /// </summary>
        public double identTomador { get; set; }
        [XmlIgnore] public bool identTomadorSpecified { get; set; }
        [XmlElement(IsNullable = true)] public string local { get; set; }
        [XmlElement(IsNullable = true)] public string municipioServ { get; set; }
        /// <summary>
        /// A long, so values above int's range fit; it is sent only when numRPSSpecified is true.
        /// </summary>
        public long numRPS { get; set; }
        [XmlIgnore] public bool numRPSSpecified { get; set; }
        [XmlElement(IsNullable = true)] public string rzSocial { get; set; }
        [XmlElement(IsNullable = true)] public string serieRPS { get; set; }
        [XmlElement(IsNullable = true)] public string simples { get; set; }
        /// <summary>
        /// sitRPS, tipoIdent, tipoRecol and tipoRPS are raw ints with no enum here, so any int the
        /// caller sets is sent as-is.
        /// </summary>
        public int sitRPS { get; set; }
        [XmlIgnore] public bool sitRPSSpecified { get; set; }
        public int tipoIdent { get; set; }
        [XmlIgnore] public bool tipoIdentSpecified { get; set; }
        public int tipoRecol { get; set; }
        [XmlIgnore] public bool tipoRecolSpecified { get; set; }
        public int tipoRPS { get; set; }
        [XmlIgnore] public bool tipoRPSSpecified { get; set; }
        [XmlElement(IsNullable = true)] public string uf { get; set; }
        [XmlElement(IsNullable = true)] public string ufServ { get; set; }
        /// <summary>
        /// Tax amounts are doubles written in invariant form, so 10.5 goes out as 10.5 whatever the
        /// machine's culture; each needs its own Specified flag.
        /// </summary>
        public double vlCOFINS { get; set; }
        [XmlIgnore] public bool vlCOFINSSpecified { get; set; }
        public double vlCSLL { get; set; }
        [XmlIgnore] public bool vlCSLLSpecified { get; set; }
        public double vlDeducoes { get; set; }
        [XmlIgnore] public bool vlDeducoesSpecified { get; set; }
        public double vlImposto { get; set; }
        [XmlIgnore] public bool vlImpostoSpecified { get; set; }
        public double vlINSS { get; set; }
        [XmlIgnore] public bool vlINSSSpecified { get; set; }
        public double vlIR { get; set; }
        [XmlIgnore] public bool vlIRSpecified { get; set; }
        public double vlPIS { get; set; }
        [XmlIgnore] public bool vlPISSpecified { get; set; }
        /// <summary>
        /// Setting vlServicos = 150 without vlServicosSpecified = true leaves the service value out
        /// of the request entirely.
        /// </summary>
        public double vlServicos { get; set; }
        [XmlIgnore] public bool vlServicosSpecified { get; set; }
    }

    /// <summary>
    /// Return type of Ituiutaba's CancelaNFe.
    /// </summary>
    [XmlType(Namespace = "http://eISS/xsd")]
    public class eISSWService_RetornoCancelaNFe
    {
        /// <summary>
        /// A nil mensagem element reads as null.
        /// </summary>
        [XmlElement(IsNullable = true)] public string mensagem { get; set; }
        /// <summary>
        /// The result code; retornoSpecified tells an absent element (false, with retorno 0) apart
        /// from a 0 actually sent by the server.
        /// </summary>
        public int retorno { get; set; }
        [XmlIgnore] public bool retornoSpecified { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Uberaba
{
    /// <summary>
    /// Same layout as Extrema and Passos; only the address differs.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        public NfseServices() : base("https://www1.webiss.com.br/uberabamg_wsnfse/NfseServices.svc") { }

        /// <summary>
        /// Header first, data second, with the reply in RecepcionarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Situation query, separate from ConsultarLoteRps.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Query by RPS.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        /// <summary>
        /// Lot query by protocol.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        /// <summary>
        /// Cancellation.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MG_P_Varginha
{
    /// <summary>
    /// The binding namespace "NFe" is a bare name, not a URI, and every message type below repeats
    /// it in XmlType, so all of them must change together.
    /// </summary>
    [WebServiceBinding(Name = "ws_nfeSoapBinding", Namespace = "NFe")]
    public class ws_nfe : ServicoNFSe
    {
        public ws_nfe() : base("https://nfe.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx") { }

        /// <summary>
        /// The body root is the dotted name ws_nfe.PROCESSARPS, holding the parameter as a
        /// Sdt_processarpsin element. The reply is read from Sdt_processarpsout inside
        /// ws_nfe.PROCESSARPSResponse, and the parameter name sets the child element name.
        /// </summary>
        [SoapDocumentMethod("NFeaction/AWS_NFE.PROCESSARPS", RequestElementName = "ws_nfe.PROCESSARPS", RequestNamespace = "NFe", ResponseElementName = "ws_nfe.PROCESSARPSResponse", ResponseNamespace = "NFe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Sdt_processarpsout")]
        public Sdt_ProcessarpsOut PROCESSARPS(Sdt_ProcessarpsIn Sdt_processarpsin)
        {
            // Chama receives the one structured input; the cast expects Sdt_ProcessarpsOut.
            return (Sdt_ProcessarpsOut)Chama("PROCESSARPS", Sdt_processarpsin)[0];
        }

        /// <summary>
        /// Protocol query, with the same dotted wrapper naming and the reply in
        /// Sdt_consultaprotocoloout.
        /// </summary>
        [SoapDocumentMethod("NFeaction/AWS_NFE.CONSULTAPROTOCOLO", RequestElementName = "ws_nfe.CONSULTAPROTOCOLO", RequestNamespace = "NFe", ResponseElementName = "ws_nfe.CONSULTAPROTOCOLOResponse", ResponseNamespace = "NFe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Sdt_consultaprotocoloout")]
        public SDT_ConsultaProtocoloOut CONSULTAPROTOCOLO(SDT_ConsultaProtocoloIn Sdt_consultaprotocoloin)
        {
            return (SDT_ConsultaProtocoloOut)Chama("CONSULTAPROTOCOLO", Sdt_consultaprotocoloin)[0];
        }

        /// <summary>
        /// Cancellation by RPS series and number, carried in Sdt_CancelaNFE.
        /// </summary>
        [SoapDocumentMethod("NFeaction/AWS_NFE.CANCELANOTAELETRONICA", RequestElementName = "ws_nfe.CANCELANOTAELETRONICA", RequestNamespace = "NFe", ResponseElementName = "ws_nfe.CANCELANOTAELETRONICAResponse", ResponseNamespace = "NFe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Sdt_retornocancelanfe")]
        public Sdt_RetornoCancelaNFE CANCELANOTAELETRONICA(Sdt_CancelaNFE Sdt_cancelanfe)
        {
            return (Sdt_RetornoCancelaNFE)Chama("CANCELANOTAELETRONICA", Sdt_cancelanfe)[0];
        }
    }

    /// <summary>
    /// Top of the processing input: login data and the RPS set, serialized in that order.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsIn
    {
        /// <summary>
        /// Login appears first here and in Sdt_CancelaNFE, while SDT_ConsultaProtocoloIn puts
        /// Protocolo before Login.
        /// </summary>
        public Sdt_ProcessarpsInLogin Login { get; set; }
        public Sdt_ProcessarpsInSDTRPS SDTRPS { get; set; }
    }

    /// <summary>
    /// Login pair shared in shape with the other two login classes, but a separate type each time.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsInLogin
    {
        public string CodigoUsuario { get; set; }
        public string CodigoContribuinte { get; set; }
    }

    /// <summary>
    /// Every field is a string, so numbers and dates are formatted by the caller and sent verbatim;
    /// for example "1234,50" would pass through unchanged.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsInSDTRPS
    {
        public string Ano { get; set; }
        public string Mes { get; set; }
        public string CPFCNPJ { get; set; }
        public string DTIni { get; set; }
        public string DTFin { get; set; }
        public string TipoTrib { get; set; }
        public string DtAdeSN { get; set; }
        public string AlqIssSN_IP { get; set; }
        public string Versao { get; set; }
        /// <summary>
        /// XmlArrayItem gives a Reg20 wrapper element with one Reg20Item child per array entry.
        /// </summary>
        [XmlArrayItem("Reg20Item", IsNullable = false)] public Sdt_ProcessarpsInSDTRPSReg20Item[] Reg20 { get; set; }
        /// <summary>
        /// Totals record; nothing in these classes computes its values from Reg20, so the caller
        /// fills them.
        /// </summary>
        public Sdt_ProcessarpsInSDTRPSReg90 Reg90 { get; set; }
    }

    /// <summary>
    /// One RPS line of the lot, with all values as caller-formatted strings.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsInSDTRPSReg20Item
    {
        public string TipoNFS { get; set; }
        public string NumRps { get; set; }
        public string SerRps { get; set; }
        public string DtEmi { get; set; }
        public string RetFonte { get; set; }
        public string CodSrv { get; set; }
        public string DiscrSrv { get; set; }
        public string VlNFS { get; set; }
        public string VlDed { get; set; }
        public string DiscrDed { get; set; }
        public string VlBasCalc { get; set; }
        public string AlqIss { get; set; }
        public string VlIss { get; set; }
        public string VlIssRet { get; set; }
        public string CpfCnpTom { get; set; }
        public string RazSocTom { get; set; }
        public string TipoLogtom { get; set; }
        public string LogTom { get; set; }
        public string NumEndTom { get; set; }
        public string ComplEndTom { get; set; }
        public string BairroTom { get; set; }
        public string MunTom { get; set; }
        public string SiglaUFTom { get; set; }
        public string CepTom { get; set; }
        public string Telefone { get; set; }
        public string InscricaoMunicipal { get; set; }
        public string TipoLogLocPre { get; set; }
        public string LogLocPre { get; set; }
        public string NumEndLocPre { get; set; }
        public string ComplEndLocPre { get; set; }
        public string BairroLocPre { get; set; }
        public string MunLocPre { get; set; }
        public string SiglaUFLocpre { get; set; }
        public string CepLocPre { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Email3 { get; set; }
        /// <summary>
        /// Each Reg20 item carries its own Reg30 list, written as Reg30Item children inside a Reg30
        /// wrapper.
        /// </summary>
        [XmlArrayItem("Reg30Item", IsNullable = false)] public Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item[] Reg30 { get; set; }
    }

    /// <summary>
    /// One tax entry for an RPS: acronym, rate and value, all as text.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsInSDTRPSReg20ItemReg30Item
    {
        public string TributoSigla { get; set; }
        public string TributoAliquota { get; set; }
        public string TributoValor { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsInSDTRPSReg90
    {
        /// <summary>
        /// Counts and sums as strings, for example QtdRegNormal "2" for a lot with two Reg20 items.
        /// </summary>
        public string QtdRegNormal { get; set; }
        public string ValorNFS { get; set; }
        public string ValorISS { get; set; }
        public string ValorDed { get; set; }
        public string ValorIssRetTom { get; set; }
        public string QtdReg30 { get; set; }
        public string ValorTributos { get; set; }
    }

    /// <summary>
    /// Processing reply, read from Sdt_processarpsout.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsOut
    {
        /// <summary>
        /// A bool, so a missing Retorno reads as false.
        /// </summary>
        public bool Retorno { get; set; }
        /// <summary>
        /// The protocol returned on acceptance; null when absent.
        /// </summary>
        public string Protocolo { get; set; }
        /// <summary>
        /// Messages is a wrapper element whose Message children map to this array.
        /// </summary>
        [XmlArrayItem("Message", IsNullable = false)] public Sdt_ProcessarpsOutMessage[] Messages { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_ProcessarpsOutMessage
    {
        public string Id { get; set; }
        /// <summary>
        /// An int, so an absent LinErr reads as 0 and non-numeric text fails deserialization.
        /// </summary>
        public int LinErr { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class SDT_ConsultaProtocoloIn
    {
        /// <summary>
        /// Protocolo is declared before Login, and the serializer writes members in declaration
        /// order, so reordering these properties reorders the request elements.
        /// </summary>
        public string Protocolo { get; set; }
        public SDT_ConsultaProtocoloInLogin Login { get; set; }
    }

    /// <summary>
    /// Login pair for the protocol query.
    /// </summary>
    [XmlType(Namespace = "NFe")]
    public class SDT_ConsultaProtocoloInLogin
    {
        public string CodigoUsuario { get; set; }
        public string CodigoContribuinte { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class SDT_ConsultaProtocoloOut
    {
        /// <summary>
        /// An absent Retorno reads as false, as in the other two replies.
        /// </summary>
        public bool Retorno { get; set; }
        /// <summary>
        /// Status and RPS/note fields come back as strings and are not interpreted here.
        /// </summary>
        public string PrtXSts { get; set; }
        public string PrtCSerRps { get; set; }
        public string PrtCRps_1 { get; set; }
        public string PrtCRps_2 { get; set; }
        public string PrtLPrcIni { get; set; }
        public string PrtLFinGrv { get; set; }
        public string PnfCNfe_1 { get; set; }
        public string PnfCnfe_2 { get; set; }
        /// <summary>O protocolo consultado, que ConsultarProtocolo lê (MontaXMLETransparencia.TrataProcessoRps).</summary>
        public string Protocolo { get; set; }
        /// <summary>
        /// Message list in the same wrapper form as the processing reply.
        /// </summary>
        [XmlArrayItem("Message", IsNullable = false)] public SDT_ConsultaProtocoloOutMessage[] Messages { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class SDT_ConsultaProtocoloOutMessage
    {
        /// <summary>
        /// Message id as text, with LinErr and Description alongside.
        /// </summary>
        public string Id { get; set; }
        public int LinErr { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_CancelaNFE
    {
        /// <summary>
        /// Login first, then the note to cancel.
        /// </summary>
        public Sdt_CancelaNFELogin Login { get; set; }
        public Sdt_CancelaNFENota Nota { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_CancelaNFELogin
    {
        public string CodigoUsuario { get; set; }
        public string CodigoContribuinte { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_CancelaNFENota
    {
        public string SerieRPS { get; set; }
        /// <summary>
        /// NumeroRps is an int here while the processing input sends NumRps as a string, so a value
        /// with leading zeros is sent without them.
        /// </summary>
        public int NumeroRps { get; set; }
        /// <summary>
        /// ValorNota is a double written in invariant form: 1234.5 goes out as 1234.5 regardless of
        /// culture.
        /// </summary>
        public double ValorNota { get; set; }
        public string MotivoCancelamento { get; set; }
        /// <summary>
        /// A string flag, passed through exactly as set.
        /// </summary>
        public string PodeCancelarGuia { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_RetornoCancelaNFE
    {
        /// <summary>
        /// A missing Retorno reads as false.
        /// </summary>
        public bool Retorno { get; set; }
        /// <summary>
        /// Messages wrapper with Message children, as in the other replies.
        /// </summary>
        [XmlArrayItem("Message", IsNullable = false)] public Sdt_RetornoCancelaNFEMessage[] Messages { get; set; }
    }

    [XmlType(Namespace = "NFe")]
    public class Sdt_RetornoCancelaNFEMessage
    {
        public string Id { get; set; }
        public int LinErr { get; set; }
        /// <summary>
        /// Message text; null when the element is absent.
        /// </summary>
        public string Description { get; set; }
    }
}
