// Proxies dos web services de NFS-e das prefeituras (produção: CE, ES, GO, MA), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APP.Framework.WSProducaoNFSe.CE_P_Fortaleza
{
    /// <summary>
    /// Only the binding name and namespace are declared here; ServicoNFSe supplies the rest, since
    /// its constructor stores the URL and its Chama method passes each call to Invoke.
    /// </summary>
    [WebServiceBinding(Name = "ServiceGinfesImplServiceServiceSoapBinding", Namespace = "http://producao.ginfes.com.br")]
    public class ServiceGinfesImplServiceService : ServicoNFSe
    {
        /// <summary>
        /// The parameterless constructor fixes the production address, and the base constructor
        /// assigns it to Url before any operation can run, so every instance of this class targets
        /// this endpoint.
        /// </summary>
        public ServiceGinfesImplServiceService() : base("https://producao.ginfes.com.br/ServiceGinfesImpl") { }

        /// <summary>
        /// The empty first argument gives the request an empty SOAPAction. Wrapped style places
        /// both arguments inside one element named after the operation, in the producao namespace.
        /// Unqualified keeps the arg0, arg1 and return child elements out of that namespace.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // Chama returns the reply as an object array. Element 0 is the single return value,
            // cast to string: a null entry gives null, and a value of another type throws
            // InvalidCastException.
            return (string)Chama("RecepcionarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// The binding settings match RecepcionarLoteRpsV3. Only the operation name changes, and in
        /// Wrapped style the request element takes its name from it.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // The literal passed to Chama repeats the method name exactly. Renaming one without
            // the other sends a different operation name to Invoke.
            return (string)Chama("ConsultarSituacaoLoteRpsV3", arg0, arg1)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            return (string)Chama("ConsultarNfsePorRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// arg0 and arg1 go to Chama in declaration order, so swapping them in the call would swap
        /// the values sent.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            return (string)Chama("ConsultarLoteRpsV3", arg0, arg1)[0];
        }

        /// <summary>
        /// Unlike the four V3 operations of this service, this one takes a single argument and has
        /// no V3 suffix.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://producao.ginfes.com.br", ResponseNamespace = "http://producao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
        {
            // Chama receives a one-element argument array here, and the reply is still read from
            // element 0.
            return (string)Chama("CancelarNfse", arg0)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01
{
    /// <summary>
    /// The same binding name and namespace also appear in ES_P_VendaNovaImigrante. Each copy lives
    /// in its own namespace, so the identical class and response-type names do not collide.
    /// </summary>
    [WebServiceBinding(Name = "RpsServiceServiceSoapBinding", Namespace = "http://nfse.el.com.br/")]
    public class RpsServiceService : ServicoNFSe
    {
        /// <summary>
        /// Only this URL tells this service apart from its twin in the other ES namespace.
        /// </summary>
        public RpsServiceService() : base("https://domingosmartins.nfse-es.com.br/el-nfse/RpsServiceService") { }

        /// <summary>
        /// This operation sends identificacaoPrestador and senha together and returns the reply as
        /// a plain string, not as a typed response.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string autenticarContribuinte([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string senha)
        {
            return (string)Chama("autenticarContribuinte", identificacaoPrestador, senha)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public bool finalizarSessao([XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador)
        {
            // The cast to bool unboxes element 0, so a null entry throws NullReferenceException
            // instead of reading as false.
            return (bool)Chama("finalizarSessao", hashIdentificador)[0];
        }

        /// <summary>
        /// Besides identificacaoPrestador, this takes hashIdentificador, the same parameter
        /// finalizarSessao receives, and the content to send in arquivo. The reply deserializes
        /// into this namespace's loteRpsResposta.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta EnviarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arquivo)
        {
            // The cast targets this namespace's loteRpsResposta. An object of the same-named class
            // from ES_P_VendaNovaImigrante would fail it with InvalidCastException.
            return (loteRpsResposta)Chama("EnviarLoteRpsEnvio", identificacaoPrestador, hashIdentificador, arquivo)[0];
        }

        /// <summary>
        /// identificacaoRps comes first and identificacaoPrestador second, the reverse of the other
        /// operations here, where the provider comes first. Callers must keep this order.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta ConsultarNfseRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador)
        {
            return (nfseRpsResposta)Chama("ConsultarNfseRpsEnvio", identificacaoRps, identificacaoPrestador)[0];
        }

        /// <summary>
        /// The query key is numeroProtocolo, a field loteRpsResposta also carries. The result type
        /// is the same one EnviarLoteRpsEnvio returns.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta ConsultarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroProtocolo)
        {
            return (loteRpsResposta)Chama("ConsultarLoteRpsEnvio", identificacaoPrestador, numeroProtocolo)[0];
        }

        /// <summary>
        /// Cancellation returns nfseRpsResposta, the type the RPS query also returns, so callers
        /// read both through mensagens and nfeRpsNotaFiscal.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta CancelarNfseEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroNfse)
        {
            return (nfseRpsResposta)Chama("CancelarNfseEnvio", identificacaoPrestador, numeroNfse)[0];
        }
    }

    /// <summary>
    /// XmlType places the type in the service namespace, while each property, marked Unqualified,
    /// is read from a child element that has no namespace.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class loteRpsResposta
    {
        /// <summary>
        /// With XmlElement on an array, each repeated mensagens element becomes one item, and no
        /// wrapping element sits around them.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// DateTime cannot be null, so if this element is missing from the reply the property keeps
        /// its default, DateTime.MinValue.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DateTime dataRecebimento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroLote { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroProtocolo { get; set; }
        /// <summary>
        /// Notes arrive as repeated notasFiscais elements, each deserialized as a notaFiscal from
        /// this same namespace.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal[] notasFiscais { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class nfseRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// This holds a single note rather than an array, unlike notasFiscais in loteRpsResposta.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal nfeRpsNotaFiscal { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class notaFiscal
    {
        /// <summary>
        /// numero is an int, so element text that is not an integer makes deserialization of the
        /// whole reply fail.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero { get; set; }
        /// <summary>
        /// idRps stays a string, so its content is passed through without numeric parsing.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string idRps { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante
{
    /// <summary>
    /// This mirrors ES_P_DomingosMartins01 member for member, with only the endpoint URL differing.
    /// A change to operations or response types there has to be repeated here.
    /// </summary>
    [WebServiceBinding(Name = "RpsServiceServiceSoapBinding", Namespace = "http://nfse.el.com.br/")]
    public class RpsServiceService : ServicoNFSe
    {
        /// <summary>
        /// This is the only line that differs from the Domingos Martins proxy class.
        /// </summary>
        public RpsServiceService() : base("https://vendanovadoimigrante.nfse-es.com.br/el-nfse/RpsServiceService") { }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string autenticarContribuinte([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string senha)
        {
            return (string)Chama("autenticarContribuinte", identificacaoPrestador, senha)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public bool finalizarSessao([XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador)
        {
            // As in the other ES namespace, a null element 0 throws during unboxing instead of
            // reading as false.
            return (bool)Chama("finalizarSessao", hashIdentificador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta EnviarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arquivo)
        {
            // The cast resolves to the loteRpsResposta declared in this namespace, not the one in
            // ES_P_DomingosMartins01.
            return (loteRpsResposta)Chama("EnviarLoteRpsEnvio", identificacaoPrestador, hashIdentificador, arquivo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta ConsultarNfseRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador)
        {
            return (nfseRpsResposta)Chama("ConsultarNfseRpsEnvio", identificacaoRps, identificacaoPrestador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta ConsultarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroProtocolo)
        {
            return (loteRpsResposta)Chama("ConsultarLoteRpsEnvio", identificacaoPrestador, numeroProtocolo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta CancelarNfseEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroNfse)
        {
            return (nfseRpsResposta)Chama("CancelarNfseEnvio", identificacaoPrestador, numeroNfse)[0];
        }
    }

    /// <summary>
    /// This duplicates the Domingos Martins type, field for field, so both proxies deserialize the
    /// same XML shape.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class loteRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DateTime dataRecebimento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroLote { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroProtocolo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal[] notasFiscais { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class nfseRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal nfeRpsNotaFiscal { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class notaFiscal
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string idRps { get; set; }
    }
}

namespace APP.Framework.WSProducaoNFSe.GO_P_Jatai
{
    /// <summary>
    /// This binding uses the tempuri.org namespace, and its operations differ from the others in
    /// this file in both SOAPAction and return element naming.
    /// </summary>
    [WebServiceBinding(Name = "nfseWSSoapBinding", Namespace = "http://tempuri.org/")]
    public class nfseWS : ServicoNFSe
    {
        public nfseWS() : base("http://www.jatai.go.gov.br/nfse/nfseWS") { }

        /// <summary>
        /// Here the SOAPAction is a full URI, namespace plus operation name, instead of an empty
        /// string. The result element is gerarNfseResult, and because no Form is set, the parameter
        /// and result elements use default serialization rather than the Unqualified form the other
        /// services use.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/gerarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("gerarNfseResult")]
        public string gerarNfse(string xml)
        {
            // One XML string goes in, and the reply's first value is returned as a string.
            return (string)Chama("gerarNfse", xml)[0];
        }

        /// <summary>
        /// This follows the gerarNfse pattern: the action URI, the result element name and the
        /// Chama literal all derive from consultarNfseRps.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/consultarNfseRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarNfseRpsResult")]
        public string consultarNfseRps(string xml)
        {
            return (string)Chama("consultarNfseRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/cancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("cancelarNfseResult")]
        public string cancelarNfse(string xml)
        {
            // The method name, the SOAPAction suffix and the literal must all stay in step. Any
            // one of them renamed alone sends a mismatched request.
            return (string)Chama("cancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.GO_P_SaoSimao
{
    /// <summary>
    /// This binding also uses tempuri.org, with the same action-URI and Result-element conventions
    /// as the Jatai service.
    /// </summary>
    [WebServiceBinding(Name = "eSiatSoapBinding", Namespace = "http://tempuri.org/")]
    public class eSiat : ServicoNFSe
    {
        /// <summary>
        /// The endpoint is given by numeric address rather than host name, pointing at an asmx
        /// service.
        /// </summary>
        public eSiat() : base("http://200.146.202.60/wsgoverna/esiat.asmx") { }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // The whole batch travels as one XML string, and the reply comes back as a single
            // string from element 0.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        /// <summary>
        /// Cancellation here takes a batch of notes, also as one XML string, with its own action
        /// URI and result element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteNotasCanceladas", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteNotasCanceladasResult")]
        public string RecepcionarLoteNotasCanceladas(string xml)
        {
            return (string)Chama("RecepcionarLoteNotasCanceladas", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.MA_P_SaoLuis
{
    /// <summary>
    /// This binding namespace has no trailing slash, and its request and response namespaces on
    /// every operation must match it exactly.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteRpsService : ServicoNFSe
    {
        /// <summary>
        /// The URL carries a wsdl query string, and the base constructor stores it in Url as given.
        /// </summary>
        public LoteRpsService() : base("https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl") { }

        /// <summary>
        /// The return element name is enviarReturn, operation name plus Return, and it stays
        /// Unqualified like the mensagemXml parameter.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("enviarReturn", Form = XmlSchemaForm.Unqualified)]
        public string enviar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // mensagemXml is sent as the single argument, and the string reply is taken from
            // element 0.
            return (string)Chama("enviar", mensagemXml)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarNFSeRpsReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarNFSeRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // Note the capitalization in consultarNFSeRps. The Chama literal and the result
            // element consultarNFSeRpsReturn both repeat it exactly.
            return (string)Chama("consultarNFSeRps", mensagemXml)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("cancelarReturn", Form = XmlSchemaForm.Unqualified)]
        public string cancelar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // The cancellation reply is read like the other two operations: first array element,
            // cast to string.
            return (string)Chama("cancelar", mensagemXml)[0];
        }
    }
}
