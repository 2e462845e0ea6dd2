/*
 * Checks which operations and invoker classes WSOperacoesFact creates for each configured layout
 * version. Version 1.10 shares the 2.00 operations but has its own invoker, and the NFC-e
 * operations are the 3.10 class for every version tested.
 */
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    [Collection("Estado global")]
    public class WSOperacoesFactTests
    {
        [Theory]
        [InlineData("3.10", typeof(WSOperacoes_v310), typeof(InvocaWebMetodo_v310))]
        [InlineData("2.00", typeof(WSOperacoes_v200), typeof(InvocaWebMetodo_v200))]
        [InlineData("1.10", typeof(WSOperacoes_v200), typeof(InvocaWebMetodo_v110))]
        public void CriaAsOperacoesDaVersaoConfigurada(string versao, System.Type operacoes, System.Type invocador)
        {
            // Estado is fixed to SP, so only the version varies between cases.
            ConfiguracaoEmpresa.Versao = versao;
            ConfiguracaoEmpresa.Estado = "SP";

            Assert.IsType(operacoes, WSOperacoesFact.CriaWsOperacoes());
            Assert.IsType(invocador, WSOperacoesFact.CriaInvocaWebMetodo());
            Assert.IsType<WSOperacoesNfce_v310>(WSOperacoesFact.CriaWsOperacoesNfce());
        }
    }
}
