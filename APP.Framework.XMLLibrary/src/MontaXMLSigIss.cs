/*
 * Maps an MDoctoNFSe and static company configuration onto request objects of a generated
 * web-service client. MontaXMLSigIss creates builders that share one document, RetornoXMLSigIss
 * groups the objects that receive the service's answer, and MontaXMLSigIssProducao fills the query
 * and RPS objects field by field. Nothing is serialized here; the filled objects are returned for
 * the client to send.
 */
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.PR_P_Londrina103;

namespace APP.Framework.XMLLibrary
{
    public class MontaXMLSigIss
    {
        public MontaXMLSigIssProducao EnvioProducao;
        public MontaXMLCancelamentoSigIssHomologacao CancelamentoHomologacao;
        public MontaXMLCancelamentoSigIssProducao CancelamentoProducao;
        public MontaXMLErroProducao EnvioErro;

        /// <summary>
        /// The three builders created here share the same document reference, so each reads the
        /// document's state at the time its methods run.
        /// </summary>
        public MontaXMLSigIss(MDoctoNFSe docto)
        {
            EnvioProducao = new MontaXMLSigIssProducao(docto);           
            CancelamentoProducao = new MontaXMLCancelamentoSigIssProducao(docto);
            EnvioErro = new MontaXMLErroProducao(docto);
        }
    }

    public class RetornoXMLSigIss
    {        
        public tcRetornoNota RetornoProducao = new tcRetornoNota();
        public tcEstruturaDescricaoErros[] MsgErrosProducao;
        public TrataRetornoSigIss TrataRetorno;

        public RetornoXMLSigIss()
        {            
            TrataRetorno = new TrataRetornoSigIss();
        }
    }

    public class MontaXMLSigIssProducao
    {
        private MDoctoNFSe docto;

        public MontaXMLSigIssProducao(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// ccm and numero_rps go through Convert.ToInt32, so a non-numeric prefeitura code or
        /// document number throws FormatException; day, month and year are split from DataEmissao.
        /// </summary>
        public tcConsultarRpsServicoPrestadoEnvio ConsultarRps()
        {
            var retorno = new tcConsultarRpsServicoPrestadoEnvio
            {
                    ano_rps = docto.DataEmissao.Year,
                    ccm = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura),
                    cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                    cpf = APP.Database.XMLDatabase.Empresa.CpfContribuinte,
                    dia_rps = docto.DataEmissao.Day,
                    mes_rps = docto.DataEmissao.Month,
                    numero_rps = System.Convert.ToInt32(docto.Numero),
                    senha = APP.Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura
            };
          
            return retorno;
        }

        /// <summary>
        /// Queries by note number, reusing docto.Numero with the same integer conversion and the
        /// same credentials as ConsultarRps.
        /// </summary>
        public tcConsultarNfseServicoPrestadoEnvio ConsultarNfse()
        {
            var retorno = new tcConsultarNfseServicoPrestadoEnvio
            {                        
                ccm = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura),
                cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                cpf = APP.Database.XMLDatabase.Empresa.CpfContribuinte,
                numero_nfse = System.Convert.ToInt32(docto.Numero),
                senha = APP.Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura
            };
          
            return retorno;
        }

