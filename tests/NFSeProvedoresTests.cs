/*
 * Checks the NFS-e request builders and response readers for the ABRASF 1.00, ABRASF 2.02 and ISS
 * Online layouts with no network involved. Each test either builds a request from the sample
 * document returned by Documento or feeds fixed response text to a reader. Builders that return
 * text are parsed with Xml and searched with the namespace-blind helpers Textos and Texto, so one
 * query works whether an element is unprefixed, default-namespaced or prefixed. ABRASF 2.02
 * builders return proxy request objects instead, whose header and data strings are parsed
 * separately. Readers return a status string and pass the note, protocol, date or situation back
 * through out or ref parameters, or they return the collected error messages.
 */
using System;
using System.Linq;
using System.Xml;
using APP.Framework.ModeloNFSe;
using APP.Framework.XMLLibrary;
using Xunit;
using Alfenas = APP.Framework.WSProducaoNFSe.MG_P_Alfenas;
using TresLagoas = APP.Framework.WSProducaoNFSe.MS_P_TresLagoas;

namespace APP.BraneTo.MonitorNFe.Tests
{
    /// <summary>Montadores e leitores de XML dos provedores ABRASF 1.00, ABRASF 2.02 e ISS Online, como as cidades os chamam.</summary>
    [Collection("Estado global")]
    public class NFSeProvedoresTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the sample company is loaded again
        /// before each one. The class shares its collection with the NF-e test classes, so xUnit
        /// does not run them in parallel.
        /// </summary>
        public NFSeProvedoresTests()
        {
            EmpresaExemplo.Carrega();
        }

        /// <summary>RPS 321 do lote 45, com dois itens de serviço e tomador pessoa jurídica.</summary>
        private static MDoctoNFSe Documento()
        {
            // The values are chosen so outputs can be traced. ValorServicos 150.00 is the sum of
            // the item totals 100.00 and 50.00, and ValorIss 7.50 is 5% of BaseCalculo 150.00.
            // Protocolo shows up as LOTE in the ISS Online cancellation.
            MDoctoNFSe docto = new MDoctoNFSe
            {
                NumeroLote = 45,
                Numero = 321,
                Serie = "A",
                DataEmissao = new DateTime(2024, 3, 15, 10, 30, 0),
                ValorServicos = 150.00m,
                BaseCalculo = 150.00m,
                Aliquota = 5.00m,
                ValorIss = 7.50m,
                Protocolo = "778899",
            };
            // InscricaoMunicipal is expected back in the ABRASF 1.00 lot query's Prestador block
            // and in the ISS Online IDENTIFICACAO/INSCRICAO element.
            docto.Prestador.Cnpj = "11222333000181";
            docto.Prestador.InscricaoMunicipal = "98765";
            docto.Prestador.CodMun = 3118601;
            docto.Tomador.Cnpj = "44555666000199";
            // The ampersand forces every builder to escape the name. Unescaped text would make Xml
            // throw when the request is loaded, and the assertion compares the value after
            // parsing.
            docto.Tomador.RazaoSocial = "Cliente & Filhos Ltda";
            docto.Tomador.Endereco = "Rua das Flores";
            docto.Tomador.Numero = "100";
            docto.Tomador.Bairro = "Centro";
            // The tomador's municipality code differs from the prestador's CodMun, so the ABRASF
            // 1.00 Endereco assertion shows which of the two the builder took.
            docto.Tomador.CodMunicipio = 3550308;
            docto.Tomador.Uf = "SP";
            docto.Tomador.Cep = "01001000";
            docto.Tomador.Email = "compras@cliente.example";
            // Each ValorTotal equals Quantidade times ValorUnit, for example 2 × 50.00 = 100.00.
            // In ABRASF each item becomes text such as "Consultoria - Qtde: 2 - Valor: 100.00",
            // and the items are joined with " | ". In ISS Online each item gets its own DESCRICAO
            // and QUANTIDADE elements, and 2 becomes 2.0000.
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Consultoria", Quantidade = 2, ValorUnit = 50.00m, ValorTotal = 100.00m, ListServ = "17.01", CodigoMunicipio = "3118601" });
            docto.Item.Add(new MDoctoNFSeItem { Discriminacao = "Treinamento", Quantidade = 1, ValorUnit = 50.00m, ValorTotal = 50.00m, ListServ = "17.01", CodigoMunicipio = "3118601" });
            return docto;
        }

