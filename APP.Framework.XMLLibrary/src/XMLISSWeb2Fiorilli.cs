/*
 * Maps one NFS-e document, plus company settings read from the static XMLDatabase, onto the
 * request objects of a municipal NFS-e web service: direct generation, batch submission, lookup by
 * RPS and cancellation. Each public method builds a fresh request tree from private builders that
 * call one another, and the RPS declaration, provider and taker pieces are shared across
 * operations. The only instance state is the document passed to the constructor, which is never
 * changed, so calls may come in any order and may be repeated. Whenever the configured environment
 * is not "PRODUÇÃO", many values are replaced by fixed literals.
 */
using System.Collections.Generic;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Guararapes;
using System.Linq;
using System;
using XMLDatabase = APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class XMLISSWeb2Fiorilli
    {
        /// <summary>
        /// Source document read by every builder; it must be non-null and have a non-null Prestador
        /// and Tomador, because builders dereference them without checks.
        /// </summary>
        private MDoctoNFSe doctoNFe;

        public XMLISSWeb2Fiorilli(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        /// <summary>
        /// Single-RPS generation request that wraps the same declaration a batch would carry.
        /// </summary>
        public GerarNfseEnvio GerarNfseEnvio()
        {
            return new GerarNfseEnvio
            {
                Rps = Rps()
            };
        }

        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio()
        {
            return new EnviarLoteRpsEnvio
            {
                LoteRps = Lote()
            };
        }

        /// <summary>
        /// Returns the same kind of lookup request as ConsultarNfseRps, with the same RPS
        /// identification and provider.
        /// </summary>
        public ConsultarNfseRpsEnvio EnviarLoteRpsResposta()
        {
            return new ConsultarNfseRpsEnvio
            {
                IdentificacaoRps = IdentificacaoRps(),
                Prestador = Prestador()
            };
        }

        public ConsultarNfseRpsEnvio ConsultarNfseRps()
        {
            return new ConsultarNfseRpsEnvio
            {
                Prestador = Prestador(),
                IdentificacaoRps = IdentificacaoRps()
            };
        }

        public CancelarNfseEnvio CancelarNfseEnvio()
        {
            return new CancelarNfseEnvio
            {
                Pedido = Pedido()
            };
        }

        /// <summary>
        /// The batch always holds exactly one RPS, so QuantidadeRps is fixed at 1 to match the
        /// one-element array from ListaRps. Id becomes "lote" followed by the batch number, e.g.
        /// batch 15 gives "lote15".
        /// </summary>
        private tcLoteRps Lote()
        {
            return new tcLoteRps
            {
                NumeroLote = doctoNFe.NumeroLote.ToString(),
                CpfCnpj = CpfCnpjPrestador(),
                InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal,
                QuantidadeRps = 1,
                ListaRps = ListaRps(),
                Id = "lote"+doctoNFe.NumeroLote,
                versao = "2.01"
            };
        }

        private tcDeclaracaoPrestacaoServico[] ListaRps()
        {
            List<tcDeclaracaoPrestacaoServico> declaracao = new List<tcDeclaracaoPrestacaoServico>();

            declaracao.Add(new tcDeclaracaoPrestacaoServico()
            {
                InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico()
            });

            return declaracao.ToArray();
        }

        /// <summary>
        /// Same declaration as the single ListaRps entry, but not wrapped in an array.
        /// </summary>
        private tcDeclaracaoPrestacaoServico Rps()
        {
            return new tcDeclaracaoPrestacaoServico
            {
                InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico()
            };
            
        }

        /// <summary>
        /// Builds the RPS declaration. Each call rebuilds the nested RPS, service, provider and
        /// taker objects, and settings are read again on each call.
        /// </summary>
        private tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico()
        {
            tcInfDeclaracaoPrestacaoServico retorno = new tcInfDeclaracaoPrestacaoServico();

            retorno.Rps = InfoRps();
            retorno.Servico = Servico();
            retorno.Competencia = (doctoNFe.DataEmissao);
            retorno.Prestador = Prestador();
            retorno.Tomador = Tomador();

            // Case-sensitive comparison: only exactly "SIM" gives 1, and any other value, "sim"
            // included, gives 2. A null setting throws here.
            if (XMLDatabase.Empresa.SimplesNacional.Equals("SIM"))
            {
                retorno.OptanteSimplesNacional = 1;
            }
            else
            {
                retorno.OptanteSimplesNacional = 2;
            }

            if (XMLDatabase.Empresa.SimplesNacional == "SIM")
            {
                // Only the first character of the configured regime is used, so a setting that
                // begins with "6" yields 6. An empty setting yields "", while a null one throws on
                // Substring.
                var regime = XMLDatabase.Empresa.RegimeEspTrib == "" ? "" : XMLDatabase.Empresa.RegimeEspTrib.Substring(0, 1);

                if (regime == "0")
                {
                    // A regime starting with "0" is rejected outright rather than being sent.
                    throw new Exception("Para esta integração não é permitido informar 0-Tributação Normal no Regime Especial de Tributação nas configurações da empresa!");                    
                }

                if (regime != "")
                {
                    // A first character that is not a digit makes Convert.ToSByte throw
                    // FormatException; with no regime set, the field and its Specified flag stay
                    // unset.
                    retorno.RegimeEspecialTributacao = Convert.ToSByte(regime);
                    retorno.RegimeEspecialTributacaoSpecified = true;
                }
            }

            if (XMLDatabase.Empresa.IncentivadorCultural.Equals("SIM"))
            {
                retorno.IncentivoFiscal = 1;
            }
            else
            {
                retorno.IncentivoFiscal = 2;
            }

            // Batch number and series are joined and left-padded with zeros to 18 characters, e.g.
            // batch 15 with series "A1" gives "rps" + "00000000000000" + "15A1". Longer text is
            // not truncated.
            retorno.Id = "rps" + (doctoNFe.NumeroLote.ToString() + doctoNFe.Serie).PadLeft(18, '0');
            return retorno;
        }

        private tcInfRps InfoRps()
        {
            return new tcInfRps
            {
                IdentificacaoRps = IdentificacaoRps(),
                DataEmissao = doctoNFe.DataEmissao,
                Status = 1
            };
        }

        /// <summary>
        /// Tipo is always 1; the number is the document number as text.
        /// </summary>
        private tcIdentificacaoRps IdentificacaoRps()
        {
            return new tcIdentificacaoRps
            {
                Numero = doctoNFe.Numero.ToString(),
                Serie = doctoNFe.Serie,
                Tipo = 1
            };
        }

        /// <summary>
        /// Both branches set the same fields, but only the production branch takes them from the
        /// document. The other branch uses fixed literals.
        /// </summary>
        private tcDadosServico Servico()
        {
            tcDadosServico retorno = new tcDadosServico();

            retorno.Valores = Valores();

            // ToUpper uses the current culture, so "produção" also matches; any other environment
            // text selects the else branch.
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (doctoNFe.ValorIssRetido > 0)
                {
                    retorno.IssRetido = 1;
                }
                else
                {
                    retorno.IssRetido = 2;
                }

                // When tax is withheld, 2 is sent and marked Specified; otherwise 1 is assigned
                // but its Specified flag stays unset.
                if (doctoNFe.ValorIssRetido > 0)
                {
                    retorno.ResponsavelRetencao = 2;
                    retorno.ResponsavelRetencaoSpecified = true;
                }
                else
                {
                    retorno.ResponsavelRetencao = 1;
                }
               
                // Service list item and municipality come from the first item only; a document
                // with no items throws here.
                retorno.ItemListaServico = doctoNFe.Item.ElementAt(0).ListServ;
                retorno.Discriminacao = Discriminacao(); ;
                
                // Municipal tax code is zero-padded to 13 characters, e.g. "1234" becomes
                // "0000000001234"; when empty it is left unset.
                if (!string.IsNullOrEmpty(XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio))
                {
                    retorno.CodigoTributacaoMunicipio = XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio.PadLeft(13, '0');    
                }
                
                retorno.CodigoMunicipio = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                retorno.CodigoPais = "1058";

                // Exigibility is 1 when either own or withheld ISS is positive, e.g. ValorIss 0
                // and ValorIssRetido 5 give 1; both zero gives 3.
                if (doctoNFe.ValorIss > 0 || doctoNFe.ValorIssRetido > 0)
                {
                    retorno.ExigibilidadeISS = 1;
                }
                else
                {
                    retorno.ExigibilidadeISS = 3;
                }

                // Only with positive ISS is the incidence municipality marked Specified; otherwise
                // it copies CodigoMunicipio with the flag unset.
                if(doctoNFe.ValorIss > 0)
                {
					retorno.MunicipioIncidencia = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                    retorno.MunicipioIncidenciaSpecified = true;
                }
                else
                {
                    retorno.MunicipioIncidencia = retorno.CodigoMunicipio;
                }
            }
            else
            {
                retorno.IssRetido = 2;
                retorno.ResponsavelRetencao = 1;
                retorno.ItemListaServico = "01.05";
                retorno.Discriminacao = Discriminacao();
                retorno.CodigoMunicipio = 3504800;
                retorno.CodigoPais = "1058";
                retorno.ExigibilidadeISS = 1;
                retorno.MunicipioIncidencia = 3504800;
                retorno.MunicipioIncidenciaSpecified = true;
            }

            return retorno;
        }

        /// <summary>
        /// Concatenates "item: &lt;text&gt; qtde: &lt;qty&gt;" for every item with no separator
        /// between items. Text of up to 200 characters is returned as is, and longer text is cut to
        /// its first 199 characters, so 250 characters become 199.
        /// </summary>
        private string Discriminacao()
        {
            var retorno = string.Empty;

            foreach (var item in doctoNFe.Item)
            {
                retorno += "item: " + item.Discriminacao + " qtde: " + item.Quantidade;
            }

            if (retorno.Length <= 200)
            {
                return retorno;
            }
            else
            {
                return retorno.Substring(0, 199);
            }
        }

        /// <summary>
        /// Production copies all amounts from the document. Outside production, ValorServicos is
        /// fixed at 100 and Aliquota at 2, while the other amounts still come from the document.
        /// DescontoCondicionado is always zero.
        /// </summary>
        private tcValoresDeclaracaoServico Valores()
        {
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                return new tcValoresDeclaracaoServico
                {
                    ValorServicos = doctoNFe.ValorServicos,
                    ValorDeducoes = doctoNFe.ValorDeducoes,
                    ValorPis = doctoNFe.ValorPisRetido,
                    ValorCofins = doctoNFe.ValorCofinsRetido,
                    ValorInss = doctoNFe.ValorInssRetido,
                    ValorIr = doctoNFe.ValorIRRetido,
                    ValorCsll = doctoNFe.ValorCsllRetido,
                    OutrasRetencoes = doctoNFe.OutrasRetencoes,
                    ValorIss = doctoNFe.ValorIss,
                    Aliquota = doctoNFe.Aliquota,
                    DescontoIncondicionado = doctoNFe.ValorDescontoDoc,
                    DescontoCondicionado = 0.0m
                };
            }
            else
            {
                return new tcValoresDeclaracaoServico
                {
                    ValorServicos = 100,
                    ValorDeducoes = doctoNFe.ValorDeducoes,
                    ValorPis = doctoNFe.ValorPisRetido,
                    ValorCofins = doctoNFe.ValorCofinsRetido,
                    ValorInss = doctoNFe.ValorInssRetido,
                    ValorIr = doctoNFe.ValorIRRetido,
                    ValorCsll = doctoNFe.ValorCsllRetido,
                    OutrasRetencoes = doctoNFe.OutrasRetencoes,
                    ValorIss = doctoNFe.ValorIss,
                    Aliquota = 2,
                    DescontoIncondicionado = doctoNFe.ValorDescontoDoc,
                    DescontoCondicionado = 0.0m
                };
            }


        }

        /// <summary>
        /// Shared by the declaration, both lookup requests and the batch header path via
        /// CpfCnpjPrestador.
        /// </summary>
        private tcIdentificacaoPrestador Prestador()
        {
            tcIdentificacaoPrestador retorno = new tcIdentificacaoPrestador();

            retorno.CpfCnpj = CpfCnpjPrestador();

            // Exact match: a registration of "ISENTO" leaves InscricaoMunicipal unset in both
            // environments.
            if (doctoNFe.Prestador.InscricaoMunicipal != "ISENTO")
            {
                if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
                {
                    retorno.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                }
                else
                {
                    retorno.InscricaoMunicipal = "1.000.10";
                }

            }

            return retorno;
        }

        private tcDadosTomador Tomador()
        {
            return new tcDadosTomador
            {
                IdentificacaoTomador = IdentificacaoTomador(),
                Contato = ContatoTomador(),
                Endereco = EnderecoTomador(),
                RazaoSocial = doctoNFe.Tomador.RazaoSocial
            };
        }

        private tcContato ContatoTomador()
        {
            return new tcContato
            {
                Email = doctoNFe.Tomador.Email,
                Telefone = doctoNFe.Tomador.Fone
            };
        }

        /// <summary>
        /// Empty or null address parts are replaced by short defaults ("s/e", "s/n", "s/b", "s/c")
        /// so no element is sent blank.
        /// </summary>
        private tcEndereco EnderecoTomador()
        {
            tcEndereco retorno = new tcEndereco();

            retorno.Endereco = !string.IsNullOrEmpty(doctoNFe.Tomador.Endereco) ? doctoNFe.Tomador.Endereco : "s/e";
            retorno.Numero = !string.IsNullOrEmpty(doctoNFe.Tomador.Numero) ? doctoNFe.Tomador.Numero : "s/n";
            retorno.Bairro = !string.IsNullOrEmpty(doctoNFe.Tomador.Bairro) ? doctoNFe.Tomador.Bairro : "s/b";
            retorno.Complemento = !string.IsNullOrEmpty(doctoNFe.Tomador.Complemento) ? doctoNFe.Tomador.Complemento : "s/c";

            // UF "EX" marks a foreign taker: municipality 9999999, the country code zero-padded to
            // four characters (e.g. "249" becomes "0249") or "s/cp" when missing, CEP defaulting
            // to "99999999", and Uf left unset.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                retorno.CodigoMunicipio = 9999999;
                retorno.CodigoMunicipioSpecified = true;
                retorno.CodigoPais = !string.IsNullOrEmpty(doctoNFe.Tomador.CodPais) ? doctoNFe.Tomador.CodPais.PadLeft(4, '0') : "s/cp";
                retorno.Cep = !string.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? doctoNFe.Tomador.Cep : "99999999";
            }
            else
            {
                // Domestic takers send their own municipality code and UF; a missing CEP becomes
                // "0".
                retorno.CodigoMunicipioSpecified = true;
                retorno.CodigoMunicipio = doctoNFe.Tomador.CodMunicipio;
                retorno.Uf = doctoNFe.Tomador.Uf;
                retorno.Cep = !string.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? doctoNFe.Tomador.Cep : "0";
            }

            return retorno;
        }

        /// <summary>
        /// The municipal registration is added only for takers whose UF is not "EX".
        /// </summary>
        private tcIdentificacaoTomador IdentificacaoTomador()
        {
            tcIdentificacaoTomador retorno = new tcIdentificacaoTomador();

            if (doctoNFe.Tomador.Uf == "EX")
            {
                retorno.CpfCnpj = CpfCnpjTomador();
            }
            else
            {
                retorno.CpfCnpj = CpfCnpjTomador();
                retorno.InscricaoMunicipal = doctoNFe.Tomador.InscricaoMunicipal;
            }

            return retorno;
        }

        /// <summary>
        /// Foreign takers send the passport, zero-padded to 11 characters, in the Cpf field (e.g.
        /// "AB123" becomes "000000AB123"), or "99999999999" when none is given. Otherwise CPF wins
        /// over CNPJ, and with both empty neither field is set.
        /// </summary>
        private tcCpfCnpj CpfCnpjTomador()
        {
            tcCpfCnpj retorno = new tcCpfCnpj();

            if (doctoNFe.Tomador.Uf == "EX")
            {
                retorno.Cpf = !string.IsNullOrEmpty(doctoNFe.Tomador.Passaporte) ? doctoNFe.Tomador.Passaporte.PadLeft(11, '0') : "99999999999";
            }
            else if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cpf))
            {
                retorno.Cpf = doctoNFe.Tomador.Cpf;
            }
            else if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cnpj))
            {
                retorno.Cnpj = doctoNFe.Tomador.Cnpj;
            }

            return retorno;
        }

        /// <summary>
        /// Provider is always identified by CNPJ, taken from the document only in production.
        /// </summary>
        private tcCpfCnpj CpfCnpjPrestador()
        {
            tcCpfCnpj retorno = new tcCpfCnpj();

            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                retorno.Cnpj = doctoNFe.Prestador.Cnpj;
            }
            else
            {
                retorno.Cnpj = "01001001000113";
            }

            return retorno;
        }

        private tcPedidoCancelamento Pedido()
        {
            return new tcPedidoCancelamento
            {
                InfPedidoCancelamento = InfPedidoCancelamento()
            };
        }

        /// <summary>
        /// Cancellation Id is "can" plus the document number, e.g. number 42 gives "can42"; the
        /// cancellation code is always 2 and marked Specified.
        /// </summary>
        private tcInfPedidoCancelamento InfPedidoCancelamento()
        {
            return new tcInfPedidoCancelamento
            {
                IdentificacaoNfse = IdentificacaoNfse(),
                Id = "can" + doctoNFe.Numero.ToString(),
                CodigoCancelamento = 2,
                CodigoCancelamentoSpecified = true
            };
        }

        /// <summary>
        /// Identifies the NFS-e to cancel. In production the municipality is 9999999 when the
        /// taker's UF is "EX" and the provider's code otherwise; outside production every field
        /// except the CNPJ is a fixed literal.
        /// </summary>
        private tcIdentificacaoNfse IdentificacaoNfse()
        {
            tcIdentificacaoNfse retorno = new tcIdentificacaoNfse();

            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                retorno.CpfCnpj = CpfCnpjPrestador();
                retorno.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                retorno.Numero = doctoNFe.Numero.ToString();

                if (doctoNFe.Tomador.Uf == "EX")
                {
                    retorno.CodigoMunicipio = 9999999;
                }
                else
                {
                    retorno.CodigoMunicipio = doctoNFe.Prestador.CodMun;
                }
            }
            else
            {
                retorno.Numero = "6522";
                retorno.CpfCnpj = CpfCnpjPrestador();
                retorno.InscricaoMunicipal = "1.000.10";
                retorno.CodigoMunicipio = 3504800;
            }

            return retorno;
        }

        #region AntigoRemover
        /// <summary>
        /// Builds exactly the same batch request as EnviarLoteRpsEnvio.
        /// </summary>
        public EnviarLoteRpsEnvio _EnviarLoteRpsEnvio()
        {
            return new EnviarLoteRpsEnvio
            {
                LoteRps = Lote()
            };
        }

        #endregion
    }
}
