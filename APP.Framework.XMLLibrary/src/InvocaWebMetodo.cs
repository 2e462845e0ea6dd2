/*
 * Contract for invoking a named web-service method. One overload takes send and return file
 * suffixes and returns a bool; the other takes XML message text and returns a string.
 */
using System.Web.Services.Protocols;

using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;

namespace APP.Framework.XMLLibrary
{
    public interface InvocaWebMetodo
    {
        bool Invocar(object servicoNFe, string versaoDados, object servicoWS, object cabecWS, string metodo, string finalArqEnvio, string finalArqRetorno);
        string Invocar(object servicoNFe, string versaoDados, object servicoWS, object cabecWS, string metodo, string XmlNfeDadosMsg);
    }
}