        /// <summary>
        /// LoadXml throws XmlException on malformed text, so builder output that is not well-formed
        /// fails the test before any assertion runs.
        /// </summary>
        private static XmlDocument Xml(string texto)
        {
            XmlDocument documento = new XmlDocument();
            documento.LoadXml(texto);
            return documento;
        }

        /// <summary>
        /// local-name() ignores prefixes and namespaces, so one name finds &lt;Numero&gt;,
        /// &lt;tipos:Numero&gt; or a default-namespaced element. Matches come back in document
        /// order, and an absent name yields an empty array.
        /// </summary>
        private static string[] Textos(XmlDocument documento, string nome)
        {
            return documento.SelectNodes("//*[local-name()='" + nome + "']").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        /// <summary>
        /// First throws InvalidOperationException when nothing matches, so a missing element fails
        /// the test. Only the first match in document order is read, so use the parent overload
        /// when a name repeats.
        /// </summary>
        private static string Texto(XmlDocument documento, string nome)
        {
            return Textos(documento, nome).First();
        }

        /// <summary>
        /// Matches only a direct child of the named parent, which separates duplicates such as the
        /// prestador's and tomador's Cnpj. When nothing matches, SelectSingleNode returns null and
        /// reading InnerText throws, which fails the test.
        /// </summary>
        private static string Texto(XmlDocument documento, string pai, string nome)
        {
            return documento.SelectSingleNode("//*[local-name()='" + pai + "']/*[local-name()='" + nome + "']").InnerText;
        }

        // ---- ABRASF 1.00: GovernancaBrasil (Contagem), WebISS (Uberaba), Ábaco (Primavera do Leste), Ginfes (São José do Rio Preto)

        [Fact]
        public void Abrasf10_Lote_LevaOsDadosDoDocumento()
        {
            XmlDocument lote = Xml(new MontaXMLGovernancaBrasil(Documento()).EnviarLoteRpsEnvio());

            Assert.Equal("EnviarLoteRpsEnvio", lote.DocumentElement.LocalName);
            Assert.Equal("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", lote.DocumentElement.NamespaceURI);
            // The lot Id attribute is "L" followed by NumeroLote, so lot 45 gives "L45".
            Assert.Equal("L45", lote.SelectSingleNode("//*[local-name()='LoteRps']/@Id").Value);
            Assert.Equal("45", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "IdentificacaoRps", "Numero"));
            Assert.Equal("2024-03-15T10:30:00", Texto(lote, "DataEmissao"));
            Assert.Equal("150.00", Texto(lote, "ValorServicos"));
            Assert.Equal("7.50", Texto(lote, "ValorIss"));
            // ABRASF 1.00 writes the rate as a fraction with four decimals, so Aliquota 5.00
            // becomes 5.00 / 100 = 0.0500. ABRASF 2.02 and ISS Online keep 5.00.
            Assert.Equal("0.0500", Texto(lote, "Aliquota"));
            Assert.Equal("17.01", Texto(lote, "ItemListaServico"));
            Assert.Equal("Consultoria - Qtde: 2 - Valor: 100.00 | Treinamento - Qtde: 1 - Valor: 50.00", Texto(lote, "Discriminacao"));
            Assert.Equal("11222333000181", Texto(lote, "Prestador", "Cnpj"));
            // The tomador's CNPJ sits under CpfCnpj, which keeps it apart from the prestador's
            // Cnpj.
            Assert.Equal("44555666000199", Texto(lote, "CpfCnpj", "Cnpj"));
            Assert.Equal("Cliente & Filhos Ltda", Texto(lote, "Tomador", "RazaoSocial"));
            Assert.Equal("3550308", Texto(lote, "Endereco", "CodigoMunicipio"));
        }

