/*
 * Parses the Osasco service's serialized replies into the status codes and XML fragments used by
 * the operations class. Each public parser passes the text through RemoveTipos, loads it into an
 * XmlDocument and tests whether the first Erro element's text contains "false". On success it
 * yields nfse/autorizacao or cancellation data. On failure it yields an <Erro>999</Erro><DescErro>
 * fragment from the first MensagemErro. Status codes differ per method: "103|" or "200|" for
 * issue, "100" or "200|" for query, "100" or "200" for cancellation.
 */
using System;
using System.Text;
using System.Xml;
using System.Linq;
using System.Windows.Forms;  

using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Osasco;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Classe para tratar os retornos NFS-E
    /// </summary>
    public class RetornoXMLEissnfe
    {
        private AuxiliarNFSe auxNFSe;
        public RetornoXMLEissnfe()
        {
            auxNFSe = new AuxiliarNFSe();
        }

        public string GerarNfseResposta(string xmlRetorno)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string strRetorno = "103|";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRetorno);
            XmlNodeList Erro = doc.GetElementsByTagName("Erro");
            // The reply must contain Erro; otherwise Erro[0] is null and reading InnerText throws.
            // Only the first Numero and Autenticador are used, so 123 and ABC give
            // "103|<nfse>123</nfse><autorizacao>ABC</autorizacao>".
            if (Erro[0].InnerText.Contains("false"))
            {
                XmlNodeList nfse = doc.GetElementsByTagName("Numero");
                strRetorno = "103|";
                XmlNodeList protocolo = doc.GetElementsByTagName("Autenticador");
                strRetorno += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", nfse[0].InnerText, protocolo[0].InnerText);
            }
            else
            {
                strRetorno = "200" + "|";
               
                // Only the first MensagemErro is reported, always under code 999.
                XmlNodeList mensagem = doc.GetElementsByTagName("MensagemErro");
                strRetorno += "<Erro>999</Erro><DescErro>" + mensagem[0].InnerText + "</DescErro>";
                
            }          

                           
            return strRetorno;
        }

        public string ConsultaLoteResposta(string xmlRetorno, ref string notaAutorizada)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            StringBuilder strCabecalho = new StringBuilder();
            string strRetorno = "200";                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlRetorno);
                XmlNodeList Erro = doc.GetElementsByTagName("Erro");
                if (Erro[0].InnerText.Contains("false"))
                {
                    XmlNodeList nfse = doc.GetElementsByTagName("Numero");
                    strRetorno = "100";
                    XmlNodeList protocolo = doc.GetElementsByTagName("Autenticador");
                    // The fragment is appended to notaAutorizada, so the caller should pass it
                    // empty. The return value carries only the status.
                    notaAutorizada += string.Format("<nfse>{0}</nfse><autorizacao>{1}</autorizacao>", nfse[0].InnerText, protocolo[0].InnerText);
                }
                else
                {                    
                    strRetorno = "200" + "|";                    
                    XmlNodeList mensagem = doc.GetElementsByTagName("MensagemErro");
                    notaAutorizada += "<Erro>999</Erro><DescErro>" + mensagem[0].InnerText + "</DescErro>";

                }

           
            return strRetorno;
        }

        public string CancelarNfseResposta(string xmlRetorno, ref string cancelamento)
        {
            xmlRetorno = auxNFSe.RemoveTipos(xmlRetorno);
            string strRetorno = "100";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRetorno);
            XmlNodeList Erro = doc.GetElementsByTagName("Erro");
            if (Erro[0].InnerText.Contains("false"))
            {
                // Success overwrites cancelamento with the current local time in
                // yyyy-MM-ddTHH:mm:ss, where the T is copied literally, and an empty autorizacao.
                cancelamento = string.Format("<DataCanc>{0}</DataCanc><autorizacao>{1}</autorizacao>", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), "");                
            }
            else
            {                
                strRetorno = "200";                
                XmlNodeList mensagem = doc.GetElementsByTagName("MensagemErro");
                // Failure appends to cancelamento instead of overwriting it.
                cancelamento += "<Erro>999</Erro><DescErro>" + mensagem[0].InnerText + "</DescErro>";                
            }         

            return strRetorno;
        }

        private string TrataErroRetorno(string retorno, XmlElement element)
        {
            // Each ListaMensagemRetorno resets retorno, so only the last list's messages survive.
            // Each message uses the text of its first Mensagem. With no list, the input retorno is
            // returned unchanged.
            foreach(XmlElement eleMensagem in element.GetElementsByTagName("ListaMensagemRetorno"))
            {
                XmlNodeList mensagens = eleMensagem.GetElementsByTagName("MensagemRetorno");
                retorno = string.Empty;
                foreach(XmlElement ele in mensagens)
                {
                    retorno += "<Erro>999</Erro><DescErro>" + ele.GetElementsByTagName("Mensagem")[0].InnerText + "</DescErro>";
                }
                    
            }
            return retorno;
        }

        private void GeraErro(string retorno, StringBuilder sb)
        {
            // Expects segments separated by '^', each holding code|description;
            // "E1|Falha^E2|Outra" yields two Erro/DescErro pairs. Empty segments are skipped, and
            // a non-empty segment without '|' throws on msg[1].
            var linhas = retorno.Split('^');
            foreach (var linha in linhas)
            {
                if (!string.IsNullOrEmpty(linha))
                {
                    var msg = linha.Split('|');
                    sb.AppendFormat("<Erro>{0}</Erro><DescErro>{1}</DescErro>", msg[0], msg[1]);
                }
            }
        }        
    }
}
