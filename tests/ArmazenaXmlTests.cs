using System;
using System.IO;
using System.Linq;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>O armazenamento dos XML autorizados (thread ArmazenaXml) no substituto do serviço do fabricante.</summary>
    [Collection("Estado global")]
    public class ArmazenaXmlTests
    {
        /// <summary>XML de distribuição (nfeProc) da NF-e de número nNF; sem o protocolo da SEFAZ quando autorizada é false.</summary>
        private static string NfeProc(int nNF, bool autorizada = true)
        {
            // The nProt ends in nNF, so each note gets its own protocol number. The dhRecbto date
            // is today, which matches the year and month that Chave puts in the key.
            string protocolo = "<protNFe versao=\"3.10\"><infProt><tpAmb>2</tpAmb><verAplic>SP_NFE_PL_008i2</verAplic><chNFe>" + EmpresaExemplo.Chave(nNF) +
                               "</chNFe><dhRecbto>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:05-03:00</dhRecbto><nProt>135000000000" + nNF +
                               "</nProt><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe>";
            // When autorizada is false the protNFe is left out. The nfeProc then carries only the
            // NFe, which is what makes the storage service refuse it.
            return "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"3.10\">" + EmpresaExemplo.NFe(nNF) + (autorizada ? protocolo : "") + "</nfeProc>";
        }

        /// <summary>Põe o documento em Enviados\Autorizados e o entrega ao ArmazenaXml como Servicos.Processa.</summary>
        private static string Armazena(string nome, string documento)
        {
            // The file must exist in Enviados\Autorizados before ArmazenaXml runs, because
            // XMLNFeDados points at it by path.
            string arquivo = Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, nome);
            File.WriteAllText(arquivo, documento);
            new OperacoesNFe { XMLNFeDados = arquivo }.ArmazenaXml();
            return arquivo;
        }

        /// <summary>O substituto de um serviço do fabricante que o substituto da SEFAZ registrou em Outros.</summary>
        internal static T Substituto<T>(Sefaz sefaz)
        {
            // Single fails the test when the substitute registered none, or more than one, object
            // of type T.
            return sefaz.Outros.Select(o => o.Target).OfType<T>().Single();
        }

        /// <summary>
        /// With Arm_Utiliza "NÃO" nothing is sent to the service, but the file is still expected to
        /// leave Autorizados for Armazenados.
        /// </summary>
        [Theory]
        [InlineData("SIM", "NÃO", "APPXML_Armazena")]
        [InlineData("SIM", "SIM", "APPXML_ArmazenaModelo2")]
        [InlineData("NÃO", "NÃO", null)]
        public void XmlAutorizado_GuardadoPelaEmpresaEMovidoParaArmazenados(string utiliza, string modelo2, string metodo)
        {
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Arm_Utiliza = utiliza;
            ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 = modelo2;
            string chave = EmpresaExemplo.Chave(301);
            // Modelo 2 uses a number-based name and wraps the nfeProc in procIntegracaoFiscal. The
            // other mode uses the key-based -procNFe name.
            string nome = modelo2 == "SIM" ? "301_EMISSAO-ProcDocto.xml" : chave + "-procNFe.xml";
            string documento = modelo2 == "SIM"
                ? "<procIntegracaoFiscal><EmpresaFilial></EmpresaFilial><Tipo>NFE</Tipo><Serie>1</Serie><Numero>000000301</Numero><Operacao>SAIDA</Operacao>" +
                  "<ChaveDocto>" + chave + "</ChaveDocto><ChaveConsultaDocto>" + chave + "</ChaveConsultaDocto><ArquivoDist>" + NfeProc(301) + "</ArquivoDist></procIntegracaoFiscal>"
                : NfeProc(301);

            // The substitute is created before Armazena so that it records what ArmazenaXml sends.
            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                string arquivo = Armazena(nome, documento);

                Assert.False(File.Exists(arquivo));
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoArmazenados, nome)));
                var guardados = Substituto<Armazenamento>(sefaz).Guardados;
                Assert.Equal(metodo == null ? 0 : 1, guardados.Count);
                if (metodo != null)
                    Assert.Equal(modelo2 == "SIM" ? "procIntegracaoFiscal" : "nfeProc", guardados[1][chave].Name.LocalName);
            }
        }

        [Fact]
        public void XmlRecusadoPeloServico_FicaEmAutorizadosComOErroNoLog()
        {
            string pasta = EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Arm_Utiliza = "SIM";

            using (Sefaz sefaz = new Sefaz(Monitora.Endereco))
            {
                string arquivo = Armazena("302-procNFe.xml", NfeProc(302, autorizada: false));

                Assert.True(File.Exists(arquivo));
                Assert.Empty(Substituto<Armazenamento>(sefaz).Guardados);
                // Single assumes exactly one log file, which holds because Carrega gives every
                // test a fresh folder.
                string log = File.ReadAllText(Directory.GetFiles(Path.Combine(pasta, "logs"), "*", SearchOption.AllDirectories).Single());
                // The expected message ends with the full path of the file that stayed in
                // Autorizados.
                Assert.Contains("Erro ao enviar XML para Web-Service de armazenamento: Não foi possível armazenar o XML: " + arquivo, log);
            }
        }
    }
}
