/*
 * Builds the XML requests for the SIL municipal service as concatenated strings: tbnfd wraps one
 * nfd to issue a note, and nfdCancelamento builds a separate cancel request. nfd writes the
 * header, taker, invoice, service, retention and RPS elements in a fixed order. It calls
 * tbfatura/fatura for the invoice block and servico once per item. Several branches depend on the
 * city in the shared company configuration (MATAO, BIRIGUI), on whether the taker is foreign (Uf
 * "EX") and on whether ISS is withheld. Free text goes through EscapeXml, and amounts get fixed
 * decimals with a comma separator.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using APP.Framework.ModeloNFSe;

namespace APP.Framework.XMLLibrary
{
    public class MontaXMLSil
    {
        private MDoctoNFSe docto;

        public MontaXMLSil(MDoctoNFSe docto)
        {
            this.docto = docto;
        }

        /// <summary>
        /// Returns the complete issuing request. The declaration only states ISO-8859-1; the string
        /// itself carries no encoding, so the bytes produced when it is sent decide whether that
        /// statement holds.
        /// </summary>
        public string tbnfd()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.AppendFormat("<tbnfd>");

                sb.AppendFormat("<nfd>{0}</nfd>", nfd());

            sb.AppendFormat("</tbnfd>");
            return sb.ToString();
        }

        /// <summary>
        /// Elements are written in the order the request carries them. The note number is not
        /// escaped, and the series code is fixed at 7 here and again in codigoseriert.
        /// </summary>
        private string nfd()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            sb.AppendFormat("<numeronfd>{0}</numeronfd>", docto.Numero);
            sb.AppendFormat("<codseriedocumento>{0}</codseriedocumento>", "7");
            // A foreign taker (Uf "EX") gets nature code 711 without withheld ISS and 712 with it;
            // any other taker gets 511 or 512. For example, Uf "SP" with ValorIssRetido 15 gives
            // 512. A negative ValorIssRetido matches no branch, so the element is left out.
            if (docto.Tomador.Uf == "EX" && docto.ValorIssRetido == 0)
            {
                sb.AppendFormat("<codnaturezaoperacao>{0}</codnaturezaoperacao>", 711);
            }
            else if (docto.Tomador.Uf == "EX" && docto.ValorIssRetido > 0)
            {
                sb.AppendFormat("<codnaturezaoperacao>{0}</codnaturezaoperacao>", 712);
            }
            else if (docto.ValorIssRetido == 0)
            { 
                sb.AppendFormat("<codnaturezaoperacao>{0}</codnaturezaoperacao>", 511);
            }
            else if (docto.ValorIssRetido > 0)
            {
                sb.AppendFormat("<codnaturezaoperacao>{0}</codnaturezaoperacao>", 512);
            }
            sb.AppendFormat("<codigocidade>{0}</codigocidade>", "3");
            // EscapeXml returns null for a null value, and AppendFormat writes a null argument as
            // an empty string, so missing fields become empty elements instead of raising
            // exceptions.
            sb.AppendFormat("<inscricaomunicipalemissor>{0}</inscricaomunicipalemissor>", EscapeXml(docto.Prestador.InscricaoMunicipal));
            // In a custom date format, '/' stands for the current culture's date separator, so a
            // culture with another separator changes this text; the same holds for every
            // dd/MM/yyyy field here.
            sb.AppendFormat("<dataemissao>{0}</dataemissao>", docto.DataEmissao.ToString("dd/MM/yyyy"));
            sb.AppendFormat("<razaotomador>{0}</razaotomador>", EscapeXml(docto.Tomador.RazaoSocial));
            // The trade-name element is filled with the taker's corporate name, the same value as
            // razaotomador.
            sb.AppendFormat("<nomefantasiatomador>{0}</nomefantasiatomador>", EscapeXml(docto.Tomador.RazaoSocial));
            sb.AppendFormat("<enderecotomador>{0}</enderecotomador>", EscapeXml(docto.Tomador.Endereco));
            sb.AppendFormat("<numeroendereco>{0}</numeroendereco>", EscapeXml(docto.Tomador.Numero));

            // Cidade do tomador
                    sb.AppendFormat("<cidadetomador>{0}</cidadetomador>", EscapeXml(docto.Tomador.NomeMunicipio));

            sb.AppendFormat("<estadotomador>{0}</estadotomador>", EscapeXml(docto.Tomador.Uf));
            sb.AppendFormat("<paistomador>{0}</paistomador>", EscapeXml(docto.Tomador.NomePais));

            //Fone tomador
            if (!string.IsNullOrEmpty(docto.Tomador.Fone))
            {
                // The phone element is left out entirely when empty, whereas fax and the other
                // taker fields are written even when empty.
                sb.AppendFormat("<fonetomador>{0}</fonetomador>", EscapeXml(docto.Tomador.Fone));
            }

            sb.AppendFormat("<faxtomador>{0}</faxtomador>", "");
            // The postal code is written as is, without EscapeXml.
            sb.AppendFormat("<ceptomador>{0}</ceptomador>", docto.Tomador.Cep);    
            sb.AppendFormat("<bairrotomador>{0}</bairrotomador>", EscapeXml(docto.Tomador.Bairro));
            sb.AppendFormat("<emailtomador>{0}</emailtomador>", EscapeXml(docto.Tomador.Email));
            
                // CNPJ/CPF tomador

            // MATAO
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "MATAO" && docto.Tomador.Uf == "EX")
            {
                // For MATAO only, a person type comes before the document number. A foreign taker
                // gets O with an empty number, a taker with a CNPJ gets J, and anyone else gets F
                // with the CPF. The city test is an exact, case-sensitive comparison.
                sb.AppendFormat("<tppessoa>{0}</tppessoa>", "O");
                sb.AppendFormat("<cpfcnpjtomador>{0}</cpfcnpjtomador>", "");
            }
            else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "MATAO" && !string.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<tppessoa>{0}</tppessoa>", "J");
                sb.AppendFormat("<cpfcnpjtomador>{0}</cpfcnpjtomador>", EscapeXml(docto.Tomador.Cnpj));
            }
            else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "MATAO")
            {
                sb.AppendFormat("<tppessoa>{0}</tppessoa>", "F");
                sb.AppendFormat("<cpfcnpjtomador>{0}</cpfcnpjtomador>", EscapeXml(docto.Tomador.Cpf));
            }
                
            // Se diferente de MATAO
            if(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade != "MATAO")
            { 
                // Other cities send no person type, and a non-empty CNPJ takes precedence over the
                // CPF.
                if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
                {
                    sb.AppendFormat("<cpfcnpjtomador>{0}</cpfcnpjtomador>", EscapeXml(docto.Tomador.Cnpj));
                }
                else if(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade != "MATAO")
                {
                    sb.AppendFormat("<cpfcnpjtomador>{0}</cpfcnpjtomador>", EscapeXml(docto.Tomador.Cpf));
                }
            }
            //Inscrição Estatual
            if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                // State and municipal registrations are filled only for takers with a CNPJ; CPF
                // takers get empty elements.
                sb.AppendFormat("<inscricaoestadualtomador>{0}</inscricaoestadualtomador>", EscapeXml(docto.Tomador.InscricaoEstadual));
            }
            else
            {
                sb.AppendFormat("<inscricaoestadualtomador>{0}</inscricaoestadualtomador>", "");
            }

            //Inscrição Municipal
            if (!string.IsNullOrEmpty(docto.Tomador.Cnpj))
            {
                sb.AppendFormat("<inscricaomunicipaltomador>{0}</inscricaomunicipaltomador>", EscapeXml(docto.Tomador.InscricaoMunicipal));
            }
            else
            {
                sb.AppendFormat("<inscricaomunicipaltomador>{0}</inscricaomunicipaltomador>", "");
            }

            // The invoice block is left out only for BIRIGUI; every other city, MATAO included,
            // gets exactly one tbfatura.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade != "BIRIGUI")
            {
                sb.AppendFormat("<tbfatura>{0}</tbfatura>", tbfatura());
            }

            // Writes one servico element per item, in enumeration order. Count() and ElementAt(n)
            // walk the sequence again on each pass unless it is a list, so the items must not
            // change while this loop runs.
            for (int n = 0; n < docto.Item.Count(); n++)
            {
                sb.AppendFormat("<servico>{0}</servico>", servico(docto.Item.ElementAt(n)));
            }

            // The document's complementary information becomes the observation text, escaped.
            sb.AppendFormat("<observacao>{0}</observacao>", EscapeXml(docto.InfComplementar));

            sb.AppendFormat("<razaotransportadora>{0}</razaotransportadora>", "");
            sb.AppendFormat("<cpfcnpjtransportadora>{0}</cpfcnpjtransportadora>", "");
            sb.AppendFormat("<enderecotransportadora>{0}</enderecotransportadora>", "");

            //PIS, COFINS, CSLL, IRRF, INSS
            sb.AppendFormat("<pis>{0}</pis>", string.Format("{0:0.00}", docto.ValorPisRetido).Replace(".", ","));
            // Each withheld amount, PIS above included, is formatted with two decimals in the
            // current culture, and then '.' is replaced by ','. For example, 12.5 gives "12.50"
            // and then "12,50". The 0.00 format adds no group separator, so 1234.5 gives
            // "1234,50".
            sb.AppendFormat("<cofins>{0}</cofins>", string.Format("{0:0.00}", docto.ValorCofinsRetido).Replace(".", ","));
            sb.AppendFormat("<csll>{0}</csll>", string.Format("{0:0.00}", docto.ValorCsllRetido).Replace(".", ","));
            sb.AppendFormat("<irrf>{0}</irrf>", string.Format("{0:0.00}", docto.ValorIRRetido).Replace(".", ","));
            sb.AppendFormat("<inss>{0}</inss>", string.Format("{0:0.00}", docto.ValorInssRetido).Replace(".", ","));

                // Construction deductions and the municipality field are always sent empty.
                sb.AppendFormat("<descdeducoesconstrucao>{0}</descdeducoesconstrucao>", "");

                sb.AppendFormat("<totaldeducoesconstrucao>{0}</totaldeducoesconstrucao>", "");
            sb.AppendFormat("<tributadonomunicipio>{0}</tributadonomunicipio>", "");

                // The RPS block repeats the note number, series 7 and the emission date.
                sb.AppendFormat("<numerort>{0}</numerort>", docto.Numero);
                sb.AppendFormat("<codigoseriert>{0}</codigoseriert>", "7");
                sb.AppendFormat("<dataemissaort>{0}</dataemissaort>", docto.DataEmissao.ToString("dd/MM/yyyy"));
            return sb.ToString();
        }

        /// <summary>
        /// Wraps exactly one fatura element.
        /// </summary>
        private string tbfatura()
        {
            StringBuilder sb;
            sb = new StringBuilder();

            sb.AppendFormat("<fatura>{0}</fatura>", fatura());

            return sb.ToString();
        }

        /// <summary>
        /// The due date equals the emission date. MATAO bills ValorDuplicata and other cities bill
        /// ValorServicos, both with four decimals and a comma; for example, 1500 gives "1500,0000".
        /// </summary>
        private string fatura()
        {
            StringBuilder sb;
            sb = new StringBuilder();

                sb.AppendFormat("<numfatura>{0}</numfatura>", docto.Numero);

                sb.AppendFormat("<vencimentofatura>{0}</vencimentofatura>", docto.DataEmissao.ToString("dd/MM/yyyy"));

            // MATAO
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "MATAO")
            {
                sb.AppendFormat("<valorfatura>{0}</valorfatura>", string.Format("{0:0.0000}", docto.ValorDuplicata).Replace(".", ","));
            }
            else
            {
                    sb.AppendFormat("<valorfatura>{0}</valorfatura>", string.Format("{0:0.0000}", docto.ValorServicos).Replace(".", ","));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds one item's body. The quantity uses default formatting, so its decimal separator
        /// follows the current culture and is not replaced.
        /// </summary>
        private String servico(MDoctoNFSeItem item)
        {
            StringBuilder sb;
            sb = new StringBuilder();

                sb.AppendFormat("<quantidade>{0}</quantidade>", item.Quantidade);
                sb.AppendFormat("<descricao>{0}</descricao>", EscapeXml(item.Discriminacao));
                sb.AppendFormat("<codatividade>{0}</codatividade>", item.ListServ);

                // MATAO
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Cidade == "MATAO")
                {
                    // MATAO gets the unit value net of discount: with ValorUnit 10, Quantidade 3
                    // and Desconto 6, (30 − 6) / 3 = 8 gives "8,0000". The division needs a
                    // non-zero quantity, and the rate keeps two decimals, so 2.5 gives "2,50".
                    sb.AppendFormat("<valorunitario>{0}</valorunitario>", string.Format("{0:0.0000}", (((item.ValorUnit * item.Quantidade) - item.Desconto) / item.Quantidade)).Replace(".", ","));

                    sb.AppendFormat("<aliquota>{0}</aliquota>", string.Format("{0:0.00}", item.Aliquota).Replace(".", ","));
                }
                // Se diferente de MATAO
                else
                {
                        // Other cities get the gross unit value and a rate with one decimal, so
                        // 2.5 gives "2,5" and further digits are rounded off.
                        sb.AppendFormat("<valorunitario>{0}</valorunitario>", string.Format("{0:0.0000}", item.ValorUnit).Replace(".", ","));
                    sb.AppendFormat("<aliquota>{0}</aliquota>", string.Format("{0:0.0}", item.Aliquota).Replace(".", ","));
                }

                // The withheld flag comes from the document's total withheld ISS, so every item
                // carries the same value.
                if (docto.ValorIssRetido > 0)
                {
                    sb.AppendFormat("<impostoretido>{0}</impostoretido>", "true");
                }
                else
                {
                    sb.AppendFormat("<impostoretido>{0}</impostoretido>", "false");
                }

            return sb.ToString();
        }

        /// <summary>
        /// SecurityElement.Escape replaces &amp;, &lt;, &gt;, quote and apostrophe with entities.
        /// Non-string values go through ToString first, using the current culture.
        /// </summary>
        private static string EscapeXml(object value)
        {
            return value == null ? null : SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// Builds the cancel request. The cancellation date is the local machine's current date
        /// rather than a date taken from the document.
        /// </summary>
        public string nfdCancelamento()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            sb.Append("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
            sb.Append("<tbnfd>");

            sb.Append("<nfd>");

            sb.AppendFormat("<inscricaomunicipalemissor>{0}</inscricaomunicipalemissor>", EscapeXml(docto.Prestador.InscricaoMunicipal));
            sb.AppendFormat("<numeronf>{0}</numeronf>", docto.Numero);
            sb.AppendFormat("<motivocancelamento>{0}</motivocancelamento>", EscapeXml(docto.MotivoCancelamento));
            sb.AppendFormat("<datacancelamento>{0}</datacancelamento>", DateTime.Now.ToString("dd/MM/yyyy"));

            sb.Append("</nfd>");
            sb.Append("</tbnfd>");

            return sb.ToString();
        }

                
    }
}