        [Fact]
        public void Ginfes_Lote_TemOsPrefixosENamespacesDaVersao3()
        {
            // The second argument is the prefix for the types elements. The assertions below find
            // it on the inner Numero, while the message elements use ns3.
            string texto = new MontaXmlGissOnline(Documento(), "tipos:").EnviarLoteRpsEnvio();
            XmlDocument lote = Xml(texto);

            // This is checked on the raw text because the exact declaration, with nothing before
            // the root, and the literal ns3 prefix cannot be seen through namespace-blind queries.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ns3:EnviarLoteRpsEnvio", texto);
            Assert.Equal("http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd", lote.DocumentElement.NamespaceURI);
            XmlNode numero = lote.SelectSingleNode("//*[local-name()='InfRps']/*[local-name()='IdentificacaoRps']/*[local-name()='Numero']");
            // Name is the qualified name, so this confirms the constructor's prefix reached the
            // element. NamespaceURI confirms the prefix is bound to the types namespace.
            Assert.Equal("tipos:Numero", numero.Name);
            Assert.Equal("http://www.ginfes.com.br/tipos_v03.xsd", numero.NamespaceURI);
            Assert.Equal("321", numero.InnerText);
            // The root's first child keeps the message prefix, so only nested type elements carry
            // the prefix passed in.
            Assert.Equal("ns3:LoteRps", lote.DocumentElement.FirstChild.Name);
        }

        [Fact]
        public void Abrasf10_ConsultasECancelamento_LevamProtocoloENumeros()
        {
            // One sample document feeds every builder. The lot queries take the protocol "P-123"
            // as an argument rather than reading docto.Protocolo.
            MDoctoNFSe docto = Documento();
            XmlDocument situacao = Xml(new MontaXMLWebISS(docto).ConsultarSituacaoLoteRpsEnvio("P-123"));
            XmlDocument consultaLote = Xml(new MontaXMLAbaco(docto).ConsultarLoteRps("P-123"));
            XmlDocument consultaRps = Xml(new MontaXMLGovernancaBrasil(docto).ConsultarNfseRpsEnvio());
            XmlDocument cancelamento = Xml(new MontaXMLGovernancaBrasil(docto).CancelarNfseEnvio());
            XmlDocument cancelamentoGinfes = Xml(new MontaXmlGissOnline(docto, "tipos:").CancelarNfseEnvio());

            // Different ABRASF 1.00 builders emit different root namespaces for the same kind of
            // request, so each is checked against its own.
            Assert.Equal("http://www.abrasf.org.br/nfse", situacao.DocumentElement.NamespaceURI);
            Assert.Equal("P-123", Texto(situacao, "Protocolo"));
            Assert.Equal("http://www.e-nfs.com.br", consultaLote.DocumentElement.NamespaceURI);
            Assert.Equal("P-123", Texto(consultaLote, "Protocolo"));
            Assert.Equal("98765", Texto(consultaLote, "Prestador", "InscricaoMunicipal"));
            Assert.Equal("321", Texto(consultaRps, "IdentificacaoRps", "Numero"));
            // Cancellation sends the document's Numero, 321, as the NFS-e number, and the request
            // Id is "C" plus that number.
            Assert.Equal("321", Texto(cancelamento, "IdentificacaoNfse", "Numero"));
            Assert.Equal("C321", cancelamento.SelectSingleNode("//*[local-name()='InfPedidoCancelamento']/@Id").Value);
            Assert.Equal("http://www.ginfes.com.br/servico_cancelar_nfse_envio", cancelamentoGinfes.DocumentElement.NamespaceURI);
            Assert.Equal("321", Texto(cancelamentoGinfes, "NumeroNfse"));
        }

