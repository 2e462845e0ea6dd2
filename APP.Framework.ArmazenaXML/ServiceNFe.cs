// Proxy do serviço web de armazenamento dos XML autorizados (forma de referência web, só os membros que o programa usa).
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ArmazenaXML.APPServiceNfe;
using APP.Framework.WebServices;

namespace APP.Framework.ArmazenaXML
{
    /// <summary>O serviço de armazenamento no endereço da configuração da empresa (Arm_UrlWS).</summary>
    public class ConfigStorage
    {
        /// <summary>
        /// Builds a new ServiceNFe on every read and copies ConfiguracaoEmpresa.Arm_UrlWS into Url
        /// at that moment. A caller that keeps the returned instance keeps that address, while a
        /// later read picks up a changed setting.
        /// </summary>
        public ServiceNFe APPStorageService
        {
            get { return new ServiceNFe { Url = ConfiguracaoEmpresa.Arm_UrlWS }; }
        }
    }
}

namespace APP.Framework.ArmazenaXML.APPServiceNfe
{
    [WebServiceBinding(Name = "ServiceNFeSoap", Namespace = "http://tempuri.org/")]
    public class ServiceNFe : ServicoWeb
    {
        /// <summary>
        /// Wrapped, literal document style. usuario, senha, empresa and xml are sent as child
        /// elements of a single APPXML_Armazena element in the tempuri.org namespace, and the reply
        /// is read from the matching response wrapper.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/APPXML_Armazena", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool APPXML_Armazena(string usuario, string senha, int empresa, XmlDocument xml)
        {
            // The first reply value is unboxed to bool. A null there throws
            // NullReferenceException, and any value that is not a bool throws
            // InvalidCastException, so the method never turns them into false.
            return (bool)this.Invoke("APPXML_Armazena", new object[] { usuario, senha, empresa, xml })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/APPXML_ArmazenaModelo2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool APPXML_ArmazenaModelo2(string usuario, string senha, int empresa, XmlDocument xml)
        {
            // Same parameters, style and cast as APPXML_Armazena; only the operation name and the
            // SOAPAction change. The string given to Invoke and the last segment of the SOAPAction
            // both equal the method name.
            return (bool)this.Invoke("APPXML_ArmazenaModelo2", new object[] { usuario, senha, empresa, xml })[0];
        }
    }
}
