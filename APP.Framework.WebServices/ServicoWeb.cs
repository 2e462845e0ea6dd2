using System;
using System.Configuration;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;

namespace APP.Framework.WebServices
{
    /// <summary>
    /// Base dos proxies dos web services (SEFAZ e prefeituras). Quando o arquivo de configuração do
    /// programa tem a chave EnderecoWebServices, toda chamada vai para esse endereço (com o caminho
    /// do endereço original), também quando o código muda a Url do proxy.
    /// </summary>
    public abstract class ServicoWeb : SoapHttpClientProtocol
    {
        private static readonly string enderecoConfigurado;

        // Lido antes de o primeiro proxy ser criado: no Mono, criar um SoapHttpClientProtocol antes da
        // primeira leitura do AppSettings faz o domínio de aplicação ler outro arquivo de configuração.
        static ServicoWeb()
        {
            enderecoConfigurado = ConfigurationManager.AppSettings["EnderecoWebServices"];
        }

        public static string EnderecoConfigurado
        {
            get { return enderecoConfigurado; }
        }

        public static Uri Destino(Uri endereco)
        {
            string configurado = EnderecoConfigurado;
            if (string.IsNullOrEmpty(configurado))
                return endereco;
            return new Uri(new Uri(configurado), endereco.PathAndQuery);
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            return base.GetWebRequest(Destino(uri));
        }
    }

    /// <summary>Base dos serviços da NF-e/NFC-e: SOAP 1.2, cabeçalho nfeCabecMsg e um XmlNode de ida e volta.</summary>
    public abstract class ServicoSefaz<TCabecalho> : ServicoWeb where TCabecalho : SoapHeader
    {
        protected ServicoSefaz()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        public TCabecalho nfeCabecMsgValue { get; set; }

        protected XmlNode Chama(string metodo, XmlNode nfeDadosMsg)
        {
            return (XmlNode)this.Invoke(metodo, new object[] { nfeDadosMsg })[0];
        }
    }

    /// <summary>Cabeçalho SOAP da NF-e (nfeCabecMsg / sceCabecMsg).</summary>
    public abstract class CabecalhoSefaz : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