        /// <summary>
        /// This sample lot-send response is in a default namespace, so the reader must find
        /// NumeroLote, DataRecebimento and Protocolo through it.
        /// </summary>
        private const string EnvioAbrasf10 =
            "<EnviarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse\"><NumeroLote>45</NumeroLote>" +
            "<DataRecebimento>2024-03-15T10:31:00</DataRecebimento><Protocolo>PR-9</Protocolo></EnviarLoteRpsResposta>";

        /// <summary>
        /// This lot query response has no namespace at all. It holds one note whose Numero and
        /// CodigoVerificacao are expected back in the note string.
        /// </summary>
        private const string ConsultaAbrasf10 =
            "<ConsultarLoteRpsResposta><ListaNfse><CompNfse><Nfse><InfNfse><Numero>2024001</Numero><CodigoVerificacao>AB12-CD</CodigoVerificacao>" +
            "<IdentificacaoRps><Numero>321</Numero></IdentificacaoRps></InfNfse></Nfse></CompNfse></ListaNfse></ConsultarLoteRpsResposta>";

        /// <summary>
        /// This error response uses the ns2 prefix and carries two messages. It tests that readers
        /// handle prefixed names and return every message, not just the first.
        /// </summary>
        private const string ErrosAbrasf10 =
            "<ns2:ConsultarLoteRpsResposta xmlns:ns2=\"http://www.abrasf.org.br/nfse\"><ns2:ListaMensagemRetorno>" +
            "<ns2:MensagemRetorno><ns2:Codigo>E10</ns2:Codigo><ns2:Mensagem>RPS já informado</ns2:Mensagem></ns2:MensagemRetorno>" +
            "<ns2:MensagemRetorno><ns2:Codigo>E45</ns2:Codigo><ns2:Mensagem>CNPJ do tomador inválido</ns2:Mensagem></ns2:MensagemRetorno>" +
            "</ns2:ListaMensagemRetorno></ns2:ConsultarLoteRpsResposta>";

        [Fact]
        public void Abrasf10_Sucesso_DaProtocoloNumeroECodigoDeVerificacao()
        {
            RetornoXMLGovernancaBrasil retorno = new RetornoXMLGovernancaBrasil();
            string data, protocolo, nota, situacao;

            // The send reader returns "103|" and fills the date and protocol from DataRecebimento
            // and Protocolo.
            Assert.Equal("103|", retorno.EnviarLoteRpsResposta(EnvioAbrasf10, out data, out protocolo));
            Assert.Equal("PR-9", protocolo);
            Assert.Equal("2024-03-15T10:31:00", data);
            // The query reader returns "100" and builds the note string from InfNfse: Numero goes
            // into <nfse> and CodigoVerificacao into <autorizacao>.
            Assert.Equal("100", retorno.ConsultaLoteRpsResposta(ConsultaAbrasf10, out nota));
            Assert.Equal("<nfse>2024001</nfse><autorizacao>AB12-CD</autorizacao>", nota);
            // A situation response without messages yields an empty string, and the Situacao text
            // is passed out unchanged.
            Assert.Equal(string.Empty, retorno.ConsultarSituacaoLoteRpsResposta("<ConsultarSituacaoLoteRpsResposta><NumeroLote>45</NumeroLote><Situacao>4</Situacao></ConsultarSituacaoLoteRpsResposta>", out situacao));
            Assert.Equal("4", situacao);
        }

