/*
 * Builds the request objects for the NFS-e web service (issue, batch send, RPS query and
 * cancellation) from one MDoctoNFSe and the static company settings in XMLDatabase. Each public
 * method creates a top-level envelope and fills it by calling private builders, which read
 * doctoNFe and XMLDatabase at call time and return new objects every time. Several builders check
 * whether ConfiguracaoEmpresa.Ambiente, upper-cased, equals "PRODUÇÃO". When it does, the
 * document's data is used; with any other value, fixed literals replace the prestador, service and
 * value data. Nothing is sent or serialized here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro;
using XMLDatabase = APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class XMLISSWeb2
    {
        /// <summary>
        /// The only instance state. Every builder reads it, and none of them change it.
        /// </summary>
        private MDoctoNFSe doctoNFe;

        public XMLISSWeb2(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        /// <summary>
        /// Sends a single Rps directly, while EnviarLoteRpsEnvio wraps the same declaration inside
        /// a one-item lote.
        /// </summary>
        public GerarNfseEnvio GerarNfseEnvio()
        {
            return new GerarNfseEnvio() { Rps = Rps() };
        }

        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio()
        {
            return new EnviarLoteRpsEnvio() { LoteRps = Lote() };
        }

        /// <summary>
        /// Produces the same content as ConsultarNfseRps, since only the order of the initializers
        /// differs.
        /// </summary>
        public ConsultarNfseRpsEnvio EnviarLoteRpsResposta()
        {
            return new ConsultarNfseRpsEnvio() { IdentificacaoRps = IdentificacaoRps(), Prestador = Prestador() };
        }

        public ConsultarNfseRpsEnvio ConsultarNfseRps()
        {
            return new ConsultarNfseRpsEnvio() { Prestador = Prestador(), IdentificacaoRps = IdentificacaoRps() };
        }

        public CancelarNfseEnvio CancelarNfseEnvio()
        {
            return new CancelarNfseEnvio() { Pedido = Pedido() };
        }

        #region LOTE
        private tcLoteRps Lote()
        {
            // Always declares QuantidadeRps 1 to match the one entry ListaRps builds, and uses
            // NumeroLote both as the lote number and as its Id.
            return new tcLoteRps() { NumeroLote = doctoNFe.NumeroLote.ToString(), CpfCnpj = CpfCnpjPrestador(), InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal, QuantidadeRps = 1, ListaRps = ListaRps(), Id = doctoNFe.NumeroLote.ToString(), versao = "2.01" };
        }

        private tcDeclaracaoPrestacaoServico[] ListaRps()
        {
            List<tcDeclaracaoPrestacaoServico> lista = new List<tcDeclaracaoPrestacaoServico>();
            lista.Add(new tcDeclaracaoPrestacaoServico() { InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico() });

            return lista.ToArray();
        }

        private tcDeclaracaoPrestacaoServico Rps()
        {
            return new tcDeclaracaoPrestacaoServico() { InfDeclaracaoPrestacaoServico = InfDeclaracaoPrestacaoServico() };
        }

        private tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico()
        {
            tcInfDeclaracaoPrestacaoServico infDecServ = new tcInfDeclaracaoPrestacaoServico();

            infDecServ.Rps = InfoRps();
            infDecServ.Servico = Servico();
            infDecServ.Competencia = doctoNFe.DataEmissao;
            infDecServ.Prestador = Prestador();
            infDecServ.Tomador = Tomador();

            // "SIM" gives 1, and any other value gives 2. Equals on a null SimplesNacional would
            // throw.
            if (XMLDatabase.Empresa.SimplesNacional.Equals("SIM"))
            {
                infDecServ.OptanteSimplesNacional = 1;
            }
            else
            {
                infDecServ.OptanteSimplesNacional = 2;
            }

            if (XMLDatabase.Empresa.SimplesNacional == "SIM")
            {
                // Only the first character of RegimeEspTrib is used, so "0" is rejected and ""
                // leaves the field unspecified. A non-digit first character makes Convert.ToSByte
                // throw FormatException. Non-Simples companies never send this field.
                string regimeEspecialTributacao = XMLDatabase.Empresa.RegimeEspTrib == "" ? "" : XMLDatabase.Empresa.RegimeEspTrib.Substring(0, 1);

                if (regimeEspecialTributacao == "0")
                {
                    throw new Exception("Para esta integração não é permitido informar 0-Tributação Normal no Regime Especial de Tributação nas configurações da empresa!");
                }

                if (regimeEspecialTributacao != "")
                {
                    infDecServ.RegimeEspecialTributacao = Convert.ToSByte(regimeEspecialTributacao);
                    infDecServ.RegimeEspecialTributacaoSpecified = true;
                }
            }

            // Same 1/2 mapping as OptanteSimplesNacional, here taken from IncentivadorCultural.
            if (XMLDatabase.Empresa.IncentivadorCultural.Equals("SIM"))
            {
                infDecServ.IncentivoFiscal = 1;
            }
            else
            {
                infDecServ.IncentivoFiscal = 2;
            }

            // NumeroLote and Serie are concatenated, then left-padded with zeros to 18 characters.
            // For example, lote 45 with serie "A" gives "rps" plus fifteen zeros and "45A". Text
            // already 18 characters or longer is not padded.
            infDecServ.Id = "rps" + ((doctoNFe.NumeroLote).ToString() + doctoNFe.Serie).PadLeft(18, '0');

            return infDecServ;
        }

        private tcInfRps InfoRps()
        {
            return new tcInfRps() { IdentificacaoRps = IdentificacaoRps(), DataEmissao = doctoNFe.DataEmissao, Status = 1 };
        }

        private tcIdentificacaoRps IdentificacaoRps()
        {
            return new tcIdentificacaoRps() { Numero = doctoNFe.Numero.ToString(), Serie = doctoNFe.Serie, Tipo = 1 };
        }

        private tcDadosServico Servico()
        {
            tcDadosServico dataServ = new tcDadosServico();

            dataServ.Valores = Valores();

            // Production reads everything from the document; the else branch uses fixed service,
            // municipality and country values.
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // 1 means retained and 2 means not retained. ResponsavelRetencao is only
                // specified, with value 2, when there is retention.
                if (doctoNFe.ValorIssRetido > 0)
                {
                    dataServ.IssRetido = 1;
                }
                else
                {
                    dataServ.IssRetido = 2;
                }

                if (doctoNFe.ValorIssRetido > 0)
                {
                    dataServ.ResponsavelRetencao = 2;
                    dataServ.ResponsavelRetencaoSpecified = true;
                }

                // Item code and municipality come from the first item only, so an empty Item
                // collection throws here.
                dataServ.ItemListaServico = doctoNFe.Item.ElementAt(0).ListServ;
                dataServ.Discriminacao = Discriminacao();

                if (!String.IsNullOrEmpty(XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio))
                {
                    // Left-padded with zeros to 13 digits; for example, "123" becomes ten zeros
                    // followed by "123".
                    dataServ.CodigoTributacaoMunicipio = XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio.PadLeft(13, '0');
                }

                dataServ.CodigoMunicipio = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);

                // 1 when there is either own or retained ISS, otherwise 3. MunicipioIncidencia
                // below is only set when own ISS is positive.
                if (doctoNFe.ValorIss > 0 || doctoNFe.ValorIssRetido > 0)
                {
                    dataServ.ExigibilidadeISS = 1;
                }
                else
                {
                    dataServ.ExigibilidadeISS = 3;
                }

                if (doctoNFe.ValorIss > 0)
                {
                    dataServ.MunicipioIncidencia = Convert.ToInt32(doctoNFe.Item.ElementAt(0).CodigoMunicipio);
                    dataServ.MunicipioIncidenciaSpecified = true;
                }
            }
            else
            {
                dataServ.IssRetido = 2;
                dataServ.ResponsavelRetencao = 1;
                dataServ.ItemListaServico = "01.05";
                dataServ.Discriminacao = Discriminacao();
                dataServ.CodigoMunicipio = 3504800;
                dataServ.CodigoPais = "1058";
                dataServ.ExigibilidadeISS = 1;
                dataServ.MunicipioIncidencia = 3504800;
                dataServ.MunicipioIncidenciaSpecified = true;
            }

            return dataServ;
        }

        /// <summary>
        /// Concatenates "item: X qtde: Q | " for each item, then InfComplementar. Text up to 200
        /// characters is returned whole. Longer text is cut with Substring(0, 199), so 250
        /// characters become 199.
        /// </summary>
        private string Discriminacao()
        {
            string discri = string.Empty;
            foreach (MDoctoNFSeItem item in doctoNFe.Item)
            {
                discri += "item: " + item.Discriminacao + " qtde: " + item.Quantidade + " | ";
            }

            if (!(String.IsNullOrEmpty(doctoNFe.InfComplementar)))
            {
                discri += doctoNFe.InfComplementar;
            }

            if (discri.Length > 200)
            {
                return discri.Substring(0, 199);
            }
            else
            {
                return discri;
            }
        }

        /// <summary>
        /// Both branches copy deductions, retentions, ISS and unconditional discount from the
        /// document. Outside production only ValorServicos (100) and Aliquota (2) are fixed.
        /// DescontoCondicionado is always 0.
        /// </summary>
        private tcValoresDeclaracaoServico Valores()
        {
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                return new tcValoresDeclaracaoServico()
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
                return new tcValoresDeclaracaoServico()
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

        private tcIdentificacaoPrestador Prestador()
        {
            tcIdentificacaoPrestador idPrest = new tcIdentificacaoPrestador();
            idPrest.CpfCnpj = CpfCnpjPrestador();

            // An InscricaoMunicipal of exactly "ISENTO" leaves the field unset. Any other value is
            // sent: from the document in production, otherwise the fixed "1.000.10".
            if (doctoNFe.Prestador.InscricaoMunicipal != "ISENTO")
            {
                if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
                {
                    idPrest.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                }
                else
                {
                    idPrest.InscricaoMunicipal = "1.000.10";
                }
            }
            return idPrest;
        }

        private tcDadosTomador Tomador()
        {
            return new tcDadosTomador()
            {
                IdentificacaoTomador = IdentificacaoTomador(),
                Contato = ContatoTomador(),
                Endereco = EnderecoTomador(),
                RazaoSocial = doctoNFe.Tomador.RazaoSocial
            };
        }

        private tcContato ContatoTomador()
        {
            return new tcContato()
            {
                Email = doctoNFe.Tomador.Email,
                Telefone = doctoNFe.Tomador.Fone
            };
        }

        private tcEndereco EnderecoTomador()
        {
            tcEndereco dados = new tcEndereco();

            // Empty or null address parts become the fixed markers "s/e", "s/n", "s/b" and "s/c"
            // so that no field is left blank.
            dados.Endereco = String.IsNullOrEmpty(doctoNFe.Tomador.Endereco) ? "s/e" : doctoNFe.Tomador.Endereco;
            dados.Numero = String.IsNullOrEmpty(doctoNFe.Tomador.Numero) ? "s/n" : doctoNFe.Tomador.Numero;
            dados.Bairro = String.IsNullOrEmpty(doctoNFe.Tomador.Bairro) ? "s/b" : doctoNFe.Tomador.Bairro;
            dados.Complemento = String.IsNullOrEmpty(doctoNFe.Tomador.Complemento) ? "s/c" : doctoNFe.Tomador.Complemento;

            // Uf "EX" marks a foreign tomador. It gets municipality 9999999, a country code
            // left-padded to 4 digits ("58" becomes "0058") or "s/cp", and Cep "99999999" when
            // empty. Uf is not set in this branch.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                dados.CodigoMunicipio = 9999999;
                dados.CodigoMunicipioSpecified = true;
                dados.CodigoPais = String.IsNullOrEmpty(doctoNFe.Tomador.CodPais) ? "s/cp" : doctoNFe.Tomador.CodPais.PadLeft(4, '0');
                dados.Cep = String.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? "99999999" : doctoNFe.Tomador.Cep;
            }
            else
            {
                dados.CodigoMunicipioSpecified = true;
                dados.CodigoMunicipio = doctoNFe.Tomador.CodMunicipio;
                dados.Uf = doctoNFe.Tomador.Uf;
                // For a domestic tomador, an empty Cep is sent as "0".
                dados.Cep = String.IsNullOrEmpty(doctoNFe.Tomador.Cep) ? "0" : doctoNFe.Tomador.Cep;
            }

            return dados;
        }

        private tcIdentificacaoTomador IdentificacaoTomador()
        {
            tcIdentificacaoTomador idTomador = new tcIdentificacaoTomador();

            // Both branches set the same CpfCnpj. Only a domestic tomador also sends
            // InscricaoMunicipal.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                idTomador.CpfCnpj = CpfCnpjTomador();
            }
            else
            {
                idTomador.CpfCnpj = CpfCnpjTomador();
                idTomador.InscricaoMunicipal = doctoNFe.Tomador.InscricaoMunicipal;
            }

            return idTomador;
        }

        private tcCpfCnpj CpfCnpjTomador()
        {
            tcCpfCnpj CpfCnpj = new tcCpfCnpj();

            if (doctoNFe.Tomador.Uf == "EX")
            {
                // For a foreign tomador the passport goes in Cpf, left-padded to 11 digits, or
                // "99999999999" when it is empty.
                CpfCnpj.Cpf = String.IsNullOrEmpty(doctoNFe.Tomador.Passaporte) ? "99999999999" : doctoNFe.Tomador.Passaporte.PadLeft(11, '0');
            }
            else
            {
                // Cpf takes precedence over Cnpj. When both are empty, the tcCpfCnpj returned is
                // empty.
                if (!String.IsNullOrEmpty(doctoNFe.Tomador.Cpf))
                {
                    CpfCnpj.Cpf = doctoNFe.Tomador.Cpf;
                }
                else if (!String.IsNullOrEmpty(doctoNFe.Tomador.Cnpj))
                {
                    CpfCnpj.Cnpj = doctoNFe.Tomador.Cnpj;
                }
            }

            return CpfCnpj;
        }

        private tcCpfCnpj CpfCnpjPrestador()
        {
            tcCpfCnpj CpfCnpj = new tcCpfCnpj();

            // Production sends the prestador's Cnpj, and any other Ambiente sends the fixed CNPJ
            // below.
            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                CpfCnpj.Cnpj = doctoNFe.Prestador.Cnpj;
            }
            else
            {
                CpfCnpj.Cnpj = "01001001000113";
            }

            return CpfCnpj;
        }

        private tcPedidoCancelamento Pedido()
        {
            return new tcPedidoCancelamento() { InfPedidoCancelamento = InfPedidoCancelamento() };
        }

        private tcInfPedidoCancelamento InfPedidoCancelamento()
        {
            // The Id is "can" followed by the note number, so note 6522 gives "can6522".
            // CodigoCancelamento is always 2.
            return new tcInfPedidoCancelamento() { IdentificacaoNfse = IdentificacaoNfse(), Id = "can" + doctoNFe.Numero.ToString(), CodigoCancelamento = 2, CodigoCancelamentoSpecified = true };
        }

        private tcIdentificacaoNfse IdentificacaoNfse()
        {
            tcIdentificacaoNfse identNfse = new tcIdentificacaoNfse();

            if (XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                identNfse.CpfCnpj = CpfCnpjPrestador();
                identNfse.InscricaoMunicipal = doctoNFe.Prestador.InscricaoMunicipal;
                identNfse.Numero = doctoNFe.Numero.ToString();

                // Even though this identifies the prestador's note, the municipality is 9999999
                // whenever the tomador's Uf is "EX", and the prestador's CodMun otherwise.
                if (doctoNFe.Tomador.Uf == "EX")
                {
                    identNfse.CodigoMunicipio = 9999999;
                }
                else
                {
                    identNfse.CodigoMunicipio = doctoNFe.Prestador.CodMun;
                }

            }
            else
            {
                // Outside production the note number, inscription and municipality are fixed, so
                // the doctoNFe values are ignored.
                identNfse.Numero = "6522";
                identNfse.CpfCnpj = CpfCnpjPrestador();
                identNfse.InscricaoMunicipal = "1.000.10";
                identNfse.CodigoMunicipio = 3504800;
            }

            return identNfse;
        }
        #endregion
    }
}
