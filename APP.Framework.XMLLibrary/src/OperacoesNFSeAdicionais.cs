/*
 * Adds a protocol query, kept apart from the main NFSe operations contract.
 */
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public interface OperacoesNFSeAdicionais
    {
        bool ConsultarProtocolo(object servicoNFe, MProtocoloNFSe docto, string finalArqEnvio, string finalArqRetorno);
    }
}
