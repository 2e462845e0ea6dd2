/*
 * Drives OperacoesSAT end to end through the equipment substitute. Each test prepares the sample
 * company and a SAT memory with NovoSat, builds an NF-e XML text, and hands it to Processa, which
 * drops it where the service expects it, runs Sat() and reads back the return file. Assertions
 * then pick elements out of that return, and sometimes out of the distribution or message backup
 * files. Configuration lives in static ConfiguracaoEmpresa properties, an environment variable
 * and, in one test, the current directory, so the tests depend on running one at a time.
 */
using System;
using System.IO;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using APP.Framework.XMLLibrary.Sat;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>SAT CF-e pelo OperacoesSAT, com o substituto do equipamento (stubs/SatSubstituto) no lugar das bibliotecas dos fabricantes.</summary>
    [Collection("Estado global")]
    public class SatTests
    {
        /// <summary>Empresa de exemplo carregada, com um equipamento SAT novo (a sua memória na pasta do programa) do fabricante dado, ativado ou não.</summary>
        private static OperacoesSAT NovoSat(string fabricante, bool ativa = true)
        {
            // Carrega returns the sample company folder. The substitute's memory file is placed in
            // it and handed over through SATSUBSTITUTO_MEMORIA.
            string pasta = EmpresaExemplo.Carrega();
            Environment.SetEnvironmentVariable("SATSUBSTITUTO_MEMORIA", Path.Combine(pasta, "sat.memoria"));
            // The manufacturer is a static setting, so it stays in force for the OperacoesSAT
            // objects Processa creates later, not only for the one built here.
            ConfiguracaoEmpresa.FabricanteSat = fabricante;
            OperacoesSAT sat = new OperacoesSAT();
            // Activation uses the company's own CNPJ and configured code. Tests that need another
            // CNPJ, or that check activation messages, pass ativa false and activate the equipment
            // themselves.
            if (ativa)
                Assert.True(sat.AtivarSAT(ConfiguracaoEmpresa.CodigoAtivacaoSat, Empresa.Cnpj, 1, 35).Sucesso);
            return sat;
        }

        /// <summary>Venda de nNF: a NF-e de exemplo com dois itens de 10,50 (total 21,00).</summary>
        private static string Venda(int nNF)
        {
            // Replacing the quantity also inserts a unit price after it, so the single item
            // becomes 2 x 10.50 = 21.00, the total the tests assert.
            return EmpresaExemplo.NFe(nNF).Replace("<qCom>1.0000</qCom>", "<qCom>2.0000</qCom><vUnCom>10.50</vUnCom>");
        }

        /// <summary>
        /// Builds the smallest event document the cancellation path reads. chNFe carries the sample
        /// key for number 1 whatever sale is cancelled, and chCFe carries the CF-e key being
        /// cancelled.
        /// </summary>
        private static string Cancelamento(string chCFe)
        {
            return "<envEvento><evento><chNFe>NFe" + EmpresaExemplo.Chave(1) + "</chNFe><chCFe>" + chCFe + "</chCFe></evento></envEvento>";
        }

        /// <summary>Como Servicos.Processa: o arquivo em Enviados\Processamento, XMLNFeDados e Sat(); devolve o retorno em Retorno\{data}.</summary>
        private static XmlDocument Processa(string nome, string xml)
        {
            string arquivo = Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, nome);
            File.WriteAllText(arquivo, xml);
            // A new OperacoesSAT is used per file, so anything a test set up must already be in
            // the static configuration or on disk.
            new OperacoesSAT { XMLNFeDados = arquivo }.Sat();
            // The input must be gone after Sat(). Checking this before loading the return tells a
            // file left unprocessed apart from a missing return.
            Assert.False(File.Exists(arquivo));
            XmlDocument retorno = new XmlDocument();
            // The return name swaps -SAT- for -SAT-RET, inside a folder named after today's date.
            // For example, 101-SAT-ENV.XML becomes 101-SAT-RETENV.XML and 102-SAT-EVENT.XML
            // becomes 102-SAT-RETEVENT.XML.
            retorno.Load(Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"), nome.Replace("-SAT-", "-SAT-RET")));
            return retorno;
        }

        private static string Campo(XmlDocument retorno, string nome)
        {
            // Takes the first element with that tag anywhere in the document. If there is none,
            // the indexer yields null and the test ends with a NullReferenceException rather than
            // an assertion message.
            return retorno.GetElementsByTagName(nome)[0].InnerText;
        }

        [Fact]
        public void Venda_OCFeDoSatNoRetornoENaDistribuicao()
        {
            NovoSat("DIMEP");
            // Turns on the distribution file that is checked at the end of the test.
            ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 = "SIM";

            XmlDocument retorno = Processa("101-SAT-ENV.XML", Venda(101));

            Assert.Equal("06000", Campo(retorno, "codigoRetorno"));
            Assert.Equal("21.00", Campo(retorno, "valorTotalCFe"));
            string chave = Campo(retorno, "chaveConsulta");
            // The key begins with CFe, then the 35 passed to AtivarSAT, the current year and
            // month, the emitter CNPJ of the sample NF-e, and 59.
            Assert.StartsWith("CFe35" + DateTime.Today.ToString("yyMM") + "11222333000181" + "59", chave);
            XmlElement cfe = (XmlElement)retorno.GetElementsByTagName("arquivoCFeBase")[0];
            // arquivoCFeBase carries the CF-e itself, and its infCFe Id must equal the key
            // reported in the return.
            Assert.Equal(chave, cfe["CFe"]["infCFe"].GetAttribute("Id"));
            Assert.Equal("000001", cfe.GetElementsByTagName("nCFe")[0].InnerText);
            Assert.Equal("Produto", cfe.GetElementsByTagName("xProd")[0].InnerText);
            Assert.Equal("21.00", cfe.GetElementsByTagName("vCFe")[0].InnerText);
            // The distribution file takes the input name without its extension plus
            // -ProcDocto.xml, and it is written to the authorized folder.
            string distribuicao = File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "101-SAT-ENV-ProcDocto.xml"));
            Assert.Contains(chave, distribuicao);
        }

        /// <summary>
        /// Venda paga em dinheiro e no cartão (com o CNPJ da credenciadora, procurado em Sat\OperadorasCartoes.xml a partir da pasta atual,
        /// a do programa como o início a deixa): sem a credenciadora no arquivo vai o código 001, com ela o seu código.
        /// </summary>
        [Theory]
        [InlineData(null, "001")]
        [InlineData("<OperadorasCartoes><CNPJ>01027058000191</CNPJ><Empresa>Credenciadora</Empresa><Codigo>004</Codigo></OperadorasCartoes>", "004")]
        public void VendaComCartao_OsDoisPagamentosNoCFe(string operadora, string cAdmC)
        {
            NovoSat("DIMEP");
            // 10.00 in cash and 11.00 by card add up to the 21.00 of Venda. The card carries the
            // acquirer CNPJ that is looked up in the operators file.
            string pagamentos = "<pag><tpag>1</tpag><vpag>10.00</vpag></pag>" +
                                "<pag><tpag>3</tpag><vpag>11.00</vpag><card><CNPJ>01027058000191</CNPJ><tBand>01</tBand></card></pag>";
            string pastaAtual = Environment.CurrentDirectory;
            // The operators file is looked up relative to the current directory. The test pins it
            // to the program's base folder and restores the previous value in finally, even when
            // Processa throws.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            XmlDocument retorno;
            try
            {
                if (operadora != null)
                {
                    // With an operator entry, the file is written under AppDir, which becomes the
                    // current directory for the run. With null, nothing is written and the
                    // expected code is 001.
                    Environment.CurrentDirectory = ConfiguracaoEmpresa.AppDir;
                    Directory.CreateDirectory("Sat");
                    File.WriteAllText(Path.Combine("Sat", "OperadorasCartoes.xml"), "<Operadoras>" + operadora + "</Operadoras>");
                }
                // The payments are inserted just before </infNFe>, so they become the last
                // children of infNFe.
                retorno = Processa("106-SAT-ENV.XML", Venda(106).Replace("</infNFe>", pagamentos + "</infNFe>"));
            }
            finally
            {
                Environment.CurrentDirectory = pastaAtual;
            }

            Assert.Equal("06000", Campo(retorno, "codigoRetorno"));
            XmlNodeList mp = ((XmlElement)retorno.GetElementsByTagName("arquivoCFeBase")[0]).GetElementsByTagName("MP");
            Assert.Equal(2, mp.Count);
            // Payment types come out zero-padded to two digits and in input order: tpag 1 gives
            // cMP 01 and tpag 3 gives 03.
            Assert.Equal("01", mp[0]["cMP"].InnerText);
            Assert.Equal("10.00", mp[0]["vMP"].InnerText);
            Assert.Equal("03", mp[1]["cMP"].InnerText);
            Assert.Equal("11.00", mp[1]["vMP"].InnerText);
            Assert.Equal(cAdmC, mp[1]["cAdmC"].InnerText);
        }

        /// <summary>Quantidade com três casas (vai com quatro): nenhum desconto de arredondamento, o total é o do equipamento (1,255 x 2,00).</summary>
        [Fact]
        public void VendaComQuantidadeDeTresCasas_SemDescontoDeArredondamento()
        {
            NovoSat("DIMEP");

            // The quantity has three decimals, and 1.255 x 2.00 = 2.51 exactly. The total must be
            // that equipment value, with no rounding discount added.
            XmlDocument retorno = Processa("108-SAT-ENV.XML", EmpresaExemplo.NFe(108).Replace("<qCom>1.0000</qCom>", "<qCom>1.255</qCom><vUnCom>2.00</vUnCom>"));

            Assert.Equal("06000", Campo(retorno, "codigoRetorno"));
            Assert.Equal("2.51", Campo(retorno, "valorTotalCFe"));
        }

        /// <summary>No ambiente de testes do SAT a venda leva a software house e o caixa de testes (o equipamento ativado com o CNPJ de testes do fabricante).</summary>
        [Fact]
        public void VendaNoAmbienteDeTestes_IdentificacaoDeTestes()
        {
            OperacoesSAT sat = NovoSat("DIMEP", ativa: false);
            // Activation here uses a CNPJ other than the company's, and the SAT test-environment
            // flag is set afterwards. The CNPJ and register number asserted below are not the
            // sample company's values.
            Assert.True(sat.AtivarSAT(ConfiguracaoEmpresa.CodigoAtivacaoSat, "61099008000141", 1, 35).Sucesso);
            ConfiguracaoEmpresa.AmbienteDeTestesSAT = "SIM";

            XmlDocument retorno = Processa("107-SAT-ENV.XML", Venda(107));

            Assert.Equal("06000", Campo(retorno, "codigoRetorno"));
            XmlElement ide = (XmlElement)((XmlElement)retorno.GetElementsByTagName("arquivoCFeBase")[0]).GetElementsByTagName("ide")[0];
            Assert.Equal("16716114000172", ide["CNPJ"].InnerText);
            Assert.Equal("123", ide["numeroCaixa"].InnerText);
        }

        [Fact]
        public void Cancelamento_SoDaUltimaVenda()
        {
            NovoSat("DIMEP");
            string chave = Campo(Processa("102-SAT-ENV.XML", Venda(102)), "chaveConsulta");

            // The first cancellation targets a key built from the first 40 characters of the
            // sale's key plus zeros. It runs before the real cancellation, while sale 102 is still
            // the latest.
            XmlDocument outra = Processa("103-SAT-EVENT.XML", Cancelamento(chave.Substring(0, 40) + "0000"));
            XmlDocument cancelamento = Processa("102-SAT-EVENT.XML", Cancelamento(chave));

            Assert.Equal("07007", Campo(outra, "codigoRetorno"));
            Assert.Equal("1412", Campo(outra, "codigoErro"));
            Assert.Equal("07000", Campo(cancelamento, "codigoRetorno"));
            // The cancellation CF-e points back to the sale through the chCanc attribute and
            // repeats its 21.00 total.
            Assert.Equal(chave, ((XmlElement)cancelamento.GetElementsByTagName("infCFe")[0]).GetAttribute("chCanc"));
            Assert.Equal("21.00", Campo(cancelamento, "valorTotalCFe"));
        }

        [Fact]
        public void VendaDeOutroEmitente_RecusadaComAMensagem()
        {
            NovoSat("DIMEP");

            // Only the emitter CNPJ changes, so this is the one difference from an accepted sale.
            XmlDocument retorno = Processa("104-SAT-ENV.XML", Venda(104).Replace("<emit><CNPJ>11222333000181", "<emit><CNPJ>99888777000166"));

            Assert.Equal("06010", Campo(retorno, "codigoRetorno"));
            Assert.Equal("1203", Campo(retorno, "codigoErro"));
            // The message is saved under the send backup folder, possibly in a subfolder. Its name
            // starts with the sale number followed by -SAT-RETMSG-Msg-Sefaz.
            string mensagem = File.ReadAllText(Directory.GetFiles(ConfiguracaoEmpresa.PastaBackupEnvio, "104-SAT-RETMSG-Msg-Sefaz*", SearchOption.AllDirectories)[0]);
            Assert.Contains("<codMensagem>1203</codMensagem>", mensagem);
            Assert.Contains("Emitente não autorizado para uso do SAT", mensagem);
        }

        /// <summary>
        /// A venda feita pelo SAT cuja resposta se perdeu (o controle ficou): na próxima passagem vem da sessão, sem outro CF-e.
        /// Bematech: o CFeDllClienteDimep responde sempre 11003 (sessão não existe) à consulta da sessão, e a venda é reenviada.
        /// </summary>
        [Fact]
        public void VendaInconclusiva_RecuperadaDaSessao()
        {
            NovoSat("BEMATECH");
            XmlDocument primeira = Processa("105-SAT-ENV.XML", Venda(105));
            // Storing the first return's session number with sale 105 and its NF-e key mimics a
            // response that was lost while the control record stayed. The same file is then
            // processed again.
            new ControleSAT().armazenarSessao(int.Parse(Campo(primeira, "numeroSessao")), "1", 105, "NFe" + EmpresaExemplo.Chave(105));

            XmlDocument recuperada = Processa("105-SAT-ENV.XML", Venda(105));

            Assert.Equal("06000", Campo(recuperada, "codigoRetorno"));
            // The same key as the first pass means no second CF-e was issued, and a session of 0
            // means the stored control was cleared.
            Assert.Equal(Campo(primeira, "chaveConsulta"), Campo(recuperada, "chaveConsulta"));
            Assert.Equal(0, new ControleSAT().obterSessao());
        }

        [Fact]
        public void AtivarSAT_DefineOCodigoDeAtivacao()
        {
            OperacoesSAT sat = NovoSat("DIMEP", ativa: false);

            // These calls run in order against one equipment. A CNPJ differing only in its last
            // digit is refused, the company CNPJ activates, and a repeat reports that the SAT is
            // already active.
            Assert.Equal("SEFAZ não reconhece este SAT (CNPJ inválido).", sat.AtivarSAT("12345678", "11222333000182", 1, 35).Mensagem);
            MensagemSat ativacao = sat.AtivarSAT("12345678", Empresa.Cnpj, 1, 35);
            Assert.True(ativacao.Sucesso);
            Assert.Equal("Ativado corretamente.", ativacao.Mensagem);
            Assert.Equal("SAT já ativado.", sat.AtivarSAT("12345678", Empresa.Cnpj, 1, 35).Mensagem);
            // The first argument must match the current activation code 12345678. With it, the
            // code changes to 11112222, which is given twice.
            Assert.Equal("Código de ativação inválido.", sat.TrocarCodigoDeAtivacao("87654321", 1, "11112222", "11112222").Mensagem);
            Assert.True(sat.TrocarCodigoDeAtivacao("12345678", 1, "11112222", "11112222").Sucesso);
        }

        [Fact]
        public void AssociarAssinatura_ComAAssinaturaDoServicoDoFabricante()
        {
            OperacoesSAT sat = NovoSat("BEMATECH");
            string assinatura;
            // The fake SEFAZ at Monitora.Endereco only has to exist while the signature is
            // fetched. It is disposed before the association.
            using (new Sefaz(Monitora.Endereco))
                assinatura = sat.Assinatura("http://sat.fabricante.example/ServiceSat.asmx");

            MensagemSat associacao = sat.AssociarAssinatura(assinatura);

            Assert.True(associacao.Sucesso);
            Assert.Equal("Assinatura do AC Registrada.", associacao.Mensagem);
            // Dropping the first four characters gives a signature that the SAT rejects as
            // off-format.
            Assert.Equal("Assinatura fora do padrão informado.", sat.AssociarAssinatura(assinatura.Substring(4)).Mensagem);
        }
    }
}
