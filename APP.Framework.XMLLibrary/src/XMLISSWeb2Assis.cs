/*
 * Builds the SP_P_Assis proxy request objects for generating an invoice, sending a one-RPS batch,
 * querying by RPS and cancelling, all from the single MDoctoNFSe given to the constructor. Public
 * methods are entry points that compose private builders. Each builder reads the document and the
 * company settings in XMLDatabase and keeps no state of its own, so calls can come in any order
 * and can repeat. Whenever the upper-cased Ambiente setting is not "PRODUÇÃO", several builders
 * put fixed values in place of the provider's CNPJ and registration, the service data and the
 * cancelled note's identity.
 */
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Assis;
using XMLDatabase = APP.Database.XMLDatabase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace APP.Framework.XMLLibrary
{
    public class XMLISSWeb2Assis
    {
        /// <summary>
        /// The class only reads this document; the reference is set once in the constructor.
        /// </summary>
        MDoctoNFSe doctoNFe;

        public XMLISSWeb2Assis(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        /// <summary>
        /// Sends one declaration directly, built by the same InfDeclaracaoPrestacaoServico path
        /// that the batch request uses.
        /// </summary>
        public GerarNfseEnvio GerarNfseEnvio()
        {
            return new GerarNfseEnvio
            {
                Rps = this.Rps()
            };
        }

        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio()
        {
            return new EnviarLoteRpsEnvio
            {
                LoteRps = this.Lote()
            };
        }

        /// <summary>
        /// Produces the same request content as ConsultarNfseRps: the RPS identity plus the
        /// provider identification.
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
                Pedido = this.Pedido()
            };
        }

        /// <summary>
        /// QuantidadeRps is fixed at 1, which matches ListaRps, since that always holds exactly one
        /// declaration. The batch number is used as both NumeroLote and Id.
        /// </summary>
        private tcLoteRps Lote()
        {
            return new tcLoteRps
            {
                NumeroLote = this.doctoNFe.NumeroLote.ToString(),
                CpfCnpj = this.CpfCnpjPrestador(),
                InscricaoMunicipal = this.doctoNFe.Prestador.InscricaoMunicipal,
                QuantidadeRps = 1,
                ListaRps = ListaRps(),
                Id = this.doctoNFe.NumeroLote.ToString(),
                versao = "2.01"
            };
        }

        private tcDeclaracaoPrestacaoServico[] ListaRps()
        {
            var infRps = new List<tcDeclaracaoPrestacaoServico>();
            infRps.Add(new tcDeclaracaoPrestacaoServico
            {
                InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico()
            });
            return infRps.ToArray();
        }

        private tcDeclaracaoPrestacaoServico Rps()
        {
            return new tcDeclaracaoPrestacaoServico
            {
                InfDeclaracaoPrestacaoServico = this.InfDeclaracaoPrestacaoServico()
            };
        }

        /// <summary>
        /// Competencia reuses the emission date. OptanteSimplesNacional and IncentivoFiscal are 1
        /// only when the matching company setting is exactly "SIM" (case-sensitive) and 2 for any
        /// other value, so "Sim" gives 2.
        /// </summary>
        private tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico()
        {
            var infRps = new tcInfDeclaracaoPrestacaoServico();
            infRps.Rps = this.InfoRps();
            infRps.Servico = this.Servico();
            infRps.Competencia = this.doctoNFe.DataEmissao;
            infRps.Prestador = this.Prestador();
            infRps.Tomador = this.Tomador();
            if (XMLDatabase.Empresa.SimplesNacional.Equals("SIM"))
            {
                infRps.OptanteSimplesNacional = 1;
            }
            else
            {
                infRps.OptanteSimplesNacional = 2;
            }

            // Only Simples Nacional companies send a special tax regime, taken from the first
            // character of RegimeEspTrib. An empty setting omits it and "0" is rejected with an
            // exception. A setting starting with "6" sends 6 and sets the Specified flag, while a
            // non-digit first character makes Convert.ToSByte throw FormatException.
            if (XMLDatabase.Empresa.SimplesNacional == "SIM")
            {
                string regimeEspTrib = XMLDatabase.Empresa.RegimeEspTrib == "" ? "" : XMLDatabase.Empresa.RegimeEspTrib.Substring(0, 1);
                if (regimeEspTrib == "0")
                {
                    throw new Exception("Para esta integração não é permitido informar 0-Tributação Normal no Regime Especial de Tributação nas configurações da empresa!");
                }

                if (regimeEspTrib != "")
                {
                    infRps.RegimeEspecialTributacao = Convert.ToSByte(regimeEspTrib);
                    infRps.RegimeEspecialTributacaoSpecified = true;
                }
            }

            if (XMLDatabase.Empresa.IncentivadorCultural.Equals("SIM"))
            {
                infRps.IncentivoFiscal = 1;
            }
            else
            {
                infRps.IncentivoFiscal = 2;
            }

            // Lot number and series are joined as text and left-padded with zeros to 18
            // characters. For example, lot 15 and series "A1" give "rps" plus fourteen zeros plus
            // "15A1". A joined text longer than 18 characters is kept whole.
            infRps.Id = "rps" + ((this.doctoNFe.NumeroLote) + this.doctoNFe.Serie).PadLeft(18, '0');
            return infRps;
        }

        private tcInfRps InfoRps()
        {
            return new tcInfRps
            {
                IdentificacaoRps = this.IdentificacaoRps(),
                DataEmissao = this.doctoNFe.DataEmissao,
                Status = 1
            };
        }

        /// <summary>
        /// Tipo is always 1. The same identification feeds the declaration and both query requests.
        /// </summary>
        private tcIdentificacaoRps IdentificacaoRps()
        {
            return new tcIdentificacaoRps
            {
                Numero = this.doctoNFe.Numero.ToString(),
                Serie = this.doctoNFe.Serie,
                Tipo = 1
            };
        }

        private tcDadosServico Servico()
        {
            var dadosServico = new tcDadosServico();
            dadosServico.Valores = this.Valores();

            // In production, a retained ISS above zero sets IssRetido 1 and ResponsavelRetencao 2;
            // otherwise IssRetido is 2 and ResponsavelRetencao stays unflagged. ExigibilidadeISS
            // is 1 when either ISS amount is above zero and 3 otherwise. Outside production only
            // Discriminacao comes from the document.
            if(XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (this.doctoNFe.ValorIssRetido > 0)
                {
                    dadosServico.IssRetido = 1;
                }
                else
                {
                    dadosServico.IssRetido = 2;
                }

                if(doctoNFe.ValorIssRetido > 0)
                {
                    dadosServico.ResponsavelRetencao = 2;
                    dadosServico.ResponsavelRetencaoSpecified = true;
                }
                                
                // The service code and municipality come from the first item only, and an empty
                // item list makes ElementAt throw.
                dadosServico.ItemListaServico = this.doctoNFe.Item.ElementAt(0).ListServ;
                dadosServico.Discriminacao = this.Discriminacao();
                dadosServico.CodigoMunicipio = Convert.ToInt32(this.doctoNFe.Item.ElementAt(0).CodigoMunicipio);

                if (this.doctoNFe.ValorIss > 0 || this.doctoNFe.ValorIssRetido > 0)
                {
                    dadosServico.ExigibilidadeISS = 1;
                }
                else
                {
                    dadosServico.ExigibilidadeISS = 3;
                }

                // MunicipioIncidencia is flagged only when owed ISS is above zero, so a
                // retained-only ISS leaves it unsent.
                if(this.doctoNFe.ValorIss > 0)
                {
                    dadosServico.MunicipioIncidencia = Convert.ToInt32(this.doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                    dadosServico.MunicipioIncidenciaSpecified = true;
                }
                
            }
            else
            {
                dadosServico.IssRetido = 2;
                dadosServico.ResponsavelRetencao = 1;
                dadosServico.ItemListaServico = "01.05";
                dadosServico.Discriminacao = this.Discriminacao();
                dadosServico.CodigoMunicipio = 3504800;
                dadosServico.CodigoPais = "1058";
                dadosServico.ExigibilidadeISS = 1;
                dadosServico.MunicipioIncidencia = 3504800;
                dadosServico.MunicipioIncidenciaSpecified = true;
            }

            return dadosServico;
        }

        /// <summary>
        /// Joins every item as "item: text qtde: qty | " and then appends InfComplementar when it
        /// is present. A result of up to 200 characters is returned whole, while a longer one is
        /// cut to its first 199; for example, 250 characters become 199.
        /// </summary>
        private string Discriminacao()
        {
            string discriminacao = string.Empty;

            foreach (var item in doctoNFe.Item)
            {
                discriminacao += "item: " + item.Discriminacao + " qtde: " + item.Quantidade + " | ";
            }

            if (!string.IsNullOrEmpty(doctoNFe.InfComplementar))
                discriminacao += doctoNFe.InfComplementar;

            return discriminacao.Length <= 200 ? discriminacao : discriminacao.Substring(0, 199);
        }

        /// <summary>
        /// Both branches copy the same retention, ISS, rate and discount amounts. Production sends
        /// the real ValorServicos and sets AliquotaSpecified, while other environments send
        /// ValorServicos 100 and leave AliquotaSpecified unset.
        /// </summary>
        private tcValoresDeclaracaoServico Valores()
        {
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {

                return new tcValoresDeclaracaoServico()
                {
                    AliquotaSpecified = true,
                    ValorServicos = this.doctoNFe.ValorServicos,
                    ValorDeducoes = this.doctoNFe.ValorDeducoes,
                    ValorPis = this.doctoNFe.ValorPisRetido,
                    ValorCofins = this.doctoNFe.ValorCofinsRetido,
                    ValorInss = this.doctoNFe.ValorInssRetido,
                    ValorIr = this.doctoNFe.ValorIRRetido,
                    ValorCsll = this.doctoNFe.ValorCsllRetido,
                    OutrasRetencoes = this.doctoNFe.OutrasRetencoes,
                    ValorIss = this.doctoNFe.ValorIss,
                    Aliquota = this.doctoNFe.Aliquota,
                    DescontoIncondicionado = this.doctoNFe.ValorDescontoDoc,
                    DescontoCondicionado = 0
                };
            }
            else
            {
                return new tcValoresDeclaracaoServico()
                {
                    ValorServicos = 100m,
                    ValorDeducoes = this.doctoNFe.ValorDeducoes,
                    ValorPis = this.doctoNFe.ValorPisRetido,
                    ValorCofins = this.doctoNFe.ValorCofinsRetido,
                    ValorInss = this.doctoNFe.ValorInssRetido,
                    ValorIr = this.doctoNFe.ValorIRRetido,
                    ValorCsll = this.doctoNFe.ValorCsllRetido,
                    OutrasRetencoes = this.doctoNFe.OutrasRetencoes,
                    ValorIss = this.doctoNFe.ValorIss,
                    Aliquota = this.doctoNFe.Aliquota,
                    DescontoIncondicionado = this.doctoNFe.ValorDescontoDoc,
                    DescontoCondicionado = 0
                };
            }
        }

        /// <summary>
        /// A provider whose InscricaoMunicipal is exactly "ISENTO" gets no registration. Otherwise,
        /// production sends the real registration and other environments send a fixed one.
        /// </summary>
        private tcIdentificacaoPrestador Prestador()
        {
            var idPrestador = new tcIdentificacaoPrestador();
            idPrestador.CpfCnpj = this.CpfCnpjPrestador();
            if (doctoNFe.Prestador.InscricaoMunicipal != "ISENTO")
            {
                if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
                {
                    idPrestador.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                }
                else
                {
                    idPrestador.InscricaoMunicipal = "1.000.10";
                }
            }

            return idPrestador;
        }

        private tcDadosTomador Tomador()
        {
            return new tcDadosTomador()
            {
                IdentificacaoTomador = this.IdentificacaoTomador(),
                Contato = this.ContatoTomador(),
                Endereco = this.EnderecoTomador(),
                RazaoSocial = this.doctoNFe.Tomador.RazaoSocial
            };
        }

        private tcContato ContatoTomador()
        {
            return new tcContato()
            {
                Email = this.doctoNFe.Tomador.Email,
                Telefone = this.doctoNFe.Tomador.Fone
            };
        }

        /// <summary>
        /// Empty address parts become "s/e", "s/n", "s/b" and "s/c". With Uf "EX" the code sends
        /// municipality 9999999 and no Uf, left-pads the country code to four characters ("105"
        /// becomes "0105") or uses "s/cp" when it is empty, and uses Cep "99999999" when that is
        /// empty. Any other Uf sends the taker's municipality and Uf, with Cep "0" when empty.
        /// </summary>
        private tcEndereco EnderecoTomador()
        {
            var endereco = new tcEndereco();
            endereco.Endereco = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Endereco) ? this.doctoNFe.Tomador.Endereco : "s/e";
            endereco.Numero = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Numero) ? this.doctoNFe.Tomador.Numero : "s/n";
            endereco.Bairro = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Bairro) ? this.doctoNFe.Tomador.Bairro : "s/b";
            endereco.Complemento = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Complemento) ? this.doctoNFe.Tomador.Complemento : "s/c";

            if (this.doctoNFe.Tomador.Uf == "EX")
            {
                endereco.CodigoMunicipio = 9999999; 
                endereco.CodigoMunicipioSpecified = true;
                endereco.CodigoPais = !string.IsNullOrEmpty(this.doctoNFe.Tomador.CodPais) ? this.doctoNFe.Tomador.CodPais.PadLeft(4, '0') : "s/cp";
                endereco.Cep = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Cep) ? this.doctoNFe.Tomador.Cep : "99999999";
            }
            else
            {
                endereco.CodigoMunicipioSpecified = true;
                endereco.CodigoMunicipio = this.doctoNFe.Tomador.CodMunicipio;
                endereco.Uf = this.doctoNFe.Tomador.Uf;
                endereco.Cep = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Cep) ? this.doctoNFe.Tomador.Cep : "0";
            }

            return endereco;
        }

        /// <summary>
        /// Both branches set the same CpfCnpj; only a taker outside Uf "EX" also sends
        /// InscricaoMunicipal.
        /// </summary>
        private tcIdentificacaoTomador IdentificacaoTomador()
        {
            var identificacaoTomador = new tcIdentificacaoTomador();
            if (this.doctoNFe.Tomador.Uf == "EX")
            {
                identificacaoTomador.CpfCnpj = this.CpfCnpjTomador();
            }
            else
            {
                identificacaoTomador.CpfCnpj = this.CpfCnpjTomador();
                identificacaoTomador.InscricaoMunicipal = this.doctoNFe.Tomador.InscricaoMunicipal;
            }

            return identificacaoTomador;
        }

        /// <summary>
        /// For Uf "EX", the passport goes in the Cpf field, left-padded with zeros to 11 characters
        /// ("AB123" becomes "000000AB123"), or eleven nines are used when it is absent. Otherwise a
        /// CPF takes precedence over a CNPJ, and when both are empty the object has neither set.
        /// </summary>
        private tcCpfCnpj CpfCnpjTomador()
        {
            var cpfCnpj = new tcCpfCnpj();
            if (this.doctoNFe.Tomador.Uf == "EX")
            {
                cpfCnpj.Cpf = !string.IsNullOrEmpty(this.doctoNFe.Tomador.Passaporte) ?  this.doctoNFe.Tomador.Passaporte.PadLeft(11, '0') : "99999999999";
            }
            else
            {
                if (!string.IsNullOrEmpty(this.doctoNFe.Tomador.Cpf))
                {
                    cpfCnpj.Cpf = this.doctoNFe.Tomador.Cpf;
                }
                else if (!string.IsNullOrEmpty(this.doctoNFe.Tomador.Cnpj))
                {
                    cpfCnpj.Cnpj = this.doctoNFe.Tomador.Cnpj;
                }
            }

            return cpfCnpj;
        }


        /// <summary>
        /// Only Cnpj is ever filled: the provider's own CNPJ in production and a fixed one
        /// elsewhere.
        /// </summary>
        private tcCpfCnpj CpfCnpjPrestador()
        {
            var cpfCnpj = new tcCpfCnpj();

            if(XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                cpfCnpj.Cnpj = this.doctoNFe.Prestador.Cnpj;
            }
            else
            {
                cpfCnpj.Cnpj = "01001001000113";
            }

            return cpfCnpj;
        }

        private tcPedidoCancelamento Pedido()
        {
            return new tcPedidoCancelamento()
            {
                InfPedidoCancelamento = this.InfPedidoCancelamento()
            };
        }

        /// <summary>
        /// The Id is "can" followed by the document number, so number 42 gives "can42".
        /// CodigoCancelamento is always 2 and is flagged as specified.
        /// </summary>
        private tcInfPedidoCancelamento InfPedidoCancelamento()
        {
            return new tcInfPedidoCancelamento()
            {
                IdentificacaoNfse = this.IdentificacaoNfse(),
                Id = "can" + this.doctoNFe.Numero.ToString(),
                CodigoCancelamento = 2,
                CodigoCancelamentoSpecified = true
            };
        }

        /// <summary>
        /// In production the note is identified by the provider's CNPJ, registration, the document
        /// number and the provider's municipality, or by 9999999 when the taker's Uf is "EX". Other
        /// environments use a fixed number, registration and municipality.
        /// </summary>
        private tcIdentificacaoNfse IdentificacaoNfse()
        {
            var identificacaoNFe = new tcIdentificacaoNfse();
            if(XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                identificacaoNFe.CpfCnpj = this.CpfCnpjPrestador();
                identificacaoNFe.InscricaoMunicipal = this.doctoNFe.Prestador.InscricaoMunicipal;
                identificacaoNFe.Numero = this.doctoNFe.Numero.ToString();

                if (this.doctoNFe.Tomador.Uf == "EX")
                {
                    identificacaoNFe.CodigoMunicipio = 9999999;
                }
                else
                {
                    identificacaoNFe.CodigoMunicipio = this.doctoNFe.Prestador.CodMun;
                }
            }
            else
            {
                identificacaoNFe.Numero = "6522";
                identificacaoNFe.CpfCnpj = this.CpfCnpjPrestador();
                identificacaoNFe.InscricaoMunicipal = "1.000.10";
                identificacaoNFe.CodigoMunicipio = 3504800;
            }

            return identificacaoNFe;
        }
    }
}
