// Proxy do web service da empresa (fabricante) usado pelo update (forma de referência web, só os membros que o programa usa).
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using APP.Framework.WebServices;

namespace APP.BraneTo.MonitorNFe.WS_App
{
    /// <summary>
    /// Name, namespace and the SOAP action below must match the service's binding, or calls fail.
    /// </summary>
    [WebServiceBinding(Name = "DefaultSoap", Namespace = "http://tempuri.org/")]
    public class Default : ServicoWeb
    {
        public Default()
        {
            // Default endpoint. Callers replace it with ConfiguracaoEmpresa.WSApp when that is
            // set.
            this.Url = "http://www2.nfe-servico.example:8000/Default.asmx";
        }

        /// <summary>A permissão do fabricante para a empresa (CNPJ) atualizar o programa.</summary>
        [SoapDocumentMethod("http://tempuri.org/LiveUpdate_Liberado", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool LiveUpdate_Liberado(string cnpj)
        {
            // Invoke returns the output values; the first one is the boolean result.
            return (bool)this.Invoke("LiveUpdate_Liberado", new object[] { cnpj })[0];
        }
    }
}
