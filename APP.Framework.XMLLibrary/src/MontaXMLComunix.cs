/*
 * Builds one service-invoice XML string in a flat NOTA layout from the document passed to the
 * constructor. EnviarNota writes the header fields and then appends the fragments from
 * Informacoes, Valores and Tomador in that fixed order before closing NOTA, so the element order
 * in the output follows those calls. The helpers only read the shared document and return new
 * strings, so EnviarNota can be called more than once. Text fields that can hold markup characters
 * go through SecurityElement.Escape.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace APP.Framework.XMLLibrary
{
    public class MontaXMLComunix
    {
        #region Construtor
        /// <summary>
        /// The document that every builder method reads; it is set once, by the constructor.
        /// </summary>
        private MDoctoNFSe doctoNFe;
        public MontaXMLComunix(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        #endregion

        /// <summary>
        /// Each helper's fragment is appended exactly as returned, so each helper must emit
        /// complete elements of its own.
        /// </summary>
        public string EnviarNota()
        {
            StringBuilder xml = new StringBuilder();
            xml.Append(@"<?xml version=""1.0"" encoding=""ISO-8859-1"" ?>");
            xml.Append("<NOTA>");
            xml.AppendFormat("<NUMERO_NOTA>{0}</NUMERO_NOTA>", doctoNFe.Numero);
            // The date is written as two-digit day, two-digit month and four-digit year, joined by
            // dashes.
            xml.AppendFormat("<DATA_EMISSAO>{0}</DATA_EMISSAO>", doctoNFe.DataEmissao.ToString("dd-MM-yyyy"));
            // Requires at least one entry in doctoNFe.Item, because the general activity code
            // comes from the first entry and ElementAt(0) throws on an empty sequence.
            xml.AppendFormat("<CODIGO_GERAL_ATIVIDADE>{0}</CODIGO_GERAL_ATIVIDADE>", doctoNFe.Item.ElementAt(0).ListServ);
            xml.Append("<CODIGO_ATIVIDADE></CODIGO_ATIVIDADE>");
            //Outras informações
            xml.Append(Informacoes());

            xml.Append(Valores());

            xml.Append(Tomador());

            xml.AppendFormat("<ALIQUOTA>{0}</ALIQUOTA>", doctoNFe.Aliquota);
            // Always sent as 0, just as CODIGO_ATIVIDADE above is always empty.
            xml.AppendFormat("<PORCENTAGEM_REGIME_ESPECIAL>0</PORCENTAGEM_REGIME_ESPECIAL>");
            xml.Append("</NOTA>");
            return xml.ToString();
        }

        private string Informacoes()
        {
            StringBuilder xml = new StringBuilder();
            string discriminacao = string.Empty;
            foreach (var item in doctoNFe.Item)
            {
                // Joins every item as "item: <description> qtde: <quantity> | " and leaves a
                // trailing separator. Items A (qty 1) and B (qty 3) give "item: A qtde: 1 | item:
                // B qtde: 3 | ". An empty list gives an empty description.
                discriminacao += "item: " + item.Discriminacao + " qtde: " + item.Quantidade + " | ";
            }
            xml.AppendFormat("<OUTRAS_INFORMACOES>{0}</OUTRAS_INFORMACOES>", "NOTA FISCAL DE PRESTAÇÃO DE SERVIÇOS");
            // Escaping is applied to the whole joined text, so an & or < inside an item
            // description can't break the element.
            xml.AppendFormat("<DESCRICAO_SERVICOS>{0}</DESCRICAO_SERVICOS>", SecurityElement.Escape(discriminacao));
            return xml.ToString();
        }

        private string Valores()
        {
            StringBuilder xml = new StringBuilder();
            // Money values are written with two decimals, and any dot becomes a comma. 1234.5
            // becomes 1234,50 whether the current culture uses a dot or a comma, since the pattern
            // has no grouping separator.
            xml.AppendFormat("<VALOR_TOTAL_NOTA>{0}</VALOR_TOTAL_NOTA>", string.Format("{0:0.00}", doctoNFe.ValorServicos).Replace(".", ","));
            // The first matching condition wins. A special regime starting with 5 gives 6, then a
            // zero calculation base gives 5, then Simples Nacional "SIM" gives 4, then any
            // retained ISS gives 3, and otherwise 1. With an empty regime, base 100, not Simples
            // and ISS retained 2, the result is 3.
            xml.AppendFormat("<STATUS_ISS_NOTA>{0}</STATUS_ISS_NOTA>", Empresa.RegimeEspTrib != string.Empty && Empresa.RegimeEspTrib.Substring(0, 1) == "5" ? "6" : doctoNFe.BaseCalculo == 0 ? "5" : Empresa.SimplesNacional == "SIM" ? "4" : doctoNFe.ValorIssRetido > 0 ? "3" : "1");
            xml.AppendFormat("<IRRF>{0}</IRRF>", string.Format("{0:0.00}", doctoNFe.ValorIRRetido).Replace(".", ","));
            xml.AppendFormat("<INSS>{0}</INSS>", string.Format("{0:0.00}", doctoNFe.ValorInssRetido).Replace(".", ","));
            xml.AppendFormat("<PIS>{0}</PIS>", string.Format("{0:0.00}", doctoNFe.ValorPisRetido).Replace(".", ","));
            xml.AppendFormat("<COFINS>{0}</COFINS>", string.Format("{0:0.00}", doctoNFe.ValorCofinsRetido).Replace(".", ","));
            xml.AppendFormat("<CONTRIBUICAO_SOCIAL>{0}</CONTRIBUICAO_SOCIAL>", string.Format("{0:0.00}", doctoNFe.ValorCsllRetido).Replace(".", ","));

            // The net value is the service value minus the five federal withholdings written
            // above; retained ISS and deductions are not subtracted. For example, 1000 - IR 15 -
            // INSS 0 - PIS 6.50 - COFINS 30 - CSLL 10 = 938,50.
            decimal valorLiquido = doctoNFe.ValorServicos - doctoNFe.ValorIRRetido - doctoNFe.ValorInssRetido - doctoNFe.ValorPisRetido - doctoNFe.ValorCofinsRetido - doctoNFe.ValorCsllRetido;
            xml.AppendFormat("<VALOR_LIQUIDO>{0}</VALOR_LIQUIDO>", string.Format("{0:0.00}", valorLiquido).Replace(".", ","));
            xml.AppendFormat("<VALOR_DEDUCAO_MATERIAIS>{0}</VALOR_DEDUCAO_MATERIAIS>", string.Format("{0:0.00}", doctoNFe.ValorDeducoes).Replace(".", ","));

            return xml.ToString();
        }

        /// <summary>
        /// The execution municipality comes from the provider, not the customer; the location text
        /// is always empty.
        /// </summary>
        private string Tomador()
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendFormat("<COD_MUNICIPIO_EXECUCAO_SERVICO>{0}</COD_MUNICIPIO_EXECUCAO_SERVICO>", doctoNFe.Prestador.CodMun);
            xml.AppendFormat("<LOCAL_EXECUCAO_SERVICO>{0}</LOCAL_EXECUCAO_SERVICO>", "");
            // The branches are tried in order: state EX marks the customer as foreign, otherwise a
            // non-empty CNPJ is used before the CPF. In the foreign case the document field is the
            // invoice number left-padded with zeros to 11 characters, so 42 becomes 00000000042.
            if (doctoNFe.Tomador.Uf == "EX")
            {
                xml.AppendFormat("<TOMADOR_ESTRANGEIRO>{0}</TOMADOR_ESTRANGEIRO>", "S");
                xml.AppendFormat("<TOMADOR_DOCUMENTO>{0}</TOMADOR_DOCUMENTO>", doctoNFe.Numero.ToString().PadLeft(11, '0'));
            }
            else if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cnpj))
            {
                xml.AppendFormat("<TOMADOR_ESTRANGEIRO>{0}</TOMADOR_ESTRANGEIRO>", "N");
                xml.AppendFormat("<TOMADOR_DOCUMENTO>{0}</TOMADOR_DOCUMENTO>", doctoNFe.Tomador.Cnpj);
            }
            else
            {
                xml.AppendFormat("<TOMADOR_ESTRANGEIRO>{0}</TOMADOR_ESTRANGEIRO>", "N");
                xml.AppendFormat("<TOMADOR_DOCUMENTO>{0}</TOMADOR_DOCUMENTO>", doctoNFe.Tomador.Cpf);
            }
            // Free-text customer fields are escaped, while CEP, registrations, phone and
            // municipality code are written as given. Street and number share one element,
            // separated by a space.
            xml.AppendFormat("<TOMADOR_RAZAO>{0}</TOMADOR_RAZAO>", SecurityElement.Escape(doctoNFe.Tomador.RazaoSocial));
            xml.AppendFormat("<TOMADOR_LOGRADOURO>{0} {1}</TOMADOR_LOGRADOURO>", SecurityElement.Escape(doctoNFe.Tomador.Endereco), SecurityElement.Escape(doctoNFe.Tomador.Numero));
            xml.AppendFormat("<TOMADOR_BAIRRO>{0}</TOMADOR_BAIRRO>", SecurityElement.Escape(doctoNFe.Tomador.Bairro));
            xml.AppendFormat("<TOMADOR_CEP>{0}</TOMADOR_CEP>", doctoNFe.Tomador.Cep);
            xml.AppendFormat("<TOMADOR_INSCRICAO_ESTADUAL>{0}</TOMADOR_INSCRICAO_ESTADUAL>", doctoNFe.Tomador.InscricaoEstadual);
            xml.AppendFormat("<TOMADOR_INSCRICAO_MUNICIPAL>{0}</TOMADOR_INSCRICAO_MUNICIPAL>", doctoNFe.Tomador.InscricaoMunicipal);
            xml.AppendFormat("<TOMADOR_EMAIL>{0}</TOMADOR_EMAIL>", SecurityElement.Escape(doctoNFe.Tomador.Email));
            xml.AppendFormat("<TOMADOR_TELEFONE>{0}</TOMADOR_TELEFONE>", doctoNFe.Tomador.Fone);
            xml.AppendFormat("<TOMADOR_MUNICIPIO>{0}</TOMADOR_MUNICIPIO>", doctoNFe.Tomador.CodMunicipio);
            return xml.ToString();
        }
    }
}
