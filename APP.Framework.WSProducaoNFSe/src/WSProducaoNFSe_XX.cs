// Proxies dos web services de NFS-e das prefeituras (produção: XX), na forma de referência web: só os membros que o programa usa.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace APP.Framework.WSProducaoNFSe.XX_P_Varitus
{
    /// <summary>
    /// The binding name and namespace match in all four namespaces of this file; only the enclosing
    /// namespace, the endpoint URL and the SOAP operation change.
    /// </summary>
    [WebServiceBinding(Name = "varitusSoapBinding", Namespace = "http://tempuri.org/")]
    public class varitus : ServicoNFSe
    {
        /// <summary>
        /// The generation endpoint URL is passed to the base constructor, so each new instance
        /// targets this service.
        /// </summary>
        public varitus() : base("https://www.varitus.com.br/nfse/services/serviceGenerateNFSe") { }

        /// <summary>
        /// Literal use with Wrapped style sends the xml string inside a request element named after
        /// the operation, in the tempuri namespace.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/serviceGenerateNFSe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("serviceGenerateNFSeResult")]
        public string serviceGenerateNFSe(string xml)
        {
            // The first element of the array returned by Chama is cast to string; that element is
            // the serviceGenerateNFSeResult value declared as the return element.
            return (string)Chama("serviceGenerateNFSe", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.XX_P_VaritusCanc
{
    [WebServiceBinding(Name = "varitusSoapBinding", Namespace = "http://tempuri.org/")]
    public class varitus : ServicoNFSe
    {
        /// <summary>
        /// The class name matches the generation proxy; the enclosing namespace keeps the two types
        /// apart.
        /// </summary>
        public varitus() : base("https://www.varitus.com.br/nfse/services/serviceCancelNFSe") { }

        [SoapDocumentMethod("http://tempuri.org/serviceCancelNFSe", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("serviceCancelNFSeResult")]
        public string serviceCancelNFSe(string xml)
        {
            // Same pattern as generation: the operation name and the xml are passed to Chama, and
            // element 0 is read as the reply string.
            return (string)Chama("serviceCancelNFSe", xml)[0];
        }
    }
}

namespace APP.Framework.WSProducaoNFSe.XX_P_VaritusCons
{
    [WebServiceBinding(Name = "varitusSoapBinding", Namespace = "http://tempuri.org/")]
    public class varitus : ServicoNFSe
    {
        /// <summary>
        /// This class declares only the consult endpoint URL and no operation of its own.
        /// </summary>
        public varitus() : base("https://www.varitus.com.br/nfse/services/serviceConsultNFSe") { }
    }
}

namespace APP.Framework.WSProducaoNFSe.XX_P_VaritusConsRPS
{
    [WebServiceBinding(Name = "varitusSoapBinding", Namespace = "http://tempuri.org/")]
    public class varitus : ServicoNFSe
    {
        public varitus() : base("https://www.varitus.com.br/nfse/services/serviceConsultRps") { }

        [SoapDocumentMethod("http://tempuri.org/serviceConsultRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("serviceConsultRpsResult")]
        public string serviceConsultRps(string xml)
        {
            // The RPS consult reply is also read from element 0 of Chama's result.
            return (string)Chama("serviceConsultRps", xml)[0];
        }
    }
}
