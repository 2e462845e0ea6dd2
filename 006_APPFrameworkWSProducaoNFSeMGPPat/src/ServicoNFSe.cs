// Base comum dos proxies dos web services de NFS-e das prefeituras (produção e homologação).
using System;
using System.Net;
using System.Xml;
using APP.Framework.WebServices;

namespace APP.Framework.WSProducaoNFSe
{
    public abstract class ServicoNFSe : ServicoWeb
    {
        // Sob o Mono, criar um SoapHttpClientProtocol num AppDomain que não é o principal (o dos testes, p.ex.) troca o
        // sistema de configuração pelo do System.Web e AppSettings passa a vir vazio: a chave também é lida do arquivo.
        private static readonly string enderecoDoArquivo = LeEnderecoDoArquivo();

        protected ServicoNFSe(string url)
        {
            Url = url;
        }

        protected object[] Chama(string metodo, params object[] argumentos)
        {
            return Invoke(metodo, argumentos);
        }

        protected static Uri DestinoNFSe(Uri endereco)
        {
            string configurado = EnderecoConfigurado;
            if (string.IsNullOrEmpty(configurado))
                configurado = enderecoDoArquivo;
            if (string.IsNullOrEmpty(configurado))
                return endereco;
            return new Uri(new Uri(configurado), endereco.PathAndQuery);
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            return base.GetWebRequest(DestinoNFSe(uri));
        }

        private static string LeEnderecoDoArquivo()
        {
            try
            {
                var config = new XmlDocument();
                config.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                var chave = (XmlElement)config.SelectSingleNode("/configuration/appSettings/add[@key='EnderecoWebServices']");
                return chave == null ? null : chave.GetAttribute("value");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
