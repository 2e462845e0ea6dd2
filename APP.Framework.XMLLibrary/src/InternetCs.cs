using System;
using System.Net;
using System.Net.Sockets;
using APP.Database.XMLDatabase;
using APP.Framework.WebServices;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Verifica a conexão com os web services: o endereço do portal da NF-e ou, com a chave
    /// EnderecoWebServices na configuração do programa, o endereço que ela indica.
    /// </summary>
    public class InternetCs
    {
        private static Uri Endereco
        {
            // Evaluated anew on every read, so both checks below use the address as resolved at
            // call time.
            get { return ServicoWeb.Destino(new Uri("http://www.nfe.fazenda.gov.br/")); }
        }

        public static bool IsConnectedToInternet()
        {
            try
            {
                using (TcpClient cliente = new TcpClient())
                {
                    // Only a SocketException counts as offline; any other exception from Connect
                    // propagates to the caller.
                    cliente.Connect(Endereco.Host, Endereco.Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static bool CheckForInternetConnection()
        {
            try
            {
                HttpWebRequest requisicao = (HttpWebRequest)WebRequest.Create(Endereco);
                // Ten seconds. A timeout raises a WebException with no Response, so it counts as
                // unreachable.
                requisicao.Timeout = 10000;
                if (ConfiguracaoEmpresa.UtilizaProxy == "SIM")
                    requisicao.Proxy = Proxy.DefinirProxy();
                using (requisicao.GetResponse())
                    return true;
            }
            catch (WebException ex)
            {
                // Um servidor que responde, ainda que com erro, está ao alcance.
                return ex.Response != null;
            }
        }
    }
}
