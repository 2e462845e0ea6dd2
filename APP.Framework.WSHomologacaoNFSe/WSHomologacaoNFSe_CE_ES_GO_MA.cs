// Proxies dos web services de NFS-e das prefeituras (homologação: CE, ES, GO, MA), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza
{
    /// <summary>
    /// Client proxies for test-environment NFS-e services of several municipalities, with one class
    /// per remote service. Each class derives from ServicoNFSe and passes its service address to
    /// the base constructor. Every operation method passes its own name and its arguments, in
    /// declaration order, to the inherited Chama, then casts element 0 of the returned array to its
    /// declared result type. The System.Web.Services attributes on classes, methods, parameters and
    /// return values record the SOAP binding: namespace, SOAPAction, wrapper element names and
    /// whether child elements carry a namespace. The el-nfse proxy also declares classes for its
    /// structured replies, while the other proxies exchange plain strings.
    /// </summary>
    [WebServiceBinding(Name = "ServiceGinfesImplServiceServiceSoapBinding", Namespace = "http://homologacao.ginfes.com.br")]
    public class ServiceGinfesImplServiceService : ServicoNFSe
    {
        /// <summary>
        /// The address given to the base constructor is the only per-class setting shown, so
        /// choosing a proxy class is what picks both the municipality and the environment.
        /// </summary>
        public ServiceGinfesImplServiceService() : base("https://homologacao.ginfes.com.br/ServiceGinfesImpl") { }

        /// <summary>
        /// The SOAPAction is declared empty. Wrapped style puts arg0 and arg1 inside one request
        /// element named after the method, in the ginfes namespace. Unqualified form keeps those
        /// child elements, and the element named return, without a namespace.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // The string given to Chama matches the method name, and every method in this document
            // keeps that pairing. Arguments go by position, so swapping arg0 and arg1 here would
            // swap their contents in the request with no compile error. Casting element 0 throws
            // InvalidCastException if it holds something other than a string.
            return (string)Chama("RecepcionarLoteRpsV3", arg0, arg1)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // This operation uses the same two-string request and string reply as
            // RecepcionarLoteRpsV3; only the operation name changes.
            return (string)Chama("ConsultarSituacaoLoteRpsV3", arg0, arg1)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // The lookup by RPS uses the same arg0, arg1 pattern, so the caller must fill both
            // strings in the same order as for lot reception.
            return (string)Chama("ConsultarNfsePorRpsV3", arg0, arg1)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRpsV3([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arg1)
        {
            // ConsultarLoteRpsV3 and ConsultarSituacaoLoteRpsV3 have the same signature, so
            // calling the wrong one still compiles.
            return (string)Chama("ConsultarLoteRpsV3", arg0, arg1)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://homologacao.ginfes.com.br", ResponseNamespace = "http://homologacao.ginfes.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string arg0)
        {
            // Unlike the four V3 operations, cancellation sends only one argument.
            return (string)Chama("CancelarNfse", arg0)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins
{
    /// <summary>
    /// The el-nfse namespace string, trailing slash included, is repeated in every method attribute
    /// and in the XmlType of the three reply classes below. Any change to it must be made in all of
    /// those places at once.
    /// </summary>
    [WebServiceBinding(Name = "RpsServiceServiceSoapBinding", Namespace = "http://nfse.el.com.br/")]
    public class RpsServiceService : ServicoNFSe
    {
        public RpsServiceService() : base("https://homologacao.nfse-es.com.br/el-nfse/RpsServiceService") { }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string autenticarContribuinte([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string senha)
        {
            // This method returns a plain string, while the lot and NFS-e operations below return
            // structured reply objects.
            return (string)Chama("autenticarContribuinte", identificacaoPrestador, senha)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public bool finalizarSessao([XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador)
        {
            // The result is unboxed with (bool). A null element 0 throws NullReferenceException,
            // and a boxed value of any other type throws InvalidCastException.
            return (bool)Chama("finalizarSessao", hashIdentificador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta EnviarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arquivo)
        {
            // The three strings go in the order identificacaoPrestador, hashIdentificador,
            // arquivo; hashIdentificador has the same parameter name that finalizarSessao takes.
            // The reply is read into the loteRpsResposta declared in this namespace.
            return (loteRpsResposta)Chama("EnviarLoteRpsEnvio", identificacaoPrestador, hashIdentificador, arquivo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta ConsultarNfseRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador)
        {
            // Parameters here come in the order identificacaoRps, then identificacaoPrestador.
            // That is the reverse of ConsultarLoteRpsEnvio and CancelarNfseEnvio, which put the
            // provider first. All are strings, so a swapped call compiles.
            return (nfseRpsResposta)Chama("ConsultarNfseRpsEnvio", identificacaoRps, identificacaoPrestador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta ConsultarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroProtocolo)
        {
            // This returns the same loteRpsResposta shape as EnviarLoteRpsEnvio, so one handler
            // can read both replies.
            return (loteRpsResposta)Chama("ConsultarLoteRpsEnvio", identificacaoPrestador, numeroProtocolo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta CancelarNfseEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroNfse)
        {
            // Cancellation replies with nfseRpsResposta, the same type that ConsultarNfseRpsEnvio
            // returns.
            return (nfseRpsResposta)Chama("CancelarNfseEnvio", identificacaoPrestador, numeroNfse)[0];
        }
    }

    /// <summary>
    /// This is an XmlSerializer target with public get/set properties and the implicit
    /// parameterless constructor. Because of XmlElement, each item of an array property appears as
    /// a repeated sibling element named after the property, with no container element.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class loteRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// DateTime is not nullable, so a reply without this element leaves DateTime.MinValue
        /// rather than null.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DateTime dataRecebimento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroLote { get; set; }
        /// <summary>
        /// This is kept as a string, the same type ConsultarLoteRpsEnvio takes for numeroProtocolo,
        /// so a value read here can be passed back without conversion.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroProtocolo { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal[] notasFiscais { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class nfseRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// This holds a single notaFiscal, not an array as in loteRpsResposta, and it stays null
        /// when the element is absent.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal nfeRpsNotaFiscal { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class notaFiscal
    {
        /// <summary>
        /// The value is read as int. Text that is not a whole number within int range makes
        /// deserialization throw, and a missing element leaves 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string idRps { get; set; }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria
{
    /// <summary>
    /// This binding uses an ABRASF-style layout: a full-URI SOAPAction, explicit request and
    /// response element names, and the reply taken from an unqualified outputXML element.
    /// </summary>
    [WebServiceBinding(Name = "NotaFiscalServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NotaFiscalService : ServicoNFSe
    {
        public NotaFiscalService() : base("https://wsnfsehomologa.vitoria.es.gov.br/homologacao/") { }

        /// <summary>
        /// The wrapper element is RecepcionarLoteRpsRequest rather than the method name. The single
        /// nfseDadosMsg argument carries the whole request document as a string, because this
        /// service takes no separate header argument.
        /// </summary>
        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Chama("RecepcionarLoteRps", nfseDadosMsg)[0];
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
            // Cancellation has the same one-string shape as the other three operations; only the
            // SOAPAction and the wrapper names differ.
            return (string)Chama("CancelarNfse", nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.GO_H_Jatai
{
    /// <summary>
    /// This binding uses the tempuri namespace. Its parameters carry no XmlElement Form setting,
    /// unlike the proxies above that mark arguments Unqualified, and each reply element is the
    /// operation name plus Result.
    /// </summary>
    [WebServiceBinding(Name = "nfseWSSoapBinding", Namespace = "http://tempuri.org/")]
    public class nfseWS : ServicoNFSe
    {
        public nfseWS() : base("http://www.jatai.go.gov.br/nfse-homologacao/nfseWS") { }

        [SoapDocumentMethod("http://tempuri.org/gerarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("gerarNfseResult")]
        public string gerarNfse(string xml)
        {
            // Here gerarNfse is the issuing operation, in place of a lot-reception call, and the
            // single xml argument carries the whole request document.
            return (string)Chama("gerarNfse", xml)[0];
        }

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
            // The operation name starts with a lowercase letter, and the string passed to Chama
            // must match it exactly.
            return (string)Chama("cancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis
{
    /// <summary>
    /// This binding uses a DSF-style layout. Each reply element is the operation name plus Return,
    /// so renaming an operation also means changing its return attribute.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsServiceSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteRpsService : ServicoNFSe
    {
        public LoteRpsService() : base("https://stmhomologacao.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps") { }

        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("enviarReturn", Form = XmlSchemaForm.Unqualified)]
        public string enviar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            // enviar takes one mensagemXml string holding the whole request, and consultarNFSeRps
            // and cancelar below take the same single argument.
            return (string)Chama("enviar", mensagemXml)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("consultarNFSeRpsReturn", Form = XmlSchemaForm.Unqualified)]
        public string consultarNFSeRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            return (string)Chama("consultarNFSeRps", mensagemXml)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://proces.wsnfe2.dsfnet.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("cancelarReturn", Form = XmlSchemaForm.Unqualified)]
        public string cancelar([XmlElement(Form = XmlSchemaForm.Unqualified)] string mensagemXml)
        {
            return (string)Chama("cancelar", mensagemXml)[0];
        }
    }
}