        [Fact]
        public void Abrasf10_Erro_DevolveTodasAsMensagens()
        {
            // These are initialized because the readers take ref parameters, which C# requires to
            // be definitely assigned. The test later asserts that nota is still empty.
            string nota = string.Empty, situacao = string.Empty;

            string erros = new RetornoXMLWebISS().ConsultaLoteRpsResposta(ErrosAbrasf10, ref nota);
            // The error sample becomes a situation response by renaming the root and inserting
            // Situacao 3 before the message list, so both readers see the same messages.
            string errosSituacao = new RetornoXMLAbaco().ConsultarSituacaoLoteRpsResposta(ErrosAbrasf10.Replace("ConsultarLoteRpsResposta", "ConsultarSituacaoLoteRpsResposta").Replace("<ns2:ListaMensagemRetorno>", "<ns2:Situacao>3</ns2:Situacao><ns2:ListaMensagemRetorno>"), ref situacao);

            // Each MensagemRetorno becomes an <Erro> holding its Codigo, followed by a <DescErro>
            // holding its Mensagem, in document order. This string is returned in place of a
            // status code.
            Assert.Equal("<Erro>E10</Erro><DescErro>RPS já informado</DescErro><Erro>E45</Erro><DescErro>CNPJ do tomador inválido</DescErro>", erros);
            Assert.Equal(string.Empty, nota);
            Assert.Equal(erros, errosSituacao);
            Assert.Equal("3", situacao);
        }

        [Fact]
        public void Abrasf10_CancelamentoConfirmado_DaDataENumero()
        {
            string cancelamento = string.Empty;
            string resposta =
                "<CancelarNfseResposta><Cancelamento><Confirmacao Id=\"c1\"><Pedido><InfPedidoCancelamento><IdentificacaoNfse><Numero>2024001</Numero></IdentificacaoNfse>" +
                "</InfPedidoCancelamento></Pedido><InfConfirmacaoCancelamento><Sucesso>true</Sucesso><DataHora>2024-03-20T09:00:00</DataHora>" +
                "</InfConfirmacaoCancelamento></Confirmacao></Cancelamento></CancelarNfseResposta>";

            // A confirmed cancellation returns "100". The string carries DataHora as <DataCanc>
            // and the IdentificacaoNfse number as <autorizacao>, in that order.
            Assert.Equal("100", new RetornoXMLAbaco().CancelarNfseResposta(resposta, ref cancelamento));
            Assert.Equal("<DataCanc>2024-03-20T09:00:00</DataCanc><autorizacao>2024001</autorizacao>", cancelamento);
        }

        // ---- ABRASF 2.02 nos objetos dos proxies: FlyNotas (Alfenas), Nea Informática (Três Lagoas)

        [Fact]
        public void Abrasf20_Lote_VaiNoObjetoDoProxyComOsDadosDoDocumento()
        {
            // ABRASF 2.02 builders return the proxy's request object rather than text. Its header
            // and data are separate XML strings.
            Alfenas.RecepcionarLoteRps pedido = new MontaXMLFlyNotas(Documento()).EnviarLoteRpsEnvio();
            XmlDocument cabecalho = Xml(pedido.nfseCabecMsg);
            XmlDocument lote = Xml(pedido.nfseDadosMsg);

            Assert.Equal("2.02", Texto(cabecalho, "versaoDados"));
            Assert.Equal("http://www.betha.com.br/e-nota-contribuinte-ws", lote.DocumentElement.NamespaceURI);
            Assert.Equal("45", Texto(lote, "NumeroLote"));
            Assert.Equal("321", Texto(lote, "IdentificacaoRps", "Numero"));
            // Competencia is the date part of DataEmissao, without the time.
            Assert.Equal("2024-03-15", Texto(lote, "Competencia"));
            Assert.Equal("150.00", Texto(lote, "ValorServicos"));
            // The rate stays a percentage here, 5.00, in contrast with ABRASF 1.00's 0.0500.
            Assert.Equal("5.00", Texto(lote, "Aliquota"));
            Assert.Equal("44555666000199", Texto(lote, "IdentificacaoTomador", "CpfCnpj"));
            // Only the second item's part is checked, with Contains; the separator is covered by
            // the ABRASF 1.00 test.
            Assert.Contains("Treinamento - Qtde: 1 - Valor: 50.00", Texto(lote, "Discriminacao"));
        }

