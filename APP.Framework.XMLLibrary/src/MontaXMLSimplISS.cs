/*
 * Builds SimplISS requests from one document and turns the replies into pipe-delimited text. The
 * request builders share private pieces: IdentificacaoRps and Prestador appear in the lot and in
 * both queries, and InfRps assembles Servico and Tomador. Each Trata method first casts the reply
 * through Resposta, which throws on a missing or wrong type. It then runs Mensagens, and any
 * returned message overrides the success fields. Every result starts with the xmlRecebido text
 * passed in, and the text TrataEnvioRecepcao produces, or a file holding it, is what
 * ConsultarSituacaoLoteRpsEnvio parses for the protocolo.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using APP.Framework.ModeloNFSe;
    using APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente;
    using APP.Database.XMLDatabase;

    /// <summary>
    /// SimplISS (nfse_3.xsd, ABRASF 1 com itens de serviço): monta as mensagens com os tipos do proxy
    /// SP_P_PresidentePrudente e converte as respostas do serviço no texto que RetornoXMLSimplISS lê:
    /// "dataRecebimento|lote|protocolo", "número|código de verificação", a data do cancelamento ou,
    /// quando há mensagens de erro, "código|mensagem^" por mensagem.
    /// </summary>
    public class MontaXMLSimplISS
    {
        private MDoctoNFSe docto;

        public MontaXMLSimplISS(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio()
        {
            // The lot carries exactly one RPS with QuantidadeRps 1, and its Id is "lote" plus the
            // number, so lot 15 gives "lote15".
            return new EnviarLoteRpsEnvio
            {
                LoteRps = new tcLoteRps
                {
                    Id = "lote" + docto.NumeroLote,
                    NumeroLote = docto.NumeroLote.ToString(),
                    Cnpj = docto.Prestador.Cnpj,
                    InscricaoMunicipal = docto.Prestador.InscricaoMunicipal,
                    QuantidadeRps = 1,
                    ListaRps = new tcRps[] { new tcRps { InfRps = InfRps() } }
                }
            };
        }

        /// <summary>
        /// Consulta da situação do lote. <paramref name="arqRetorno"/> é o arquivo com o retorno do envio
        /// (ou o próprio texto "dataRecebimento|lote|protocolo"); dele sai o protocolo.
        /// </summary>
        public ConsultarSituacaoLoteRpsEnvio ConsultarSituacaoLoteRpsEnvio(string arqRetorno)
        {
            // When arqRetorno names an existing file, its content is read. Otherwise the string
            // itself is parsed.
            string recibo = File.Exists(arqRetorno) ? File.ReadAllText(arqRetorno) : arqRetorno;
            string[] partes = recibo.Trim().Split('|');
            // The protocolo is the third field when there are at least three fields, and the last
            // field otherwise. "X|15|987654" gives "987654", and the bare "987654" gives the same.
            return new ConsultarSituacaoLoteRpsEnvio
            {
                Prestador = Prestador(),
                Protocolo = partes.Length > 2 ? partes[2].Trim() : partes[partes.Length - 1].Trim()
            };
        }

        /// <summary>Consulta da NFS-e pelo RPS do documento.</summary>
        public ConsultarNfseRpsEnvio EnviarLoteRpsResposta()
        {
            // Queries the NFS-e by the document's RPS number, series and type, together with the
            // prestador.
            return new ConsultarNfseRpsEnvio
            {
                IdentificacaoRps = IdentificacaoRps(),
                Prestador = Prestador()
            };
        }

        public CancelarNfseEnvio CancelarNfseEnvio()
        {
            // Identifies the NFS-e by the document Numero with Id "cancelamento" plus that number,
            // and CodigoCancelamento is fixed at "1".
            return new CancelarNfseEnvio
            {
                Pedido = new tcPedidoCancelamento
                {
                    InfPedidoCancelamento = new tcInfPedidoCancelamento
                    {
                        Id = "cancelamento" + docto.Numero,
                        IdentificacaoNfse = new tcIdentificacaoNfse
                        {
                            Numero = docto.Numero.ToString(),
                            Cnpj = docto.Prestador.Cnpj,
                            InscricaoMunicipal = docto.Prestador.InscricaoMunicipal,
                            CodigoMunicipio = docto.Prestador.CodMun.ToString()
                        },
                        CodigoCancelamento = "1"
                    }
                }
            };
        }

        /// <summary>EnviarLoteRpsResposta → "dataRecebimento|lote|protocolo" ou as mensagens.</summary>
        public string TrataEnvioRecepcao(object retorno, string xmlRecebido)
        {
            EnviarLoteRpsResposta resposta = Resposta<EnviarLoteRpsResposta>(retorno);
            string erros = Mensagens(resposta.ListaMensagemRetorno);
            // A reply with no messages but an empty protocolo still counts as failure and yields
            // "E00|LOTE NÃO RECEBIDO^".
            if (erros != string.Empty || string.IsNullOrEmpty(resposta.Protocolo))
            {
                return xmlRecebido + (erros != string.Empty ? erros : "E00|LOTE NÃO RECEBIDO^");
            }
            return xmlRecebido + resposta.DataRecebimento + "|" + resposta.NumeroLote + "|" + resposta.Protocolo;
        }

        /// <summary>
        /// ConsultarSituacaoLoteRpsResposta → "lote|4" quando processado com sucesso; com erro, as mensagens
        /// (com "^"). Lote ainda não processado (situação 2) lança exceção, para o chamador tentar de novo.
        /// </summary>
        public string TrataEnvioSituacaoLote(object retorno, string xmlRecebido)
        {
            ConsultarSituacaoLoteRpsResposta resposta = Resposta<ConsultarSituacaoLoteRpsResposta>(retorno);
            string erros = Mensagens(resposta.ListaMensagemRetorno);
            if (erros != string.Empty)
            {
                return xmlRecebido + erros;
            }

            // Situacao "3" yields an E03 text. Any other value, including null, yields E01.
            switch (resposta.Situacao)
            {
                case "4":
                    return xmlRecebido + resposta.NumeroLote + "|" + resposta.Situacao;
                case "2":
                    throw new Exception("LOTE " + resposta.NumeroLote + " AINDA NÃO PROCESSADO");
                case "3":
                    return xmlRecebido + "E03|LOTE PROCESSADO COM ERRO^";
                default:
                    return xmlRecebido + "E01|LOTE NÃO RECEBIDO^";
            }
        }

        /// <summary>ConsultarNfseRpsResposta → "número|código de verificação" ou as mensagens.</summary>
        public string TrataEnvioConsultaNFSe(object retorno, string xmlRecebido)
        {
            ConsultarNfseRpsResposta resposta = Resposta<ConsultarNfseRpsResposta>(retorno);
            string erros = Mensagens(resposta.ListaMensagemRetorno);
            if (erros != string.Empty)
            {
                return xmlRecebido + erros;
            }
            // When any link from CompNfse to InfNfse is missing, the result is a not-found E00
            // message rather than an exception.
            if (resposta.CompNfse == null || resposta.CompNfse.Nfse == null || resposta.CompNfse.Nfse.InfNfse == null)
            {
                return xmlRecebido + "E00|NFS-E NÃO ENCONTRADA PARA O RPS^";
            }

            tcInfNfse infNfse = resposta.CompNfse.Nfse.InfNfse;
            return xmlRecebido + infNfse.Numero + "|" + infNfse.CodigoVerificacao;
        }

        /// <summary>CancelarNfseResposta → data e hora do cancelamento ou as mensagens.</summary>
        public string TrataEnvioCancelaNFSe(object retorno, string xmlRecebido)
        {
            CancelarNfseResposta resposta = Resposta<CancelarNfseResposta>(retorno);
            string erros = Mensagens(resposta.ListaMensagemRetorno);
            // A reply with no messages and no Cancelamento is reported as E00 "CANCELAMENTO NÃO
            // CONFIRMADO".
            if (erros != string.Empty || resposta.Cancelamento == null)
            {
                return xmlRecebido + (erros != string.Empty ? erros : "E00|CANCELAMENTO NÃO CONFIRMADO^");
            }

            string dataHora = resposta.Cancelamento.Confirmacao != null ? resposta.Cancelamento.Confirmacao.DataHoraCancelamento : null;
            // When the confirmation has no date, the current local time is written in
            // yyyy-MM-ddTHH:mm:ss with no time zone.
            return xmlRecebido + (string.IsNullOrEmpty(dataHora) ? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") : dataHora);
        }

        private static T Resposta<T>(object retorno) where T : class
        {
            // The as-cast gives null both for a null reply and for another type, so either case
            // throws before any field is read.
            T resposta = retorno as T;
            if (resposta == null)
            {
                throw new Exception("Retorno não obtido.");
            }
            return resposta;
        }

        private static string Mensagens(tcMensagemRetorno[] mensagens)
        {
            StringBuilder sb = new StringBuilder();
            if (mensagens != null)
            {
                foreach (tcMensagemRetorno mensagem in mensagens)
                {
                    // Each message becomes "código|mensagem^". For example, code "E10" with
                    // message "CNPJ|inválido" gives "E10|CNPJ inválido^".
                    sb.AppendFormat("{0}|{1}^", Limpa(mensagem.Codigo), Limpa(mensagem.Mensagem));
                }
            }
            return sb.ToString();
        }

        private static string Limpa(string texto)
        {
            // Null becomes empty, and "|" and "^" become spaces, so message text cannot break the
            // separators the callers split on.
            return (texto ?? "").Replace('|', ' ').Replace('^', ' ').Trim();
        }

        private static string SoNumeros(string texto)
        {
            // Keeps only digits, so the CEP "36.400-000" becomes "36400000", and null gives an
            // empty string.
            return new string((texto ?? "").Where(char.IsDigit).ToArray());
        }

        private static decimal Valor(decimal valor)
        {
            // Math.Round without a mode rounds half to even, so 2.345 gives 2.34 and 2.355 gives
            // 2.36.
            return Math.Round(valor, 2);
        }

        private tcIdentificacaoRps IdentificacaoRps()
        {
            // The RPS type is always "1", and the same identification is reused in the lot and in
            // the query by RPS.
            return new tcIdentificacaoRps
            {
                Numero = docto.Numero.ToString(),
                Serie = docto.Serie,
                Tipo = "1"
            };
        }

        private tcIdentificacaoPrestador Prestador()
        {
            return new tcIdentificacaoPrestador
            {
                Cnpj = docto.Prestador.Cnpj,
                InscricaoMunicipal = docto.Prestador.InscricaoMunicipal
            };
        }

        private tcInfRps InfRps()
        {
            // NaturezaOperacao is "3" only when BaseCalculo is zero. The special regime sends only
            // its first character and stays null when the setting is empty.
            return new tcInfRps
            {
                Id = "rps" + docto.Numero,
                IdentificacaoRps = IdentificacaoRps(),
                DataEmissao = docto.DataEmissao,
                NaturezaOperacao = docto.BaseCalculo == 0 ? "3" : "1",
                RegimeEspecialTributacao = string.IsNullOrEmpty(Empresa.RegimeEspTrib) ? null : Empresa.RegimeEspTrib.Substring(0, 1),
                OptanteSimplesNacional = Empresa.SimplesNacional == "SIM" ? "1" : "2",
                IncentivadorCultural = Empresa.IncentivadorCultural == "SIM" ? "1" : "2",
                Status = "1",
                Servico = Servico(),
                Prestador = Prestador(),
                Tomador = Tomador()
            };
        }

        private tcDadosServico Servico()
        {
            string discriminacao = string.Empty;
            List<tcItemServico> itens = new List<tcItemServico>();
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                // Each item adds " Produto: d / Quantidade: q / Valor: v", using the default
                // current-culture text of the numbers. Descriptions over 100 characters are cut
                // for ItensServico only.
                discriminacao += " Produto: " + item.Discriminacao + " / Quantidade: " + item.Quantidade + " / Valor: " + item.ValorUnit;
                string descricao = item.Discriminacao ?? "";
                itens.Add(new tcItemServico
                {
                    Descricao = descricao.Length > 100 ? descricao.Substring(0, 100) : descricao,
                    Quantidade = Valor(item.Quantidade),
                    ValorUnitario = Valor(item.ValorUnit)
                });
            }
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                discriminacao += " / Observações: " + docto.InfComplementar;
            }
            // Text over 2000 characters is cut to 1999. The Trim below then removes the leading
            // space that the first " Produto:" adds.
            if (discriminacao.Length > 2000)
            {
                discriminacao = discriminacao.Substring(0, 1999);
            }

            // ValorLiquidoNfse subtracts every retention, the retained ISS, OutrasRetencoes and
            // the unconditioned discount, so 1000 services with ISS 50 and PIS 6.5 retained gives
            // 943.50. The rate becomes a fraction rounded to four places, so 2.5 gives 0.025.
            // ItemListaServico comes from the first item only and is null when there are no items.
            return new tcDadosServico
            {
                Valores = new tcValores
                {
                    ValorServicos = Valor(docto.ValorServicos),
                    ValorDeducoes = Valor(docto.ValorDeducoes),
                    ValorPis = Valor(docto.ValorPisRetido),
                    ValorCofins = Valor(docto.ValorCofinsRetido),
                    ValorInss = Valor(docto.ValorInssRetido),
                    ValorIr = Valor(docto.ValorIRRetido),
                    ValorCsll = Valor(docto.ValorCsllRetido),
                    IssRetido = docto.ValorIssRetido > 0 ? "1" : "2",
                    ValorIss = Valor(docto.ValorIss),
                    ValorIssRetido = Valor(docto.ValorIssRetido),
                    OutrasRetencoes = Valor(docto.OutrasRetencoes),
                    BaseCalculo = Valor(docto.BaseCalculo),
                    // ABRASF 1: alíquota em fração (5% = 0.05)
                    Aliquota = Math.Round(docto.Aliquota / 100, 4),
                    ValorLiquidoNfse = Valor(docto.ValorServicos - docto.ValorPisRetido - docto.ValorCofinsRetido - docto.ValorInssRetido
                                             - docto.ValorIRRetido - docto.ValorCsllRetido - docto.ValorIssRetido - docto.OutrasRetencoes - docto.ValorDescontoDoc),
                    DescontoIncondicionado = Valor(docto.ValorDescontoDoc),
                    DescontoCondicionado = 0
                },
                ItemListaServico = docto.Item.Count > 0 ? docto.Item.ElementAt(0).ListServ : null,
                CodigoCnae = string.IsNullOrEmpty(Empresa.Cnae) ? null : Empresa.Cnae,
                CodigoTributacaoMunicipio = string.IsNullOrEmpty(ConfiguracaoEmpresa.CodTribMunicipio) ? null : ConfiguracaoEmpresa.CodTribMunicipio,
                Discriminacao = discriminacao.Trim(),
                CodigoMunicipio = docto.Prestador.CodMun.ToString(),
                ItensServico = itens.ToArray()
            };
        }

        private tcDadosTomador Tomador()
        {
            tcDadosTomador tomador = new tcDadosTomador();
            // A foreign tomador ("EX") gets no IdentificacaoTomador at all. For others a CNPJ is
            // preferred over a CPF, and an empty municipal registration is left null.
            if (docto.Tomador.Uf != "EX")
            {
                tomador.IdentificacaoTomador = new tcIdentificacaoTomador
                {
                    CpfCnpj = string.IsNullOrEmpty(docto.Tomador.Cnpj) ? new tcCpfCnpj { Cpf = docto.Tomador.Cpf } : new tcCpfCnpj { Cnpj = docto.Tomador.Cnpj },
                    InscricaoMunicipal = string.IsNullOrEmpty(docto.Tomador.InscricaoMunicipal) ? null : docto.Tomador.InscricaoMunicipal
                };
            }
            tomador.RazaoSocial = docto.Tomador.RazaoSocial;
            // Empty complement and CEP stay null, and the CEP keeps only its digits.
            tomador.Endereco = new tcEndereco
            {
                Endereco = docto.Tomador.Endereco,
                Numero = docto.Tomador.Numero,
                Complemento = string.IsNullOrEmpty(docto.Tomador.Complemento) ? null : docto.Tomador.Complemento,
                Bairro = docto.Tomador.Bairro,
                CodigoMunicipio = docto.Tomador.CodMunicipio.ToString(),
                Uf = docto.Tomador.Uf,
                Cep = string.IsNullOrEmpty(docto.Tomador.Cep) ? null : SoNumeros(docto.Tomador.Cep)
            };
            // Contato is always created, even when both phone and e-mail are null. The phone keeps
            // only its digits.
            tomador.Contato = new tcContato
            {
                Telefone = string.IsNullOrEmpty(docto.Tomador.Fone) ? null : SoNumeros(docto.Tomador.Fone),
                Email = string.IsNullOrEmpty(docto.Tomador.Email) ? null : docto.Tomador.Email
            };
            return tomador;
        }
    }
}
