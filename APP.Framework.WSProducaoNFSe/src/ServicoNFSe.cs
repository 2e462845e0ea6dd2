// Base comum dos proxies dos web services de NFS-e das prefeituras (produção e homologação).
using APP.Framework.WebServices;

namespace APP.Framework.WSProducaoNFSe
{
    public abstract class ServicoNFSe : ServicoWeb
    {
        protected ServicoNFSe(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Callers cast element 0 of the result to the web method's return type.
        /// </summary>
        protected object[] Chama(string metodo, params object[] argumentos)
        {
            return Invoke(metodo, argumentos);
        }
    }
}