        [Fact]
        public void Abrasf20_ConsultasECancelamento_LevamProtocoloENumeros()
        {
            // One builder instance serves all three requests, and each proxy object's nfseDadosMsg
            // is parsed on its own.
            MontaXMLNeaInformatica monta = new MontaXMLNeaInformatica(Documento());
            TresLagoas.ConsultarLoteRps consultaLote = monta.ConsultarLoteRps("PR-9");
            TresLagoas.ConsultarNfsePorRps consultaRps = monta.ConsultarNfseRpsEnvio();
            TresLagoas.CancelarNfse cancelamento = monta.CancelarNfse();

            Assert.Equal("PR-9", Texto(Xml(consultaLote.nfseDadosMsg), "Protocolo"));
            Assert.Equal("321", Texto(Xml(consultaRps.nfseDadosMsg), "IdentificacaoRps", "Numero"));
            Assert.Equal("321", Texto(Xml(cancelamento.nfseDadosMsg), "IdentificacaoNfse", "Numero"));
            Assert.Equal("http://www.abrasf.org.br/nfse.xsd", Xml(cancelamento.nfseDadosMsg).DocumentElement.NamespaceURI);
        }

        [Fact]
        public void Abrasf20_RespostaDoProxy_DaSituacaoENota()
        {
            RetornoXMLFlyNotas retorno = new RetornoXMLFlyNotas(Documento());
            string situacao, nota = string.Empty;
            // Unwraps the proxy response and returns the XML text held in @return as a string for
            // the readers below.
            string xml = retorno.ConsultarLoteRpsResponse(new Alfenas.ConsultarLoteRpsResponse { @return = ConsultaAbrasf10 });

            // ConsultaAbrasf10 has no Situacao element, yet the situation comes back as "4". This
            // reader therefore works it out from the response content rather than reading it.
            Assert.Equal(string.Empty, retorno.ConsultarSituacaoLoteRpsResposta(xml, out situacao));
            Assert.Equal("4", situacao);
            // The unwrapped text is read by RetornoXMLAbrasf001, which gives the same note string
            // as the direct ABRASF 1.00 response.
            Assert.Equal("100", new RetornoXMLAbrasf001().ConsultaLoteRpsResposta(xml, ref nota));
            Assert.Equal("<nfse>2024001</nfse><autorizacao>AB12-CD</autorizacao>", nota);
            // The send response is returned exactly as received.
            Assert.Equal(EnvioAbrasf10, retorno.RecepcionarLoteRpsResponse(new Alfenas.RecepcionarLoteRpsResponse { @return = EnvioAbrasf10 }));
        }

        [Fact]
        public void Abrasf20_RespostaComErro_DaSituacaoEMensagens()
        {
            RetornoXMLNeaInformatica retorno = new RetornoXMLNeaInformatica(Documento());
            string situacao = string.Empty, emProcessamento = string.Empty;

            // The proxy response is unwrapped and read in one expression. An error list gives
            // situation "3", and the returned object is the same Erro/DescErro string the ABRASF
            // 1.00 readers build.
            object erros = retorno.ConsultarSituacaoLoteRpsResposta(retorno.ConsultarLoteRpsResponse(new TresLagoas.ConsultarLoteRpsResponse { @return = ErrosAbrasf10 }), ref situacao);
            // Only the situation matters here. A list whose single message is E92 sets it to "2",
            // and the returned value is discarded.
            retorno.ConsultarSituacaoLoteRpsResposta("<ConsultarLoteRpsResposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo><Mensagem>Lote em processamento</Mensagem></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>", ref emProcessamento);

            Assert.Equal("3", situacao);
            Assert.Equal("<Erro>E10</Erro><DescErro>RPS já informado</DescErro><Erro>E45</Erro><DescErro>CNPJ do tomador inválido</DescErro>", erros);
            Assert.Equal("2", emProcessamento);
        }

        // ---- ISS Online da Assessor Público (Araçatuba, classe OperacoesNFSeApucarana)

