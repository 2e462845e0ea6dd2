/*
 * Three subclasses of generated web service client classes send every call to an address given at
 * construction, not to the one their base class holds. For each request the base class calls
 * GetWebRequest. The override here ignores its uri argument and builds the request from Url after
 * passing it through ServicoWeb.Destino. It then copies the instance's proxy and client
 * certificates onto that request. The first two classes also turn keep-alive off.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace APP.Framework.XMLLibrary
{
    public class NfseWSServiceCustomizadaPRIMAVERADOLESTE : APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLeste.RecepcionarLoteRPS
    {
        private string cUrl;
        public string Url
        {
            get { return cUrl; }
            set { cUrl = value; }
        }

        /// <summary>
        /// The address is only stored here and is not parsed until the first call, so a malformed
        /// or null pUrl fails then, not at construction.
        /// </summary>
        public NfseWSServiceCustomizadaPRIMAVERADOLESTE(string pUrl)
        {
            this.Url = pUrl;
        }
        protected override WebRequest GetWebRequest(Uri uri)
        {
            // The request is built here instead of by the base class, so the Proxy and
            // ClientCertificates on the instance would not reach it unless they are copied below.
            WebRequest req = System.Net.WebRequest.Create(APP.Framework.WebServices.ServicoWeb.Destino(new Uri(this.Url)));
            // The HttpWebRequest casts throw InvalidCastException if Destino yields a non-HTTP(S)
            // address.
            req.Proxy = this.Proxy;
            ((HttpWebRequest)req).ClientCertificates.AddRange(this.ClientCertificates);
            ((HttpWebRequest)req).KeepAlive = false;
            return req;
        }
    }
    public class NfseWSServiceCustomizadaBAURU : APP.Framework.WSProducaoNFSe.SP_P_Bauru.WebServiceSigISS
    {
        private string cUrl;
        public string Url
        {
            get { return cUrl; }
            set { cUrl = value; }
        }

        public NfseWSServiceCustomizadaBAURU(string pUrl)
        {
            this.Url = pUrl;
        }
        protected override WebRequest GetWebRequest(Uri uri)
        {
            // Same construction as the Primavera do Leste class above.
            WebRequest req = System.Net.WebRequest.Create(APP.Framework.WebServices.ServicoWeb.Destino(new Uri(this.Url)));
            req.Proxy = this.Proxy;
            ((HttpWebRequest)req).ClientCertificates.AddRange(this.ClientCertificates);
            ((HttpWebRequest)req).KeepAlive = false;
            return req;
        }
    }
    public class NfseWSServiceCustomizadaBH : APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte.NfseWSService
    {
        private string cUrl;
        public string Url
        {
            get { return cUrl; }
            set { cUrl = value; }
        }

        public NfseWSServiceCustomizadaBH(string pUrl)
        {
            this.Url = pUrl;
        }
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest req = System.Net.WebRequest.Create(APP.Framework.WebServices.ServicoWeb.Destino(new Uri(this.Url)));
            // Unlike the two classes above, keep-alive is left at its default here.
            req.Proxy = this.Proxy;
            ((HttpWebRequest)req).ClientCertificates.AddRange(this.ClientCertificates);
            return req;
        }

    }
}