        public tcDescricaoRps Rps()
        {
            var result = new tcDescricaoRps();            
            result.ccm = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura);
            result.cnpj = APP.Database.XMLDatabase.Empresa.Cnpj;
            result.cpf = APP.Database.XMLDatabase.Empresa.CpfContribuinte;
            result.senha = APP.Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura;
            // The service code is the municipal tax code from configuration, converted to an
            // integer, so it must be numeric.
            result.servico = System.Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.CodTribMunicipio);

            // A taker outside the provider's municipality gives tp; in the same municipality a
            // zero base gives is, a positive withheld ISS gives tt and anything else tp.
            if (docto.Prestador.CodMun.ToString() != System.Convert.ToString(docto.Tomador.CodMunicipio))
            {
                result.situacao = "tp";
            }
            else
            {
                result.situacao = docto.BaseCalculo == 0 ? "is" : docto.ValorIssRetido > 0 ? "tt" : "tp";
            }

            // Only an exact, case-sensitive SIM sends rate 0; otherwise the document rate is
            // converted with the current culture.
            result.aliquota = APP.Database.XMLDatabase.Empresa.SimplesNacional.Equals("SIM") ? "0" : System.Convert.ToString(docto.Aliquota);
            // Here dots become commas, the opposite of the ABRASF builder: 1234.5 formatted as
            // 1234.50 under a dot culture is sent as 1234,50.
            result.valor = string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ",");
            result.@base = System.Convert.ToString(docto.BaseCalculo);

            // Withheld ISS is filled only for tt, so it stays unset for tp and is.
            if (result.situacao == "tt")
            {
                result.retencao_iss = System.Convert.ToString(docto.ValorIssRetido);
            }

            result.ir = System.Convert.ToString(docto.ValorIRRetido);
            result.pis = System.Convert.ToString(docto.ValorPisRetido);
            result.cofins = System.Convert.ToString(docto.ValorCofinsRetido);
            result.csll = System.Convert.ToString(docto.ValorCsllRetido);
            result.inss = System.Convert.ToString(docto.ValorInssRetido);
            result.descricaoNF = "";
            foreach (var item in docto.Item)
            {
                // Each item adds quantity, text, unit price and " _ "; quantity 2, text
                // Consultoria and price 150 under the invariant culture add "2.0 Consultoria R$
                // 150.00 _ ", and the complement is appended after the address fields.
                result.descricaoNF += string.Format("{0:0.0}", item.Quantidade) + " " + item.Discriminacao + " " + string.Format("R$ {0:N2}", item.ValorUnit) + " _ ";
            }

            // Checked in order: Uf EX gives 5, no CNPJ and no CPF gives 1, CPF only gives 2, a
            // CNPJ taker in the provider's municipality gives 3 and a CNPJ taker elsewhere 4.
            result.tomador_tipo = docto.Tomador.Uf == "EX" ? 5 : string.IsNullOrEmpty(docto.Tomador.Cnpj) && string.IsNullOrEmpty(docto.Tomador.Cpf) ? 1 : string.IsNullOrEmpty(docto.Tomador.Cnpj) ? 2 : docto.Prestador.CodMun == docto.Tomador.CodMunicipio ? 3 : 4;
            // For EX no document number is set; otherwise the CPF is used when the CNPJ is empty.
            if (docto.Tomador.Uf != "EX")
            {
                result.tomador_cnpj = string.IsNullOrEmpty(docto.Tomador.Cnpj) ? docto.Tomador.Cpf : docto.Tomador.Cnpj;
            }

            result.tomador_email = docto.Tomador.Email;
            // ISENTO leaves tomador_im unset; any other value is sent only for a taker in the
            // provider's municipality, else an empty string.
            if (docto.Tomador.InscricaoMunicipal != "ISENTO")
            {
                result.tomador_im = docto.Tomador.CodMunicipio == docto.Prestador.CodMun ? docto.Tomador.InscricaoMunicipal : "";
            }

            result.tomador_ie = docto.Tomador.InscricaoEstadual;
            result.tomador_razao = docto.Tomador.RazaoSocial;
            result.tomador_endereco = docto.Tomador.Endereco;
            result.tomador_numero = docto.Tomador.Numero;
            result.tomador_complemento = docto.Tomador.Complemento;
            result.tomador_bairro = docto.Tomador.Bairro;
            result.tomador_CEP = docto.Tomador.Cep;
            result.tomador_cod_cidade = System.Convert.ToString(docto.Tomador.CodMunicipio);
            result.tomador_fone = docto.Tomador.Fone;
            result.tomador_ramal = "";
            result.tomador_fax = "";
            result.cod_municipio_incidencia = docto.Prestador.CodMun.ToString();
            result.cod_municipio_prestacao_servico = docto.Prestador.CodMun.ToString();
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                result.descricaoNF += docto.InfComplementar;
            }

            if (result.descricaoNF.Length > 2000)
            {
                result.descricaoNF = result.descricaoNF.Substring(0, 1999);
            }

            // Each Specified flag follows the XmlSerializer pattern in which false leaves the
            // matching optional value out, so each is set next to its value.
            result.rps_num = System.Convert.ToInt32(docto.Numero);
            result.rps_numSpecified = true;
            result.rps_tipo = 1;
            result.rps_tipoSpecified = true;
            result.rps_serie = docto.Serie;
            result.rps_dia = docto.DataEmissao.Day;
            result.rps_diaSpecified = true;
            result.rps_mes = docto.DataEmissao.Month;
            result.rps_mesSpecified = true;
            result.rps_ano = docto.DataEmissao.Year;
            result.rps_anoSpecified = true;
            return result;
        }
    }
}