        [Fact]
        public void ISSOnline_Lote_LevaNotaEServicos()
        {
            XmlDocument lote = Xml(new MontaXMLISSOnline(Documento()).EnvioLoteRPS());

            Assert.Equal("98765", Texto(lote, "IDENTIFICACAO", "INSCRICAO"));
            // MESCOMP is the two-digit month of DataEmissao, and DATAEMISSAO is written as
            // dd/MM/yyyy.
            Assert.Equal("03", Texto(lote, "MESCOMP"));
            Assert.Equal("45", Texto(lote, "NOTA", "LOTE"));
            Assert.Equal("321", Texto(lote, "NOTA", "SEQUENCIA"));
            Assert.Equal("15/03/2024", Texto(lote, "DATAEMISSAO"));
            Assert.Equal("5.00", Texto(lote, "ALIQUOTAAPLICADA"));
            Assert.Equal("44555666000199", Texto(lote, "CPFCNPJ"));
            // There is one DESCRICAO and one QUANTIDADE per item, in item order, with quantities
            // at four decimals.
            Assert.Equal(new[] { "Consultoria", "Treinamento" }, Textos(lote, "DESCRICAO"));
            Assert.Equal(new[] { "2.0000", "1.0000" }, Textos(lote, "QUANTIDADE"));
        }

        [Fact]
        public void ISSOnline_ConsultaECancelamento_LevamLoteESequencia()
        {
            // Both requests identify the note by LOTE and SEQUENCIA but take LOTE from different
            // fields. The query sends NumeroLote 45 and the cancellation sends Protocolo 778899;
            // both send Numero 321 as SEQUENCIA.
            XmlDocument consulta = Xml(new MontaXMLISSOnline(Documento()).ConsultarLoteRps());
            XmlDocument cancelamento = Xml(new MontaXMLISSOnline(Documento()).CancelarNfseEnvio());

            Assert.Equal("45", Texto(consulta, "LOTE"));
            Assert.Equal("321", Texto(consulta, "SEQUENCIA"));
            Assert.Equal("778899", Texto(cancelamento, "LOTE"));
            Assert.Equal("321", Texto(cancelamento, "SEQUENCIA"));
        }

        [Fact]
        public void ISSOnline_Respostas_DaoLoteNotaOuErros()
        {
            RetornoXMLISSOnline retorno = new RetornoXMLISSOnline();
            string protocolo = string.Empty, nota = string.Empty;

            // On success the reader copies Mensagem into protocolo and returns "103|". The same
            // method returns the error string instead when ERRO elements are present.
            Assert.Equal("103|", retorno.EnviarLoteRpsResposta("<RETORNO><Mensagem>5501</Mensagem></RETORNO>", ref protocolo));
            Assert.Equal("5501", protocolo);
            // COD becomes <nfse> and CODVERIFICACAO becomes <autorizacao>; LOTE and SEQUENCIA do
            // not appear in the note string.
            Assert.Equal("100", retorno.ConsultaLoteRpsResposta("<NFSE><NOTA><LOTE>45</LOTE><SEQUENCIA>321</SEQUENCIA><COD>880</COD><CODVERIFICACAO>X7Y8</CODVERIFICACAO></NOTA></NFSE>", ref nota));
            Assert.Equal("<nfse>880</nfse><autorizacao>X7Y8</autorizacao>", nota);
            // Each ERRO element becomes an <Erro> with the fixed code 200 and its text as
            // <DescErro>, since the response carries no code of its own.
            Assert.Equal("<Erro>200</Erro><DescErro>Inscrição inválida</DescErro><Erro>200</Erro><DescErro>Atividade não cadastrada</DescErro>",
                retorno.EnviarLoteRpsResposta("<RETORNO><ERRO>Inscrição inválida</ERRO><ERRO>Atividade não cadastrada</ERRO></RETORNO>", ref protocolo));
        }
    }
}
