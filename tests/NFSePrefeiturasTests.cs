/*
 * Runs the monitor's NFS-e jobs for many municipalities: a batch is sent, its return is read, and
 * notes are queried and cancelled. Each test writes XML into the monitor's folders, calls an
 * OperacoesNFe method on the file, and asserts on what gets archived. Tests first set the static
 * company configuration through NaCidade or NaCidadeComChave. They then open a CertificadoNaLoja
 * and a Sefaz at Endereco in using blocks, so both are disposed when the test ends. Rps or
 * Cancelamento builds the XML, EmAssinados writes it, an OperacoesNFe call processes it, and
 * Retorno reads the archived answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using APP.Database.XMLDatabase;
using APP.Framework.XMLLibrary;
using SefazSubstituto;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Os trabalhos de NFS-e como o monitor os roda (Servicos.Processa: XMLNFeDados e a operação de OperacoesNFe), contra o
    /// substituto das prefeituras: o lote de RPS enviado, o retorno lido com as notas arquivadas, a consulta e o cancelamento.
    /// </summary>
    [Collection("Estado global")]
    public class NFSePrefeiturasTests
    {
        /// <summary>
        /// Loopback address handed to every Sefaz instance. All tests share it, and the "Estado
        /// global" collection keeps them from running in parallel with one another.
        /// </summary>
        private const string Endereco = "http://127.0.0.1:18765/";

        /// <summary>Carrega a empresa de exemplo como a janela principal, na cidade e no ambiente dados, com uma tentativa por chamada.</summary>
        private static void NaCidade(string estado, string cidade, string ambiente = "Produção")
        {
            // Loads the sample company first, so that the assignments below override whatever it
            // set.
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.Ambiente = ambiente;
            ConfiguracaoEmpresa.Estado = estado;
            ConfiguracaoEmpresa.Cidade = cidade;
            ConfiguracaoEmpresa.Tentativas = "1";
            // These prefecture credentials are the same for every city. The refusal test clears
            // SenhaPrefeitura after this call to produce its missing-password case.
            ConfiguracaoEmpresa.CodPrefeitura = "123456789";
            ConfiguracaoEmpresa.CodTribMunicipio = "702";
            ConfiguracaoEmpresa.SenhaPrefeitura = "senha";
        }

        /// <summary>O RPS de número dado como o usuário o larga em Envio: uma nota de serviço de dois itens, no leiaute da NF-e.</summary>
        private static string Rps(int numero)
        {
            // Template for one service item: {0} fills both nItem and cProd, {1} is the
            // description, and {2} is used as unit value, product value and ISS base. Every item
            // carries a 5.00 rate and 0.50 ISS.
            string item = "<det nItem=\"{0}\"><prod><cProd>{0}</cProd><xProd>{1}</xProd><uTrib>UN</uTrib><qTrib>1.0000</qTrib><vUnTrib>{2}</vUnTrib><vProd>{2}</vProd></prod>" +
                          "<imposto><ISSQN><vBC>{2}</vBC><vAliq>5.00</vAliq><vISSQN>0.50</vISSQN><cMunFG>3106200</cMunFG><cListServ>01.07</cListServ></ISSQN></imposto></det>";
            // The Id is "NFe" plus EmpresaExemplo.Chave(numero), and the tests match that same key
            // in the chNfe of each return. The two items, 6.00 and 4.00, add up to the 10.00
            // declared in vServ and vNF. dhSaiEnt uses today's date with a fixed time and offset.
            return "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe versao=\"3.10\" Id=\"NFe" + EmpresaExemplo.Chave(numero) + "\"><ide>" +
                   "<natOp>PRESTACAO DE SERVICO</natOp><mod>55</mod><serie>1</serie><nNF>" + numero + "</nNF>" +
                   "<dhSaiEnt>" + DateTime.Today.ToString("yyyy-MM-dd") + "T10:00:00-03:00</dhSaiEnt><cMunFG>3106200</cMunFG></ide>" +
                   "<emit><CNPJ>11222333000181</CNPJ><xNome>Empresa Exemplo Ltda</xNome><xFant>Exemplo</xFant><IM>4567</IM></emit>" +
                   "<dest><CNPJ>99888777000166</CNPJ><xNome>Cliente Exemplo</xNome><enderDest><xLgr>Rua A</xLgr><nro>10</nro><xBairro>Centro</xBairro>" +
                   "<cMun>3550308</cMun><xMun>Sao Paulo</xMun><UF>SP</UF><CEP>01001000</CEP></enderDest></dest>" +
                   string.Format(item, 1, "Consultoria", "6.00") + string.Format(item, 2, "Suporte", "4.00") +
                   "<total><ICMSTot><vNF>10.00</vNF></ICMSTot><ISSQNtot><vServ>10.00</vServ><vBC>10.00</vBC><vISS>0.50</vISS></ISSQNtot></total></infNFe></NFe>";
        }

        /// <summary>O arquivo em Assinados, onde o monitor procura o que manda (AssinaXml leva para lá o que chega em Envio, sem assinar).</summary>
        private static string EmAssinados(string nome, string conteudo)
        {
            // File.WriteAllText replaces any file of the same name, so a test can drop the same
            // RPS twice under one name to trigger a duplicate.
            string arquivo = Path.Combine(ConfiguracaoEmpresa.PastaAssinados, nome);
            File.WriteAllText(arquivo, conteudo);
            return arquivo;
        }

        /// <summary>O arquivo de nome dado guardado na pasta de hoje de Retorno.</summary>
        private static string Retorno(string nome)
        {
            // The subfolder name comes from DateTime.Now in yyyy-MM-dd form. If the monitor
            // archived nothing under that name, the read throws and the test fails.
            return File.ReadAllText(Path.Combine(ConfiguracaoEmpresa.PastaRetorno, DateTime.Now.ToString("yyyy-MM-dd"), nome));
        }

        /// <summary>
        /// Envia o lote do RPS (EnvioNFSe, do arquivo em Assinados), lê o retorno que ficou em Enviados\Processamento
        /// (LeRetornoNFSe) e devolve o retorno arquivado em Retorno.
        /// </summary>
        private static string EnviaELeRetorno(int numero, string rps = null)
        {
            // The return name follows from the number: for 321, the batch is "321_ENV_NFSE.XML"
            // and the expected return is "321_RETENV_NFSE.XML".
            string nome = numero + "_ENV_NFSE.XML";
            // When rps is null, the standard Rps(numero) body is sent. Callers that need a changed
            // body pass their own.
            new OperacoesNFe { XMLNFeDados = EmAssinados(nome, rps ?? Rps(numero)) }.EnvioNFSe();
            // After EnvioNFSe the batch is expected to sit under the same name in the Enviados
            // processing folder. The assert stops the test here if it was moved elsewhere, for
            // example to the error folder.
            string processamento = Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, nome);
            Assert.True(File.Exists(processamento), "o lote não ficou em processamento");
            // LeRetornoNFSe is given the processing copy, not the original in Assinados.
            new OperacoesNFe { XMLNFeDados = processamento }.LeRetornoNFSe();
            return Retorno(numero + "_RETENV_NFSE.XML");
        }

        /// <summary>O pedido de cancelamento da NFS-e de número dado, do RPS dado, como o usuário o larga em Envio.</summary>
        private static string Cancelamento(int rps, string nfse)
        {
            // The Id is "ID" plus the same key as the RPS. xNfseProtoc is left as an empty element
            // because CancelaComCodigo replaces that exact text with a verification code.
            return "<cancNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infCanc Id=\"ID" + EmpresaExemplo.Chave(rps) + "\"><xJust>Erro na digitacao do tomador</xJust>" +
                   "<xNfseNumero>" + nfse + "</xNfseNumero><xNfseProtoc></xNfseProtoc><xNfseRps>" + rps + "</xNfseRps><xNfseRpsSerie>1</xNfseRpsSerie>" +
                   "<Cnpj>11222333000181</Cnpj><cMun>3106200</cMun><xIM>4567</xIM></infCanc></cancNFe>";
        }

        /// <summary>Cancela (EnvioNFSe do arquivo -NFSE-CAN em Assinados) a nota do retorno dado e devolve o retorno do cancelamento arquivado.</summary>
        private static string Cancela(int rps, string retornoDoLote)
        {
            // Takes the digits of the first nfse element in the batch return; a note issued as 1
            // yields "1".
            string nfse = Regex.Match(retornoDoLote, "<nfse>(\\d+)</nfse>").Groups[1].Value;
            new OperacoesNFe { XMLNFeDados = EmAssinados(rps + "-NFSE-CAN.XML", Cancelamento(rps, nfse)) }.EnvioNFSe();
            // A cancellation that was accepted leaves its request in the authorized-processed
            // folder. The refusal tests look for it in PastaErroEnvio instead.
            Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, rps + "-NFSE-CAN.XML")), "o pedido não foi atendido");
            return Retorno(rps + "-RETNFSE-CAN.XML");
        }

        /// <summary>
        /// One run per city; when InlineData omits the third value, the parameter default
        /// "Produção" is used.
        /// </summary>
        [Theory]
        [InlineData("MG", "BELO HORIZONTE")]
        [InlineData("MG", "PASSOS")]
        [InlineData("MG", "UBERABA")]
        [InlineData("PR", "APUCARANA")]
        [InlineData("RJ", "ANGRA DOS REIS")]
        [InlineData("PE", "RECIFE")]
        [InlineData("PR", "CASCAVEL")]
        [InlineData("PR", "SAO JOSE DOS PINHAIS")]
        [InlineData("PR", "FOZ DO IGUACU")]
        [InlineData("MG", "CONTAGEM")]
        [InlineData("ES", "VITORIA")]
        [InlineData("SP", "SAO JOSE DO RIO PRETO")]
        [InlineData("SP", "ITANHAEM")]
        [InlineData("SP", "ARACATUBA")]
        [InlineData("MG", "ALFENAS")]
        [InlineData("MG", "MONTES CLAROS")]
        [InlineData("MT", "PRIMAVERA DO LESTE")]
        [InlineData("MS", "TRES LAGOAS")]
        [InlineData("SP", "AGUAS DE SAO PEDRO")]
        [InlineData("SP", "GUARARAPES")]
        [InlineData("SP", "ASSIS")]
        [InlineData("SP", "VALENTIM GENTIL")]
        [InlineData("MS", "AQUIDAUANA", "Homologação")]
        [InlineData("ES", "ARACRUZ", "Homologação")]
        [InlineData("SP", "BAURU", "Homologação")]
        [InlineData("SP", "BARRETOS")]
        [InlineData("PR", "LONDRINA", "Homologação")]
        [InlineData("SP", "BIRIGUI")]
        [InlineData("SP", "MATAO", "Homologação")]
        [InlineData("SP", "OURINHOS", "Homologação")]
        [InlineData("SP", "CAMPINAS", "Homologação")]
        [InlineData("MA", "SAO LUIS", "Homologação")]
        [InlineData("MG", "CONSELHEIRO LAFAIETE", "Homologação")]
        [InlineData("GO", "JATAI", "Homologação")]
        [InlineData("MG", "PARACATU", "Homologação")]
        [InlineData("SP", "PRESIDENTE PRUDENTE", "Homologação")]
        [InlineData("XX", "VARITUS", "Homologação")]
        public void LoteEnviadoERetornoLido_NotaArquivadaEmRetorno(string estado, string cidade, string ambiente = "Produção")
        {
            NaCidade(estado, cidade, ambiente);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // RPS 321 goes through the full send-and-read cycle, and the archived return comes
                // back as a string.
                string retorno = EnviaELeRetorno(321);

                // The optional group accepts either an empty autorizacao or exactly eight
                // uppercase hex characters. The note number must be 1.
                Assert.Matches("<chNfe>" + EmpresaExemplo.Chave(321) + "</chNfe><Conteudo><nfse>1</nfse><autorizacao>([0-9A-F]{8})?</autorizacao></Conteudo>", retorno);
                // The original batch must end up in the authorized-processed folder, not in the
                // error folder.
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "321_ENV_NFSE.XML")));
            }
        }

        /// <summary>
        /// Same cities as the batch test, minus several, each issuing a note and then cancelling
        /// it.
        /// </summary>
        [Theory]
        [InlineData("MG", "BELO HORIZONTE")]
        [InlineData("MG", "PASSOS")]
        [InlineData("MG", "UBERABA")]
        [InlineData("PR", "APUCARANA")]
        [InlineData("RJ", "ANGRA DOS REIS")]
        [InlineData("PE", "RECIFE")]
        [InlineData("PR", "CASCAVEL")]
        [InlineData("PR", "SAO JOSE DOS PINHAIS")]
        [InlineData("PR", "FOZ DO IGUACU")]
        [InlineData("MG", "CONTAGEM")]
        [InlineData("ES", "VITORIA")]
        [InlineData("SP", "SAO JOSE DO RIO PRETO")]
        [InlineData("SP", "ITANHAEM")]
        [InlineData("SP", "ARACATUBA")]
        [InlineData("MG", "ALFENAS")]
        [InlineData("MG", "MONTES CLAROS")]
        [InlineData("MT", "PRIMAVERA DO LESTE")]
        [InlineData("MS", "TRES LAGOAS")]
        [InlineData("SP", "AGUAS DE SAO PEDRO")]
        [InlineData("SP", "GUARARAPES")]
        [InlineData("SP", "ASSIS")]
        [InlineData("SP", "VALENTIM GENTIL")]
        [InlineData("MS", "AQUIDAUANA", "Homologação")]
        [InlineData("ES", "ARACRUZ", "Homologação")]
        [InlineData("SP", "BAURU", "Homologação")]
        [InlineData("SP", "BARRETOS")]
        [InlineData("PR", "LONDRINA", "Homologação")]
        [InlineData("SP", "BIRIGUI")]
        [InlineData("SP", "MATAO", "Homologação")]
        [InlineData("SP", "OURINHOS", "Homologação")]
        public void CancelaNFSe_ConfirmacaoArquivadaEmRetorno(string estado, string cidade, string ambiente = "Produção")
        {
            NaCidade(estado, cidade, ambiente);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Issues RPS 322 and cancels the note number read from its return, so the
                // cancellation depends on the batch being accepted first.
                string cancelamento = Cancela(322, EnviaELeRetorno(322));

                // The alternation accepts either a DataCanc with an autorizacao of any text, or a
                // bare 100 as the whole Conteudo.
                Assert.Matches("<RetCancNfse><chNfe>" + EmpresaExemplo.Chave(322) + "</chNfe><Conteudo>(<DataCanc>[-0-9T:]+</DataCanc><autorizacao>[^<]*</autorizacao>|100)</Conteudo>", cancelamento);
            }
        }

        [Fact]
        public void BeloHorizonte_RpsJaAceito_RecusadoELoteViraConsultaQueArquivaANotaJaEmitida()
        {
            NaCidade("MG", "BELO HORIZONTE");
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // The greedy .* spans from the first Conteudo opening tag to the last closing tag
                // of the first return, keeping the note's data for comparison later.
                string nota = Regex.Match(EnviaELeRetorno(323), "<Conteudo>.*</Conteudo>").Value;
                string nome = "323_ENV_NFSE.XML";
                // The same RPS is resent under the same name, so the service sees a duplicate.
                new OperacoesNFe { XMLNFeDados = EmAssinados(nome, Rps(323)) }.EnvioNFSe();
                new OperacoesNFe { XMLNFeDados = Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, nome) }.LeRetornoNFSe();

                // Here the refused batch is expected to become a query file in PastaEnvio, not in
                // Assinados. That is why AssinaXml must run before the query can be sent from
                // Assinados.
                string consulta = Path.Combine(ConfiguracaoEmpresa.PastaEnvio, "323-NFSE-CONS.XML");
                Assert.True(File.Exists(consulta), "o lote recusado não virou consulta");
                new OperacoesNFe { XMLNFeDados = consulta }.AssinaXml();
                new OperacoesNFe { XMLNFeDados = Path.Combine(ConfiguracaoEmpresa.PastaAssinados, "323-NFSE-CONS.XML") }.EnvioNFSe();
                // The query return must carry the same Conteudo that the first accepted batch
                // produced.
                Assert.Contains(nota, Retorno("323-RETCONS-NFSE.XML"));
            }
        }

        [Theory]
        [InlineData("MG", "BELO HORIZONTE")]
        [InlineData("MS", "AQUIDAUANA", "Homologação")]
        public void ConsultaDeRpsNuncaEnviado_ErroDaPrefeituraEmRetornoEArquivoEmErro(string estado, string cidade, string ambiente = "Produção")
        {
            NaCidade(estado, cidade, ambiente);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // The file is named as a query for RPS 324, which was never sent, and its body is
                // a plain RPS.
                new OperacoesNFe { XMLNFeDados = EmAssinados("324-NFSE-CONS.XML", Rps(324)) }.EnvioNFSe();

                Assert.Contains("<Erro>E4</Erro><DescErro>Esse RPS não foi enviado para a nossa base de dados</DescErro></Erros>", Retorno("324-RETCONS-NFSE.XML"));
                // A refused query is moved to PastaErroEnvio under its own name.
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "324-NFSE-CONS.XML")));
            }
        }

        /// <summary>
        /// Each city answers a cancellation of the never-issued note 99 with its own refusal text,
        /// passed in as recusa.
        /// </summary>
        [Theory]
        [InlineData("SP", "AGUAS DE SAO PEDRO", "Produção", "<Erro>999</Erro><DescErro>Número da NFS-e inexistente")]
        [InlineData("ES", "ARACRUZ", "Homologação", "<DescErro>00125 - Nota fiscal 99 nao encontrada")]
        [InlineData("SP", "BAURU", "Homologação", "<Erro>999</Erro><DescErro>Nota fiscal 99 não encontrada")]
        public void CancelamentoDeNotaNuncaEmitida_RecusaDaPrefeituraEmRetornoEArquivoEmErro(string estado, string cidade, string ambiente, string recusa)
        {
            NaCidade(estado, cidade, ambiente);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Note 99 is passed straight in, without any prior batch.
                new OperacoesNFe { XMLNFeDados = EmAssinados("325-NFSE-CAN.XML", Cancelamento(325, "99")) }.EnvioNFSe();

                Assert.Contains(recusa, Retorno("325-RETNFSE-CAN.XML"));
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "325-NFSE-CAN.XML")));
            }
        }

        // ---------- DSF, STM, Memory, EL, Governa, ISSWeb, e-ISS, Governo Digital, SimplISS, FGMAISS, e-Transparência, Varitus

        /// <summary>
        /// Na cidade dada com a chave de acesso dada (a do Governa, a de autenticação do e-ISS, o CNPJ da prefeitura no FGMAISS),
        /// o regime da empresa como o seu cadastro o guarda ("código - descrição") e o arquivo AIDF com o código de cada RPS,
        /// que o lote do Governa leva.
        /// </summary>
        private static void NaCidadeComChave(string estado, string cidade, string chave)
        {
            // Always uses Homologação, whatever the city.
            NaCidade(estado, cidade, "Homologação");
            ConfiguracaoEmpresa.CodChaveAcesso = chave;
            // The regime is stored in the "code - description" form the company record uses.
            Empresa.RegimeEspTrib = "1 - Microempresa municipal";
            ConfiguracaoEmpresa.CaminhoArqAIDF = Path.Combine(ConfiguracaoEmpresa.AppDir, "AIDF.TXT");
            // Range(330, 20) covers RPS 330 through 349, one line each. For 330 the line is
            // "AIDF1000001" + "0000000330" + "V330", with the number zero-padded to ten digits.
            File.WriteAllLines(ConfiguracaoEmpresa.CaminhoArqAIDF, Enumerable.Range(330, 20).Select(n => "AIDF1000001" + n.ToString("D10") + "V" + n));
        }

        /// <summary>Cancela a nota do retorno dado levando em xNfseProtoc o código de verificação (o do retorno, se não for dado), como pedem os provedores que o conferem.</summary>
        private static string CancelaComCodigo(int rps, string retornoDoLote, string codigo = null)
        {
            // Same note-number extraction as Cancela.
            string nfse = Regex.Match(retornoDoLote, "<nfse>(\\d+)</nfse>").Groups[1].Value;
            // Without an explicit code, the first autorizacao in the return is used, possibly an
            // empty one. The refusal test passes "00000000" to force a mismatch.
            codigo = codigo ?? Regex.Match(retornoDoLote, "<autorizacao>([^<]*)</autorizacao>").Groups[1].Value;
            // Replace finds the empty xNfseProtoc element that Cancelamento always writes, and
            // fills it with the code.
            string pedido = Cancelamento(rps, nfse).Replace("<xNfseProtoc></xNfseProtoc>", "<xNfseProtoc>" + codigo + "</xNfseProtoc>");
            // Unlike Cancela, this asserts nothing about where the request ends up, so callers
            // check the success or error folder themselves.
            new OperacoesNFe { XMLNFeDados = EmAssinados(rps + "-NFSE-CAN.XML", pedido) }.EnvioNFSe();
            return Retorno(rps + "-RETNFSE-CAN.XML");
        }

        /// <summary>
        /// The fourth argument is a regex fragment for the autorizacao each city returns. In the
        /// SAO PEDRO row the pipe is escaped so it matches literally.
        /// </summary>
        [Theory]
        [InlineData("ES", "DOMINGOS MARTINS", "", "<autorizacao>\\d+</autorizacao>")] // EL: o Id do RPS
        [InlineData("MG", "GUANHAES", "", "<autorizacao>\\d+</autorizacao>")]
        [InlineData("MG", "ITUIUTABA", "chave-de-acesso", "<autorizacao>[0-9A-F]{8}</autorizacao>")]
        [InlineData("SP", "OSASCO", "chave-de-autenticacao", "<autorizacao>[0-9A-F]{8}</autorizacao>")]
        [InlineData("SP", "SAO PEDRO", "45738799000101", "<autorizacao>[0-9A-F]{8}\\|00000330</autorizacao>")] // autenticação|controle
        [InlineData("MG", "VARGINHA", "contribuinte", "<autorizacao>\\d+</autorizacao>")] // e-Transparência: o protocolo
        [InlineData("SP", "TAUBATE", "contribuinte", "<autorizacao>\\d+</autorizacao>")]
        public void LoteEnviadoERetornoLido_NotaEIdentificacaoDoProvedorArquivadas(string estado, string cidade, string chave, string autorizacao)
        {
            NaCidadeComChave(estado, cidade, chave);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // The key and note number are fixed, and only the autorizacao part varies by row.
                Assert.Matches("<chNfe>" + EmpresaExemplo.Chave(330) + "</chNfe><Conteudo><nfse>1</nfse>" + autorizacao + "</Conteudo>", EnviaELeRetorno(330));
                // An accepted batch ends up in the authorized-processed folder.
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "330_ENV_NFSE.XML")));
            }
        }

        /// <summary>
        /// Expected autorizacao in the cancellation return: eight hex characters for some cities
        /// and an empty element for others.
        /// </summary>
        [Theory]
        [InlineData("SP", "CAMPINAS", "", "<autorizacao>[0-9A-F]{8}</autorizacao>")]
        [InlineData("MA", "SAO LUIS", "", "<autorizacao>[0-9A-F]{8}</autorizacao>")]
        [InlineData("ES", "DOMINGOS MARTINS", "", "<autorizacao></autorizacao>")]
        [InlineData("MG", "GUANHAES", "", "<autorizacao></autorizacao>")]
        [InlineData("MG", "ITUIUTABA", "chave-de-acesso", "<autorizacao>[0-9A-F]{8}</autorizacao>")]
        [InlineData("GO", "JATAI", "", "<autorizacao></autorizacao>")]
        [InlineData("SP", "OSASCO", "chave-de-autenticacao", "<autorizacao></autorizacao>")]
        [InlineData("MG", "PARACATU", "", "<autorizacao></autorizacao>")]
        [InlineData("SP", "PRESIDENTE PRUDENTE", "", "<autorizacao></autorizacao>")]
        [InlineData("SP", "SAO PEDRO", "45738799000101", "<autorizacao></autorizacao>")]
        [InlineData("MG", "VARGINHA", "contribuinte", "<autorizacao></autorizacao>")]
        [InlineData("SP", "TAUBATE", "contribuinte", "<autorizacao></autorizacao>")]
        [InlineData("XX", "VARITUS", "", "<autorizacao></autorizacao>")]
        public void CancelaNFSeComCodigoDeVerificacao_ConfirmacaoArquivadaEmRetorno(string estado, string cidade, string chave, string autorizacao)
        {
            NaCidadeComChave(estado, cidade, chave);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Issues RPS 331 and cancels its note, sending the verification code read from the
                // batch return.
                string cancelamento = CancelaComCodigo(331, EnviaELeRetorno(331));

                // Unlike the plain cancellation test, this pattern requires a DataCanc and does
                // not accept the bare 100 form.
                Assert.Matches("<RetCancNfse><chNfe>" + EmpresaExemplo.Chave(331) + "</chNfe><Conteudo><DataCanc>[-0-9T:]+</DataCanc>" + autorizacao + "</Conteudo>", cancelamento);
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados, "331-NFSE-CAN.XML")));
            }
        }

        [Fact]
        public void RpsSemNomeFantasiaNemDataDeSaida_NotaArquivadaEmRetorno()
        {
            // String.Replace renames every occurrence, so both the opening and the closing
            // dhSaiEnt tags become dhEmi, and xFant is dropped entirely.
            NaCidade("MG", "BELO HORIZONTE");
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
                Assert.Contains("<nfse>1</nfse>", EnviaELeRetorno(336, Rps(336).Replace("<xFant>Exemplo</xFant>", "").Replace("dhSaiEnt", "dhEmi")));
        }

        [Fact]
        public void Matao_RpsJaEmitido_RecusaDoNfdEmRetornoEArquivoEmErro()
        {
            NaCidade("SP", "MATAO", "Homologação");
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // The first send of RPS 326 is accepted and issues note 1.
                EnviaELeRetorno(326);
                // The resend under the same name is refused. The assertion expects
                // 326_RETENV_NFSE.XML to now hold the refusal.
                new OperacoesNFe { XMLNFeDados = EmAssinados("326_ENV_NFSE.XML", Rps(326)) }.EnvioNFSe();

                Assert.Contains("<Erro>999</Erro><DescErro>Erro: a nota fiscal 1 já foi emitida para o RPS 326", Retorno("326_RETENV_NFSE.XML"));
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, "326_ENV_NFSE.XML")));
            }
        }

        /// <summary>
        /// Cities where a duplicate RPS is turned into a query for the note already issued.
        /// </summary>
        [Theory]
        [InlineData("MG", "CONSELHEIRO LAFAIETE", "")]
        [InlineData("GO", "JATAI", "")]
        [InlineData("MG", "PARACATU", "")]
        [InlineData("SP", "SAO PEDRO", "45738799000101")]
        [InlineData("XX", "VARITUS", "")] // recusado com uma falha SOAP
        public void RpsJaInformado_EnvioRecusadoEArquivoViraConsultaDaNotaJaEmitida(string estado, string cidade, string chave)
        {
            NaCidadeComChave(estado, cidade, chave);
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Keeps the Conteudo of the first, accepted send of RPS 333.
                string nota = Regex.Match(EnviaELeRetorno(333), "<Conteudo>.*</Conteudo>").Value;
                new OperacoesNFe { XMLNFeDados = EmAssinados("333_ENV_NFSE.XML", Rps(333)) }.EnvioNFSe();

                // Unlike Belo Horizonte, the query appears directly in Assinados, so it is sent
                // without an AssinaXml step.
                string consulta = Path.Combine(ConfiguracaoEmpresa.PastaAssinados, "333-NFSE-CONS.XML");
                Assert.True(File.Exists(consulta), "o lote recusado não virou consulta");
                new OperacoesNFe { XMLNFeDados = consulta }.EnvioNFSe();
                // The query return must repeat the note that the first send issued.
                Assert.Contains(nota, Retorno("333-RETCONS-NFSE.XML"));
            }
        }

        [Theory]
        [InlineData("SP", "CAMPINAS", "", 1, "<Erro>1302</Erro><DescErro>Código de verificação não confere com o da NFS-e 1</DescErro>")]
        [InlineData("MA", "SAO LUIS", "", 1, "<Erro>1302</Erro><DescErro>Código de verificação não confere com o da NFS-e 1</DescErro>")]
        [InlineData("ES", "DOMINGOS MARTINS", "", 0, "<Erro>EL02 </Erro><DescErro> Hash identificador inválido ou sessão encerrada: autentique o contribuinte</DescErro>")]
        [InlineData("MG", "ITUIUTABA", "chave-de-acesso", 2, "<Erro>I</Erro><DescErro>RPS 334 já informado: gerou a nota 1</DescErro>")]
        [InlineData("SP", "OSASCO", "", 0, "<Erros>200|<Erro>999</Erro><DescErro>Chave de autenticação não informada ou inválida</DescErro></Erros>")] // sem chave
        [InlineData("SP", "PRESIDENTE PRUDENTE", "", 0, "<Erro>E157</Erro><DescErro>Usuário ou senha do contribuinte não informados (ddDuasStrings)</DescErro>")]
        [InlineData("MG", "VARGINHA", "", 0, "<Erro>L01</Erro><DescErro>Login inválido: código do usuário e do contribuinte são obrigatórios- Ln:0</DescErro>")]
        public void Recusa_ErroDoProvedorEmRetornoEArquivoEmErro(string estado, string cidade, string chave, int caso, string erro)
        {
            // caso 0: sem a senha da prefeitura; 1: cancelamento com código de verificação errado; 2: o mesmo RPS enviado de novo
            NaCidadeComChave(estado, cidade, chave);
            // Clears the password that NaCidadeComChave set, so the provider refuses for missing
            // credentials.
            if (caso == 0)
                ConfiguracaoEmpresa.SenhaPrefeitura = "";
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Case 1 works on the cancellation file and its return; cases 0 and 2 work on the
                // batch file and its return.
                string arquivo = caso == 1 ? "334-NFSE-CAN.XML" : "334_ENV_NFSE.XML", retorno = caso == 1 ? "334-RETNFSE-CAN.XML" : "334_RETENV_NFSE.XML";
                // Case 1 first issues note 334, then cancels it with a code that will not match.
                if (caso == 1)
                    CancelaComCodigo(334, EnviaELeRetorno(334), "00000000");
                else
                {
                    // In case 2 the first send is accepted, and the send below is the refused
                    // duplicate. In case 0 the send below is the only one, and it is refused.
                    if (caso == 2)
                        EnviaELeRetorno(334);
                    new OperacoesNFe { XMLNFeDados = EmAssinados(arquivo, Rps(334)) }.EnvioNFSe();
                }

                Assert.Contains(erro, Retorno(retorno));
                // Whichever file was refused is moved to PastaErroEnvio.
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaErroEnvio, arquivo)));
            }
        }

        [Fact]
        public void Varginha_ConsultaDoProtocoloAceito_ArquivoEReciboEmProcessamento()
        {
            NaCidadeComChave("MG", "VARGINHA", "contribuinte");
            using (new CertificadoNaLoja())
            using (new Sefaz(Endereco))
            {
                // Reads the numeric protocol that this provider returns in autorizacao for RPS
                // 335.
                string protocolo = Regex.Match(EnviaELeRetorno(335), "<autorizacao>(\\d+)</autorizacao>").Groups[1].Value;
                // The protocol query is built inline, pairing the RPS key with the protocol just
                // read.
                string consulta = "<ConsultaProtocolo><LoteRPS><chNFe>" + EmpresaExemplo.Chave(335) + "</chNFe><Protocolo>" + protocolo + "</Protocolo></LoteRPS></ConsultaProtocolo>";
                // Uses ConsultarProtocoloNFSe rather than EnvioNFSe.
                new OperacoesNFe { XMLNFeDados = EmAssinados("335-CONS-PROT.XML", consulta) }.ConsultarProtocoloNFSe();

                // An accepted protocol query leaves the request in the processing folder.
                Assert.True(File.Exists(Path.Combine(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "335-CONS-PROT.XML")));
                // Assert.Contains on a sequence checks for equality, so one return file in
                // processing must read exactly "103|" plus the protocol once trimmed.
                Assert.Contains("103|" + protocolo, Directory.GetFiles(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*_RETENV_NFSE.XML").Select(f => File.ReadAllText(f).Trim()));
            }
        }
    }
}
