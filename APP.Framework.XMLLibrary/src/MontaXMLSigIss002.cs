/*
 * Turns a document into SigISS request objects from the SP_P_Bauru proxy and reads the
 * GerarNota/CancelarNota reply. MontaXMLSigIss002 creates a sending builder and a cancellation
 * builder over the same document and parses the reply. Both builders take the company CNPJ from
 * Empresa and the login data from ConfiguracaoEmpresa. Money leaves as strings with comma
 * decimals. TrataRetornoEnvio reports its result only through the ref strings the caller supplies.
 */
using System;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Bauru;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// SigISS (web service sigiss_ws de Bauru): monta a nota (GerarNota) e o cancelamento (CancelarNota)
    /// com os tipos do proxy SP_P_Bauru e lê a resposta dos dois.
    /// </summary>
    public class MontaXMLSigIss002
    {
        /// <summary>
        /// Both builders are created in the constructor over the same document, and callers use
        /// them directly through these public fields.
        /// </summary>
        public MontaXMLSigIssProducao002 EnvioP;
        public MontaXMLCancelamentoSigIss002 CancelamentoP;

        public MontaXMLSigIss002(MDoctoNFSe docto)
        {
            EnvioP = new MontaXMLSigIssProducao002(docto);
            CancelamentoP = new MontaXMLCancelamentoSigIss002(docto);
        }

        /// <summary>
        /// Lê o RetornoNota de GerarNota/CancelarNota: "nota|autenticidade|" quando deu certo;
        /// senão "|erro1|erro2|^" com as descrições de erro devolvidas em args[1] (DescricaoErros).
        /// </summary>
        public void TrataRetornoEnvio(object[] args, object retorno, ref string strRetorno, ref string msgErro)
        {
            // A reply that is null or of another type leaves strRetorno and msgErro untouched.
            tcRetornoNota retornoNota = retorno as tcRetornoNota;
            if (retornoNota == null)
            {
                return;
            }

            // On success the text is appended to whatever strRetorno already holds, and a null
            // autenticidade gives an empty field. For example, nota 123 with autenticidade "ABC"
            // gives "123|ABC|".
            if (retornoNota.Resultado == 1)
            {
                strRetorno += retornoNota.Nota + "|" + (retornoNota.autenticidade ?? "") + "|";
                return;
            }

            // Errors are read only when args has a second element that is a
            // tcEstruturaDescricaoErros array. Otherwise no descriptions are collected.
            tcEstruturaDescricaoErros[] erros = args != null && args.Length > 1 ? args[1] as tcEstruturaDescricaoErros[] : null;
            if (erros != null)
            {
                foreach (tcEstruturaDescricaoErros erro in erros)
                {
                    // Each description plus "|" is appended to msgErro, after any text the caller
                    // already put there.
                    msgErro += erro.DescricaoErro + "|";
                }
            }

            // On failure strRetorno is replaced, not appended. Errors "A" and "B" give "|A|B|^",
            // and a blank msgErro gives "|ERRO NÃO CATALOGADO^".
            strRetorno = msgErro.Trim() != "" ? "|" + msgErro + "^" : "|ERRO NÃO CATALOGADO^";
        }
    }

    /// <summary>
    /// Holds an error array and a TrataRetornoSigIss002 instance, which the constructor creates.
    /// </summary>
    public class RetornoXMLSigIss002
    {
        public tcEstruturaDescricaoErros[] MsgErrosProducao;
        public TrataRetornoSigIss002 TrataRetorno;

        public RetornoXMLSigIss002()
        {
            TrataRetorno = new TrataRetornoSigIss002();
        }
    }

    public class MontaXMLSigIssProducao002
    {
        private MDoctoNFSe docto;

        public MontaXMLSigIssProducao002(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public tcDescricaoRps Rps()
        {
            tcDescricaoRps rps = new tcDescricaoRps();
            // ccm stays a string here, while the cancellation converts the same setting to Int32.
            rps.ccm = ConfiguracaoEmpresa.CodPrefeitura;
            rps.cnpj = Empresa.Cnpj;
            rps.senha = ConfiguracaoEmpresa.SenhaPrefeitura;
            // Convert.ToInt32 turns a null setting into 0 and throws FormatException when the text
            // is not numeric.
            rps.servico = Convert.ToInt32(ConfiguracaoEmpresa.CodTribMunicipio);
            // The situation is chosen in order: "is" when BaseCalculo is zero, then "tt" when
            // retained ISS is positive, and "tp" otherwise.
            rps.situacao = docto.BaseCalculo == 0 ? "is" : (docto.ValorIssRetido > 0 ? "tt" : "tp");
            // The value is formatted in the current culture and any dot is turned into a comma.
            // Under en-US, 1500.5 gives "1500.50" and then "1500,50", while pt-BR already gives
            // the comma.
            rps.valor = string.Format("{0:0.00}", docto.ValorServicos).Replace(".", ",");
            rps.@base = string.Format("{0:0.00}", docto.BaseCalculo).Replace(".", ",");
            // Only companies with SimplesNacional "SIM" send the rate, and the rate is sent as a
            // percentage, not a fraction. Other companies send an empty string.
            rps.aliquota_simples = Empresa.SimplesNacional == "SIM" ? string.Format("{0:0.00}", docto.Aliquota).Replace(".", ",") : "";

            rps.descricaoNF = "";
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                // Each item writes the quantity with one decimal, the description, the price with
                // group separators and then " _ ". Under pt-BR, 2 of "Manutenção" at 1500 gives
                // "2,0 Manutenção R$ 1.500,00 _ ".
                rps.descricaoNF += string.Format("{0:0.0}", item.Quantidade) + " " + item.Discriminacao + " " + string.Format("R$ {0:N2}", item.ValorUnit) + " _ ";
            }
            if (!string.IsNullOrEmpty(docto.InfComplementar))
            {
                rps.descricaoNF += docto.InfComplementar;
            }
            // Text over 2000 characters is cut to 1999.
            if (rps.descricaoNF.Length > 2000)
            {
                rps.descricaoNF = rps.descricaoNF.Substring(0, 1999);
            }

            // 1 sem documento, 2 CPF, 3 CNPJ do município, 4 CNPJ de fora, 5 exterior
            rps.tomador_tipo = docto.Tomador.Uf == "EX" ? 5
                : string.IsNullOrEmpty(docto.Tomador.Cnpj) && string.IsNullOrEmpty(docto.Tomador.Cpf) ? 1
                : string.IsNullOrEmpty(docto.Tomador.Cnpj) ? 2
                : docto.Prestador.CodMun == docto.Tomador.CodMunicipio ? 3 : 4;
            // tomador_tipo is chosen in order. "EX" comes first, then no document, then CPF only,
            // then CNPJ inside or outside the prestador's municipality, so a CNPJ tomador with the
            // prestador's CodMunicipio gets 3. Foreign tomadores get no tomador_cnpj.
            if (docto.Tomador.Uf != "EX")
            {
                // This field carries the CPF when there is no CNPJ.
                rps.tomador_cnpj = string.IsNullOrEmpty(docto.Tomador.Cnpj) ? docto.Tomador.Cpf : docto.Tomador.Cnpj;
            }
            rps.tomador_email = docto.Tomador.Email;
            // An empty state registration is sent as "ISENTO".
            rps.tomador_ie = string.IsNullOrEmpty(docto.Tomador.InscricaoEstadual) ? "ISENTO" : docto.Tomador.InscricaoEstadual;
            // tomador_im is filled only for tomadores in the prestador's municipality. When
            // InscricaoMunicipal is "ISENTO", the field stays unset.
            if (docto.Tomador.InscricaoMunicipal != "ISENTO")
            {
                rps.tomador_im = docto.Tomador.CodMunicipio == docto.Prestador.CodMun ? docto.Tomador.InscricaoMunicipal : "";
            }
            rps.tomador_razao = docto.Tomador.RazaoSocial;
            rps.tomador_endereco = docto.Tomador.Endereco;
            rps.tomador_numero = docto.Tomador.Numero;
            rps.tomador_complemento = docto.Tomador.Complemento;
            rps.tomador_bairro = docto.Tomador.Bairro;
            rps.tomador_CEP = docto.Tomador.Cep;
            rps.tomador_cod_cidade = Convert.ToString(docto.Tomador.CodMunicipio);
            rps.tomador_fone = docto.Tomador.Fone;

            rps.rps_serie = docto.Serie;
            // Convert.ToInt32 throws OverflowException for RPS numbers above Int32.MaxValue.
            rps.rps_num = Convert.ToInt32(docto.Numero);
            rps.rps_dia = docto.DataEmissao.Day;
            rps.rps_mes = docto.DataEmissao.Month;
            rps.rps_ano = docto.DataEmissao.Year;

            // serviço prestado no município do prestador
            rps.outro_municipio = 0;
            // The prestador's own municipality is always used here, and the item CodigoMunicipio
            // is not read.
            rps.cod_outro_municipio = docto.Prestador.CodMun;

            // Every retention uses the same comma-decimal formatting as valor.
            rps.retencao_iss = string.Format("{0:0.00}", docto.ValorIssRetido).Replace(".", ",");
            rps.pis = string.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ",");
            rps.cofins = string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ",");
            rps.inss = string.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ",");
            rps.irrf = string.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ",");
            rps.csll = string.Format("{0:0.00}", docto.ValorCsllRetido).Replace(".", ",");
            return rps;
        }
    }

    public class MontaXMLCancelamentoSigIss002
    {
        private MDoctoNFSe docto;

        public MontaXMLCancelamentoSigIss002(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        public tcDadosCancelaNota Rps()
        {
            // ccm and nota are converted to Int32, which throws on non-numeric or oversized
            // values. A fixed text stands in when MotivoCancelamento is empty.
            return new tcDadosCancelaNota
            {
                ccm = Convert.ToInt32(ConfiguracaoEmpresa.CodPrefeitura),
                cnpj = Empresa.Cnpj,
                senha = ConfiguracaoEmpresa.SenhaPrefeitura,
                nota = Convert.ToInt32(docto.Numero),
                motivo = string.IsNullOrEmpty(docto.MotivoCancelamento) ? "cancelamento de nota fiscal" : docto.MotivoCancelamento,
                email = docto.Tomador.Email
            };
        }
    }
}
