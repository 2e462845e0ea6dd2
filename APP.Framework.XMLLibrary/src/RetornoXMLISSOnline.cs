/*
 * Turns ISS Online replies into the status strings the callers compare: "103|" with the lot number
 * as protocol after an envio, "100" with nfse/autorizacao pairs after a consulta, "100" with a
 * DataCanc after a cancelamento, otherwise Erro/DescErro pairs built from the ERRO elements. In
 * envio and cancelamento any ERRO wins at once; in consulta numbered notes are read first, so they
 * win even when ERRO elements are also present.
 */
namespace APP.Framework.XMLLibrary
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Leitura das respostas do ISS Online da Assessor Público: erros nos elementos ERRO; no envio, o lote
    /// recebido em Mensagem ("103|"); na consulta, as NOTA com número (COD) e código de verificação
    /// (CODVERIFICACAO) ("100"); no cancelamento, a confirmação em Mensagem ("100").
    /// </summary>
    public class RetornoXMLISSOnline : LeituraRetornoNFSe
    {
        public string EnviarLoteRpsResposta(string xmlRetorno, ref string protocolo)
        {
            XmlDocument documento = Carrega(xmlRetorno);
            string erros = Erros(documento);
            if (erros.Length > 0)
            {
                return erros;
            }
            long lote;
            string mensagem = Texto(documento, "Mensagem");
            // NumberStyles.None allows digits only: "1234" passes, while "-5", " 12" or "Lote 12"
            // fail, and "0" is rejected by lote > 0; all of these fall through to the 200 error.
            if (long.TryParse(mensagem, NumberStyles.None, CultureInfo.InvariantCulture, out lote) && lote > 0)
            {
                protocolo = mensagem;
                return "103|";
            }
            return "200|" + Erro("200", mensagem);
        }

        public string ConsultaLoteRpsResposta(string xmlRetorno, ref string notaAutorizada)
        {
            XmlDocument documento = Carrega(xmlRetorno);
            StringBuilder notas = new StringBuilder();
            // NOTA elements with an empty COD are skipped, so a reply holding only such notes goes
            // on to the error check.
            foreach (XmlElement nota in Elementos(documento, "NOTA").Where(n => Filho(n, "COD").Length > 0))
            {
                notas.AppendFormat("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", Filho(nota, "COD"), Filho(nota, "CODVERIFICACAO"));
            }
            if (notas.Length > 0)
            {
                notaAutorizada = notas.ToString();
                return "100";
            }
            string erros = Erros(documento);
            if (erros.Length > 0)
            {
                return erros;
            }
            // Sem nota e sem erro: o lote ainda não foi processado.
            throw new Exception("Situação: 2");
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            XmlDocument documento = Carrega(xmlRetorno);
            string erros = Erros(documento);
            if (erros.Length > 0)
            {
                return erros;
            }
            // The cancel date is the moment of reading, in invariant culture, and the autorizacao
            // slot carries whatever text Mensagem holds.
            cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>",
                DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), Texto(documento, "Mensagem"));
            return "100";
        }

        private static string Erros(XmlDocument documento)
        {
            StringBuilder sb = new StringBuilder();
            // Every ERRO gets code 200, whatever its content.
            foreach (XmlElement erro in Elementos(documento, "ERRO"))
            {
                sb.Append(Erro("200", erro.InnerText.Trim()));
            }
            return sb.ToString();
        }
    }
}
