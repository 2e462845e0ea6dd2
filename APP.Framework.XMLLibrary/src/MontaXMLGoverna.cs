/*
 * Builds request XML as plain strings for a municipal service-tax web service that uses tc- and
 * ts-prefixed tags: a query (ConsultarLoteRps), an RPS batch (tcLoteRps), a generation request
 * (tcGrcNFSe) and a cancellation batch (tcLoteCancelamento). Each public method writes a header
 * from ConfiguracaoEmpresa and then appends the string returned by a chain of private builders.
 * Those builders read the MDoctoNFSe passed to the constructor and the static Empresa settings.
 * The uppercase state-plus-city key stored at construction selects per-integration variants. Only
 * "MGPATOS DE MINAS" and "GOSAO SIMAO" get special handling, and every other key takes a shared
 * default. No XML API is involved, so element order and escaping come only from the sequence of
 * Append calls and the explicit SecurityElement.Escape calls.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Holds one document and the integration key for its whole lifetime, so every builder method
    /// on an instance produces XML for that same document.
    /// </summary>
    public class MontaXMLGoverna
    {

        /// <summary>
        /// Source of every per-document value; the builders dereference it and its Tomador and
        /// Prestador without null checks.
        /// </summary>
        private MDoctoNFSe docto;
        /// <summary>
        /// Integration key compared by exact string equality throughout; it is computed once, so a
        /// configuration change after construction is not seen by this instance.
        /// </summary>
        string _integracao;
        public MontaXMLGoverna(MDoctoNFSe docto)
        {
            this.docto = docto;
            // Example: Estado "MG" and Cidade "Patos de Minas" concatenate without a separator and
            // uppercase to "MGPATOS DE MINAS", the exact form the comparisons below expect.
            _integracao = (ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade).ToUpper();
        }

        /// <summary>
        /// Returns the query body without an XML declaration, unlike the other public builders;
        /// _numeroLote is written into tsNumRPS and _protocolo into tsCodVer.
        /// </summary>
        public string ConsultarLoteRps(string _protocolo, string _numeroLote)
        {
            var sb = new StringBuilder();
            sb.Append("<tcConsultaRPS>");
            sb.AppendFormat("<tsCodCadBic>{0}</tsCodCadBic>", ConfiguracaoEmpresa.CodPrefeitura);
            // tsVrsArq is "4" for "MGPATOS DE MINAS", "1" for "GOSAO SIMAO" and "3" for any other
            // key; tcLoteRps and tcGrcNFSe repeat this same choice.
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", "4");
            }
            else
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", _integracao == "GOSAO SIMAO" ? "1" : "3");
            }
            sb.AppendFormat("<tsChvAcs>{0}</tsChvAcs>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.Append(tcInfConsultaRPS(_protocolo, _numeroLote));
            sb.Append("</tcConsultaRPS>");
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the two query arguments in tcInfConsultaRPS and writes them as given, with no
        /// escaping or formatting.
        /// </summary>
        private string tcInfConsultaRPS(string _protocolo, string _numeroLote)
        {            
            var sb = new StringBuilder();
            sb.Append("<tcInfConsultaRPS>");
            sb.AppendFormat("<tsNumRPS>{0}</tsNumRPS>", _numeroLote);
            sb.AppendFormat("<tsCodVer>{0}</tsCodVer>", _protocolo);
            sb.Append("</tcInfConsultaRPS>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the full RPS batch document with an ISO-8859-1 declaration; the body is a single
        /// tcRps holding one tcInfRps for the constructor's document.
        /// </summary>
        public string tcLoteRps()
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<tcLoteRps>");
            sb.AppendFormat("<tsCodCadBic>{0}</tsCodCadBic>", ConfiguracaoEmpresa.CodPrefeitura);
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", "4");
            }
            else
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", _integracao == "GOSAO SIMAO" ? "1" : "3");
            }
            sb.AppendFormat("<tsChvAcs>{0}</tsChvAcs>", ConfiguracaoEmpresa.CodChaveAcesso);
            // The tcRps element is written here, so tcRps() returns only its inner content.
            sb.AppendFormat("<tcRps>{0}</tcRps>", tcRps());
            sb.Append("</tcLoteRps>");
            return sb.ToString();
        }

        private string tcRps()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tcInfRps>{0}</tcInfRps>", TcInfRps());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the RPS body in a fixed element order: verification code, taker identification
        /// and contact, tax rate and regime, dates, value fields, service location and then the
        /// items.
        /// </summary>
        private string TcInfRps()
        {
            var sb = new StringBuilder();
            // Fetches the verification code through the configured AIDF reader using the document
            // number; whatever string it returns is written unchanged into tsCodVer.
            string codVerificaArquivo = ConfiguracaoEmpresa.LeituraArquivoAidf.ReadArqAIDF(docto.Numero);
            sb.AppendFormat("<tsNumRps>{0}</tsNumRps>", docto.Numero);
            sb.AppendFormat("<tsCodVer>{0}</tsCodVer>", codVerificaArquivo);
            // tsVrsImp is "3" for "GOSAO SIMAO", "5" for "MGPATOS DE MINAS" and "4" otherwise.
            sb.AppendFormat("<tsVrsImp>{0}</tsVrsImp>", _integracao == "GOSAO SIMAO" ? "3" : _integracao == "MGPATOS DE MINAS" ? "5" : "4");
            // A taker with Uf "EX" gets a fixed eleven-digit value instead of CNPJ or CPF, all
            // zeros for "MGPATOS DE MINAS" and all nines elsewhere. Otherwise CNPJ takes priority
            // and CPF is used only when CNPJ is null or empty.
            if (docto.Tomador.Uf == "EX")
            {
                if (_integracao == "MGPATOS DE MINAS")
                {
                    sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", "00000000000");
                }
                else
                {
                    sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", "99999999999");
                }
            }
            else if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", docto.Tomador.Cnpj);
            }
            else
            {
                sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", docto.Tomador.Cpf);
            }
            // State and municipal registrations are sent only for CNPJ takers. A CPF or foreign
            // taker still gets the element, empty, so the tag is always present.
            if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsInsEstTmd>{0}</tsInsEstTmd>", docto.Tomador.InscricaoEstadual);
            }
            else
            {
                sb.AppendFormat("<tsInsEstTmd>{0}</tsInsEstTmd>", "");
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsInsMunTmd>{0}</tsInsMunTmd>", docto.Tomador.InscricaoMunicipal);
            }
            else
            {
                sb.AppendFormat("<tsInsMunTmd>{0}</tsInsMunTmd>", "");
            }
            sb.AppendFormat("<tsNomTmd>{0}</tsNomTmd>", SecurityElement.Escape(docto.Tomador.RazaoSocial));
            sb.AppendFormat("<tsDesEndTmd>{0}</tsDesEndTmd>", SecurityElement.Escape(docto.Tomador.Endereco));
            sb.AppendFormat("<tsNomBaiTmd>{0}</tsNomBaiTmd>", SecurityElement.Escape(docto.Tomador.Bairro));
            sb.AppendFormat("<tsNomCidTmd>{0}</tsNomCidTmd>", SecurityElement.Escape(docto.Tomador.NomeMunicipio));
            sb.AppendFormat("<tsCodEstTmd>{0}</tsCodEstTmd>", docto.Tomador.Uf);
            // tsCEPTmd is left out entirely when the CEP is empty, while email and phone below are
            // always emitted, as empty elements if needed.
            if (!String.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<tsCEPTmd>{0}</tsCEPTmd>", docto.Tomador.Cep);
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Email))
            {
                sb.AppendFormat("<tsEmlTmd>{0}</tsEmlTmd>", docto.Tomador.Email);
            }
            else
            {
                sb.AppendFormat("<tsEmlTmd>{0}</tsEmlTmd>", "");
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Fone))
            {
                sb.AppendFormat("<tsTlfTmd>{0}</tsTlfTmd>", docto.Tomador.Fone);
            }
            else
            {
                sb.AppendFormat("<tsTlfTmd>{0}</tsTlfTmd>", "");
            }
            sb.AppendFormat("<tsCodAti>{0}</tsCodAti>", ConfiguracaoEmpresa.CodGeralAtividade);
            // "{0:0.00}" always gives two decimals, and the Replace turns a dot separator into a
            // comma. Example: Aliquota 2.5 becomes "2.50" and then "2,50". A culture that already
            // uses a comma is unaffected.
            sb.AppendFormat("<tsPerAlq>{0}</tsPerAlq>", String.Format("{0:0.00}", docto.Aliquota).Replace(".", ","));
            // Keeps the trimmed text before the first "-", e.g. "5 - ..." yields "5".
            // RegimeEspTrib must contain a "-"; without one IndexOf returns -1 and Substring
            // throws ArgumentOutOfRangeException.
            string regimeTributario = Empresa.RegimeEspTrib.Substring(0, Empresa.RegimeEspTrib.IndexOf("-")).Trim();
            // Integrations other than "GOSAO SIMAO" send tsRegRec and tsFrmRec. "GOSAO SIMAO"
            // sends tsFrmTrb and tsTipRec instead.
            if (_integracao != "GOSAO SIMAO")
            {                                                
                // The first match wins: regime "2" gives "08" and regime "5" gives "12" even when
                // SimplesNacional is "SIM". A document with no positive ValorIss gives "03" only
                // when neither regime nor Simples applied.
                if (regimeTributario == "2")
                {
                    sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "08");

                }
                else if (regimeTributario == "5")
                {
                    sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "12");
                }
                else if (Empresa.SimplesNacional == "SIM")
                {
                    sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "11");
                }
                else if (docto.ValorIss <= 0)
                {
                    sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "03");
                }
                else
                {
                    sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "00");
                }
                // Retained ISS takes precedence over Simples, so a Simples company with
                // ValorIssRetido 10 still gets "1".
                if (docto.ValorIssRetido > 0)
                {
                    sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "1");
                }
                else if (Empresa.SimplesNacional == "SIM")
                {
                    sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "3");
                }
                else
                {
                    sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "0");
                }
            }
            else
            {
                // Here Simples is checked before the regime code, the reverse of the branch above,
                // so a Simples company with regime "5" gets "11", not "12".
                if (Empresa.SimplesNacional == "SIM")
                {
                    sb.AppendFormat("<tsFrmTrb>{0}</tsFrmTrb>", "11");
                }
                else if (regimeTributario == "5")
                {
                    sb.AppendFormat("<tsFrmTrb>{0}</tsFrmTrb>", "12");
                }
                else if (regimeTributario == "0")
                {
                    sb.AppendFormat("<tsFrmTrb>{0}</tsFrmTrb>", "0");
                }
                else
                {
                    sb.AppendFormat("<tsFrmTrb>{0}</tsFrmTrb>", "7");
                }
                sb.AppendFormat("<tsTipRec>{0}</tsTipRec>", docto.ValorIssRetido > 0 ? "1" : "0");
            }
            // Competence month and year, both zero-padded from the emission date, are sent only
            // for "MGPATOS DE MINAS".
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsMesCmp>{0}</tsMesCmp>", docto.DataEmissao.ToString("MM"));
                sb.AppendFormat("<tsAnoCmp>{0}</tsAnoCmp>", docto.DataEmissao.ToString("yyyy"));
            }
            sb.AppendFormat("<tsDatEmsRps>{0}</tsDatEmsRps>", docto.DataEmissao.ToString("yyyyMMdd"));
            // The char '0' is formatted as the text 0, so tsVlrRep is always "0".
            sb.AppendFormat("<tsVlrRep>{0}</tsVlrRep>", '0');
            // Zero or negative amounts are written as a bare "0" instead of "0,00". The same
            // pattern repeats for each withheld-tax field below.
            if (docto.ValorDeducoes > 0)
            {
                sb.AppendFormat("<tsVlrDed>{0}</tsVlrDed>", String.Format("{0:0.00}", docto.ValorDeducoes).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrDed>{0}</tsVlrDed>", "0");
            }
            if (docto.ValorDescontoDoc > 0)
            {
                // Unlike the neighbouring amounts, the discount has no dot-to-comma Replace, so
                // its separator follows the current culture.
                sb.AppendFormat("<tsVlrDsc>{0}</tsVlrDsc>", String.Format("{0:0.00}", docto.ValorDescontoDoc));
            }
            else
            {
                sb.AppendFormat("<tsVlrDsc>{0}</tsVlrDsc>", "0");
            }
            if (docto.ValorPisRetido > 0)
            {
                sb.AppendFormat("<tsVlrPIS>{0}</tsVlrPIS>", String.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrPIS>{0}</tsVlrPIS>", "0");
            }
            if (docto.ValorCofinsRetido > 0)
            {
                sb.AppendFormat("<tsVlrCOFINS>{0}</tsVlrCOFINS>", String.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrCOFINS>{0}</tsVlrCOFINS>", "0");
            }
            if (docto.ValorInssRetido > 0)
            {
                sb.AppendFormat("<tsVlrINSS>{0}</tsVlrINSS>", String.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrINSS>{0}</tsVlrINSS>", "0");
            }
            if (docto.ValorIRRetido > 0)
            {
                sb.AppendFormat("<tsVlrIR>{0}</tsVlrIR>", String.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrIR>{0}</tsVlrIR>", "0");
            }
            if (docto.ValorCsllRetido > 0)
            {
                sb.AppendFormat("<tsVlrCSLL>{0}</tsVlrCSLL>", String.Format("{0:0.00}", docto.ValorCsllRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrCSLL>{0}</tsVlrCSLL>", "0");
            }
            if (docto.OutrasRetencoes > 0)
            {
                sb.AppendFormat("<tsVlrOtrRtn>{0}</tsVlrOtrRtn>", String.Format("{0:0.00}", docto.OutrasRetencoes).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrOtrRtn>{0}</tsVlrOtrRtn>", "0");
            }
            // Service state and city come from the provider, not the taker, and are written
            // unescaped.
            sb.AppendFormat("<tsEstServ>{0}</tsEstServ>", docto.Prestador.UF);
            sb.AppendFormat("<tsMunSvc>{0}</tsMunSvc>", docto.Prestador.NomeMunicipio);
            sb.AppendFormat("<tsDesOtrRtn>{0}</tsDesOtrRtn>", "");
            if (_integracao == "MGPATOS DE MINAS")
            {
                // Only "MGPATOS DE MINAS" carries the escaped complementary information; every
                // other integration sends an empty tsObs.
                sb.AppendFormat("<tsObs>{0}</tsObs>", SecurityElement.Escape(docto.InfComplementar));
            }
            else
            {
                sb.AppendFormat("<tsObs>{0}</tsObs>", "");
            }
            sb.AppendFormat("<tcItensRps>{0}</tcItensRps>", tcItensRps());
            return sb.ToString();
        }

        /// <summary>
        /// Wraps each item in tcItemRps in enumeration order and passes its zero-based index for
        /// numbering; an empty item collection yields an empty tcItensRps.
        /// </summary>
        private string tcItensRps()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < docto.Item.Count(); i++)
                sb.AppendFormat("<tcItemRps>{0}</tcItemRps>", tcItemRps(docto.Item.ElementAt(i), i));
            return sb.ToString();
        }

        /// <summary>
        /// Converts the zero-based index to a one-based sequence, so the first item gets tsSeqItem
        /// 1.
        /// </summary>
        private string tcItemRps(MDoctoNFSeItem item, int seq)
        {
            var sb = new StringBuilder();
            seq = seq + 1;
            sb.AppendFormat("<tsSeqItem>{0}</tsSeqItem>", seq);
            sb.AppendFormat("<tsDesSvc>{0}</tsDesSvc>", SecurityElement.Escape(item.Discriminacao));
            if (_integracao == "GOSAO SIMAO")
            {
                sb.AppendFormat("<tsQdeSvc>{0}</tsQdeSvc>", item.Quantidade);
            }
            // For "GOSAO SIMAO" the quantity is sent separately and tsVlrUnt holds the unit price.
            // Elsewhere the quantity is omitted and tsVlrUnt carries the line total. Example: 2 ×
            // 10.50 gives "21,00".
            sb.AppendFormat("<tsVlrUnt>{0}</tsVlrUnt>", String.Format("{0:0.00}", _integracao == "GOSAO SIMAO" ? item.ValorUnit : item.ValorUnit * item.Quantidade).Replace(".", ","));
            return sb.ToString();
        }

        /// <summary>
        /// Produces a cancellation date from the raw DateTime, in default ToString form, plus a
        /// fixed reason text.
        /// </summary>
        private string tcItemCan()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tsDatCan>{0}</tsDatCan>", docto.DataEmissao);
            sb.AppendFormat("<tsDesMotCan>{0}</tsDesMotCan>", "Documento Fiscal Cancelado por conter erro no documento");
            return sb.ToString();
        }

        /// <summary>
        /// Same header as tcLoteRps, but the body is tcInfNFSe built from the same document.
        /// </summary>
        public string tcGrcNFSe()
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<tcGrcNFSe>");
            sb.AppendFormat("<tsCodCadBic>{0}</tsCodCadBic>", ConfiguracaoEmpresa.CodPrefeitura);
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", "4");
            }
            else
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", _integracao == "GOSAO SIMAO" ? "1" : "3");
            }
            sb.AppendFormat("<tsChvAcs>{0}</tsChvAcs>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<tcInfNFSe>{0}</tcInfNFSe>", tcInfNFSe());
            sb.Append("</tcGrcNFSe>");
            return sb.ToString();
        }

        /// <summary>
        /// Mirrors TcInfRps with these differences: tsVrsImp is fixed at "4", there is no
        /// verification code, the date tag is tsDatEmsNFSe, tsObs precedes the service location,
        /// and the items always include quantity.
        /// </summary>
        private string tcInfNFSe()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tsVrsImp>{0}</tsVrsImp>",  "4");
            if (docto.Tomador.Uf == "EX")
            {
                if (_integracao == "MGPATOS DE MINAS")
                {
                    sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", "00000000000");
                }
                else
                {
                    sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", "99999999999");
                }
            }
            else if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", docto.Tomador.Cnpj);
            }
            else
            {
                sb.AppendFormat("<tsNumDocTmd>{0}</tsNumDocTmd>", docto.Tomador.Cpf);
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsInsEstTmd>{0}</tsInsEstTmd>", docto.Tomador.InscricaoEstadual);
            }
            else
            {
                sb.AppendFormat("<tsInsEstTmd>{0}</tsInsEstTmd>", "");
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tsInsMunTmd>{0}</tsInsMunTmd>", docto.Tomador.InscricaoMunicipal);
            }
            else
            {
                sb.AppendFormat("<tsInsMunTmd>{0}</tsInsMunTmd>", "");
            }
            sb.AppendFormat("<tsNomTmd>{0}</tsNomTmd>", SecurityElement.Escape(docto.Tomador.RazaoSocial));
            sb.AppendFormat("<tsDesEndTmd>{0}</tsDesEndTmd>", SecurityElement.Escape(docto.Tomador.Endereco));
            sb.AppendFormat("<tsNomBaiTmd>{0}</tsNomBaiTmd>", SecurityElement.Escape(docto.Tomador.Bairro));
            sb.AppendFormat("<tsNomCidTmd>{0}</tsNomCidTmd>", SecurityElement.Escape(docto.Tomador.NomeMunicipio));
            sb.AppendFormat("<tsCodEstTmd>{0}</tsCodEstTmd>", docto.Tomador.Uf);
            if (!String.IsNullOrEmpty(docto.Tomador.Cep))
            {
                sb.AppendFormat("<tsCEPTmd>{0}</tsCEPTmd>", docto.Tomador.Cep);
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Email))
            {
                sb.AppendFormat("<tsEmlTmd>{0}</tsEmlTmd>", docto.Tomador.Email);
            }
            else
            {
                sb.AppendFormat("<tsEmlTmd>{0}</tsEmlTmd>", "");
            }
            if (!String.IsNullOrEmpty(docto.Tomador.Fone))
            {
                sb.AppendFormat("<tsTlfTmd>{0}</tsTlfTmd>", docto.Tomador.Fone);
            }
            else
            {
                sb.AppendFormat("<tsTlfTmd>{0}</tsTlfTmd>", "");
            }
            sb.AppendFormat("<tsCodAti>{0}</tsCodAti>", ConfiguracaoEmpresa.CodGeralAtividade);
            sb.AppendFormat("<tsPerAlq>{0}</tsPerAlq>", String.Format("{0:0.00}", docto.Aliquota).Replace(".", ","));
            // Compares the full RegimeEspTrib value with no trimming at "-". This method has no
            // "GOSAO SIMAO" branch, so tsRegRec and tsFrmRec are written for every integration.
            if (Empresa.RegimeEspTrib == "2")
            {
                sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "08");

            }
            else if (Empresa.RegimeEspTrib == "5")
            {
                sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "12");
            }
            else if (Empresa.SimplesNacional == "SIM")
            {
                sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "11");
            }
            else if (docto.ValorIss <= 0)
            {
                sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "03");
            }
            else
            {
                sb.AppendFormat("<tsRegRec>{0}</tsRegRec>", "00");
            }
            // Same precedence as the RPS body: retained ISS gives "1" before Simples is
            // considered.
            if (docto.ValorIssRetido > 0)
            {
                sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "1");
            }
            else if (Empresa.SimplesNacional == "SIM")
            {
                sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "3");
            }
            else
            {
                sb.AppendFormat("<tsFrmRec>{0}</tsFrmRec>", "0");
            }
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsMesCmp>{0}</tsMesCmp>", docto.DataEmissao.ToString("MM"));
                sb.AppendFormat("<tsAnoCmp>{0}</tsAnoCmp>", docto.DataEmissao.ToString("yyyy"));
            }
            sb.AppendFormat("<tsDatEmsNFSe>{0}</tsDatEmsNFSe>", docto.DataEmissao.ToString("yyyyMMdd"));
            // No format arguments are given, so the literal text is appended as written.
            sb.AppendFormat("<tsVlrRep>0</tsVlrRep>");
            if (docto.ValorDeducoes > 0)
            {
                sb.AppendFormat("<tsVlrDed>{0}</tsVlrDed>", String.Format("{0:0.00}", docto.ValorDeducoes).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrDed>{0}</tsVlrDed>", "0");
            }
            if (docto.ValorDescontoDoc > 0)
            {
                sb.AppendFormat("<tsVlrDsc>{0}</tsVlrDsc>", String.Format("{0:0.00}", docto.ValorDescontoDoc));
            }
            else
            {
                sb.AppendFormat("<tsVlrDsc>{0}</tsVlrDsc>", "0");
            }
            if (docto.ValorPisRetido > 0)
            {
                sb.AppendFormat("<tsVlrPIS>{0}</tsVlrPIS>", String.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrPIS>{0}</tsVlrPIS>", "0");
            }
            if (docto.ValorCofinsRetido > 0)
            {
                sb.AppendFormat("<tsVlrCOFINS>{0}</tsVlrCOFINS>", String.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrCOFINS>{0}</tsVlrCOFINS>", "0");
            }
            if (docto.ValorInssRetido > 0)
            {
                sb.AppendFormat("<tsVlrINSS>{0}</tsVlrINSS>", String.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrINSS>{0}</tsVlrINSS>", "0");
            }
            if (docto.ValorIRRetido > 0)
            {
                sb.AppendFormat("<tsVlrIR>{0}</tsVlrIR>", String.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrIR>{0}</tsVlrIR>", "0");
            }
            if (docto.ValorCsllRetido > 0)
            {
                sb.AppendFormat("<tsVlrCSLL>{0}</tsVlrCSLL>", String.Format("{0:0.00}", docto.ValorCsllRetido).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrCSLL>{0}</tsVlrCSLL>", "0");
            }
            if (docto.OutrasRetencoes > 0)
            {
                sb.AppendFormat("<tsVlrOtrRtn>{0}</tsVlrOtrRtn>", String.Format("{0:0.00}", docto.OutrasRetencoes).Replace(".", ","));
            }
            else
            {
                sb.AppendFormat("<tsVlrOtrRtn>{0}</tsVlrOtrRtn>", "0");
            }
            sb.AppendFormat("<tsDesOtrRtn>{0}</tsDesOtrRtn>", "");
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsObs>{0}</tsObs>", SecurityElement.Escape(docto.InfComplementar));
            }
            else
            {
                sb.AppendFormat("<tsObs>{0}</tsObs>", "");
            }
            sb.AppendFormat("<tsEstServ>{0}</tsEstServ>", docto.Prestador.UF);
            sb.AppendFormat("<tsMunSvc>{0}</tsMunSvc>", docto.Prestador.NomeMunicipio);
            sb.AppendFormat("<tcItensNFSe>{0}</tcItensNFSe>", tcItensNFSe());
            return sb.ToString();
        }

        /// <summary>
        /// Same numbering loop as tcItensRps, but it wraps each item in tcItemNFSe.
        /// </summary>
        private string tcItensNFSe()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < docto.Item.Count(); i++)
                sb.AppendFormat("<tcItemNFSe>{0}</tcItemNFSe>", tcItemNFSe(docto.Item.ElementAt(i), i));
            return sb.ToString();
        }

        /// <summary>
        /// Always sends the quantity and the unit price, never the line total, whatever the
        /// integration.
        /// </summary>
        private string tcItemNFSe(MDoctoNFSeItem item, int seq)
        {
            var sb = new StringBuilder();
            seq = seq + 1;
            sb.AppendFormat("<tsSeqItem>{0}</tsSeqItem>", seq);
            sb.AppendFormat("<tsDesSvc>{0}</tsDesSvc>", SecurityElement.Escape(item.Discriminacao));
            sb.AppendFormat("<tsQdeSvc>{0}</tsQdeSvc>", item.Quantidade);
            sb.AppendFormat("<tsVlrUnt>{0}</tsVlrUnt>", String.Format("{0:0.00}", item.ValorUnit).Replace(".", ","));
            return sb.ToString();
        }

        /// <summary>
        /// The cancellation header uses tsVrsArq "4" for "MGPATOS DE MINAS" and "1" for every other
        /// key, so "3" never appears here.
        /// </summary>
        public string tcLoteCancelamento()
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<tcLoteCancelamento>");
            sb.AppendFormat("<tsCodCadBic>{0}</tsCodCadBic>", ConfiguracaoEmpresa.CodPrefeitura);
            if (_integracao == "MGPATOS DE MINAS")
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", "4");
            }
            else
            {
                sb.AppendFormat("<tsVrsArq>{0}</tsVrsArq>", "1");
            }
            sb.AppendFormat("<tsChvAcs>{0}</tsChvAcs>", ConfiguracaoEmpresa.CodChaveAcesso);
            sb.AppendFormat("<tcNotCan>{0}</tcNotCan>", tcNotCan());
            sb.Append("</tcLoteCancelamento>");
            return sb.ToString();
        }

        private string tcNotCan()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tcInfNotCan>{0}</tcInfNotCan>", tcInfNotCan());
            return sb.ToString();
        }

        /// <summary>
        /// Cancels by document number, with the stored Protocolo as the verification code and a
        /// fixed reason text.
        /// </summary>
        private string tcInfNotCan()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<tsNumNot>{0}</tsNumNot>", docto.Numero);
            sb.AppendFormat("<tsCodVer>{0}</tsCodVer>", docto.Protocolo);
            sb.AppendFormat("<tsDesMotCan>{0}</tsDesMotCan>", "Documento Fiscal Cancelado por conter erro no documento");
            return sb.ToString();
        }
    }
}
