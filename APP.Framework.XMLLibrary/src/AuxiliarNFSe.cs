/*
 * Assembles and reads the XML files that report the result of sending or cancelling a service
 * invoice (NFS-e), and writes error files when an operation is abandoned. The public XmlPendencia*
 * methods each pass a fixed error code and message to RegistraPendenciaEnvioRetorno. That method
 * picks the cancellation or submission wrapper by the input file name, takes the key from the
 * input file through ChaveNfeCanc or ChaveNfe, and writes the result to the return folder. The
 * static helpers convert between objects and XML with XmlSerializer, and RemoveTipos strips
 * namespace prefixes so that callers can match plain element names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using APP.Framework.ModeloNFSe;
using System.Xml;
using APP.Database.XMLDatabase;
using System.Xml.Serialization;
using System.Xml.Linq;
using APP.Framework.ModeloDistribuicao;

namespace APP.Framework.XMLLibrary
{
    public class AuxiliarNFSe
    {
        /// <summary>
        /// Places the three arguments into a RetEnvNfse envelope without escaping them, so
        /// stringPrincipal and stringErro must already be valid XML or plain text; for example, key
        /// "123" with an error fragment gives
        /// &lt;RetEnvNfse&gt;&lt;chNfe&gt;123&lt;/chNfe&gt;&lt;Conteudo&gt;&lt;/Conteudo&gt;&lt;Erros&gt;&lt;Erro&gt;887&lt;/Erro&gt;...&lt;/Erros&gt;&lt;/RetEnvNfse&gt;.
        /// </summary>
        public string MontaXmlRetorno(string stringPrincipal, String stringErro, string chNfe)
        {
            StringBuilder mXmlRetorno = new StringBuilder();
    
            mXmlRetorno.AppendFormat("<RetEnvNfse>" +
                                        "<chNfe>{0}</chNfe>" +
                                        "<Conteudo>{1}</Conteudo>" +
                                        "<Erros>{2}</Erros>" +
                                        "</RetEnvNfse>", chNfe, stringPrincipal, stringErro);

            return mXmlRetorno.ToString();
        }
        /// <summary>
        /// Same layout as MontaXmlRetorno, but with a RetCancNfse root so readers can tell
        /// cancellation results from submission results.
        /// </summary>
        public string MontaXmlRetornoCanc(string stringPrincipal, String stringErro, string chNfe)
        {
            StringBuilder mXmlRetorno = new StringBuilder();

            mXmlRetorno.AppendFormat("<RetCancNfse>" +
                                        "<chNfe>{0}</chNfe>" +
                                        "<Conteudo>{1}</Conteudo>" +
                                        "<Erros>{2}</Erros>" +
                                        "</RetCancNfse>", chNfe, stringPrincipal, stringErro);

            return mXmlRetorno.ToString();
        }
        /// <summary>
        /// Loads the file from disk, so a missing or malformed file throws here; an element without
        /// an Id attribute throws a NullReferenceException.
        /// </summary>
        public string ChaveNfe(string arquivoEnvio)
        {
            string chave = string.Empty;
            
            XmlDocument arq = new XmlDocument();
            arq.Load(arquivoEnvio);
            // If there are several infNFe elements, the last one wins; with none, the result is an
            // empty string. Replace removes every "NFe", so Id "NFe123" gives "123".
            foreach (XmlElement el in arq.GetElementsByTagName("infNFe"))
            {
                chave = el.Attributes["Id"].Value.Replace("NFe", "");
            }
            return chave;
        }
        public string ChaveNfeCanc(string arquivoCanc)
        {
            string chave = string.Empty;

            XmlDocument arq = new XmlDocument();
            arq.Load(arquivoCanc);
            // The inner search covers the whole document, not just the current cancNFe, so the
            // last infCanc Id is taken; with no cancNFe element the result stays empty. Every "ID"
            // is removed, so "ID456" gives "456".
            foreach (XmlElement el in arq.GetElementsByTagName("cancNFe"))
            {
                foreach (XmlElement e in arq.GetElementsByTagName("infCanc"))
                {
                    chave = e.Attributes["Id"].Value.Replace("ID", "");
                }
            }
            arq = null;
            return chave;
        }


        /// <summary>
        /// Codes 886 to 889 tell the four abandonment reasons apart in the error file: only
        /// tax-exempt services, send failed, query failed, and no internet.
        /// </summary>
        public void XmlPendenciaEnvioServicoIsento(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados)
        {
            RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "886", "ENVIO ABORTADO: NÃO É POSSÍVEL ENVIAR SOMENTE SERVIÇOS ISENTOS. DEVERÁ HAVER PELO MENOS UM SERVIÇO TRIBUTADO PARA QUE A PREFEITURA ACEITE O DOCUMENTO.");
        }
        public void XmlPendenciaEnvio(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados)
        {
            RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", "ENVIO ABORTADO: PREFEITURA NÃO RECEBEU A NOTA FISCAL");
        }
        public void XmlPendenciaRetorno(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados)
        {
            RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "888", "RETORNO ABORTADO: NÃO FOI POSSÍVEL CONSULTAR A NOTA");
        }
        public void XmlPendenciaInternet(String finalArqEnvio, String finalArqRetorno, String XMLNFeDados)
        {
            RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "889", "SEM CONEXÃO COM INTERNET");
        }

        /// <summary>
        /// The error code and description are wrapped as &lt;Erro&gt; and &lt;DescErro&gt; inside
        /// the Erros element of the envelope.
        /// </summary>
        private void RegistraPendenciaEnvioRetorno(string XMLNFeDados, string finalArqEnvio, string finalArqRetorno, string codigoErro, string descErro)
        {
            StringBuilder mRetornoXML = new StringBuilder();

            mRetornoXML.AppendFormat("<Erro>{0}</Erro>", codigoErro);
            mRetornoXML.AppendFormat("<DescErro>{0}</DescErro>", descErro);

            string XMLRetorno = string.Empty;
            // The cancellation extension is tested first on the upper-cased path, so a name
            // matching both counts as a cancellation. If neither matches, XMLRetorno stays empty
            // and an empty file is still written.
            if (XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFSECAN))
            {
                XMLRetorno = this.MontaXmlRetornoCanc(string.Empty, mRetornoXML.ToString(), this.ChaveNfeCanc(XMLNFeDados));
            }
            else if (XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVNFSE))
            {
                XMLRetorno = this.MontaXmlRetorno(string.Empty, mRetornoXML.ToString(), this.ChaveNfe(XMLNFeDados));
            }

            // The return file name is the input name with the finalArqEnvio ending replaced by
            // finalArqRetorno, placed in the configured return folder.
            string arqRetorno = ConfiguracaoEmpresa.PastaRetorno + @"\" + OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, finalArqEnvio) + finalArqRetorno;
            // The file must exist before MoveParaRetorno is called with that path.
            OperacoesArquivo.CriaArquivo(arqRetorno, XMLRetorno);
            OperacoesArquivo.MoveParaRetorno(arqRetorno);
        }
        /// <summary>
        /// Plain text replacement across the whole string, so any "tc:" or "ns1:" to "ns9:" inside
        /// element values is removed too, not only in tag names.
        /// </summary>
        public string RemoveTipos(string xmlRetorno)
        {
            xmlRetorno = xmlRetorno.Replace("ns1:", "")
                                   .Replace("ns2:", "")
                                   .Replace("ns3:", "")
                                   .Replace("ns4:", "")
                                   .Replace("ns5:", "")
                                   .Replace("ns6:", "")
                                   .Replace("ns7:", "")
                                   .Replace("ns8:", "")
                                   .Replace("ns9:", "")
                                   .Replace("tc:", "");
            return xmlRetorno;
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default, and XmlTextWriter copies that into the XML
        /// declaration. Overriding Encoding makes the declaration say utf-8, while the text stays a
        /// .NET string.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Uses a plain StringWriter, so the declaration says utf-16. The root element is the one
        /// XmlSerializer makes for List&lt;T&gt;, such as ArrayOfT.
        /// </summary>
        public static XmlDocument SerializeXml<T>(List<T> parameters)
        {
            StringWriter writer = new StringWriter();
            XmlDocument document = new XmlDocument();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(writer);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<T>));
            xmlSerializer.Serialize(xmlTextWriter, parameters);
            string xml = writer.ToString();
            document.LoadXml(xml);
            return document;
        }
        public static XmlDocument SerializeXml<T>(T parameters)
        {
            StringWriter writer = new Utf8StringWriter();
            XmlDocument document = new XmlDocument();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(writer);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            xmlSerializer.Serialize(xmlTextWriter, parameters);
            string xml = writer.ToString();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// The document must have the List&lt;T&gt; root that XmlSerializer expects (e.g.
        /// ArrayOfT), or Deserialize throws.
        /// </summary>
        public static List<T> DeserializeParams<T>(XDocument doc)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<T>));
            //Creating the XMLReader Object to read the xml doc
            XmlReader reader = doc.CreateReader();

            // Calling the Deserialize method to deserialize the xml doc
            List<T> params1 = (List<T>)xmlSerializer.Deserialize(reader);
            // Close is skipped if Deserialize throws.
            reader.Close();
            return params1;
        }
    }
}
