/*
 * Checks through reflection which SOAP proxy WSOperacoes_v310 picks for each operation, given the
 * state, the environment and the issuance type. Configura rewrites and reloads the sample
 * configuration, then sets the environment and type. Confere calls the operation, compares the
 * proxy type, header type and Url, and repeats the header assignment and method lookup that the
 * invoking code does. The theories are tables with one expected outcome per combination, and the
 * last fact checks that an environment written as a number selects no service.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using Xunit;
using H = APP.Framework.HomologaWebServices;
using P = APP.Framework.WebServices;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Shares a collection with the other tests that change the static configuration, so xUnit does
    /// not run them in parallel.
    /// </summary>
    [Collection("Estado global")]
    public class WSOperacoesTests
    {
        /// <summary>
        /// Carrega a configuração de exemplo (versão 3.10) com o estado dado, o que deriva os nomes Metodo*,
        /// e põe o ambiente e o tipo de emissão como o WSOperacoes os lê: Ambiente.ToUpper() igual a
        /// "HOMOLOGAÇÃO" ou "PRODUÇÃO", TipoEmissao.ToUpper() contendo "(SCAN)" ou "(DPEC)".
        /// </summary>
        private static void Configura(string estado, string ambiente, string tipoEmissao)
        {
            // CriaPasta with 8 supplies the folder holding APPNF-e_conf8.xml. Only the Estado tag
            // is edited, replacing SP with the requested state, before the configuration is
            // reloaded.
            string pasta = EmpresaExemplo.CriaPasta("8");
            string arquivo = Path.Combine(pasta, "APPNF-e_conf8.xml");
            File.WriteAllText(arquivo, File.ReadAllText(arquivo).Replace("<Estado>SP</Estado>", "<Estado>" + estado + "</Estado>"));
            // CarregaDados also derives the Metodo* names that Confere reads later, so it has to
            // run after the state is written to the file.
            new ConfiguracaoEmpresa().CarregaDados();
            // The environment and type are assigned after loading, so they hold the test values
            // whatever the file contains.
            ConfiguracaoEmpresa.Ambiente = ambiente;
            ConfiguracaoEmpresa.TipoEmissao = tipoEmissao;
        }

        /// <summary>
        /// Chama a operação do WSOperacoes_v310 e confere o proxy, o cabeçalho e a Url; depois faz com eles o que
        /// o InvocaWebMetodo_v310 faz por reflexão: põe o cabeçalho no serviço e acha o método pelo nome da configuração.
        /// </summary>
        private static void Confere(string operacao, string metodoConfig, Type servicoEsperado, Type cabecalhoEsperado, string url)
        {
            // The operation takes two ref parameters, and MethodInfo.Invoke writes their final
            // values back into this array. That is how the proxy and header are read out.
            object[] args = new object[2];
            typeof(WSOperacoes_v310).GetMethod(operacao).Invoke(new WSOperacoes_v310(), args);
            object servico = args[0], cabecalho = args[1];

            Assert.Equal(servicoEsperado, servico.GetType());
            Assert.Equal(cabecalhoEsperado, cabecalho.GetType());
            // Every expected proxy is a SoapHttpClientProtocol, so the cast gives access to the
            // Url the operation chose.
            Assert.Equal(url, ((SoapHttpClientProtocol)servico).Url);

            // Generated proxies expose a SOAP header as a property named after the header type
            // plus Value, so nfeCabecMsg becomes nfeCabecMsgValue. Setting it fails when the
            // header type does not belong to that proxy.
            servico.GetType().InvokeMember(cabecalhoEsperado.Name + "Value", BindingFlags.SetProperty, null, servico, new[] { cabecalho });
            // The method name is a static ConfiguracaoEmpresa property, hence GetValue(null). The
            // proxy must declare that method with one XmlNode parameter, or GetMethod returns
            // null.
            string metodo = (string)typeof(ConfiguracaoEmpresa).GetProperty(metodoConfig).GetValue(null);
            Assert.NotNull(servico.GetType().GetMethod(metodo, new[] { typeof(XmlNode) }));
        }

        /// <summary>
        /// Type 1 contains neither (SCAN) nor (DPEC), so it follows the normal path. The PR
        /// homologation rows show that proxy and Url are chosen separately: normal issuance reuses
        /// the SP proxy type with the PR Url, while (SCAN) switches to the SVRS proxy and the SCAN
        /// Url. The (DPEC) row checks MetodoRecepcaoDPEC instead of MetodoRecepcao.
        /// </summary>
        [Theory]
        [InlineData("NfeConsultaNF", "MetodoConsultaNF", "SP", "Homologação", "1", typeof(H.SP_310_H_NfeConsulta.NfeConsulta2), typeof(H.SP_310_H_NfeConsulta.nfeCabecMsg), "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeconsulta2.asmx")]
        [InlineData("NfeConsultaNF", "MetodoConsultaNF", "PR", "Homologação", "1", typeof(H.SP_310_H_NfeConsulta.NfeConsulta2), typeof(H.SP_310_H_NfeConsulta.nfeCabecMsg), "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeConsulta3?wsdl")]
        [InlineData("NfeConsultaNF", "MetodoConsultaNF", "PR", "Homologação", "(SCAN)", typeof(H.SVRS_310_H_NfeConsultaNF.NfeConsulta2), typeof(H.SVRS_310_H_NfeConsultaNF.nfeCabecMsg), "https://hom.nfe.fazenda.gov.br/SCAN/NfeConsulta2/NfeConsulta2.asmx")]
        [InlineData("NfeConsultaNF", "MetodoConsultaNF", "PR", "Produção", "1", typeof(P.PR_310_P_NfeConsultaNF.NfeConsulta3), typeof(P.PR_310_P_NfeConsultaNF.nfeCabecMsg), "https://nfe.fazenda.pr.gov.br/nfe/NFeConsulta3?wsdl")]
        [InlineData("NfeConsultaNF", "MetodoConsultaNF", "GO", "Produção", "1", typeof(P.SP_310_P_NfeConsultaNF.NfeConsulta2), typeof(P.SP_310_P_NfeConsultaNF.nfeCabecMsg), "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeConsulta2?wsdl")]
        [InlineData("NfeRecepcao", "MetodoRecepcao", "MS", "Homologação", "1", typeof(H.SP_310_H_NfeAutorizacao.NfeAutorizacao), typeof(H.SP_310_H_NfeAutorizacao.nfeCabecMsg), "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeAutorizacao?wsdl")]
        [InlineData("NfeRecepcao", "MetodoRecepcaoDPEC", "SP", "Homologação", "(DPEC)", typeof(H.DPEC_200_H_RecepcaoDPEC.SCERecepcaoRFB), typeof(H.DPEC_200_H_RecepcaoDPEC.sceCabecMsg), "https://hom.nfe.fazenda.gov.br/SCERecepcaoRFB/SCERecepcaoRFB.asmx")]
        [InlineData("NfeRecepcao", "MetodoRecepcao", "SP", "Produção", "1", typeof(P.SP_310_P_NfeAutorizacao.NfeAutorizacao), typeof(P.SP_310_P_NfeAutorizacao.nfeCabecMsg), "https://nfe.fazenda.sp.gov.br/ws/nfeautorizacao.asmx")]
        [InlineData("NfeRecepcao", "MetodoRecepcao", "SP", "Produção", "(SCAN)", typeof(P.SCAN_200_P_NfeRecepcao.NfeRecepcao2), typeof(P.SCAN_200_P_NfeRecepcao.nfeCabecMsg), "https://www.scan.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx")]
        public void ConsultaERecepcao_ProxyDependeDoEstadoDoAmbienteEDoTipoDeEmissao(string operacao, string metodoConfig, string estado, string ambiente, string tipoEmissao,
            Type servico, Type cabecalho, string url)
        {
            Configura(estado, ambiente, tipoEmissao);

            Confere(operacao, metodoConfig, servico, cabecalho, url);
        }

        /// <summary>
        /// The issuance type is fixed to 1 here. The rows cover operations whose proxy depends only
        /// on the state and environment, including the SVC_AN and SVC_RS operations, which are
        /// called by their own names.
        /// </summary>
        [Theory]
        [InlineData("NfeRetRecepcao", "MetodoRetRecepcao", "PR", "Produção", typeof(P.PR_310_P_NfeRetAutorizacao.NfeRetAutorizacao3), typeof(P.PR_310_P_NfeRetAutorizacao.nfeCabecMsg), "https://nfe.fazenda.pr.gov.br/nfe/NFeRetAutorizacao3?wsdl")]
        [InlineData("SVC_AN_NfeRetAutorizacao", "MetodoRetRecepcao", "PR", "Produção", typeof(P.SVCAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao), typeof(P.SVCAN_310_P_NfeRetAutorizacao.nfeCabecMsg), "https://www.svc.fazenda.gov.br/NfeRetAutorizacao/NfeRetAutorizacao.asmx")]
        [InlineData("SVC_RS_NfeConsultaNF", "MetodoConsultaNF", "BA", "Homologação", typeof(H.SVRS_310_H_NfeConsultaNF.NfeConsulta2), typeof(H.SVRS_310_H_NfeConsultaNF.nfeCabecMsg), "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx")]
        [InlineData("NfeInutilizacao", "MetodoInutilizacao", "BA", "Homologação", typeof(H.BA_310_H_NfeInutilizacao.NfeInutilizacao), typeof(H.BA_310_H_NfeInutilizacao.nfeCabecMsg), "https://hnfe.sefaz.ba.gov.br/webservices/NfeInutilizacao/NfeInutilizacao.asmx")]
        [InlineData("NfeRetRecepcao", "MetodoRetRecepcao", "GO", "Homologação", typeof(H.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao), typeof(H.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg), "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRetAutorizacao?wsdl")]
        [InlineData("NfeRecepcaoEvento", "MetodoEvento", "BA", "Homologação", typeof(H.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento), typeof(H.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg), "https://hnfe.sefaz.ba.gov.br/webservices/sre/recepcaoevento.asmx")]
        [InlineData("NfeCancelamento", "MetodoCancelamento", "GO", "Homologação", typeof(H.GO_200_H_NfeCancelamento.NfeCancelamento2), typeof(H.GO_200_H_NfeCancelamento.nfeCabecMsg), "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRecepcaoEvento?wsdl")]
        [InlineData("NfeCancelamento", "MetodoCancelamento", "GO", "Produção", typeof(P.SP_310_P_RecepcaoEvento.RecepcaoEvento), typeof(P.SP_310_P_RecepcaoEvento.nfeCabecMsg), "https://nfe.sefaz.go.gov.br/nfe/services/v2/RecepcaoEvento?wsdl")]
        public void MetodosProprios_PR_BA_GO_ExistemNoProxyEscolhido(string operacao, string metodoConfig, string estado, string ambiente,
            Type servico, Type cabecalho, string url)
        {
            Configura(estado, ambiente, "1");

            Confere(operacao, metodoConfig, servico, cabecalho, url);
        }

        [Fact]
        public void AmbienteEmNumero_NaoEscolheServico()
        {
            // After ToUpper, the value 2 is neither HOMOLOGAÇÃO nor PRODUÇÃO, so no service is
            // chosen.
            Configura("SP", "2", "1");
            object servico = null, cabecalho = null;

            // Assert.Throws matches the exact type, so a subclass of Exception would fail this
            // test. The null ref arguments are required by the operation's signature.
            Exception erro = Assert.Throws<Exception>(() => new WSOperacoes_v310().NfeConsultaNF(ref servico, ref cabecalho));

            Assert.Contains("não está implementado para o estado (SP)", erro.Message);
        }
    }
}
