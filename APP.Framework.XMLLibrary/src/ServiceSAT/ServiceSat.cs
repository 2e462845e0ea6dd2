/*
 * SOAP client proxy with a single Assina call that sends the two CNPJs through the inherited
 * Invoke and returns the service's text result.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using APP.Framework.WebServices;

namespace APP.Framework.XMLLibrary.ServiceSAT
{
    /// <summary>Proxy do serviço web que assina o CNPJ do aplicativo comercial para o SAT (forma de referência web).</summary>
    [WebServiceBinding(Name = "ServiceSatSoap", Namespace = "http://tempuri.org/")]
    public class ServiceSat : ServicoWeb
    {
        /// <summary>
        /// The SOAP action, the wrapped literal style and the tempuri namespaces must match the
        /// service binding, or the request is not recognised.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Assina", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Assina(string cnpjSoftwareHouse, string cnpjContribuinte)
        {
            // Invoke returns the output values in order, and element 0 is the method's return
            // value.
            return (string)this.Invoke("Assina", new object[] { cnpjSoftwareHouse, cnpjContribuinte })[0];
        }
    }

    /// <summary>
    /// Carries only the base completion data; no result property is defined.
    /// </summary>
    public class AssinaCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal AssinaCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
