using System;
using System.Net;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class Proxy
    {
        /// <summary>Proxy de rede definido na configuração da empresa (servidor, porta, usuário e senha).</summary>
        public static WebProxy DefinirProxy()
        {
            // A new proxy is built on every call, so changed company proxy settings apply to the
            // next request.
            WebProxy proxy = new WebProxy(ConfiguracaoEmpresa.ServidorProxy, Convert.ToInt32(ConfiguracaoEmpresa.PortaProxy));
            proxy.Credentials = new NetworkCredential(ConfiguracaoEmpresa.UsuarioProxy, ConfiguracaoEmpresa.SenhaProxy);
            return proxy;
        }
    }
}
