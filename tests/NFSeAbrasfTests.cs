/*
 * Calls ABRASF request builders and response readers directly, with no server involved. Each
 * builder test serializes the sample RPS from Documento, parses it, and reads fields by local name
 * through Valor, so prefixes and namespaces are checked only where a test asserts them. Reader
 * tests pass raw response text to the RetornoXML classes and compare both the returned status text
 * and the values written to the ref arguments. Some tests first set ConfiguracaoEmpresa fields,
 * which are global, and the shared collection keeps those tests from running in parallel.
 */
using System;
using System.Xml;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.XMLLibrary;
using Xunit;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>
    /// Montadores e leitores ABRASF chamados como as classes das cidades os chamam: ABRASF 1.00 (MontaXMLAbrasf001 a 004,
    /// XMLISSOnline20; RetornoXMLAbrasf003/004), ABRASF 2.01 (Vitória) e ISS Online 2.02 síncrono (Itanhaém).
    /// </summary>
    [Collection("Estado global")]
    public class NFSeAbrasfTests
    {
        /// <summary>
        /// Default namespace of the ABRASF messages. It is const so that it can also appear in
        /// InlineData attributes.
        /// </summary>
        private const string Abrasf = "http://www.abrasf.org.br/nfse.xsd";

        public NFSeAbrasfTests()
        {
            // xUnit creates the class again for every test, so the sample company is reloaded
            // before each one and earlier global changes such as Cidade are replaced.
            EmpresaExemplo.Carrega();
        }

        /// <summary>RPS 1234 série A do lote 57, com dois itens de serviço, para um tomador com CNPJ.</summary>
        private static MDoctoNFSe Documento()
        {
            // The values show the builders' number formatting. 350 is written as 350.00 and ISS
            // 17.5 as 17.50, while rate 5 becomes 0.0500 in the 1.00 layout but 5.00 in 2.01.
            MDoctoNFSe docto = new MDoctoNFSe
            {
                NumeroLote = 57, Numero = 1234, Serie = "A", DataEmissao = new DateTime(2024, 3, 15, 10, 20, 30),
                ValorServicos = 350m, BaseCalculo = 350m, Aliquota = 5m, ValorIss = 17.5m, InfComplementar = "Pedido 99"
            };
            // Two items with the same service code and municipality. The 1.00 builder merges both
            // into one Discriminacao, so the test can check their order and separators.
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Consultoria", ListServ = "01.07", Quantidade = 2, ValorUnit = 100m, CodigoMunicipio = "3106200" });
            // The ampersand and accents must survive escaping. The parsed InnerText has to equal
            // this text exactly, as the Contains assert at the end of the 1.00 test shows.
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Suporte técnico & manutenção", ListServ = "01.07", Quantidade = 1, ValorUnit = 150m, CodigoMunicipio = "3106200" });
            docto.Prestador.Cnpj = "11222333000181";
            docto.Prestador.InscricaoMunicipal = "12345";
            docto.Prestador.CodMun = 3106200;
            docto.Tomador.Cnpj = "44555666000177";
            docto.Tomador.RazaoSocial = "Cliente & Filhos Ltda";
            docto.Tomador.Endereco = "Rua das Flores";
            docto.Tomador.Numero = "100";
            docto.Tomador.Bairro = "Centro";
            docto.Tomador.CodMunicipio = 3550308;
            docto.Tomador.Uf = "SP";
            // Written with a dash, which the 1.00 builder must drop to produce 01001000.
            docto.Tomador.Cep = "01001-000";
            docto.Tomador.Email = "contato@cliente.example";
            return docto;
        }

        private static XmlDocument Xml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>Texto do elemento no caminho "A/B/C" (nomes locais, qualquer prefixo).</summary>
        private static string Valor(XmlDocument doc, string caminho)
        {
            XmlNode no = doc.SelectSingleNode("//*[local-name()='" + caminho.Replace("/", "']/*[local-name()='") + "']");
            // A missing path fails with the path in the message, instead of a
            // NullReferenceException on the InnerText read.
            Assert.True(no != null, "sem " + caminho);
            return no.InnerText;
        }

        // ---------- ABRASF 1.00 ----------

        [Fact]
        public void Abrasf100_LoteDeBeloHorizonte_TrazORpsComOsValoresDoDocumento()
        {
            XmlDocument doc = Xml(new MontaXMLAbrasf001(Documento()).EnviarLoteRpsEnvio());

            Assert.Equal(Abrasf, doc.DocumentElement.NamespaceURI);
            // The version attribute is read from the first child of the root, the lot element, not
            // from the root.
            Assert.Equal("1.00", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("versao"));
            Assert.Equal("57", Valor(doc, "LoteRps/NumeroLote"));
            Assert.Equal("11222333000181", Valor(doc, "LoteRps/Cnpj"));
            Assert.Equal("1234", Valor(doc, "InfRps/IdentificacaoRps/Numero"));
            Assert.Equal("A", Valor(doc, "InfRps/IdentificacaoRps/Serie"));
            Assert.Equal("2024-03-15T10:20:30", Valor(doc, "InfRps/DataEmissao"));
            Assert.Equal("350.00", Valor(doc, "Valores/ValorServicos"));
            Assert.Equal("17.50", Valor(doc, "Valores/ValorIss"));
            Assert.Equal("0.0500", Valor(doc, "Valores/Aliquota"));
            Assert.Equal("01.07", Valor(doc, "Servico/ItemListaServico"));
            // Each item becomes a 'Produto / Quantidade / Valor' entry, and all items share one
            // Discriminacao. The complement from InfComplementar is appended after the last item
            // as Observações.
            Assert.StartsWith("Produto: Consultoria / Quantidade: 2 / Valor: 100.00 ", Valor(doc, "Servico/Discriminacao"));
            Assert.Contains("Produto: Suporte técnico & manutenção / Quantidade: 1 / Valor: 150.00 / Observações: Pedido 99", Valor(doc, "Servico/Discriminacao"));
            Assert.Equal("3106200", Valor(doc, "Servico/CodigoMunicipio"));
            Assert.Equal("44555666000177", Valor(doc, "Tomador/IdentificacaoTomador/CpfCnpj/Cnpj"));
            Assert.Equal("Cliente & Filhos Ltda", Valor(doc, "Tomador/RazaoSocial"));
            Assert.Equal("3550308", Valor(doc, "Tomador/Endereco/CodigoMunicipio"));
            // The 1.00 layout writes the CEP digits only.
            Assert.Equal("01001000", Valor(doc, "Tomador/Endereco/Cep"));
        }

        [Theory]
        [InlineData("Recife", "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
        [InlineData("Angra dos Reis", Abrasf, Abrasf)]
        [InlineData("Foz do Iguacu", Abrasf, Abrasf)]
        [InlineData("Sao Jose dos Pinhais", "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
        [InlineData("Cascavel", "http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_enviar_lote_rps_envio.xsd", "http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd")]
        public void Abrasf100_LoteDeCadaCidade_NosNamespacesDoProvedor(string cidade, string namespaceMensagem, string namespaceTipos)
        {
            MDoctoNFSe docto = Documento();
            // The city picks the builder. Recife, Angra dos Reis and Foz do Iguacu each have their
            // own class, and São José dos Pinhais and Cascavel share XMLISSOnline20, with the tc:
            // prefix passed only for Cascavel. In the Cascavel row, the message root and InfRps
            // sit in two different namespaces; the other rows use one.
            string xml = cidade == "Recife" ? new MontaXMLAbrasf002(docto).EnviarLoteRpsEnvio()
                : cidade == "Angra dos Reis" ? new MontaXMLAbrasf003(docto).EnviarLoteRpsEnvio()
                : cidade == "Foz do Iguacu" ? new MontaXMLAbrasf004(docto).EnviarLoteRpsEnvio()
                : new XMLISSOnline20(docto, cidade == "Cascavel" ? "tc:" : "").EnviarLoteRpsEnvio();
            XmlDocument doc = Xml(xml);

            Assert.Equal(namespaceMensagem, doc.DocumentElement.NamespaceURI);
            XmlNode infRps = doc.SelectSingleNode("//*[local-name()='InfRps']");
            Assert.Equal(namespaceTipos, infRps.NamespaceURI);
            // The InfRps Id is rps followed by the RPS number, so 1234 gives rps1234 in every
            // layout checked here.
            Assert.Equal("rps1234", infRps.Attributes["Id"].Value);
            Assert.Equal("57", Valor(doc, "LoteRps/NumeroLote"));
            Assert.Equal("350.00", Valor(doc, "Valores/ValorServicos"));
        }

        [Fact]
        public void Abrasf100_ConsultasECancelamento_LevamProtocoloRpsENota()
        {
            MontaXMLAbrasf001 monta = new MontaXMLAbrasf001(Documento());

            // PROT-9 is an arbitrary protocol that the builder only copies into the request. The
            // provider CNPJ comes from Documento.
            XmlDocument situacao = Xml(monta.ConsultarSituacaoLoteRpsEnvio("PROT-9"));
            Assert.Equal("ConsultarSituacaoLoteRpsEnvio", situacao.DocumentElement.LocalName);
            Assert.Equal("PROT-9", Valor(situacao, "Protocolo"));
            Assert.Equal("11222333000181", Valor(situacao, "Prestador/Cnpj"));
            Assert.Equal("PROT-9", Valor(Xml(monta.ConsultarLoteRps("PROT-9")), "ConsultarLoteRpsEnvio/Protocolo"));

            XmlDocument rps = Xml(monta.ConsultarNfseRpsEnvio());
            Assert.Equal("1234", Valor(rps, "IdentificacaoRps/Numero"));
            Assert.Equal("A", Valor(rps, "IdentificacaoRps/Serie"));

            // The cancellation identifies the note by the document's Numero and takes the
            // municipality from the provider's CodMun 3106200.
            XmlDocument cancela = Xml(monta.CancelarNfseEnvio());
            Assert.Equal("1234", Valor(cancela, "Pedido/InfPedidoCancelamento/IdentificacaoNfse/Numero"));
            Assert.Equal("3106200", Valor(cancela, "IdentificacaoNfse/CodigoMunicipio"));
        }

        [Fact]
        public void Abrasf002_EmCuiaba_CancelamentoComPrefixoTcComoAAssinaturaProcura()
        {
            // Cidade is global configuration that the 002 builder reads when it decides the
            // prefix. The constructor reload resets it for the next test.
            ConfiguracaoEmpresa.Cidade = "CUIABA";

            XmlDocument doc = Xml(new MontaXMLAbrasf002(Documento()).CancelarNfseEnvio());

            // GetElementsByTagName matches the qualified name, so this counts only elements whose
            // prefix is literally tc.
            Assert.Equal(1, doc.GetElementsByTagName("tc:InfPedidoCancelamento").Count);
            Assert.Equal("http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_cancelar_nfse_envio.xsd", doc.DocumentElement.NamespaceURI);
            Assert.Equal("11222333000181", Valor(doc, "IdentificacaoNfse/Cnpj"));
        }

        [Fact]
        public void RetornoAbrasf003_LeLoteRecebidoSituacaoNotaECancelamento()
        {
            RetornoXMLAbrasf003 retorno = new RetornoXMLAbrasf003();
            string lote = string.Empty, protocolo = string.Empty, situacao = string.Empty, nota = string.Empty, cancelamento = string.Empty;

            // An accepted lot returns 103| and fills lote and protocolo from the NumeroLote and
            // Protocolo elements.
            Assert.Equal("103|", retorno.EnviarLoteRpsResposta("<EnviarLoteRpsResposta xmlns=\"" + Abrasf + "\"><NumeroLote>57</NumeroLote><DataRecebimento>2024-03-15T10:21:00</DataRecebimento><Protocolo>PROT-9</Protocolo></EnviarLoteRpsResposta>", ref lote, ref protocolo));
            Assert.Equal("57", lote);
            Assert.Equal("PROT-9", protocolo);

            // A status reply without messages returns empty text, and the state comes back through
            // the situacao ref.
            Assert.Equal(string.Empty, retorno.ConsultarSituacaoLoteRpsResposta("<ConsultarSituacaoLoteRpsResposta><NumeroLote>57</NumeroLote><Situacao>4</Situacao></ConsultarSituacaoLoteRpsResposta>", ref situacao));
            Assert.Equal("4", situacao);

            // Number and verification code are found under the tc prefix and returned as nfse and
            // autorizacao tags. The method result is 100.
            Assert.Equal("100", retorno.ConsultaLoteRpsResposta("<ConsultarLoteRpsResposta><ListaNfse><CompNfse><tc:Nfse xmlns:tc=\"" + Abrasf + "\"><tc:InfNfse><tc:Numero>555</tc:Numero><tc:CodigoVerificacao>ABC123</tc:CodigoVerificacao></tc:InfNfse></tc:Nfse></CompNfse></ListaNfse></ConsultarLoteRpsResposta>", ref nota));
            Assert.Equal("<nfse>555</nfse><autorizacao>ABC123</autorizacao>", nota);

            Assert.Equal("100", retorno.CancelarNfseResposta("<CancelarNfseResposta><RetCancelamento><NfseCancelamento><Confirmacao Id=\"cancelamento_XYZ\"><Pedido/></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>", ref cancelamento));
            // The authorization is the Confirmacao Id after the cancelamento_ prefix, so
            // cancelamento_XYZ gives XYZ.
            Assert.EndsWith("<autorizacao>XYZ</autorizacao>", cancelamento);
        }

        [Fact]
        public void RetornoAbrasf003_RespostaDeErro_DaTodasAsMensagens()
        {
            string lote = string.Empty, protocolo = string.Empty;

            string erros = new RetornoXMLAbrasf003().EnviarLoteRpsResposta("<EnviarLoteRpsResposta><ListaMensagemRetorno>"
                + "<MensagemRetorno><Codigo>E10</Codigo><Mensagem>RPS já informado</Mensagem></MensagemRetorno>"
                + "<MensagemRetorno><Codigo>E44</Codigo><Mensagem>CNPJ inválido</Mensagem></MensagemRetorno>"
                + "</ListaMensagemRetorno></EnviarLoteRpsResposta>", ref lote, ref protocolo);

            // Every MensagemRetorno becomes an Erro and DescErro pair, in document order.
            // protocolo keeps the empty value passed in because the reply has none.
            Assert.Equal("<Erro>E10</Erro><DescErro>RPS já informado</DescErro><Erro>E44</Erro><DescErro>CNPJ inválido</DescErro>", erros);
            Assert.Equal(string.Empty, protocolo);
        }

        [Fact]
        public void RetornoAbrasf004_LeARespostaQueVemComoTextoNoNoDoServico()
        {
            RetornoXMLAbrasf004 retorno = new RetornoXMLAbrasf004();
            string lote = string.Empty, protocolo = string.Empty, situacao = string.Empty;

            // This provider returns the ABRASF reply as escaped text inside the result element.
            // The reader has to unescape it before it can find Protocolo.
            string envio = "<RecebeLoteRPSResult xmlns=\"http://tempuri.org/\">&lt;EnviarLoteRpsResposta&gt;&lt;NumeroLote&gt;57&lt;/NumeroLote&gt;&lt;Protocolo&gt;P-77&lt;/Protocolo&gt;&lt;/EnviarLoteRpsResposta&gt;</RecebeLoteRPSResult>";
            Assert.Equal("103|", retorno.EnviarLoteRpsResposta(envio, ref lote, ref protocolo));
            Assert.Equal("P-77", protocolo);

            string erro = "<ConsultarSituacaoLoteRPSResult xmlns=\"http://tempuri.org/\"><ConsultarSituacaoLoteRpsResposta><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E4</Codigo><Mensagem>Lote inexistente</Mensagem></MensagemRetorno></ListaMensagemRetorno></ConsultarSituacaoLoteRpsResposta></ConsultarSituacaoLoteRPSResult>";
            // The error list is returned as the result, while Situacao 3 still comes out through
            // the ref.
            Assert.Equal("<Erro>E4</Erro><DescErro>Lote inexistente</DescErro>", retorno.ConsultarSituacaoLoteRpsResposta(erro, ref situacao));
            Assert.Equal("3", situacao);
        }

        // ---------- ABRASF 2.01 (Vitória) ----------

        [Fact]
        public void Abrasf201_LoteDeVitoria_TrazADeclaracaoComOsValoresDoDocumento()
        {
            XmlDocument doc = Xml(new MontaXmlAbrasf00201(Documento()).EnviarLoteRpsEnvio());

            Assert.Equal(Abrasf, doc.DocumentElement.NamespaceURI);
            // As in 1.00, the version is on the lot element, here 2.01.
            Assert.Equal("2.01", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("versao"));
            Assert.Equal("11222333000181", Valor(doc, "LoteRps/CpfCnpj/Cnpj"));
            Assert.Equal("1234", Valor(doc, "InfDeclaracaoPrestacaoServico/Rps/IdentificacaoRps/Numero"));
            // Competencia is the emission date alone; 10:20:30 is dropped.
            Assert.Equal("2024-03-15", Valor(doc, "InfDeclaracaoPrestacaoServico/Competencia"));
            // The 2.01 rate is a percent with two decimals, unlike the 0.0500 fraction written by
            // the 1.00 builder.
            Assert.Equal("5.00", Valor(doc, "Valores/Aliquota"));
            // ExigibilidadeISS is always 1 here, because Documento sets nothing that could change
            // it.
            Assert.Equal("1", Valor(doc, "Servico/ExigibilidadeISS"));
            Assert.Contains("Suporte técnico & manutenção", Valor(doc, "Servico/Discriminacao"));
            Assert.Equal("44555666000177", Valor(doc, "InfDeclaracaoPrestacaoServico/Tomador/IdentificacaoTomador/CpfCnpj/Cnpj"));
            Assert.Equal("contato@cliente.example", Valor(doc, "Tomador/Contato/Email"));
        }

        [Fact]
        public void Abrasf201_ConsultasECancelamento_LevamProtocoloRpsENota()
        {
            MontaXmlAbrasf00201 monta = new MontaXmlAbrasf00201(Documento());

            Assert.Equal("PROT-9", Valor(Xml(monta.ConsultarLoteRps("PROT-9")), "ConsultarLoteRpsEnvio/Protocolo"));
            Assert.Equal("1234", Valor(Xml(monta.ConsultarNfseRpsEnvio()), "ConsultarNfseRpsEnvio/IdentificacaoRps/Numero"));
            XmlDocument cancela = Xml(monta.CancelarNfseEnvio());
            // The cancellation identifies the note by number and by the provider's CNPJ, here
            // under a CpfCnpj wrapper instead of a bare Cnpj as in 1.00.
            Assert.Equal("1234", Valor(cancela, "IdentificacaoNfse/Numero"));
            Assert.Equal("11222333000181", Valor(cancela, "IdentificacaoNfse/CpfCnpj/Cnpj"));
        }

        [Fact]
        public void RetornoAbrasf00201_CancelamentoComDataHoraEErroDoLote()
        {
            RetornoXMLAbrasf00201 retorno = new RetornoXMLAbrasf00201();
            string cancelamento = string.Empty, nota = string.Empty;

            Assert.Equal("100", retorno.CancelarNfseResposta("<CancelarNfseResposta xmlns=\"" + Abrasf + "\"><RetCancelamento><NfseCancelamento><Confirmacao Id=\"cancelamento_C1\"><Pedido/><DataHora>2024-03-20T08:00:00</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>", ref cancelamento));
            // The confirmation's DataHora is written as DataCanc ahead of the authorization taken
            // from the Id.
            Assert.Equal("<DataCanc>2024-03-20T08:00:00</DataCanc><autorizacao>C1</autorizacao>", cancelamento);

            // Lot errors come under ListaMensagemRetornoLote, each with an RPS id. The id is not
            // part of the result, which holds the same Erro pairs, and nota stays empty.
            Assert.Equal("<Erro>E160</Erro><DescErro>Alíquota inválida</DescErro>", retorno.ConsultaLoteRpsResposta("<ConsultarLoteRpsResposta><Situacao>3</Situacao><ListaMensagemRetornoLote><MensagemRetorno><IdentificacaoRps><Numero>1234</Numero></IdentificacaoRps><Codigo>E160</Codigo><Mensagem>Alíquota inválida</Mensagem></MensagemRetorno></ListaMensagemRetornoLote></ConsultarLoteRpsResposta>", ref nota));
            Assert.Equal(string.Empty, nota);
        }

        // ---------- ISS Online 2.02 síncrono (Itanhaém) ----------

        [Fact]
        public void ISSOnline20B_LoteSincrono_ComTomadorServicoEMetodoInfo()
        {
            // Global access key that the synchronous builder copies into MetodoInfo/Seguranca.
            ConfiguracaoEmpresa.CodChaveAcesso = "CHAVE-1";

            XmlDocument doc = Xml(new XMLISSOnline20B(Documento(), "").EnviarLoteRpsEnvio());

            // The synchronous variant uses a different root element from the lot builders, and its
            // version on the first child is 2.02.
            Assert.Equal("EnviarLoteRpsSincronoEnvio", doc.DocumentElement.LocalName);
            Assert.Equal("2.02", ((XmlElement)doc.DocumentElement.FirstChild).GetAttribute("versao"));
            Assert.Equal("1234", Valor(doc, "Rps/IdentificacaoRps/Numero"));
            Assert.Equal("2024-03-15T10:20:30", Valor(doc, "Rps/DataEmissao"));
            Assert.Equal("350.00", Valor(doc, "Valores/ValorServicos"));
            // The taker is written under TomadorServico, not under the Tomador name used by the
            // other layouts.
            Assert.Equal("Cliente & Filhos Ltda", Valor(doc, "TomadorServico/RazaoSocial"));
            Assert.Equal("CHAVE-1", Valor(doc, "MetodoInfo/Seguranca/ChaveAcesso"));
            Assert.Equal("RecepcionarLoteRpsSincrono", Valor(doc, "MetodoInfo/Versao/VersaoMetodo"));
        }

        [Fact]
        public void ISSOnline20B_SituacaoDoLotePeloRpsECancelamentoDaNota()
        {
            XMLISSOnline20B monta = new XMLISSOnline20B(Documento(), "");

            XmlDocument situacao = Xml(monta.ConsultarSituacaoLoteRpsEnvio("PROT-9"));
            // The situation request is built as an RPS query, so the given protocol is not among
            // the checked fields.
            Assert.Equal("ConsultarNfseRpsEnvio", situacao.DocumentElement.LocalName);
            Assert.Equal("1234", Valor(situacao, "IdentificacaoRps/Numero"));
            XmlDocument cancela = Xml(monta.CancelarNfseEnvio());
            Assert.Equal("1234", Valor(cancela, "IdentificacaoNfse/Numero"));
            // Each request names its method in MetodoInfo/Versao/VersaoMetodo, here
            // CancelarNfseEnvio.
            Assert.Equal("CancelarNfseEnvio", Valor(cancela, "MetodoInfo/Versao/VersaoMetodo"));
        }

        [Fact]
        public void RetornoISSOnline20B_RespostaSincronaConsultaPorRpsEErro()
        {
            RetornoXMLISSOnline20B retorno = new RetornoXMLISSOnline20B();
            string lote = string.Empty, protocolo = string.Empty, nota = string.Empty, cancelamento = string.Empty;

            // The synchronous send reply still yields 103| and the protocol through the refs.
            Assert.Equal("103|", retorno.EnviarLoteRpsResposta("<EnviarLoteRpsSincronoResposta><NumeroLote>57</NumeroLote><Protocolo>S-1</Protocolo></EnviarLoteRpsSincronoResposta>", ref lote, ref protocolo));
            Assert.Equal("S-1", protocolo);

            // An RPS query reply without ListaNfse is still read, giving the note 88 and the code
            // V8.
            Assert.Equal("100", retorno.ConsultaLoteRpsResposta("<ConsultarNfseRpsResposta><CompNfse><Nfse><InfNfse><Numero>88</Numero><CodigoVerificacao>V8</CodigoVerificacao></InfNfse></Nfse></CompNfse></ConsultarNfseRpsResposta>", ref nota));
            Assert.Equal("<nfse>88</nfse><autorizacao>V8</autorizacao>", nota);

            // An error list in the cancellation reply returns the Erro pair instead of 100.
            Assert.Equal("<Erro>E79</Erro><DescErro>NFS-e já cancelada</DescErro>", retorno.CancelarNfseResposta("<CancelarNfseResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E79</Codigo><Mensagem>NFS-e já cancelada</Mensagem></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>", ref cancelamento));
        }
    }
}
