/*
 * Builds the request objects for the municipal service-invoice web service from one MDoctoNFSe
 * document: generating a single RPS, sending a one-RPS lot, querying by RPS, and cancelling an
 * NFS-e. Each public method composes private builders that read the document held in doctoNFe and
 * the company settings in Database.XMLDatabase. Every call builds new objects, so the public
 * methods need no particular order. Outside the "PRODUÇÃO" environment, several builders replace
 * document values with fixed literals.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Framework;
    using APP.Framework.ModeloNFSe;
    using APP.Framework.WSProducaoNFSe.SP_P_Guararapes;
    using APP.Framework.XMLLibrary;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class XMLISSWeb2Guararapes
    {
        /// <summary>
        /// Supplied once by the constructor and read by every builder; no method changes it.
        /// </summary>
        MDoctoNFSe doctoNFe;
        public XMLISSWeb2Guararapes(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        /// <summary>
        /// Sends one declaration directly in Rps, without wrapping it in a lot.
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
        /// Builds the same request as ConsultarNfseRps, the RPS identification plus the provider.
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
        /// QuantidadeRps is fixed at 1, which matches ListaRps, since that method always returns
        /// exactly one declaration. The lot number is used both as NumeroLote and as the element
        /// Id.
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
                Id = doctoNFe.NumeroLote.ToString(),
                versao="2.01"
            };
        }

        /// <summary>
        /// The declaration has the same content as the one built by Rps, wrapped in a one-element
        /// array for the lot.
        /// </summary>
        private tcDeclaracaoPrestacaoServico[] ListaRps()
        {
            var list = new List<tcDeclaracaoPrestacaoServico>();
            
            list.Add(new tcDeclaracaoPrestacaoServico
            {
                InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico()
            });
            
            return list.ToArray();
        }

        private tcDeclaracaoPrestacaoServico Rps()
        {
            return new tcDeclaracaoPrestacaoServico
            {
                InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico()
            };
        }

        /// <summary>
        /// Assembles the declaration from the RPS data, service, provider and taker builders, then
        /// applies company flags read from settings. Simples Nacional "SIM" maps to 1 and anything
        /// else to 2; the same mapping applies to the cultural-incentive flag.
        /// </summary>
        private tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico()
        {
            tcInfDeclaracaoPrestacaoServico info = new tcInfDeclaracaoPrestacaoServico();
            info.Rps = InfoRps();
            info.Servico = Servico();
            info.Competencia = doctoNFe.DataEmissao;
            info.Prestador = Prestador();
            info.Tomador = Tomador();
            if (Database.XMLDatabase.Empresa.SimplesNacional.Equals("SIM"))
                info.OptanteSimplesNacional = 1;
            else
                info.OptanteSimplesNacional = 2;

            // The special tax regime is sent only for Simples Nacional companies.
            if (Database.XMLDatabase.Empresa.SimplesNacional == "SIM")
            {
                // Only the first character of the configured regime is used. For example, "6 -
                // ..." yields "6", and an empty setting yields "", so no regime is sent.
                string regime = Database.XMLDatabase.Empresa.RegimeEspTrib == "" ? "" : Database.XMLDatabase.Empresa.RegimeEspTrib.Substring(0, 1);
                // A regime starting with "0" is rejected with an exception, so no request is
                // built.
                if (regime == "0")
                    throw new Exception("Para esta integração não é permitido informar 0-Tributação Normal no Regime Especial de Tributação nas configurações da empresa!");

                if (regime != "")
                {
                    // Convert.ToSByte throws if that first character is not a digit.
                    info.RegimeEspecialTributacao = Convert.ToSByte(regime);
                    info.RegimeEspecialTributacaoSpecified = true;
                }
            }

            if (Database.XMLDatabase.Empresa.IncentivadorCultural.Equals("SIM"))
                info.IncentivoFiscal = 1;
            else
                info.IncentivoFiscal = 2;

            // PadLeft shows that the sum is string concatenation. For example, lot 15 and series
            // "A" give "15A", padded to 18 characters, so the Id is "rps" followed by fifteen
            // zeros and "15A".
            info.Id = "rps" + (doctoNFe.NumeroLote + doctoNFe.Serie).PadLeft(18, '0');

            return info;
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
        /// Tipo is fixed at 1. The same identification is reused in the RPS data and in the RPS
        /// query.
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
        /// In production, the retention flags, list item and municipality come from the document
        /// and its first item. Otherwise, fixed literals are used.
        /// </summary>
        private tcDadosServico Servico()
        {
            tcDadosServico servico = new tcDadosServico();
            servico.Valores = Valores();

            //Regra de retencao do imposto para cada municipio;
            //Alinhado com as areas tecnica e fiscal no dia 12/05/2015.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // Any positive retained ISS value marks the tax as retained (1); zero or negative
                // marks it as not retained (2).
                if (doctoNFe.ValorIssRetido > 0)
                { servico.IssRetido = 1; }
                else
                { servico.IssRetido = 2; }


                if (doctoNFe.ValorIssRetido > 0)
                {
                    // The responsible party is flagged as specified only when ISS is retained. In
                    // the other branch, the value 1 is set but its Specified flag stays false.
                    servico.ResponsavelRetencao = 2;
                    servico.ResponsavelRetencaoSpecified = true;
                }
                else
                {
                    servico.ResponsavelRetencao = 1;
                }

                // ElementAt(0) throws if the document has no items. Only the first item's list
                // code and municipality are used, even when there are several items.
                servico.ItemListaServico = doctoNFe.Item.ElementAt(0).ListServ;
                servico.Discriminacao = Discriminacao();

                if (!string.IsNullOrEmpty(Database.XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio))
                {
                    // For example, a configured code "1234" becomes "0000000001234", 13
                    // characters. No code is set when the setting is empty.
                    servico.CodigoTributacaoMunicipio = Database.XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio.PadLeft(13, '0');
                }

                servico.CodigoMunicipio = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                servico.CodigoPais = "1058";

                //Regra de retencao do imposto.
                if (doctoNFe.ValorIss > 0 || doctoNFe.ValorIssRetido > 0)
                {
                    // ISS is treated as due (1) when either the ISS value or the retained ISS
                    // value is positive; otherwise the value 3 is sent.
                    servico.ExigibilidadeISS = 1;
                }
                else
                {
                    servico.ExigibilidadeISS = 3;
                }

                if (doctoNFe.ValorIss > 0)
                {
                    // The incidence municipality is marked as specified only when ISS is positive.
                    // Otherwise it copies CodigoMunicipio, but its Specified flag is not set.
                    servico.MunicipioIncidencia = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                    servico.MunicipioIncidenciaSpecified = true;
                }
                else
                {
                    servico.MunicipioIncidencia = servico.CodigoMunicipio;
                }
            }
            else
            {
                servico.IssRetido = 2;
                servico.ResponsavelRetencao = 1;
                servico.ItemListaServico = "01.05";
                servico.Discriminacao = Discriminacao();
                servico.CodigoMunicipio = 3504800;
                servico.CodigoPais = "1058";
                servico.ExigibilidadeISS = 1;
                servico.MunicipioIncidencia = 3504800;
                servico.MunicipioIncidenciaSpecified = true;
            }
            return servico;
        }

        /// <summary>
        /// Appends "item: &lt;description&gt; qtde: &lt;quantity&gt;" for each item, with no
        /// separator between items. Text longer than 200 characters is cut to its first 199
        /// characters, and an empty item list gives an empty string.
        /// </summary>
        private string Discriminacao()
        {
            string discriminacao = string.Empty;

            foreach (var item in doctoNFe.Item)
            {
                discriminacao += "item: " + item.Discriminacao + " qtde: " + item.Quantidade;
            }

            if (discriminacao.Length > 200)
                return discriminacao.Substring(0, 199);

            return discriminacao;
        }

        /// <summary>
        /// Both branches copy the same deductions, retentions, ISS value and discounts from the
        /// document. Outside production, the service value is fixed at 100 and the rate at 2. The
        /// conditional discount is always 0.
        /// </summary>
        private tcValoresDeclaracaoServico Valores()
        {
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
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
                    DescontoCondicionado = 0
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
                    DescontoCondicionado = 0
                };
            }   
        }

        /// <summary>
        /// Used by the declaration and the RPS query. The municipal registration is left unset when
        /// the provider is "ISENTO". Outside production, a fixed registration is sent instead of
        /// the document's.
        /// </summary>
        private tcIdentificacaoPrestador Prestador()
        {
            tcIdentificacaoPrestador prestador = new tcIdentificacaoPrestador();
            prestador.CpfCnpj = CpfCnpjPrestador();
            if (doctoNFe.Prestador.InscricaoMunicipal != "ISENTO")
            {
                if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
                {
                    prestador.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                }
                else
                {
                    prestador.InscricaoMunicipal = "1.000.10";
                }
            }
               

            return prestador;
        }

        /// <summary>
        /// Combines identification, contact and address. Each part applies its own handling for
        /// takers whose UF is "EX".
        /// </summary>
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
        /// Empty street, number, district or complement fields are replaced by the placeholders
        /// "s/e", "s/n", "s/b" and "s/c", so these elements are never empty.
        /// </summary>
        private tcEndereco EnderecoTomador()
        {
            tcEndereco endereco = new tcEndereco();
            endereco.Endereco = !string.IsNullOrEmpty(doctoNFe.Tomador.Endereco) ? doctoNFe.Tomador.Endereco : "s/e";
            endereco.Numero = !string.IsNullOrEmpty(doctoNFe.Tomador.Numero) ? doctoNFe.Tomador.Numero : "s/n";
            endereco.Bairro = !string.IsNullOrEmpty(doctoNFe.Tomador.Bairro) ? doctoNFe.Tomador.Bairro : "s/b";
            endereco.Complemento = !string.IsNullOrEmpty(doctoNFe.Tomador.Complemento) ? doctoNFe.Tomador.Complemento : "s/c";

            if (doctoNFe.Tomador.Uf == "EX")
            {
                // For an "EX" taker, the municipality is fixed at 9999999 and the UF is left
                // unset. The country code is left-padded to four characters, so "58" becomes
                // "0058". A missing CEP becomes "99999999".
                endereco.CodigoMunicipio = 9999999;
                endereco.CodigoMunicipioSpecified = true;
                endereco.CodigoPais = !string.IsNullOrEmpty(doctoNFe.Tomador.CodPais) ? doctoNFe.Tomador.CodPais.PadLeft(4, '0') : "s/cp";
                endereco.Cep = !string.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? doctoNFe.Tomador.Cep : "99999999";
            }
            else
            {

                endereco.CodigoMunicipioSpecified = true;
                endereco.CodigoMunicipio = doctoNFe.Tomador.CodMunicipio;
                endereco.Uf = doctoNFe.Tomador.Uf;
                // For a domestic taker, the UF and municipality code come from the document, and a
                // missing CEP becomes "0".
                endereco.Cep = !string.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? doctoNFe.Tomador.Cep : "0";
            }

            return endereco;
        }

        private tcIdentificacaoTomador IdentificacaoTomador()
        {
            tcIdentificacaoTomador identificacao = new tcIdentificacaoTomador();

            // Both branches set the same CpfCnpj. Only the domestic branch adds the taker's
            // municipal registration.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                identificacao.CpfCnpj = CpfCnpjTomador();
            }
            else
            {
                identificacao.CpfCnpj = CpfCnpjTomador();
                identificacao.InscricaoMunicipal = doctoNFe.Tomador.InscricaoMunicipal;
            }
                
            return identificacao;
        }

        /// <summary>
        /// An "EX" taker's passport goes into the Cpf field, left-padded to 11 characters, or
        /// "99999999999" if it is empty. Otherwise, a CPF wins over a CNPJ. If both are empty, the
        /// returned object carries neither.
        /// </summary>
        private tcCpfCnpj CpfCnpjTomador()
        {
            tcCpfCnpj CpfCnpj = new tcCpfCnpj();

            if (doctoNFe.Tomador.Uf == "EX")
            {
                CpfCnpj.Cpf = !string.IsNullOrEmpty(doctoNFe.Tomador.Passaporte) ? doctoNFe.Tomador.Passaporte.PadLeft(11, '0') : "99999999999";
            }
            else if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cpf))
            {
                CpfCnpj.Cpf = doctoNFe.Tomador.Cpf;
            }
            else if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cnpj))
            {
                CpfCnpj.Cnpj = doctoNFe.Tomador.Cnpj;
            }

            return CpfCnpj;
        }

        /// <summary>
        /// Shared by the lot, provider and cancellation builders. The provider is always identified
        /// by CNPJ, never by CPF.
        /// </summary>
        private tcCpfCnpj CpfCnpjPrestador()
        {
            tcCpfCnpj cpfCnpj = new tcCpfCnpj();

            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                cpfCnpj.Cnpj = doctoNFe.Prestador.Cnpj;
            }
            else
            {
                // Modificação para incluir CNPJ de teste
                cpfCnpj.Cnpj = "01001001000113";
            }

            return cpfCnpj;
            
        }

        private tcPedidoCancelamento Pedido()
        {
            return new tcPedidoCancelamento
            {
                InfPedidoCancelamento = InfPedidoCancelamento()
            };
        }
      

        /// <summary>
        /// The Id is "can" plus the NFS-e number, so number 123 gives "can123". The cancellation
        /// code is fixed at 2 and flagged as specified.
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
        /// In production, the NFS-e is identified by the provider's CNPJ, registration and
        /// municipality, plus the document number. Outside production, the number, registration and
        /// municipality are fixed literals, and only the CNPJ comes from CpfCnpjPrestador.
        /// </summary>
        private tcIdentificacaoNfse IdentificacaoNfse()
        {
            tcIdentificacaoNfse identifica = new tcIdentificacaoNfse();

            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {

                identifica.CpfCnpj = CpfCnpjPrestador();
                identifica.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                identifica.Numero = doctoNFe.Numero.ToString();
                if (doctoNFe.Tomador.Uf == "EX") //Na tela do canceletor o 9999999 deve ser no municipio da nfse
                {
                    identifica.CodigoMunicipio = 9999999;
                }
                else
                {
                    identifica.CodigoMunicipio = doctoNFe.Prestador.CodMun;
                }
            }
            else
            {
                identifica.Numero = "6522";
                identifica.CpfCnpj = CpfCnpjPrestador();
                identifica.InscricaoMunicipal = "1.000.10"; 
                identifica.CodigoMunicipio = 3504800;
            }

            return identifica;
        }


        /// <summary>
        /// Produces the same lot request as EnviarLoteRpsEnvio, by way of the same Lote builder.
        /// </summary>
        public EnviarLoteRpsEnvio _EnviarLoteRpsEnvio()
        {

            return new EnviarLoteRpsEnvio
            {
                LoteRps = Lote()
            };
        }
    }
}
