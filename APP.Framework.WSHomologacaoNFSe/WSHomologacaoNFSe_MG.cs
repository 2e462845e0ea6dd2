// Proxies dos web services de NFS-e das prefeituras (homologação: MG), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte
{
    /// <summary>
    /// Client proxies for test-environment NFS-e services of several municipalities in one state,
    /// with one class per remote service. Each class derives from ServicoNFSe and passes its
    /// service address to the base constructor. Each operation method forwards its own name and its
    /// arguments, in declaration order, to the inherited Chama, then casts element 0 of the
    /// returned array to the declared result type. Attributes from System.Web.Services and
    /// System.Xml.Serialization describe each SOAP binding. Several classes share one shape and
    /// differ only in address; one service is split into a query class and a generation class; and
    /// the eISS operations reuse reply and item types declared under the production namespace.
    /// </summary>
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://ws.bhiss.pbh.gov.br")]
    public class NfseWSService : ServicoNFSe
    {
        /// <summary>
        /// The base constructor receives this service's address, which is the only per-class
        /// setting shown, so picking this class is what targets this municipality's test
        /// environment.
        /// </summary>
        public NfseWSService() : base("https://bhisshomologa.pbh.gov.br/bhiss-ws/nfse") { }

        /// <summary>
        /// The SOAPAction is a full URI in the service namespace. The request wrapper is named
        /// RecepcionarLoteRpsRequest instead of the method name, and the reply string is read from
        /// an unqualified outputXML element.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Two strings go by position, with the header message nfseCabecMsg first and the data
            // message nfseDadosMsg second. Both are plain strings, so swapping them compiles and
            // sends each text in the other's element.
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The situation query uses the same header-plus-data pair as lot reception; only the
            // action and the wrapper names change.
            return (string)Chama("ConsultarSituacaoLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The lookup by RPS takes the same two arguments in the same order, header then data.
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // This has the same signature as ConsultarSituacaoLoteRps, so a call to the wrong
            // query compiles without warning.
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Cancellation also takes header and data, unlike the Vitoria proxy, whose
            // cancellation sends only a data message.
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete
{
    /// <summary>
    /// The binding namespace is a URN rather than an HTTP URI, and each SOAPAction is that URN, a
    /// hash sign and the operation name.
    /// </summary>
    [WebServiceBinding(Name = "loterpswsdlSoapBinding", Namespace = "urn:loterpswsdl")]
    public class loterpswsdl : ServicoNFSe
    {
        /// <summary>
        /// This service address uses plain HTTP, unlike most of the others, which use HTTPS.
        /// </summary>
        public loterpswsdl() : base("http://nfse.conselheirolafaiete.mg.gov.br/ws/loterps.php") { }

        /// <summary>
        /// The four strings go in the order xml, codMunicipio, cnpjPrestador, hashValidador. All
        /// four are strings, so the compiler cannot catch a reordered call.
        /// </summary>
        [SoapDocumentMethod("urn:loterpswsdl#tm_lote_rps_servicetestarLoteRPS", RequestNamespace = "urn:loterpswsdl", ResponseNamespace = "urn:loterpswsdl", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string tm_lote_rps_servicetestarLoteRPS([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml, [XmlElement(Form = XmlSchemaForm.Unqualified)] string codMunicipio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string cnpjPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashValidador)
        {
            // The operation name passed to Chama includes the tm_lote_rps_service prefix, matching
            // the method name and the text after the hash in the SOAPAction.
            return (string)Chama("tm_lote_rps_servicetestarLoteRPS", xml, codMunicipio, cnpjPrestador, hashValidador)[0];
        }

        /// <summary>
        /// This has exactly the same parameter list as the testar operation above, so calling one
        /// in place of the other compiles; only the operation name sent differs.
        /// </summary>
        [SoapDocumentMethod("urn:loterpswsdl#tm_lote_rps_serviceimportarLoteRPS", RequestNamespace = "urn:loterpswsdl", ResponseNamespace = "urn:loterpswsdl", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string tm_lote_rps_serviceimportarLoteRPS([XmlElement(Form = XmlSchemaForm.Unqualified)] string xml, [XmlElement(Form = XmlSchemaForm.Unqualified)] string codMunicipio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string cnpjPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashValidador)
        {
            return (string)Chama("tm_lote_rps_serviceimportarLoteRPS", xml, codMunicipio, cnpjPrestador, hashValidador)[0];
        }

        /// <summary>
        /// The first argument is numeroRps instead of a whole XML document, while the last three
        /// parameters match the lot operations in name and order.
        /// </summary>
        [SoapDocumentMethod("urn:loterpswsdl#tm_lote_rps_serviceconsultarRPS", RequestNamespace = "urn:loterpswsdl", ResponseNamespace = "urn:loterpswsdl", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string tm_lote_rps_serviceconsultarRPS([XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string codMunicipio, [XmlElement(Form = XmlSchemaForm.Unqualified)] string cnpjPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashValidador)
        {
            return (string)Chama("tm_lote_rps_serviceconsultarRPS", numeroRps, codMunicipio, cnpjPrestador, hashValidador)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Contagem
{
    /// <summary>
    /// Queries for this municipality live in this class and generation in basic_INFSEGeracao below.
    /// Each class points at its own service address, so a caller needs both instances.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultasSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : ServicoNFSe
    {
        /// <summary>
        /// This address is the query service; the generation class below uses a different address
        /// on the same host.
        /// </summary>
        public basic_INFSEConsultas() : base("https://nfsehomologacao.contagem.mg.gov.br/NFSEWS/Services/NFSEConsultas.svc") { }

        /// <summary>
        /// The SOAPAction includes the INFSEConsultas contract name. Arguments have no Form
        /// setting, and each reply element is the operation name plus Result.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string xml)
        {
            // A single xml argument carries the whole request; there is no separate header
            // parameter here.
            return (string)Chama("ConsultarSituacaoLoteRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string xml)
        {
            // The lookup by RPS has the same single-string shape as the other two queries in this
            // class.
            return (string)Chama("ConsultarNfsePorRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string xml)
        {
            // ConsultarLoteRps is the last of this class's three operations; lot reception and
            // cancellation are only in basic_INFSEGeracao.
            return (string)Chama("ConsultarLoteRps", xml)[0];
        }
    }

    /// <summary>
    /// The generation half of this service uses the same tempuri namespace as the query class, but
    /// its SOAPActions use the INFSEGeracao contract name.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracaoSoapBinding", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : ServicoNFSe
    {
        /// <summary>
        /// This address is the generation service, separate from the query address above.
        /// </summary>
        public basic_INFSEGeracao() : base("https://nfsehomologacao.contagem.mg.gov.br/NFSEWS/Services/NFSEGeracao.svc") { }

        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // Lot reception takes one xml string and returns the reply text from
            // RecepcionarLoteRpsResult.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string xml)
        {
            // Cancellation lives here, not in the query class, so it needs a basic_INFSEGeracao
            // instance.
            return (string)Chama("CancelarNfse", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Extrema
{
    /// <summary>
    /// This class has the same layout as the Passos and Uberaba proxies further down, differing
    /// only in the base address. A change to the remote contract would have to be copied to all
    /// three.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        /// <summary>
        /// Of the three identically shaped classes, only this address sets which municipality is
        /// called.
        /// </summary>
        public NfseServices() : base("https://www4.webiss.com.br/extremamg_wsnfse_homolog/NfseServices.svc") { }

        /// <summary>
        /// Arguments go by position, cabec first and msg second, with no Form setting. The reply is
        /// read from RecepcionarLoteRpsResult.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            // Both arguments are strings, so a call that swaps cabec and msg compiles and sends
            // each in the other's element.
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            // The situation query uses the same cabec, msg pair as lot reception.
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            // The lookup by RPS also takes the header string first.
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            // This has the same signature as ConsultarSituacaoLoteRps; only the SOAPAction and the
            // reply element tell them apart.
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            // Cancellation follows the same two-string pattern, with the reply in
            // CancelarNfseResult.
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Guanhaes
{
    /// <summary>
    /// This class mirrors the Domingos Martins el-nfse proxy: same binding, operations and reply
    /// classes, redeclared in this namespace and with a different address.
    /// </summary>
    [WebServiceBinding(Name = "RpsServiceServiceSoapBinding", Namespace = "http://nfse.el.com.br/")]
    public class RpsServiceService : ServicoNFSe
    {
        /// <summary>
        /// The address is the only difference from the matching proxy in the other state file.
        /// </summary>
        public RpsServiceService() : base("https://homologacao.nfse-mg.com.br/el-nfse/RpsServiceService") { }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public string autenticarContribuinte([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string senha)
        {
            // This returns a plain string, while the lot and NFS-e operations below return the
            // structured reply classes declared in this namespace.
            return (string)Chama("autenticarContribuinte", identificacaoPrestador, senha)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public bool finalizarSessao([XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador)
        {
            // The result is unboxed with (bool). A null element 0 throws NullReferenceException,
            // and any non-bool value throws InvalidCastException.
            return (bool)Chama("finalizarSessao", hashIdentificador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta EnviarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string hashIdentificador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string arquivo)
        {
            // The three strings go in the order identificacaoPrestador, hashIdentificador,
            // arquivo, and hashIdentificador has the same parameter name finalizarSessao takes.
            // The reply is this namespace's loteRpsResposta.
            return (loteRpsResposta)Chama("EnviarLoteRpsEnvio", identificacaoPrestador, hashIdentificador, arquivo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta ConsultarNfseRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoRps, [XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador)
        {
            // The RPS identifier comes first and the provider second, the reverse of the lot query
            // and cancellation below. All are strings, so a swap compiles.
            return (nfseRpsResposta)Chama("ConsultarNfseRpsEnvio", identificacaoRps, identificacaoPrestador)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public loteRpsResposta ConsultarLoteRpsEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroProtocolo)
        {
            // This returns the same loteRpsResposta type as lot submission.
            return (loteRpsResposta)Chama("ConsultarLoteRpsEnvio", identificacaoPrestador, numeroProtocolo)[0];
        }

        [SoapDocumentMethod("", RequestNamespace = "http://nfse.el.com.br/", ResponseNamespace = "http://nfse.el.com.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public nfseRpsResposta CancelarNfseEnvio([XmlElement(Form = XmlSchemaForm.Unqualified)] string identificacaoPrestador, [XmlElement(Form = XmlSchemaForm.Unqualified)] string numeroNfse)
        {
            // Cancellation replies with nfseRpsResposta, the type also used by the NFS-e lookup.
            return (nfseRpsResposta)Chama("CancelarNfseEnvio", identificacaoPrestador, numeroNfse)[0];
        }
    }

    /// <summary>
    /// Though it has the same name and XML namespace as the class in the Domingos Martins
    /// namespace, this is a separate CLR type, so objects cannot be cast between the two proxies'
    /// replies.
    /// </summary>
    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class loteRpsResposta
    {
        /// <summary>
        /// Because of XmlElement, each message is a repeated mensagens sibling element with no
        /// container around the array.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// DateTime is not nullable, so a reply lacking this element leaves DateTime.MinValue.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DateTime dataRecebimento { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroLote { get; set; }
        /// <summary>
        /// Being a string, numeroProtocolo can be passed straight to ConsultarLoteRpsEnvio, which
        /// takes a string of the same name.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string numeroProtocolo { get; set; }
        /// <summary>
        /// Each notaFiscal item appears as a repeated notasFiscais element.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal[] notasFiscais { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class nfseRpsResposta
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string[] mensagens { get; set; }
        /// <summary>
        /// This holds a single notaFiscal rather than an array; it stays null when the element is
        /// missing.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public notaFiscal nfeRpsNotaFiscal { get; set; }
    }

    [XmlType(Namespace = "http://nfse.el.com.br/")]
    public class notaFiscal
    {
        /// <summary>
        /// The value is read as int. Non-numeric text or a value beyond int range makes
        /// deserialization throw, and an absent element leaves 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int numero { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string idRps { get; set; }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba
{
    /// <summary>
    /// This binding uses the tempuri namespace with a SOAPAction per operation. It has only two
    /// operations, lot reception and lot cancellation, and no query.
    /// </summary>
    [WebServiceBinding(Name = "eSiatSoapBinding", Namespace = "http://tempuri.org/")]
    public class eSiat : ServicoNFSe
    {
        /// <summary>
        /// This address uses plain HTTP with an explicit port rather than a host name.
        /// </summary>
        public eSiat() : base("http://201.48.3.165:8080/wsgoverna/esiat.asmx") { }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // A single xml string carries the whole lot, and the reply comes from
            // RecepcionarLoteRpsResult.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteNotasCanceladas", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteNotasCanceladasResult")]
        public string RecepcionarLoteNotasCanceladas(string xml)
        {
            // Cancellation is sent as a lot of cancelled notes in one xml string, not as a
            // single-note call.
            return (string)Chama("RecepcionarLoteNotasCanceladas", xml)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros
{
    /// <summary>
    /// This binding uses the ABRASF namespace with explicit request and response wrapper names, and
    /// the reply is read from unqualified outputXML.
    /// </summary>
    [WebServiceBinding(Name = "NfseWebServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseWebService : ServicoNFSe
    {
        /// <summary>
        /// The base constructor receives this municipality's test address.
        /// </summary>
        public NfseWebService() : base("https://nfsehomologacao.montesclaros.mg.gov.br/nfse-ws/NfseWebService") { }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The header message goes first and the data message second, both unqualified. As
            // plain strings, they compile in either order.
            return (string)Chama("RecepcionarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The lookup by RPS has the same header-plus-data signature as lot reception.
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // This query shares its signature with the other operations here, so only the name
            // chosen decides which remote operation runs.
            return (string)Chama("ConsultarLoteRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Cancellation also takes header and data, with the reply in outputXML like the other
            // three.
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Paracatu
{
    /// <summary>
    /// This class uses the ABRASF namespace, but instead of lot reception it offers GerarNfse,
    /// which issues directly from one request.
    /// </summary>
    [WebServiceBinding(Name = "NfseServiceImplPctuServiceSoapBinding", Namespace = "http://nfse.abrasf.org.br")]
    public class NfseServiceImplPctuService : ServicoNFSe
    {
        /// <summary>
        /// The base constructor receives this service's test address.
        /// </summary>
        public NfseServiceImplPctuService() : base("https://wshml.govdigital.com.br/ws/pctu") { }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/GerarNfse", RequestElementName = "GerarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "GerarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string GerarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Issuing uses GerarNfseRequest as the wrapper, with header then data, and the reply
            // string comes from outputXML.
            return (string)Chama("GerarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The lookup by RPS uses the same two-string pattern as GerarNfse.
            return (string)Chama("ConsultarNfsePorRps", nfseCabecMsg, nfseDadosMsg)[0];
        }

        [SoapDocumentMethod("http://nfse.abrasf.org.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://nfse.abrasf.org.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://nfse.abrasf.org.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Cancellation has the same header-plus-data shape; no lot query is declared in this
            // class.
            return (string)Chama("CancelarNfse", nfseCabecMsg, nfseDadosMsg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Passos
{
    /// <summary>
    /// This class has the same layout as the Extrema and Uberaba webiss proxies; only the base
    /// address differs.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        /// <summary>
        /// This address alone makes the class target this municipality.
        /// </summary>
        public NfseServices() : base("https://www5.webiss.com.br/passosmg_wsnfse_homolog/NfseServices.svc") { }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            // cabec comes before msg, and both are unqualified strings with no Form setting. The
            // reply is read from RecepcionarLoteRpsResult.
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            // The situation query uses the same two-string shape as lot reception.
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            // The lookup by RPS passes cabec then msg, as every operation here does.
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            // This shares its signature with ConsultarSituacaoLoteRps, so picking the wrong method
            // still compiles.
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            // Cancellation returns the reply text from CancelarNfseResult.
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas
{
    [WebServiceBinding(Name = "eISSWServiceSoapBinding", Namespace = "http://eISS")]
    public class eISSWService : ServicoNFSe
    {
        /// <summary>
        /// This service address uses plain HTTP.
        /// </summary>
        public eISSWService() : base("http://www.eiss.com.br/eISS-homologacao/services/eISSWService") { }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string xml)
        {
            // A single xml string carries the lot, in the same shape as the Ituiutaba eSiat
            // operation of the same name.
            return (string)Chama("RecepcionarLoteRps", xml)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/RecepcionarLoteNotasCanceladas", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteNotasCanceladasResult")]
        public string RecepcionarLoteNotasCanceladas(string xml)
        {
            // Cancellation is sent as a lot of cancelled notes in one xml string.
            return (string)Chama("RecepcionarLoteNotasCanceladas", xml)[0];
        }

        /// <summary>
        /// Arguments go in the order ccm, senha, dataInicial, dataFinal, quantidade, rps; the dates
        /// are plain ints. Because of the XmlElement on rps, each RPSInfo becomes a repeated rps
        /// element with no container. Reply and item types come from the production
        /// MG_P_PatosDeMinas namespace, so changing them affects both environments.
        /// </summary>
        [SoapDocumentMethod("urn:ValidaRPS", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoValidaRPS ValidaRPS(int ccm, string senha, int dataInicial, int dataFinal, int quantidade, [XmlElement] global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RPSInfo[] rps)
        {
            // Casting element 0 to the production RetornoValidaRPS type throws
            // InvalidCastException if Chama yields any other type.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoValidaRPS)Chama("ValidaRPS", ccm, senha, dataInicial, dataFinal, quantidade, rps)[0];
        }

        /// <summary>
        /// This has exactly the same parameter list as ValidaRPS, so a call meant to only validate
        /// compiles against ProcessaRPS; the two are told apart only by name and SOAPAction.
        /// </summary>
        [SoapDocumentMethod("urn:ProcessaRPS", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoProcessaRPS ProcessaRPS(int ccm, string senha, int dataInicial, int dataFinal, int quantidade, [XmlElement] global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RPSInfo[] rps)
        {
            // The reply is the production RetornoProcessaRPS type, read from the element named
            // return.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoProcessaRPS)Chama("ProcessaRPS", ccm, senha, dataInicial, dataFinal, quantidade, rps)[0];
        }

        [SoapDocumentMethod("urn:ConsultaNFe", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoEmiteNFe ConsultaNFe(int ccm, string senha, int numNota, int codigoVerificacao)
        {
            // The note number and verification code are both ints, passed after ccm and senha in
            // that order.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoEmiteNFe)Chama("ConsultaNFe", ccm, senha, numNota, codigoVerificacao)[0];
        }

        /// <summary>
        /// Cancellation takes ccm, senha, the note number as an int and a free-text motivo string.
        /// </summary>
        [SoapDocumentMethod("urn:CancelaNFe", RequestNamespace = "http://eISS", ResponseNamespace = "http://eISS", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoCancelaNFe CancelaNFe(int ccm, string senha, int numNota, string motivo)
        {
            // The reply is the production RetornoCancelaNFe type; a different element type in slot
            // 0 makes the cast throw.
            return (global::APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas.eISSWService_RetornoCancelaNFe)Chama("CancelaNFe", ccm, senha, numNota, motivo)[0];
        }
    }
}

namespace APP.Framework.WSHomologacaoNFSe.MG_H_Uberaba
{
    /// <summary>
    /// This is the third webiss proxy with the same layout as Extrema and Passos; only the address
    /// differs.
    /// </summary>
    [WebServiceBinding(Name = "NfseServicesSoapBinding", Namespace = "http://tempuri.org/")]
    public class NfseServices : ServicoNFSe
    {
        /// <summary>
        /// This address alone picks the municipality among the identically shaped classes.
        /// </summary>
        public NfseServices() : base("https://www1.webiss.com.br/uberabamg_wsnfse_homolog/NfseServices.svc") { }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RecepcionarLoteRpsResult")]
        public string RecepcionarLoteRps(string cabec, string msg)
        {
            // cabec and msg go by position with no Form setting, and the reply comes from
            // RecepcionarLoteRpsResult.
            return (string)Chama("RecepcionarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarSituacaoLoteRpsResult")]
        public string ConsultarSituacaoLoteRps(string cabec, string msg)
        {
            // The situation query uses the same cabec, msg pair.
            return (string)Chama("ConsultarSituacaoLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarNfsePorRpsResult")]
        public string ConsultarNfsePorRps(string cabec, string msg)
        {
            // The lookup by RPS passes the header first, as in the other operations.
            return (string)Chama("ConsultarNfsePorRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ConsultarLoteRpsResult")]
        public string ConsultarLoteRps(string cabec, string msg)
        {
            // This shares its signature with the situation query, so a call to the wrong one still
            // compiles.
            return (string)Chama("ConsultarLoteRps", cabec, msg)[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INfseServices/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CancelarNfseResult")]
        public string CancelarNfse(string cabec, string msg)
        {
            // Cancellation is the last operation and returns the text read from
            // CancelarNfseResult.
            return (string)Chama("CancelarNfse", cabec, msg)[0];
        }
    }
}
