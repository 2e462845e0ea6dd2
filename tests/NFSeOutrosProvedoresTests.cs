/*
 * Exercises the message builders (MontaXML… and XML… classes) and reply parsers (RetornoXML… and
 * TrataRetorno… classes) of several NFS-e layouts, all against one fixed sample document. The
 * tests assert the values that land in the generated XML or objects and the status strings the
 * parsers return. Each test builds a fresh document through Documento(), then serializes or parses
 * the result and reads elements by tag name through Texto. The constructor and some tests write
 * static ConfiguracaoEmpresa and Empresa settings, which is why the class belongs to a named xUnit
 * collection whose tests never run in parallel with one another. The last test drives the
 * multipart upload connector against a local HttpListener.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.XMLLibrary;
using Xunit;
using Bauru = APP.Framework.WSProducaoNFSe.SP_P_Bauru;
using SimplISS = APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Montagem e leitura das mensagens dos provedores SimplISS, DSF, e-Receita, Varitus,
    /// Memory, SigISS, Governa e o conector POST do IPM, chamados como as classes das cidades os chamam.
    /// </summary>
    [Collection("Estado global")]
    public class NFSeOutrosProvedoresTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this setup runs before each one.
        /// </summary>
        public NFSeOutrosProvedoresTests()
        {
            // Carrega is called first so that the three settings assigned after it take the place
            // of any values it loads. Later tests read them: CodPrefeitura ends up as the ccm and
            // CodTribMunicipio as the numeric servico in the SigIss002 RPS, and CodPrefeitura is
            // also the cidade field in the upload test.
            EmpresaExemplo.Carrega();
            ConfiguracaoEmpresa.CodTribMunicipio = "107";
            ConfiguracaoEmpresa.CodPrefeitura = "4321";
            ConfiguracaoEmpresa.SenhaPrefeitura = "senha";
        }

        /// <summary>RPS 321 do lote 57, de 15/03/2024, com dois itens de serviço (R$ 200,00 e R$ 50,00) para um tomador PJ.</summary>
        private static MDoctoNFSe Documento()
        {
            // The values are consistent with each other so builders can be checked against them: 2
            // × 100 + 1 × 50 = 250.00 in services, and 250.00 × 5.00% = 12.50 in ISS. Protocolo
            // and MotivoCancelamento feed the cancellation messages, and NumeroLote 57 with Numero
            // 321 appear in almost every assertion.
            MDoctoNFSe docto = new MDoctoNFSe
            {
                NumeroLote = 57,
                Numero = 321,
                Serie = "1",
                DataEmissao = new DateTime(2024, 3, 15, 10, 30, 0),
                ValorServicos = 250.00m,
                BaseCalculo = 250.00m,
                Aliquota = 5.00m,
                ValorIss = 12.50m,
                MotivoCancelamento = "Erro de digitacao",
                Protocolo = "AB12CD"
            };
            // Prestador.CodMun 3541406 is the value the cancellation and lote messages later carry
            // as the municipality code.
            docto.Prestador.Cnpj = "11222333000181";
            docto.Prestador.InscricaoMunicipal = "12345";
            docto.Prestador.RazaoSocial = "Empresa Exemplo Ltda";
            docto.Prestador.CodMun = 3541406;
            docto.Prestador.NomeMunicipio = "Presidente Prudente";
            docto.Tomador.Cnpj = "99888777000166";
            docto.Tomador.RazaoSocial = "Cliente Teste SA";
            docto.Tomador.Endereco = "Rua das Flores";
            docto.Tomador.Numero = "100";
            docto.Tomador.Bairro = "Centro";
            docto.Tomador.CodMunicipio = 3550308;
            docto.Tomador.NomeMunicipio = "Sao Paulo";
            docto.Tomador.Uf = "SP";
            docto.Tomador.Cep = "01001000";
            docto.Tomador.Email = "cliente@teste.example";
            docto.Tomador.Fone = "1133334444";
            // Both items share ListServ "01.07". Quantidade and ValorUnit differ from ValorTotal
            // on the first item, which lets tests tell whether a layout sends the unit value or
            // the line total.
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Manutencao de sistema", Quantidade = 2, ValorUnit = 100, ValorTotal = 200, BaseCalculo = 200, ListServ = "01.07" });
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Treinamento", Quantidade = 1, ValorUnit = 50, ValorTotal = 50, BaseCalculo = 50, ListServ = "01.07" });
            return docto;
        }

        private static XmlDocument Xml(string texto)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(texto);
            return doc;
        }

        /// <summary>
        /// GetElementsByTagName walks the whole document in order and ignores namespaces by
        /// prefix-free name, so posicao picks the nth occurrence anywhere in the tree. A missing
        /// element yields a null node, and reading InnerText then throws, so a test fails with an
        /// exception rather than comparing an empty string.
        /// </summary>
        private static string Texto(XmlDocument doc, string elemento, int posicao = 0)
        {
            return doc.GetElementsByTagName(elemento)[posicao].InnerText;
        }

        // ---------------------------------------------------------------- SimplISS (Presidente Prudente)

        [Fact]
        public void SimplISS_LoteLevaOsDadosDoDocumentoEOsDoisItens()
        {
            // SerializeXml turns the generated request object into an XmlDocument so the same
            // Texto helper can read it.
            XmlDocument lote = AuxiliarNFSe.SerializeXml(new MontaXMLSimplISS(Documento()).EnviarLoteRpsEnvio());

            Assert.Equal("http://www.sistema.com.br/Nfse/arquivos/nfse_3.xsd", lote.DocumentElement.NamespaceURI);
            Assert.Equal("57", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "Numero"));
            Assert.Equal("2024-03-15T10:30:00", Texto(lote, "DataEmissao"));
            Assert.Equal("250.00", Texto(lote, "ValorServicos"));
            // This layout sends the rate as a fraction: 5.00 / 100 = 0.05. The e-Receita and
            // ISSWeb2 builders keep it as "5.00".
            Assert.Equal("0.05", Texto(lote, "Aliquota"));
            Assert.Equal(2, lote.GetElementsByTagName("ItensServico").Count);
            Assert.Equal("Treinamento", Texto(lote, "Descricao", 1));
            Assert.Equal("100", Texto(lote, "ValorUnitario"));
            // Index 2 picks the third Cnpj in document order. Two earlier Cnpj elements precede
            // it, and the test expects this one to hold the tomador's number.
            Assert.Equal("99888777000166", Texto(lote, "Cnpj", 2));
            Assert.Equal("Cliente Teste SA", Texto(lote, "RazaoSocial"));
        }

        [Fact]
        public void SimplISS_ConsultasECancelamentoLevamProtocoloRpsENota()
        {
            // A GUID in the name keeps concurrent runs from sharing the receipt file.
            string recibo = Path.Combine(Path.GetTempPath(), "simpliss-" + Guid.NewGuid().ToString("N") + ".xml");
            // The receipt is pipe-separated date|lote|protocol. ConsultarSituacaoLoteRpsEnvio must
            // read the protocol from the third field, as the next assertion shows.
            File.WriteAllText(recibo, "2024-03-15T10:31:00|57|PROT-998");
            MontaXMLSimplISS monta = new MontaXMLSimplISS(Documento());

            Assert.Equal("PROT-998", monta.ConsultarSituacaoLoteRpsEnvio(recibo).Protocolo);
            Assert.Equal("321", monta.EnviarLoteRpsResposta().IdentificacaoRps.Numero);
            // The cancellation identifies the issued note by the RPS number 321 and the
            // prestador's CodMun.
            SimplISS.tcInfPedidoCancelamento pedido = monta.CancelarNfseEnvio().Pedido.InfPedidoCancelamento;
            Assert.Equal("321", pedido.IdentificacaoNfse.Numero);
            Assert.Equal("3541406", pedido.IdentificacaoNfse.CodigoMunicipio);
            File.Delete(recibo);
        }

        [Fact]
        public void SimplISS_RespostasViramReciboNotaOuMensagens()
        {
            MontaXMLSimplISS monta = new MontaXMLSimplISS(Documento());
            RetornoXMLSimplISS retorno = new RetornoXMLSimplISS();

            // TrataEnvioRecepcao turns the reply object into receipt text, and RetornoXMLSimplISS
            // then reads it back. The round trip checks that both sides agree on the format.
            string recibo = monta.TrataEnvioRecepcao(new SimplISS.EnviarLoteRpsResposta { NumeroLote = "57", DataRecebimento = "2024-03-15T10:31:00", Protocolo = "PROT-998" }, "");
            // Across these parsers an accepted submission comes back prefixed "103|"; here it is
            // followed by date, lote and protocol.
            Assert.Equal("103|2024-03-15T10:31:00|57|PROT-998", retorno.EnviarLoteRpsResposta(recibo));

            var nota = new SimplISS.ConsultarNfseRpsResposta { CompNfse = new SimplISS.tcCompNfse { Nfse = new SimplISS.tcNfse { InfNfse = new SimplISS.tcInfNfse { Numero = "7788", CodigoVerificacao = "AB-12" } } } };
            // A reply carrying an issued note becomes "100|" followed by the
            // <nfse>number</nfse><autorizacao>verification code</autorizacao> pair that the other
            // parsers also produce.
            Assert.Equal("100|<nfse>7788</nfse><autorizacao>AB-12</autorizacao>", retorno.LeReciboConsultaLote(monta.TrataEnvioConsultaNFSe(nota, "")));

            // A reply with ListaMensagemRetorno becomes "200|" plus one Erro/DescErro pair taken
            // from Codigo and Mensagem.
            var erro = new SimplISS.ConsultarNfseRpsResposta { ListaMensagemRetorno = new[] { new SimplISS.tcMensagemRetorno { Codigo = "E10", Mensagem = "RPS já informado" } } };
            Assert.Equal("200|<Erro>E10</Erro><DescErro>RPS já informado</DescErro>", retorno.LeReciboConsultaLote(monta.TrataEnvioConsultaNFSe(erro, "")));
        }

        // ---------------------------------------------------------------- DSF (Campinas, São Luís)

        [Fact]
        public void DSF_LoteLevaOsDadosOsItensEAAssinaturaDoRps()
        {
            // ReqEnvioLoteRPS returns XML text, not an object, so it is parsed with the Xml
            // helper.
            XmlDocument lote = Xml(new MontaXMLDSFNet(Documento()).ReqEnvioLoteRPS());

            Assert.Equal("6291", Texto(lote, "CodCidade"));
            // The lote Id attribute is "lote" followed by NumeroLote.
            Assert.Equal("lote57", ((XmlElement)lote.GetElementsByTagName("Lote")[0]).GetAttribute("Id"));
            Assert.Equal("250.00", Texto(lote, "ValorTotalServicos"));
            Assert.Equal("321", Texto(lote, "NumeroRPS"));
            Assert.Equal("2024-03-15T10:30:00", Texto(lote, "DataEmissaoRPS"));
            Assert.Equal("99888777000166", Texto(lote, "CPFCNPJTomador"));
            Assert.Equal(2, lote.GetElementsByTagName("Item").Count);
            Assert.Equal("Manutencao de sistema", Texto(lote, "DiscriminacaoServico"));
            Assert.Equal("200.00", Texto(lote, "ValorTotal"));
            // inscrição(11) série(5) número(12) data tributação+espaço situação retenção valor(15) deduções(15) atividade(10) tomador(14)
            string cadeia = "00000012345" + "1    " + "000000000321" + "20240315" + "T " + "N" + "N" + "000000000025000" + "000000000000000" + "0006201501" + "99888777000166";
            // The expected signature is whatever MD5DSFNet.setTexto yields for the fixed-width
            // string above, so the assertion checks the field layout. The fields are: inscrição
            // 12345 zero-padded to 11 digits, série "1" space-padded to 5, número 321 zero-padded
            // to 12, and the date as yyyyMMdd. Then come 250.00 written in cents as 25000 and
            // zero-padded to 15, zero deductions, the activity code, and the tomador CNPJ.
            Assert.Equal(MD5DSFNet.setTexto(cadeia), Texto(lote, "Assinatura"));
            // XMLSTM builds from the same document but writes a different CodCidade, so the city
            // code is fixed per builder rather than taken from the document.
            Assert.Equal("0921", Texto(Xml(new XMLSTM(Documento()).ReqEnvioLoteRPS()), "CodCidade"));
        }

        [Fact]
        public void DSF_ConsultasECancelamentoLevamLoteRpsENota()
        {
            MontaXMLDSFNet monta = new MontaXMLDSFNet(Documento());

            // The lote number is passed in as text here instead of being read from the document.
            Assert.Equal("57", Texto(Xml(monta.ConsultarSituacaoLoteRpsEnvio("57")), "NumeroLote"));
            Assert.Equal("321", Texto(Xml(monta.ReqConsultaNFSeRPS()), "NumeroRPS"));
            XmlDocument cancelamento = Xml(monta.ReqCancelamentoNFSe());
            Assert.Equal("321", Texto(cancelamento, "NumeroNota"));
            Assert.Equal("AB12CD", Texto(cancelamento, "CodigoVerificacao"));
            Assert.Equal("Erro de digitacao", Texto(cancelamento, "MotivoCancelamento"));
        }

        [Fact]
        public void DSF_RespostasDeSaoLuisViramNotaOuErros()
        {
            RetornoXMLSTM retorno = new RetornoXMLSTM();
            string nota = string.Empty;

            // A successful send reply whose header carries only Sucesso and NumeroLote yields
            // "103|" with nothing after the separator.
            Assert.Equal("103|", retorno.RetornoEnvioLoteRPS("<ns1:RetornoEnvioLoteRPS xmlns:ns1=\"http://localhost:8080/WsNFe2/lote\"><Cabecalho><Sucesso>true</Sucesso><NumeroLote>9001</NumeroLote></Cabecalho></ns1:RetornoEnvioLoteRPS>"));
            // The status is returned, and the note pair is written into the ref argument, which
            // the next assertion reads.
            Assert.Equal("100", retorno.RetornoConsultaLote("<ns1:RetornoConsultaNFSeRPS xmlns:ns1=\"http://localhost:8080/WsNFe2/lote\"><Cabecalho><Sucesso>true</Sucesso></Cabecalho><NotasConsultadas><Nota><NumeroNota>7788</NumeroNota><CodigoVerificacao>AB12CD</CodigoVerificacao><NumeroRPS>321</NumeroRPS></Nota></NotasConsultadas></ns1:RetornoConsultaNFSeRPS>", ref nota));
            Assert.Equal("<nfse>7788</nfse><autorizacao>AB12CD</autorizacao>", nota);
            // When Sucesso is false the method returns the Erro/DescErro pair built from Codigo
            // and Descricao instead of a status code.
            Assert.Equal("<Erro>1305</Erro><DescErro>RPS não encontrado</DescErro>", retorno.RetornoConsultaLote("<ns1:RetornoConsultaNFSeRPS xmlns:ns1=\"http://localhost:8080/WsNFe2/lote\"><Cabecalho><Sucesso>false</Sucesso></Cabecalho><Erros><Erro><Codigo>1305</Codigo><Descricao>RPS não encontrado</Descricao></Erro></Erros></ns1:RetornoConsultaNFSeRPS>", ref nota));
        }

        // ---------------------------------------------------------------- e-Receita (Montes Claros, ABRASF 2.02)

        [Fact]
        public void EReceita_LoteLevaOsDadosDoDocumento()
        {
            XmlDocument lote = Xml(new MontaXMLEReceita(Documento()).EnviarLoteRpsEnvio());

            Assert.Equal("http://www.abrasf.org.br/nfse.xsd", lote.DocumentElement.NamespaceURI);
            Assert.Equal("57", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "Numero"));
            // Unlike the SimplISS and Memory builders, DataEmissao here carries only the date
            // part.
            Assert.Equal("2024-03-15", Texto(lote, "DataEmissao"));
            Assert.Equal("250.00", Texto(lote, "ValorServicos"));
            Assert.Equal("5.00", Texto(lote, "Aliquota"));
            // Every item is listed inside the single Discriminacao element, each prefixed
            // "Produto: ".
            Assert.Contains("Produto: Manutencao de sistema", Texto(lote, "Discriminacao"));
            Assert.Contains("Produto: Treinamento", Texto(lote, "Discriminacao"));
            Assert.Equal("99888777000166", Texto(lote, "Cnpj", 2));
            Assert.Equal("Cliente Teste SA", Texto(lote, "RazaoSocial"));
        }

        [Fact]
        public void EReceita_ConsultasECancelamentoLevamProtocoloRpsENota()
        {
            MontaXMLEReceita monta = new MontaXMLEReceita(Documento());

            Assert.Equal("PROT-998", Texto(Xml(monta.ConsultarLoteRps("PROT-998")), "Protocolo"));
            Assert.Equal("321", Texto(Xml(monta.ConsultarNfseRpsEnvio()), "Numero"));
            XmlDocument cancelamento = Xml(monta.CancelarNfse());
            Assert.Equal("321", Texto(cancelamento, "Numero"));
            Assert.Equal("3541406", Texto(cancelamento, "CodigoMunicipio"));
        }

        [Fact]
        public void EReceita_RespostasViramProtocoloSituacaoOuErros()
        {
            RetornoXMLEReceita retorno = new RetornoXMLEReceita();
            string raiz = string.Empty, log = string.Empty, situacao = string.Empty;

            // Besides the status and protocol, the root element name is reported through raiz.
            Assert.Equal("103|PROT-998", retorno.RecepcionarLoteRpsResponse("<EnviarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><NumeroLote>57</NumeroLote><DataRecebimento>2024-03-15T10:31:00</DataRecebimento><Protocolo>PROT-998</Protocolo></EnviarLoteRpsResposta>", ref raiz, ref log));
            Assert.Equal("EnviarLoteRpsResposta", raiz);
            // With ListaMensagemRetorno the result is the bare Erro/DescErro pair, with no numeric
            // prefix.
            Assert.Equal("<Erro>E160</Erro><DescErro>Lote inválido</DescErro>", retorno.RecepcionarLoteRpsResponse("<EnviarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E160</Codigo><Mensagem>Lote inválido</Mensagem></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>", ref raiz, ref log));
            // Only Situacao is asserted; the status returned by the call is not checked.
            retorno.ConsultarSituacaoLoteRpsResposta("<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>4</Situacao><ListaNfse><CompNfse/></ListaNfse></ConsultarLoteRpsResposta>", ref situacao);
            Assert.Equal("4", situacao);
        }

        // ---------------------------------------------------------------- Varitus

        [Fact]
        public void Varitus_LoteConsultaECancelamentoLevamOsDados()
        {
            MontaXMLVaritus monta = new MontaXMLVaritus(Documento());
            XmlDocument lote = Xml(monta.EnviarLoteRpsEnvio());

            Assert.Equal("57", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "Numero"));
            Assert.Equal("250.00", Texto(lote, "ValorServicos"));
            Assert.Contains("Produto: Treinamento", Texto(lote, "Discriminacao"));
            Assert.Equal("99888777000166", Texto(lote, "Cnpj", 2));
            // The situation query and the cancellation both identify the document by RPS number
            // 321.
            Assert.Equal("321", Texto(Xml(monta.ConsultarSituacaoLoteRpsEnvio()), "Numero"));
            Assert.Equal("321", Texto(Xml(monta.CancelarNfseEnvio()), "Numero"));
        }

        [Fact]
        public void Varitus_RespostasViramNotaOuErros()
        {
            RetornoXMLVaritus retorno = new RetornoXMLVaritus();
            string numero = string.Empty, nota = string.Empty, erro = string.Empty;
            // The same generation reply feeds both the send parser and the status parser below.
            const string gerada = "<GerarNfseResposta><CompNfse><Nfse><InfNfse><Numero>7788</Numero><CodigoVerificacao>AB-12</CodigoVerificacao></InfNfse></Nfse></CompNfse></GerarNfseResposta>";

            // The send parser returns "103|" plus the note number.
            Assert.Equal("103|7788", retorno.serviceGenerateNFSe(gerada, ref numero, ref nota));
            Assert.Equal("100", retorno.ConsultarSituacaoLoteRpsResposta(gerada, ref nota));
            Assert.Equal("<nfse>7788</nfse><autorizacao>AB-12</autorizacao>", nota);
            // A generationResponse with only a mensagem has no error code, so the parser fills in
            // 999.
            Assert.Equal("<Erro>999</Erro><DescErro>Tomador inválido</DescErro>", retorno.serviceGenerateNFSe("<generationResponse><mensagem>Tomador inválido</mensagem></generationResponse>", ref numero, ref erro));
        }

        // ---------------------------------------------------------------- Memory / NFSe Brasil (Conselheiro Lafaiete)

        [Fact]
        public void Memory_LoteLevaOsDadosDoDocumento()
        {
            XmlDocument lote = Xml(new MontaXMLMemory(Documento()).EnviarLoteRpsEnvio());

            XmlElement loteRps = (XmlElement)lote.GetElementsByTagName("LoteRps")[0];
            // The municipality code is an attribute of LoteRps and comes from the prestador's
            // CodMun.
            Assert.Equal("3541406", loteRps.GetAttribute("codMunicipio"));
            Assert.Equal("57", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "Numero"));
            Assert.Equal("2024-03-15T10:30:00", Texto(lote, "DataEmissao"));
            Assert.Equal("250.00", Texto(lote, "ValorServicos"));
            // The discrimination text includes each item's quantity after its description.
            Assert.Contains("Treinamento - Qtde: 1", Texto(lote, "Discriminacao"));
            Assert.Equal("99888777000166", Texto(lote, "Cnpj", 2));
            Assert.Equal("cliente@teste.example", Texto(lote, "Email"));
        }

        [Fact]
        public void Memory_RespostasViramProtocoloNotaOuErros()
        {
            RetornoXMLMemory retorno = new RetornoXMLMemory();
            string situacao, nota;

            // status 1 together with a protocol yields "103|" plus that protocol.
            Assert.Equal("103|445566", retorno.EnviarLoteRpsResposta("<RespostaLoteRps><status>1</status><protocolo>445566</protocolo></RespostaLoteRps>", out situacao));
            // When the reply holds an erros list, its first message becomes DescErro with code
            // 999, even though a protocolo element with non-numeric text is present.
            Assert.Equal("<Erro>999</Erro><DescErro>CNPJ do prestador inválido</DescErro>", retorno.EnviarLoteRpsResposta("<RespostaLoteRps><protocolo>Não foi gerado número de protocolo para essa transação.</protocolo><erros><erro>CNPJ do prestador inválido</erro></erros></RespostaLoteRps>", out situacao));
            // The note XML nested inside nota/xml is read for Numero and CodigoVerificacao.
            Assert.Equal("100", retorno.ConsultaLoteRpsResposta("<RespostaLoteRps><notas><nota><xml><CompNfse><Nfse><InfNfse><Numero>7788</Numero><CodigoVerificacao>AB-12</CodigoVerificacao></InfNfse></Nfse></CompNfse></xml></nota></notas></RespostaLoteRps>", out nota));
            Assert.Equal("<nfse>7788</nfse><autorizacao>AB-12</autorizacao>", nota);
        }

        // ---------------------------------------------------------------- SigISS (Bauru, Patos de Minas; Barretos)

        [Fact]
        public void SigIss002_NotaECancelamentoLevamOsDados()
        {
            MontaXMLSigIss002 monta = new MontaXMLSigIss002(Documento());

            // EnvioP.Rps() returns the request object itself, so its fields are asserted directly.
            Bauru.tcDescricaoRps rps = monta.EnvioP.Rps();
            Assert.Equal("4321", rps.ccm);
            // CodTribMunicipio "107" from the constructor appears as the integer 107.
            Assert.Equal(107, rps.servico);
            Assert.Equal(321, rps.rps_num);
            // Day and year are split out of DataEmissao (15 and 2024).
            Assert.Equal(15, rps.rps_dia);
            Assert.Equal(2024, rps.rps_ano);
            Assert.Equal("tp", rps.situacao);
            Assert.Contains("Manutencao de sistema", rps.descricaoNF);
            Assert.Contains("Treinamento", rps.descricaoNF);
            Assert.Equal("99888777000166", rps.tomador_cnpj);
            Assert.Equal(4, rps.tomador_tipo);
            // Serialized, the value uses a decimal comma: 250.00 becomes "250,00".
            Assert.Equal("250,00", Texto(AuxiliarNFSe.SerializeXml(rps), "valor"));
            // Cancellation refers to the note by the document's number 321.
            Assert.Equal(321, monta.CancelamentoP.Rps().nota);
        }

        [Fact]
        public void SigIss002_RetornoDaNotaViraReciboENotaOuErros()
        {
            MontaXMLSigIss002 monta = new MontaXMLSigIss002(Documento());
            RetornoXMLSigIss002 retorno = new RetornoXMLSigIss002();
            string texto = string.Empty, erros = string.Empty;

            // args[1] carries the error array; with Resultado 1 and no errors, texto becomes the
            // receipt that the parser turns into "103|7788|AB12|".
            monta.TrataRetornoEnvio(new object[] { null, null }, new Bauru.tcRetornoNota { Resultado = 1, Nota = 7788, autenticidade = "AB12" }, ref texto, ref erros);
            Assert.Equal("103|7788|AB12|", retorno.TrataRetorno.EnviarLoteRpsResposta(texto));
            Assert.Equal("<nfse>7788</nfse><autorizacao>AB12</autorizacao>", retorno.TrataRetorno.ConsultaReciboResposta(texto));

            // texto is cleared so the failure case starts from empty text rather than the previous
            // receipt.
            texto = string.Empty;
            // With Resultado 0 the description of the supplied error ends up as DescErro with code
            // 999.
            object[] args = { null, new[] { new Bauru.tcEstruturaDescricaoErros { id = 1, DescricaoErro = "Senha inválida" } } };
            monta.TrataRetornoEnvio(args, new Bauru.tcRetornoNota { Resultado = 0 }, ref texto, ref erros);
            Assert.Equal("<Erro>999</Erro><DescErro>Senha inválida</DescErro>", retorno.TrataRetorno.EnviarLoteRpsResposta(texto));
        }

        [Fact]
        public void SigIssBarretos_RetornoViraReciboNotaOuErro()
        {
            TrataRetornoSigIssBarretos trata = new TrataRetornoSigIssBarretos();
            string nota = string.Empty;

            // The input is note|code| text; the send parser prefixes "103|".
            Assert.Equal("103|7788|AB12|", trata.EnviarLoteRpsResposta("7788|AB12|", false));
            // The receipt query returns an empty string and delivers the note pair through the ref
            // argument.
            Assert.Equal(string.Empty, trata.ConsultaReciboResposta("7788|AB12|", ref nota));
            Assert.Equal("<nfse>7788</nfse><autorizacao>AB12</autorizacao>", nota);
            // Text that starts with "|" is read as an error message and gets code 999.
            Assert.Equal("<Erro>999</Erro><DescErro>Senha inválida</DescErro>", trata.EnviarLoteRpsResposta("|Senha inválida|^", false));
        }

        // ---------------------------------------------------------------- ISSWeb 2 (Guararapes; o da Fiorilli em Valentim Gentil)

        [Fact]
        public void ISSWeb2_EmProducaoANotaLevaAAliquotaDoDocumento()
        {
            // This assignment changes global state that later tests in the collection also see,
            // because the constructor does not reset Ambiente.
            ConfiguracaoEmpresa.Ambiente = "Produção";

            // Both ISSWeb2 builders must carry the document's 5.00 rate when Ambiente is
            // production.
            Assert.Equal("5.00", Texto(AuxiliarNFSe.SerializeXml(new XMLISSWeb2Guararapes(Documento()).GerarNfseEnvio()), "Aliquota"));
            Assert.Equal("5.00", Texto(AuxiliarNFSe.SerializeXml(new XMLISSWeb2Fiorilli(Documento()).GerarNfseEnvio()), "Aliquota"));
        }

        // ---------------------------------------------------------------- Governa (Ituiutaba)

        /// <summary>São Simão manda a quantidade de cada item: o valor unitário vai sem ela (2 x 100,00 e 1 x 50,00).</summary>
        [Fact]
        public void Governa_SaoSimaoLevaQuantidadeEValorUnitario()
        {
            // Estado, Cidade and RegimeEspTrib select the São Simão behaviour for this builder.
            ConfiguracaoEmpresa.Estado = "GO";
            ConfiguracaoEmpresa.Cidade = "SAO SIMAO";
            Empresa.RegimeEspTrib = "1 - Microempresa municipal";
            ConfiguracaoEmpresa.CaminhoArqAIDF = Path.Combine(ConfiguracaoEmpresa.AppDir, "AIDF.TXT");
            // tcLoteRps needs an AIDF file at CaminhoArqAIDF; its content is written under AppDir
            // before building.
            File.WriteAllText(ConfiguracaoEmpresa.CaminhoArqAIDF, "AIDF10000010000000321V321");

            XmlDocument lote = Xml(new MontaXMLGoverna(Documento()).tcLoteRps());

            // tsQdeSvc is the first item's quantity, 2.
            Assert.Equal("2", Texto(lote, "tsQdeSvc"));
            // tsVlrUnt holds the unit value (100,00) rather than the line total 200,00, written
            // with a decimal comma.
            Assert.Equal("100,00", Texto(lote, "tsVlrUnt"));
            Assert.Equal("50,00", Texto(lote, "tsVlrUnt", 1));
        }


        [Fact]
        public void Governa_RespostasViramReciboNotaCancelamentoOuErros()
        {
            RetornoXMLGoverna retorno = new RetornoXMLGoverna();
            const string gerada = "<tcRetornoLoteRps><tcRetRps><tcInfRetRps><tsNumRps>321</tsNumRps><tsNumNot>7788</tsNumNot><tsCodVer>XYZ9</tsCodVer><tsFlgRet>V</tsFlgRet><tsDesOco>OK</tsDesOco></tcInfRetRps></tcRetRps></tcRetornoLoteRps>";
            string serie, numeroRps, dados;

            // The parser returns "103|" plus the note number and reports the RPS number 321
            // through the out argument.
            Assert.Equal("103|7788", retorno.RecepcionarConsultaRPS(gerada, out serie, out numeroRps));
            Assert.Equal("321", numeroRps);
            Assert.Equal("100", retorno.tcRetornoNFSe(gerada, out dados));
            Assert.Equal("<nfse>7788</nfse><autorizacao>XYZ9</autorizacao>", dados);
            // For a tcValidaLoteRps reply, tsFlgEtt becomes the error code and tsDesOco the
            // description.
            Assert.Equal("<Erro>E</Erro><DescErro>Chave de acesso inválida</DescErro>", retorno.RecepcionarConsultaRPS("<tcRetornoLoteRps><tcValidaLoteRps><tsFlgEtt>E</tsFlgEtt><tsDesOco>Chave de acesso inválida</tsDesOco></tcValidaLoteRps></tcRetornoLoteRps>", out serie, out numeroRps));
            // A cancellation reply with tsFlgRet V yields "100", and the data carries the note's
            // verification code.
            Assert.Equal("100", retorno.RecepcionarLoteNotasCanceladas("<tcRetornoLoteCancelamento><tcRetNotCan><tcInfRetNotCan><tsNumNot>7788</tsNumNot><tsCodVer>XYZ9</tsCodVer><tsFlgRet>V</tsFlgRet></tcInfRetNotCan></tcRetNotCan></tcRetornoLoteCancelamento>", out dados));
            Assert.Contains("<autorizacao>XYZ9</autorizacao>", dados);
        }

        // ---------------------------------------------------------------- IPM (Aracruz): conector POST

        [Fact]
        public async Task ConectorPOST_EnviaOArquivoEOsCamposAoEnderecoConfigurado()
        {
            // The file to upload is a small XML document in a uniquely named temp file.
            string arquivo = Path.Combine(Path.GetTempPath(), "ipm-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(arquivo, "<nfse><rps><numero>321</numero></rps></nfse>");
            NameValueCollection campos = new NameValueCollection { { "login", "11222333000181" }, { "senha", "senha" }, { "cidade", "4321" } };
            const string url = "https://www.atende.net/datacenter/include/nfw/importa_nfw/nfw_import_upload.php";
            // Only the URL and an empty certificate collection are given; the other constructor
            // arguments are null.
            ConectorPOST conector = new ConectorPOST(url, null, new X509CertificateCollection(), null);

            // The request must arrive at this local listener, and only its path is compared with
            // the configured URL, not its host.
            var escuta = new HttpListener();
            escuta.Prefixes.Add("http://127.0.0.1:18765/");
            escuta.Start();
            try
            {
                Task<HttpListenerContext> pedido = escuta.GetContextAsync();
                // PostUpload is synchronous, so it runs on another task; otherwise it would block
                // while the listener waits for the request.
                Task<string> envio = Task.Run(() => conector.PostUpload(url, arquivo, "f1", campos));

                // The wait is bounded at 20 seconds so a connector that never connects fails the
                // test instead of hanging. envio.Exception is added to the message to show why the
                // post failed.
                await Task.WhenAny(pedido, Task.Delay(20000));
                Assert.True(pedido.IsCompleted, "nenhuma chamada chegou a 127.0.0.1:18765 " + envio.Exception);
                HttpListenerContext contexto = await pedido;
                Assert.Equal("/datacenter/include/nfw/importa_nfw/nfw_import_upload.php", contexto.Request.Url.AbsolutePath);
                Assert.StartsWith("multipart/form-data", contexto.Request.ContentType);
                // ISO-8859-1 maps every byte to a character, so the multipart body can be searched
                // as text whatever encoding the uploaded file uses.
                string corpo = new StreamReader(contexto.Request.InputStream, Encoding.GetEncoding("ISO-8859-1")).ReadToEnd();
                Assert.Contains("name=\"login\"\r\n\r\n11222333000181", corpo);
                Assert.Contains("name=\"f1\"; filename=\"" + Path.GetFileName(arquivo) + "\"", corpo);
                Assert.Contains("<numero>321</numero>", corpo);

                // The reply is written before awaiting envio because the connector is still
                // waiting for it. The "Nº" in the title checks that the UTF-8 charset in the reply
                // is honoured when decoding.
                byte[] resposta = Encoding.UTF8.GetBytes("<html><title>NFS-e Nº 7788</title></html>");
                contexto.Response.ContentType = "text/html; charset=utf-8";
                contexto.Response.OutputStream.Write(resposta, 0, resposta.Length);
                contexto.Response.Close();

                Assert.Equal("<html><title>NFS-e Nº 7788</title></html>", await envio);
            }
            finally
            {
                // Closing the listener and deleting the file run even when an assertion fails.
                escuta.Close();
                File.Delete(arquivo);
            }
        }
    }
}
