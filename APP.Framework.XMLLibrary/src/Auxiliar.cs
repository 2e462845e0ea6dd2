using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.Net.Mail;
using System.Globalization;
using System.Security.Cryptography;
using APP.Framework.ModeloDistribuicao;
using APP.Database.XMLDatabase;


namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Besides the Dados* and the two trailing auto-properties, an instance holds no state of its
    /// own. Every path, suffix and flag is read from ConfiguracaoEmpresa each time, so the same
    /// call can write to different folders if that configuration changes between calls.
    /// </summary>
    public class Auxiliar
    {
        /// <summary>
        /// Receipt number (nRec) read by LeRecibo from the last infRec in the reply. It is set to
        /// empty at the start of LeRecibo, LeReciboDPEC, LeReciboConsulta and LeReciboConsultaDPEC.
        /// </summary>
        public string DadosRec { get; set; }
        /// <summary>
        /// Last cStat read by whichever reader ran most recently. LeReciboConsulta and
        /// TrataStatusConsulta overwrite it once per protNFe, so after a batch it holds the status
        /// of the last protocol, not of the batch.
        /// </summary>
        public string DadosStat { get; set; }
        /// <summary>
        /// Reason text from LeRecibo. Only LeRecibo clears it, so after LeReciboDPEC or
        /// LeReciboConsulta it still holds the value from an earlier LeRecibo call.
        /// </summary>
        public string DadosxMotivo { get; set; }
        /// <summary>
        /// Average time (tMed) from the last infRec, as an integer. It is 0 when the reply has no
        /// infRec; a non-numeric tMed throws and LeRecibo wraps the error.
        /// </summary>
        public int DadosMed { get; set; }
        public string XMLNFeDados { get; set; }

        /// <summary>
        /// Returns the whole text of the file at path arquivo. File.OpenText decodes as UTF-8 and
        /// honours a byte-order mark. Any failure propagates to the caller, and the reader is
        /// closed in finally either way. RetiraFator, AjustaFuso and StringToXmlNode rely on this
        /// to read files back as plain strings.
        /// </summary>
        public string XmlToString(string arquivo)
        {
            string sRetorno = string.Empty;
            StreamReader _sr = null;
            try
            {
                _sr = File.OpenText(arquivo);
                sRetorno = _sr.ReadToEnd();
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The reader is null only when File.OpenText itself failed, so nothing needs
                // closing in that case.
                if (_sr != null)
                {
                    _sr.Close();
                    _sr.Dispose();
                    _sr = null;
                }
            }
            return sRetorno;
        }

        #region Métodos de Geração de Arquivo XML

        /// <summary>
        /// Reads an authorization batch reply given as a string. For each retEnviNFe it takes the
        /// first cStat and xMotivo below it, then the nRec and tMed of every infRec found. With
        /// several infRec the last one wins. A reply with no retEnviNFe leaves the properties at
        /// the cleared values. A missing cStat, xMotivo, nRec or tMed raises
        /// NullReferenceException, which is rewrapped.
        /// </summary>
        public void LeRecibo(string xmlRet)
        {
            MemoryStream ms = StringXmlToStream(xmlRet);
            // Properties are cleared before parsing so values from a previous reply cannot leak
            // into this one when the new reply lacks those elements.
            this.DadosStat = string.Empty;
            this.DadosRec = string.Empty;
            this.DadosMed = 0;
            this.DadosxMotivo = string.Empty;
            XmlDocument xmlDocRet = new XmlDocument();
            // With a null resolver, XmlDocument does not fetch external DTDs or entities
            // referenced by the reply while loading it.
            xmlDocRet.XmlResolver = null;
            try
            {
                xmlDocRet.Load(ms);
                foreach (XmlElement nodeRet in xmlDocRet.GetElementsByTagName("retEnviNFe"))
                {
                    this.DadosStat = nodeRet.GetElementsByTagName("cStat")[0].InnerText;
                    this.DadosxMotivo = nodeRet.GetElementsByTagName("xMotivo")[0].InnerText;
                    // This inner search runs over the whole document, not only under nodeRet, so
                    // an infRec anywhere in the reply is taken.
                    foreach (XmlElement nodeInfRec in xmlDocRet.GetElementsByTagName("infRec"))
                    {
                        this.DadosRec = nodeInfRec.GetElementsByTagName("nRec")[0].InnerText;
                        // Convert.ToInt32 throws FormatException for text such as "1.5" or an
                        // empty tMed; the catch below turns that into the wrapped exception.
                        this.DadosMed = Convert.ToInt32(nodeInfRec.GetElementsByTagName("tMed")[0].InnerText);
                    }
                }
            }
            catch (Exception e)
            {
                // The new message includes e.ToString(), so the inner type, message and stack
                // trace end up in the text. The exception type seen by callers is always plain
                // Exception.
                throw new Exception("LeRecibo(string xmlRet) -> " + e);
            }
            finally
            {
                xmlRet = null;
                ms = null;
                xmlDocRet = null;
            }
        }

        /// <summary>
        /// Reads a DPEC reply string and keeps only the cStat of the first retDPEC; the break stops
        /// after one element. DadosxMotivo is not touched here. A missing cStat throws and is
        /// rewrapped.
        /// </summary>
        public void LeReciboDPEC(string xmlRet)
        {
            MemoryStream ms = StringXmlToStream(xmlRet);
            XmlDocument xmlDocRet = new XmlDocument();
            xmlDocRet.XmlResolver = null;
            this.DadosStat = string.Empty;
            this.DadosRec = string.Empty;
            this.DadosMed = 0;
            try
            {
                xmlDocRet.Load(ms);
                // When the reply has no retDPEC, DadosStat stays empty, which callers see as no
                // status.
                foreach (XmlElement nodeRet in xmlDocRet.GetElementsByTagName("retDPEC"))
                {
                    this.DadosStat = nodeRet.GetElementsByTagName("cStat")[0].InnerText;
                    break;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("LeReciboDPEC(string xmlRet) -> " + ex);
            }
            finally
            {                
                ms = null;
                xmlDocRet = null;
            }
        }

        /// <summary>
        /// Encodes the string as UTF-8 bytes and returns a readable MemoryStream positioned at 0.
        /// Every string-based reader uses it to feed XmlDocument.Load. A null input throws inside
        /// the try and comes back as an Exception carrying only the original message.
        /// </summary>
        public MemoryStream StringXmlToStream(string xmlOrig)
        {
            MemoryStream stmXMLOrig;
            try
            {
                Byte[] arrayXMLOrig = new Byte[xmlOrig.Length];
                UTF8Encoding encoding = new UTF8Encoding();
                // UTF8Encoding.GetBytes never writes a byte-order mark, so the stream holds
                // exactly the encoded characters. An encoding attribute in the XML declaration is
                // read by the parser but does not change these bytes.
                stmXMLOrig = new MemoryStream(encoding.GetBytes(xmlOrig));
                stmXMLOrig.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                // Only ex.Message is copied into the new exception, not the inner exception
                // object.
                throw new Exception("Erro ao converter string para XML: " + ex.Message);
            }

            return stmXMLOrig;
        }

        /// <summary>
        /// Returns a cabecMsg header with versaoDados placed between the tags as given. The value
        /// is not escaped, so it must be plain XML-safe text such as a version number.
        /// </summary>
        public string CabecMsg(string versaoDados)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><cabecMsg xmlns=\"http://www.portalfiscal.inf.br/nfe\"><versaoDados>" + versaoDados + "</versaoDados></cabecMsg>";
        }

        /// <summary>
        /// Writes a batch reply to the return folder under a name built from nomeArquivo with
        /// finalArqEnvio replaced by finalArqRetorno. First it deletes any error file with the same
        /// base name in PastaErroEnvio. Unlike XmlRetorno, it does not adjust the time zone and
        /// does not call MoveParaRetorno; instead it backs the file up with GravaBackup.
        /// </summary>
        internal void XmlRetornoLote(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno, string nomeArquivo)
        {            
            //Variáveis
            StreamWriter _sw = null;            
            // Kept outside the try so the finally block can pass the built path to GravaBackup.
            string arqretorno = string.Empty;
            try
            {
                //Delete arquivo de erro se existir
                OperacoesArquivo.Deleta(ConfiguracaoEmpresa.PastaErroEnvio + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivo, ".xml"));
                //Montar path do arquivo
                string pathretorno = ConfiguracaoEmpresa.PastaRetorno + "\\";
                // The return folder is created on demand, so a fresh installation without it does
                // not make File.CreateText fail.
                if (!System.IO.Directory.Exists(pathretorno))
                {
                    System.IO.Directory.CreateDirectory(pathretorno);
                }
                //Localizar o arquivo a ser enviado
                arqretorno = pathretorno + OperacoesArquivo.ExtraiNomeArq(nomeArquivo, finalArqEnvio) + finalArqRetorno;
                //Instanciar o arquivo a ser gravado
                _sw = File.CreateText(arqretorno);
                //Gravar conteúdo xml
                _sw.Write(conteudoXMLRetorno);
            }
            catch (Exception ex)
            {
                // Any failure, including in the delete or directory steps, is rewrapped with the
                // method signature as a prefix and the full inner text.
                throw new Exception("XmlRetornoLote(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno, string nomeArquivo) -> " + ex);
            }
            finally
            {
                // The writer is non-null only once File.CreateText succeeded. The backup therefore
                // runs only for a file that was actually created, even if Write then threw.
                if (_sw != null)
                {
                    // Flush and Close run before GravaBackup so the backup reads the complete
                    // contents rather than a partly buffered file.
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                    _sw = null;
                    //Fazer backup
                    OperacoesArquivo.GravaBackup(arqretorno, "");
                }
            }
        }

        /// <summary>
        /// Central writer for a single reply file: PastaRetorno plus the request's base name
        /// (finalArqEnvio removed) plus finalArqRetorno. When finalArqRetorno is exactly
        /// "_RETDPEC.XML" (case-sensitive), the text is first passed through the two-argument
        /// LeArquivoEnvioGeraRetorno, which adds a retDPEC block carrying the request's chNFe.
        /// After closing the file, the configured offset is rewritten back to "-03:00" and the file
        /// is handed to MoveParaRetorno.
        /// </summary>
        public void XmlRetorno(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno, string nomeArquivo)
        {
            //Variáveis
            StreamWriter _sw = null;
            // The path is computed before the try, so an exception from ExtraiNomeArq here is not
            // wrapped with this method's prefix.
            string arqRetorno = ConfiguracaoEmpresa.PastaRetorno + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivo, finalArqEnvio) + finalArqRetorno;            
            try
            {                
                // Removes a leftover error file with the same base name from PastaErroEnvio so it
                // does not stay next to the new reply; unlike XmlRetornoLote, this method does not
                // create the return folder.
                OperacoesArquivo.Deleta(ConfiguracaoEmpresa.PastaErroEnvio + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivo, ".xml"));
                //Instanciar o arquivo a ser gravado
                _sw = File.CreateText(arqRetorno);

                // Montando o retorno do DPEC a partir do arquivo de envio
                if (finalArqRetorno == "_RETDPEC.XML")
                    _sw.Write(LeArquivoEnvioGeraRetorno(conteudoXMLRetorno, nomeArquivo));
                else
                    _sw.Write(conteudoXMLRetorno);
            }
            catch (Exception ex)
            {
                // The wrapped message carries the full inner exception text after the method
                // signature.
                throw new Exception("XmlRetorno(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno, string nomeArquivo) -> " + ex);
            }
            finally
            {
                // The finally block runs after a failed Write too. Once the file exists, it still
                // gets the time-zone pass and is moved, possibly with partial content.
                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                    _sw = null;
                    //Fuso
                    AjustaFuso(arqRetorno, false);

                    // AjustaFuso reads the file back from disk, which is why the writer must be
                    // flushed and closed before these two calls.
                    OperacoesArquivo.MoveParaRetorno(arqRetorno);
                }
            }
        }

        /// <summary>
        /// Handles an inutilization reply string. For each infInut inside retInutNFe, cStat "102"
        /// builds the distribution document from the whole retInutNFe and moves the request into
        /// the authorized folder. Any other status rebuilds an error reply, writes it to arqRet and
        /// routes the request to the schema-error folder for "242" or the send-error folder
        /// otherwise. On the "102" path no return file is written by this method.
        /// </summary>
        internal void LerRetornoInut(string stringXmlRet, string nomeArquivo, string xmlDadosRetorno)
        {
            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.XmlResolver = null;
            // The return file name comes from xmlDadosRetorno with an empty suffix, so it keeps
            // that file's own name inside PastaRetorno.
            string arqRet = ConfiguracaoEmpresa.PastaRetorno + "\\" + OperacoesArquivo.ExtraiNomeArq(xmlDadosRetorno, "");
            try
            {
                MemoryStream stmRetorno = StringXmlToStream(stringXmlRet);
                xmlDocUnico.Load(stmRetorno);

                foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("retInutNFe"))
                {
                    foreach (XmlElement infNode in ((XmlElement)node).GetElementsByTagName("infInut"))
                    {
                        if (infNode.GetElementsByTagName("cStat")[0].InnerText == "102")
                        {
                            // node.OuterXml is the whole retInutNFe reply, which GeraXmlDistInut
                            // appends after the request's inutNFe inside procInutNFe.
                            string procInutNFE = node.OuterXml;
                            //Gerar XML Distribuicao
                            GeraXmlDistInut(nomeArquivo, procInutNFE);
                            // The request is moved only after GeraXmlDistInut has loaded it from
                            // its current path; reversing the two calls would make that load fail.
                            OperacoesArquivo.Move(nomeArquivo, (ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\"));
                        }
                        else
                        {
                            //MONTANDO RETORNO
                            string resultado = infNode.InnerXml;
                            // The infInut inner XML becomes the body of a rebuilt
                            // retInutNFe/infInut, followed by ano, CNPJ, mod, serie, nNFIni,
                            // nNFFin and cUF copied from the request file, a current dhRecbto and
                            // an empty nProt.
                            resultado = this.LeArquivoEnvioGeraRetorno(nomeArquivo, resultado, OperacoesWebNFeEnum.NfeInutilizacao);
                            // The inutilization branch of LeArquivoEnvioGeraRetorno leaves both
                            // elements open, so the closing tags are appended here to make the
                            // text well-formed.
                            if (resultado.IndexOf("</retInutNFe>") == -1)
                            {
                                resultado = resultado + @"</infInut></retInutNFe>";
                            }
                            // With envio false, the configured offset is rewritten to "-03:00" in
                            // the whole text, including the dhRecbto just stamped by
                            // FormataDataXML.
                            resultado = AjustaFusoString(resultado, false);
                            OperacoesArquivo.CriaArquivo(arqRet, resultado);

                            // cStat is read again from the reply element, not from the rebuilt
                            // string.
                            if (infNode.GetElementsByTagName("cStat")[0].InnerText == "242")
                                OperacoesArquivo.Move(nomeArquivo, (ConfiguracaoEmpresa.PastaErroSchema + "\\"));
                            else
                                OperacoesArquivo.Move(nomeArquivo, (ConfiguracaoEmpresa.PastaErroEnvio + "\\"));

                            // The return file is handed over only after the request has been moved
                            // out of the way.
                            OperacoesArquivo.MoveParaRetorno(arqRet);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception(@"LerRetornoInut(string stringXmlRet, string nomeArquivo, string xmlDadosRetorno) -> " + ex);
            }
            finally
            {
                xmlDocUnico = null;
            }
        }

        /// <summary>
        /// Builds procInutNFe from the first inutNFe of the request file arqInut followed by the
        /// reply text, using VersaoInut. With GeraXMLDistribuicaoModelo2 "SIM", the data go into an
        /// MDistribuicao saved by GeraXmlDistribuicaoModelo2. Otherwise the document is written as
        /// "-procInutNFe.xml" in PastaEnviadoAutorizado.
        /// </summary>
        private void GeraXmlDistInut(string arqInut, string retInutNFe)
        {
            //Variáveis
            StreamWriter _sw = null;
            XmlDocument xmlDocUnico = new XmlDocument();
            try
            {
                // arqInut is a file path, so the request must still be at that path when this
                // runs; LerRetornoInut moves it only afterwards.
                xmlDocUnico.Load(arqInut);
                XmlNodeList inut = xmlDocUnico.GetElementsByTagName("inutNFe");

                // Without any inutNFe element, inut[0] is null and the cast access throws
                // NullReferenceException, which is rewrapped below.
                string xmlInutNFe = ((XmlElement)inut[0]).OuterXml;

                string procInutNFe = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
                                      "<procInutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                                      ConfiguracaoEmpresa.VersaoInut + "\">" + xmlInutNFe + retInutNFe + "</procInutNFe>";

                if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "SIM")
                {
                    // This version drops the XML declaration. GeraXmlDistribuicaoModelo2 later
                    // turns the escaped ArquivoDist text back into markup inside the serialized
                    // document, where a declaration would sit mid-document.
                    procInutNFe = "<procInutNFe xmlns=\"http://www.portalfiscal.inf.br/nfe" + "\" versao=\"" +
                                      ConfiguracaoEmpresa.VersaoInut + "\">" + xmlInutNFe + retInutNFe + "</procInutNFe>";
                    
                    MDistribuicao distribuicao = new MDistribuicao();
                    distribuicao.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                    // Tipo is chosen by checking the upper-cased path for the configured
                    // extensions. If neither extension matches, Tipo keeps whatever MDistribuicao
                    // gives it by default.
                    if (arqInut.ToUpper().Contains(ConfiguracaoEmpresa.EXT_PEDINU)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper();
                    else if (arqInut.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_INU)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFCE).ToUpper();
                    distribuicao.Operacao = GetEnumDescription(TipoOperacao.Inutilizacao).ToUpper();                    
                    string chave = "";
                    foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("inutNFe"))
                    {
                        foreach (XmlElement infNode in ((XmlElement)node).GetElementsByTagName("infInut"))
                        {
                            // Replace removes every "ID" in the attribute value, not only a
                            // leading one. For example, "ID123" becomes "123".
                            if (infNode.Attributes["Id"] != null && infNode.Attributes["Id"].Name == "Id")
                            {
                                chave = infNode.Attributes["Id"].Value.Replace("ID", "");
                            }

                            XmlElement eInf = infNode;
                            // XmlNodeList's indexer returns null past the end of the list, so each
                            // of these elements is optional. A missing one leaves the field unset
                            // instead of throwing.
                            if (eInf.GetElementsByTagName("serie")[0] != null)
                            {
                                distribuicao.Serie = eInf.GetElementsByTagName("serie")[0].InnerText;
                            }
                            if (eInf.GetElementsByTagName("CNPJ")[0] != null)
                            {
                                distribuicao.CnpjEmitente = eInf.GetElementsByTagName("CNPJ")[0].InnerText;
                            }
                            if (eInf.GetElementsByTagName("cUF")[0] != null)
                            {
                                int CodUF = Convert.ToInt32(eInf.GetElementsByTagName("cUF")[0].InnerText);
                                // cUF is parsed as an integer, cast to Estados and turned into its
                                // Description text through GetEnumDescription.
                                distribuicao.UfDestino = GetEnumDescription((Estados)CodUF);
                            }
                            if (eInf.GetElementsByTagName("nNFIni")[0] != null)
                            {
                                // Pads the starting number to nine digits; "12" becomes
                                // "000000012".
                                distribuicao.Numero = eInf.GetElementsByTagName("nNFIni")[0].InnerText.PadLeft(9, '0');
                            }
                        }
                    }

                    distribuicao.ChaveDocto = chave;
                    distribuicao.ChaveConsultaDocto = chave;
                    distribuicao.NomeDestinatario = string.Empty;
                    distribuicao.RazaoSocialDestinatario = string.Empty;
                    distribuicao.CpfCnpjDestinatario = string.Empty;
                    // ChaveConsultaDocto is assigned twice, and this later empty value is the one
                    // stored for inutilizations.
                    distribuicao.ChaveConsultaDocto= string.Empty;

                    string query = "<nProt>";
                    // query.Length is 7, so start points just past "<nProt>". If "<nProt>" is
                    // absent, IndexOf gives -1 and start becomes 6. The Substring then returns
                    // text from the wrong place, or throws ArgumentOutOfRangeException when end is
                    // -1.
                    int start = retInutNFe.IndexOf(query) + query.Length;
                    int end = retInutNFe.IndexOf("</nProt>", start);
                    // For a reply containing "<nProt>123</nProt>", start lands on "1", end on the
                    // following "<", and NumeroRecibo becomes "123".
                    distribuicao.NumeroRecibo = retInutNFe.Substring(start, end - start);

                    string query1 = "<dhRecbto>";
                    int start1 = retInutNFe.IndexOf(query1) + query1.Length;
                    int end1 = retInutNFe.IndexOf("</dhRecbto>", start1);
                    // The dhRecbto text is copied unchanged, including any offset suffix. The same
                    // missing-tag rule as for nProt applies.
                    distribuicao.DataRecibo = retInutNFe.Substring(start1, end1 - start1);

                    distribuicao.ArquivoDist = procInutNFe;

                    GeraXmlDistribuicaoModelo2(distribuicao, arqInut);
                 }
                else
                {
                // The file name drops EXT_PEDINU plus ".XML" from the request name and appends
                // "-procInutNFe.xml" in the authorized folder.
                _sw = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqInut, ConfiguracaoEmpresa.EXT_PEDINU + ".XML") + "-procInutNFe.xml");
                _sw.Write(procInutNFe);
                }                
            }
            catch (Exception ex)
            {
                throw new Exception(@"GeraXmlDistInut(string arqInut, string retInutNFe) -> " + ex);
            }
            finally
            {
                // In the "SIM" branch the writer is never opened, so this block does nothing
                // there.
                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                }
            }
            xmlDocUnico = null;
            _sw = null;
        }

        /// <summary>
        /// Builds nfeProc from the first NFe element of the request file arqNFe and the protocol
        /// text retProtNfe, using Versao. It does nothing but the e-mail step when arqNFe no longer
        /// exists. In "SIM" mode it fills MDistribuicao from the protocol and the NFe's ide, emit
        /// and dest. Otherwise it writes a "-procNFe.xml" file whose base name depends on the
        /// request's extension.
        /// </summary>
        private void GeraXmlDistNFe(string arqNFe, string retProtNfe, string chaveNFe)
        {
            //Variáveis
            StreamWriter _sw = null;
            string strProcNfe = string.Empty;
            XmlDocument xmlDocUnico = new XmlDocument();
            try
            {
                // When the file is missing, strProcNfe stays empty, and the finally block still
                // passes that empty text to EnviaEmail.
                if (File.Exists(arqNFe))
                {
                    xmlDocUnico.Load(arqNFe);
                    XmlNodeList nfe = xmlDocUnico.GetElementsByTagName("NFe");
                    // A request file with no NFe element makes nfe[0] null and throws; the finally
                    // block still runs EnviaEmail with the empty strProcNfe.
                    string xmlNfeEnvio = ((XmlElement)nfe[0]).OuterXml;
                    strProcNfe = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
                                            "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                                            ConfiguracaoEmpresa.Versao + "\">" + xmlNfeEnvio + retProtNfe + "</nfeProc>";

                    if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "SIM")
                    {
                         strProcNfe = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe" + "\" versao=\"" +
                                            ConfiguracaoEmpresa.Versao + "\">" + xmlNfeEnvio + retProtNfe + "</nfeProc>";

                        MDistribuicao distribuicao = new MDistribuicao();
                        distribuicao.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                        // NFC-e extensions are tested first, so a name containing both an NFC-e
                        // and an NF-e extension is typed NFC-e. A name matching none leaves Tipo
                        // unset.
                        if (arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV) || arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_CONS)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFCE).ToUpper(); 
                        else if (arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_RETCONSNFE) 
                            || arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE) 
                            || arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO)
                            || arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCAN) 
                            || arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCRS))
                            distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper(); 
                        // Every document handled here is recorded with the Saida operation.
                        distribuicao.Operacao = GetEnumDescription(TipoOperacao.Saida).ToUpper();

                        string query = "<nProt>";
                        int start = retProtNfe.IndexOf(query) + query.Length;
                        int end = retProtNfe.IndexOf("</nProt>", start);
                        // Same tag extraction as in GeraXmlDistInut: both "<nProt>" and "</nProt>"
                        // must appear in retProtNfe, or the value is wrong or the call throws.
                        distribuicao.NumeroRecibo = retProtNfe.Substring(start, end - start);

                        string query1 = "<dhRecbto>";
                        int start1 = retProtNfe.IndexOf(query1) + query1.Length;
                        int end1 = retProtNfe.IndexOf("</dhRecbto>", start1);
                        distribuicao.DataRecibo = retProtNfe.Substring(start1, end1 - start1);

                        distribuicao.ChaveDocto = chaveNFe;
                        distribuicao.ChaveConsultaDocto = chaveNFe;
                        distribuicao.ArquivoDist = strProcNfe;

                        // The nested loops visit every NFe, infNFe, ide, emit and dest, so when
                        // several exist the values of the last one win.
                        foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("NFe"))
                        {
                            foreach (XmlElement infNFe in ((XmlElement)node).GetElementsByTagName("infNFe"))
                            {

                                foreach (XmlElement ide in infNFe.GetElementsByTagName("ide"))
                                {

                                    if (ide.GetElementsByTagName("serie")[0] != null)
                                    {
                                        distribuicao.Serie = ide.GetElementsByTagName("serie")[0].InnerText;
                                    }
                                    if (ide.GetElementsByTagName("nNF")[0] != null)
                                    {
                                        distribuicao.Numero = ide.GetElementsByTagName("nNF")[0].InnerText.PadLeft(9, '0');
                                    }
                                }

                                foreach (XmlElement emit in infNFe.GetElementsByTagName("emit"))
                                {
                                    if (emit.GetElementsByTagName("CNPJ")[0] != null && !string.IsNullOrEmpty(emit.GetElementsByTagName("CNPJ")[0].InnerText))
                                    {
                                        // CNPJ values are left-padded to 14 digits; an empty CNPJ
                                        // element is skipped, leaving the field unset.
                                        distribuicao.CnpjEmitente = emit.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                                    }
                                }

                                foreach (XmlElement dest in infNFe.GetElementsByTagName("dest"))
                                {

                                    // A dest CNPJ element takes precedence. CPF is read only when
                                    // there is no CNPJ element at all and is padded to 11 digits.
                                    // An empty CNPJ element leaves the field unset and does not
                                    // fall back to CPF.
                                    if (dest.GetElementsByTagName("CNPJ")[0] != null)
                                    {
                                        if (!string.IsNullOrEmpty(dest.GetElementsByTagName("CNPJ")[0].InnerText))
                                        {
                                            distribuicao.CpfCnpjDestinatario = dest.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                                        }
                                    }
                                    else if (dest.GetElementsByTagName("CPF")[0] != null)
                                    {
                                        if (!string.IsNullOrEmpty(dest.GetElementsByTagName("CPF")[0].InnerText))
                                        {
                                            distribuicao.CpfCnpjDestinatario = dest.GetElementsByTagName("CPF")[0].InnerText.PadLeft(11, '0');
                                        }
                                    }

                                    if (dest.GetElementsByTagName("xNome")[0] != null)
                                    {
                                        // Here xNome fills RazaoSocialDestinatario and xFant fills
                                        // NomeDestinatario.
                                        distribuicao.RazaoSocialDestinatario = dest.GetElementsByTagName("xNome")[0].InnerText;
                                    }
                                    
                                    if (dest.GetElementsByTagName("xFant")[0] != null)
                                    {
                                        distribuicao.NomeDestinatario = dest.GetElementsByTagName("xFant")[0].InnerText;
                                    }

                                    foreach (XmlElement enderDest in dest.GetElementsByTagName("enderDest"))
                                    {
                                        if (enderDest.GetElementsByTagName("UF")[0] != null)
                                        {
                                            // UF is taken from the last enderDest under dest;
                                            // without enderDest, UfDestino stays unset.
                                            distribuicao.UfDestino = enderDest.GetElementsByTagName("UF")[0].InnerText;
                                        }
                                    }

                                }
                            }
                        }                        

                        // arqNFe is passed only to derive the output file name
                        // "<base>-ProcDocto.xml".
                        GeraXmlDistribuicaoModelo2(distribuicao, arqNFe);
                    }
                    else
                    {
                        //Instanciar o arquivo a ser gravado
                        string arqDist;
                        // The extensions are tested in order EXT_EMISSAO, EXT_SVCAN, EXT_SVCRS.
                        // The matching one plus ".XML" is removed from the name, and any other
                        // name is treated as a consultation file (EXT_CONSNFE).
                        if (arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO))
                             arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe, ConfiguracaoEmpresa.EXT_EMISSAO + ".XML") + "-procNFe.xml";
                        else if (arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCAN))
                                 arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe,ConfiguracaoEmpresa.EXT_SVCAN + ".XML") + "-procNFe.xml";
                        else if (arqNFe.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCRS))
                                 arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe, ConfiguracaoEmpresa.EXT_SVCRS + ".XML") + "-procNFe.xml";
                        else
                             arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe, ConfiguracaoEmpresa.EXT_CONSNFE + ".XML") + "-procNFe.xml";

                        _sw = File.CreateText(arqDist);                        
                        //Gravar o conteúdo no XML de Distribuição
                        _sw.Write(strProcNfe);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rewrapped with the full inner exception text after the method signature.
                throw new Exception(@"GeraXmlDistNFe(string arqNFe, string retProtNfe, string chaveNFe) -> " + ex);
            }
            finally
            {
                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                }
                // EnviaEmail runs in finally, after every path including exceptions and a missing
                // request file. The e-mail copy is named with the key plus EXT_EMISSAO.
                EnviaEmail(chaveNFe + ConfiguracaoEmpresa.EXT_EMISSAO, strProcNfe, arqNFe);
            }
            xmlDocUnico = null;
            _sw = null;
        }

        /// <summary>
        /// With e-mail enabled ("SIM"), this removes the "APP NF-e.SemEmail" marker and writes the
        /// proc XML as "&lt;chaveNFe&gt;.xml" in PastaEnviadoAutorizadoEmail, creating that folder
        /// when needed. With e-mail disabled, it writes the marker file with the text "NÃO
        /// CONFIGURADO" instead. Write errors are logged rather than thrown.
        /// </summary>
        private void EnviaEmail(string chaveNFe, string strXmlProcNfe, string arqNFe)
        {
            if (ConfiguracaoEmpresa.Email_Utiliza == "SIM")
            {
                // The marker is deleted before writing so that enabling e-mail clears the
                // not-configured signal left by earlier runs.
                OperacoesArquivo.Deleta(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.SemEmail");

                LogApp.WriteMsg(string.Format("Gerando arquivo de distribuição para anexar ao e-mail {0}",arqNFe));

                if (!System.IO.Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail))
                {
                    System.IO.Directory.CreateDirectory(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail);
                }

                // File.CreateText sits outside the try, so a failure to create the file propagates
                // to the caller, which here is a finally block in a Gera* method.
                StreamWriter streamWriter = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + chaveNFe + ".xml");
                try
                {
                    streamWriter.Write(strXmlProcNfe);
                }
                catch (Exception ex)
                {
                    // Only the Write call is covered, and its error is logged without being
                    // rethrown, so processing of the note continues.
                    LogApp.WriteMsg(string.Format("Erro ao gerar XML de distribuição para o e-mail. Erro {0}",ex.Message));
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Flush();
                        streamWriter.Close();
                        streamWriter.Dispose();
                        streamWriter = null;
                    }

                   // Logged in finally, so the end message appears even after a write error.
                   LogApp.WriteMsg(string.Format("Término da geração do arquivo de distribuição para e-mail {0}",arqNFe));
                }
            }
            else
            {
                // E-mail não configurado: gera o arquivo APP NF-e.SemEmail 
                OperacoesArquivo.CriaArquivo(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.SemEmail", "NÃO CONFIGURADO");
            }
        }

        /// <summary>
        /// Builds procCancNFe from the first cancNFe in the request file arqCanc and the reply text
        /// retCancNFe, using VersaoCanc. It always writes a "-procCancNFe.xml" file in the
        /// authorized folder; this method has no GeraXMLDistribuicaoModelo2 branch. The e-mail copy
        /// is named "&lt;key&gt;_CANCELAMENTO".
        /// </summary>
        private void GeraXmlDistCanc(string arqCanc, string retCancNFe, string chaveNFe)
        {
            //Variáveis
            string strXmlProcCancNfe = string.Empty;
            StreamWriter _sw = null;
            XmlDocument xmlDocUnico = new XmlDocument();
            try
            {
                xmlDocUnico.Load(arqCanc);
                XmlNodeList nList = xmlDocUnico.GetElementsByTagName("cancNFe");
                string xmlNfeEnvio = string.Empty;
                // Without a cancNFe element the request part is left empty and the proc holds only
                // the reply.
                if (nList.Count > 0)
                {
                    xmlNfeEnvio = ((XmlElement)nList[0]).OuterXml;
                }

                strXmlProcCancNfe = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
                                            "<procCancNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                                            ConfiguracaoEmpresa.VersaoCanc + "\">" + xmlNfeEnvio + retCancNFe + "</procCancNFe>";

                //Instanciar o arquivo a ser gravado
                string arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqCanc, ConfiguracaoEmpresa.EXT_PEDCAN + ".XML") + "-procCancNFe.xml";
                // Setting the document to null only drops this local reference; the content has
                // already been copied into the string.
                xmlDocUnico = null; //precipitando termino do XML 
                _sw = File.CreateText(arqDist);
                _sw.Write(strXmlProcCancNfe);
            }
            catch (Exception ex)
            {
                throw new Exception("GeraXmlDistCanc(string arqCanc, string retCancNFe, string chaveNFe) -> " + ex);
            }
            finally
            {

                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                }
                // Runs in finally, so the e-mail copy is attempted even after a failure, possibly
                // with the empty proc text.
                EnviaEmailCanc(chaveNFe + "_CANCELAMENTO", strXmlProcCancNfe, arqCanc);
            }
            xmlDocUnico = null;
            _sw = null;
        }

        /// <summary>
        /// Builds procEventoNFe from the first evento of the request file and the reply retEvent,
        /// using VersaoEvent. In "SIM" mode, series, number, issuer CNPJ and UF are cut from fixed
        /// positions of the 44-character access key, not from the XML. The operation comes from the
        /// reply's tpEvento. Otherwise a "-procEventoNFe.xml" file is written. The e-mail copy is
        /// always attempted in finally.
        /// </summary>
        private void GeraXmlDistEvent(string arqEvent, string retEvent, string chaveNFe)
        {
            //Variáveis
            string strXmlProcEventoNfe = string.Empty;
            StreamWriter _sw = null;
            XmlDocument xmlDocUnico = new XmlDocument();
            try
            {
                xmlDocUnico.Load(arqEvent);
                XmlNodeList nList;
                nList = xmlDocUnico.GetElementsByTagName("evento");
                string xmlNfeEnvio = string.Empty;
                if (nList.Count > 0)
                {
                    xmlNfeEnvio = ((XmlElement)nList[0]).OuterXml;
                }

                strXmlProcEventoNfe = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
                                      "<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" +
                                      ConfiguracaoEmpresa.VersaoEvent + "\">" + xmlNfeEnvio + retEvent + "</procEventoNFe>";

                if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "SIM")
                {
                     strXmlProcEventoNfe = "<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe" + "\" versao=\"" +
                                      ConfiguracaoEmpresa.VersaoEvent + "\">" + xmlNfeEnvio + retEvent + "</procEventoNFe>";

                    MDistribuicao distribuicao = new MDistribuicao();
                    distribuicao.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                    // The NFC-e event extension is tested first. Names matching none of the five
                    // extensions leave Tipo unset.
                    if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_EVENT)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFCE).ToUpper(); 
                    else if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENT)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper(); 
                    else if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEPEC)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper(); 
                    else if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENTMAN)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper(); 
                    else if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE)) distribuicao.Tipo = GetEnumDescription(TipoNota.NFE).ToUpper();

                    // The offsets follow the NF-e access key layout: positions 0–1 state code, 2–5
                    // year and month, 6–19 CNPJ, 20–21 model, 22–24 series, 25–33 number. A key
                    // shorter than 34 characters throws ArgumentOutOfRangeException.
                    string sSerie = chaveNFe.Substring(22, 3);
                    distribuicao.Serie = sSerie;

                    string sNumero = chaveNFe.Substring(25, 9);
                    distribuicao.Numero = sNumero;

                    // Characters 6 to 19 of the key, taken as they are without padding.
                    string sCnpjEmitente = chaveNFe.Substring(6, 14);
                    distribuicao.CnpjEmitente = sCnpjEmitente;

                    // Encontrar o tpEvento no retorno do evento
                    string tpEvento = "<tpEvento>";
                    // Same tag-slicing rule as for nProt: "<tpEvento>" is 10 characters long and
                    // both tags must be present in retEvent.
                    int startTpEvent = retEvent.IndexOf(tpEvento) + tpEvento.Length;
                    int endTpEvent = retEvent.IndexOf("</tpEvento>", startTpEvent);
                    // Convert.ToInt32 throws FormatException when the text between the tags is not
                    // an integer, which includes the wrong slice taken when the tags are missing.
                    int eventTypeValue = Convert.ToInt32(retEvent.Substring(startTpEvent, endTpEvent - startTpEvent));

                    // Only the listed tpEvento values set Operacao; any other code leaves it unset
                    // before serialization.
                    if (eventTypeValue == 110111)
                    {
                        distribuicao.Operacao = GetEnumDescription(TipoOperacao.Cancelamento).ToUpper();
                    }
                    else if (eventTypeValue == 110110)
                    {
                        distribuicao.Operacao = GetEnumDescription(TipoOperacao.CartaCorrecao).ToUpper();
                    }
                    else if (eventTypeValue == 110140)
                    {
                        distribuicao.Operacao = GetEnumDescription(TipoOperacao.Epec).ToUpper();
                    }
                    else if (eventTypeValue == 210200 || eventTypeValue == 210210 || eventTypeValue == 210220 || eventTypeValue == 210240)
                    {
                        distribuicao.Operacao = GetEnumDescription(TipoOperacao.Saida).ToUpper();
                    }
                    distribuicao.NomeDestinatario = string.Empty;
                    distribuicao.RazaoSocialDestinatario = string.Empty;
                    distribuicao.CpfCnpjDestinatario = string.Empty;

                    //Recuperando o código do estado para pegar o nome
                    string estado = GetEnumDescription((Estados)(Convert.ToInt32(chaveNFe.Substring(0, 2))));
                    // The UF comes from the first two digits of the key, cast to Estados and
                    // converted through GetEnumDescription.
                    distribuicao.UfDestino = estado;

                    string query = "<nProt>";
                    int start = retEvent.IndexOf(query) + query.Length;
                    int end = retEvent.IndexOf("</nProt>", start);
                    distribuicao.NumeroRecibo = retEvent.Substring(start, end - start);

                    // Events use dhRegEvento from the reply rather than dhRecbto; "<dhRegEvento>"
                    // is 13 characters long.
                    string query1 = "<dhRegEvento>";
                    int start1 = retEvent.IndexOf(query1) + query1.Length;
                    int end1 = retEvent.IndexOf("</dhRegEvento>", start1);
                    distribuicao.DataRecibo = retEvent.Substring(start1, end1 - start1);

                    distribuicao.ChaveDocto = chaveNFe;
                    distribuicao.ChaveConsultaDocto = chaveNFe;
                    distribuicao.ArquivoDist = strXmlProcEventoNfe;

                    GeraXmlDistribuicaoModelo2(distribuicao, arqEvent);
                }
                else
                {
                    //Instanciar o arquivo a ser gravado
                    string arqDist;
                    // A request name containing EXT_ENVEVENT loses that extension plus ".XML". Any
                    // other name is treated as a consultation file, and EXT_CONSNFE plus ".XML" is
                    // removed.
                    if (arqEvent.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENT))
                        arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqEvent, ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML") + "-procEventoNFe.xml";
                    else
                        arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqEvent, ConfiguracaoEmpresa.EXT_CONSNFE + ".XML") + "-procEventoNFe.xml";

                    xmlDocUnico = null; //precipitando termino do XML 
                    _sw = File.CreateText(arqDist);
                    _sw.Write(strXmlProcEventoNfe);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GeraXmlDistEvent(string arqEvent, string retEvent, string chaveNFe) -> " + ex);
            }
            finally
            {

                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                }

                // The suffix is picked by searching the whole proc text for "Carta de Correcao",
                // so that text anywhere in the request or reply gives "_CORRECAO"; everything else
                // gets "_EVENTO".
                if (strXmlProcEventoNfe.IndexOf("Carta de Correcao") != -1)
                {
                    EnviaEmailEvento(chaveNFe + "_CORRECAO", strXmlProcEventoNfe, arqEvent);
                }
                else
                {
                    EnviaEmailEvento(chaveNFe + "_EVENTO", strXmlProcEventoNfe, arqEvent);
                }
            }
            xmlDocUnico = null;
            _sw = null;
        }

        /// <summary>
        /// Writes the cancellation proc text as "&lt;chaveNFe&gt;.xml" in
        /// PastaEnviadoAutorizadoEmail when Email_Utiliza is "SIM". Unlike EnviaEmail, it does
        /// nothing when e-mail is disabled and does not touch the marker file.
        /// </summary>
        private void EnviaEmailCanc(string chaveNFe, string _strXmlProcCancNfe, string arqCanc)
        {
            if (ConfiguracaoEmpresa.Email_Utiliza == "SIM")
            {
                LogApp.WriteMsg("Gerando arquivo de distribuição para anexar ao e-mail " + arqCanc);

                if (!System.IO.Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail))
                {
                    System.IO.Directory.CreateDirectory(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail);
                }

                // Created outside the try, so a failure to create the file propagates; only the
                // write below is caught and logged.
                StreamWriter streamWriter = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + chaveNFe + ".xml");

                try
                {
                    streamWriter.Write(_strXmlProcCancNfe);
                }
                catch (Exception ex)
                {
                    LogApp.WriteMsg(string.Format("Erro ao gerar XML de distribuição de cancelamento para o e-mail. Erro {0}",ex.Message));
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Flush();
                        streamWriter.Close();
                        streamWriter.Dispose();
                        streamWriter = null;
                    }

                    LogApp.WriteMsg(string.Format("Término da geração do arquivo de distribuição de cancelamento para e-mail {0}",arqCanc));
                }
            }
        }

        /// <summary>
        /// Event counterpart of EnviaEmailCanc, with the same rules: nothing happens unless
        /// Email_Utiliza is "SIM", creation errors propagate, and write errors are only logged.
        /// </summary>
        private void EnviaEmailEvento(string chaveNFe, string _strXmlProcEventoNfe, string arqEvent)
        {
            if (ConfiguracaoEmpresa.Email_Utiliza == "SIM")
            {
                LogApp.WriteMsg(string.Format("Gerando arquivo de distribuição para anexar ao e-mail {0}",arqEvent));

                if (!System.IO.Directory.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail))
                {
                    System.IO.Directory.CreateDirectory(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail);
                }

                // The chaveNFe argument already carries the "_CORRECAO" or "_EVENTO" suffix chosen
                // by GeraXmlDistEvent.
                StreamWriter streamWriter = File.CreateText(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + chaveNFe + ".xml");

                try
                {
                    streamWriter.Write(_strXmlProcEventoNfe);
                }
                catch (Exception ex)
                {
                    LogApp.WriteMsg(string.Format("Erro ao gerar XML de distribuição de evento para o e-mail. Erro {0}",ex.Message));
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Flush();
                        streamWriter.Close();
                        streamWriter.Dispose();
                        streamWriter = null;
                    }

                    LogApp.WriteMsg(string.Format("Término da geração do arquivo de distribuição de evento para e-mail {0}",arqEvent));
                }
            }
        }

        /// <summary>
        /// Handles a cancellation reply string. If an infCanc lacks chNFe, the whole reply is
        /// rebuilt with the key from the request. The result is written as the return file, then
        /// re-parsed to route by cStat: "101", "155" or "151" build the distribution file and move
        /// the request to the authorized folder. "242" moves it to the schema-error folder, and
        /// every other value goes to the send-error folder.
        /// </summary>
        internal void LerRetornoCanc(string stringXmlRet, string nomeArquivo)
        {
            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.XmlResolver = null;
            try
            {
                MemoryStream stmRetorno = StringXmlToStream(stringXmlRet);
                xmlDocUnico.Load(stmRetorno);
                if (xmlDocUnico.GetElementsByTagName("retCancNFe").Count > 0)
                {
                    foreach (XmlElement nodeRet in xmlDocUnico.GetElementsByTagName("retCancNFe"))
                    {
                        foreach (XmlElement nodeRetInf in nodeRet.GetElementsByTagName("infCanc"))
                        {
                            // Only an infCanc without chNFe triggers the rebuild; a complete reply
                            // is passed through unchanged.
                            if (nodeRetInf.GetElementsByTagName("chNFe").Count == 0)
                            {
                                // The cancellation branch strips the closing infCanc and
                                // retCancNFe tags. It then appends chNFe from the request's first
                                // infCanc, a current dhRecbto and an empty nProt.
                                stringXmlRet = this.LeArquivoEnvioGeraRetorno(nomeArquivo, stringXmlRet, OperacoesWebNFeEnum.NfeCancelamento);
                                // That branch has removed "</retCancNFe>", so after a rebuild this
                                // test always adds the closing pair.
                                if (stringXmlRet.IndexOf("</retCancNFe>") == -1)
                                {
                                    stringXmlRet = stringXmlRet + @"</infCanc></retCancNFe>";
                                }
                            }
                        }
                    }
                }
                //MONTANDO RETORNO
                XmlRetorno(ConfiguracaoEmpresa.EXT_PEDCAN + ".XML", ConfiguracaoEmpresa.EXT_RETCAN + ".XML", stringXmlRet, nomeArquivo);

                //LENDO RETORNO AUTORIZAÇÃO
                stmRetorno = StringXmlToStream(stringXmlRet);
                // The document is reloaded from the possibly rebuilt string, so the routing below
                // sees the chNFe just added.
                xmlDocUnico.Load(stmRetorno);

                foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("retCancNFe"))
                {

                    foreach (XmlElement infNode in ((XmlElement)node).GetElementsByTagName("infCanc"))
                    {
                        //101 - Cancelamento de NF-e homologado
                        //155 - Cancelamento de NF-e homologado fora de prazo 
                        if (infNode.GetElementsByTagName("cStat")[0].InnerText == "101" || infNode.GetElementsByTagName("cStat")[0].InnerText == "155" || infNode.GetElementsByTagName("cStat")[0].InnerText == "151")
                        {
                            //Chamar Rotina para gravar o XML de Distribuição
                            string procCancNFe = node.OuterXml;
                            // chNFe must exist here; after the rebuild above it does, or the
                            // indexer returns null and the access throws.
                            string chaveCancNFe = infNode.GetElementsByTagName("chNFe")[0].InnerText;
                            GeraXmlDistCanc(nomeArquivo, procCancNFe, chaveCancNFe);

                            // The request moves only after GeraXmlDistCanc has loaded it from its
                            // current path.
                            OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\");
                        }
                        else if (infNode.GetElementsByTagName("cStat")[0].InnerText == "578" || infNode.GetElementsByTagName("cStat")[0].InnerText == "579")
                        {
                            OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                        else if (infNode.GetElementsByTagName("cStat")[0].InnerText == "242")
                        {
                            OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                        }
                        else
                        {
                            OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("LerRetornoCanc(string stringXmlRet, string nomeArquivo) -> " + ex);
            }
            finally
            {
                xmlDocUnico = null;
            }
        }

        /// <summary>
        /// Handles a reply to the query for notes addressed to the company. When retConsNFeDest
        /// exists and the first cStat in the document is not "137", the reply is written as a
        /// return file. The ultNSU value is always stored. When indCont is "1", the next query is
        /// generated at once.
        /// </summary>
        internal void LerRetornoConsManifesto(string stringXmlRet, string nomeArquivo)
        {
            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.XmlResolver = null;
            try
            {
                MemoryStream stmRetorno = StringXmlToStream(stringXmlRet);
                xmlDocUnico.Load(stmRetorno);
                if (xmlDocUnico.GetElementsByTagName("retConsNFeDest").Count > 0)
                {
                    if (xmlDocUnico.GetElementsByTagName("cStat")[0].InnerText != "137")
                    {
                        //MONTANDO RETORNO
                        XmlRetorno(ConfiguracaoEmpresa.EXT_CONSDEST + ".XML", ConfiguracaoEmpresa.EXT_RETCONDEST + ".XML", stringXmlRet, nomeArquivo);
                       
                    }
                    // GeraNSUManifesto is called before GeraXMLManifesto, which reads
                    // ConfiguracaoEmpresa.Manifesto_NSU for the ultNSU it sends. A missing ultNSU
                    // or indCont makes the indexer return null and throws.
                    ConfiguracaoEmpresa.GeraNSUManifesto(xmlDocUnico.GetElementsByTagName("ultNSU")[0].InnerText);

                    if (xmlDocUnico.GetElementsByTagName("indCont")[0].InnerText == "1")
                    {
                        GeraXMLManifesto();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are wrapped with the prefix text shown, which names LerRetornoCanc,
                // so log searches must use that text.
                throw new Exception("LerRetornoCanc(string stringXmlRet, string nomeArquivo) -> " + ex);
            }
            finally
            {
                xmlDocUnico = null;
            }
        }

        /// <summary>
        /// Loading the reply only confirms it is well-formed XML; a malformed reply throws before
        /// anything is written. The original string is then written unchanged through XmlRetorno
        /// with the download suffixes.
        /// </summary>
        internal void LerRetornoDowXML(string stringXmlRet, string nomeArquivo)
        {
            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.XmlResolver = null;
            try
            {                
                MemoryStream stmRetorno = StringXmlToStream(stringXmlRet);
                xmlDocUnico.Load(stmRetorno);
                XmlRetorno(ConfiguracaoEmpresa.EXT_EVENTPEDDOW + ".XML", ConfiguracaoEmpresa.EXT_EVENTRETDOW + ".XML", stringXmlRet, nomeArquivo);
            }
            catch (Exception ex)
            {
                throw new Exception("LerRetornoDowXML(string stringXmlRet, string nomeArquivo) -> " + ex);
            }
            finally
            {                
                xmlDocUnico = null;
            }
        }

        /// <summary>
        /// Handles an event batch reply. The suffixes follow the request name: the manifestation
        /// extension, then the NFC-e event extension, otherwise the plain event pair. Without
        /// retEnvEvento the raw reply is written as is. For each retEnvEvento, a batch cStat other
        /// than "128" rebuilds the reply from the batch element and routes the request to an error
        /// folder. "128" processes each retEvento/infEvento, and one return file is written per
        /// retEnvEvento at the end.
        /// </summary>
        internal void LerRetornoEvent(string stringXmlRet, string nomeArquivo)
        {
            //O retorno leva o final do arquivo enviado: evento, manifestação ou evento da NFC-e
            string finalEnvio = ConfiguracaoEmpresa.EXT_ENVEVENT, finalRetorno = ConfiguracaoEmpresa.EXT_RETEVENT;
            if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVEVENTMAN))
            {
                finalEnvio = ConfiguracaoEmpresa.EXT_ENVEVENTMAN;
                finalRetorno = ConfiguracaoEmpresa.EXT_RETEVENTMAN;
            }
            else if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_EVENT))
            {
                finalEnvio = ConfiguracaoEmpresa.EXT_NFCE_EVENT;
                finalRetorno = ConfiguracaoEmpresa.EXT_NFCE_RETEVENT;
            }
            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.XmlResolver = null;
            try
            {
                MemoryStream stmRetorno = StringXmlToStream(stringXmlRet);
                xmlDocUnico.Load(stmRetorno);
                // Replies without retEnvEvento skip all routing: the request file is not moved
                // here, only the return file is written.
                if (xmlDocUnico.GetElementsByTagName("retEnvEvento").Count > 0)
                {
                    foreach (XmlNode nodeEvent in xmlDocUnico.GetElementsByTagName("retEnvEvento"))
                    {
                        XmlElement eEvent = (XmlElement)nodeEvent;

                        string status = eEvent.GetElementsByTagName("cStat")[0].InnerText;
                        // chaveNFe and tpEvento stay empty on the non-"128" path, so the final
                        // tpEvento test falls through to the normal suffix pair.
                        string chaveNFe = "";
                        string tpEvento = "";

                        // The rejected batch's inner XML is wrapped as retEvento/infEvento. chNFe,
                        // tpEvento and dhRegEvento are taken from the request when "</chNFe>" is
                        // absent.
                        if (status != "128")
                        {
                            //tratamento de LOTE 
                            stringXmlRet = eEvent.InnerXml;
                            stringXmlRet = this.LeArquivoEnvioGeraRetorno(nomeArquivo, stringXmlRet, OperacoesWebNFeEnum.NfeRecepcaoEvento);

                            if (stringXmlRet.IndexOf("</retEvento>") == -1)
                            {
                                stringXmlRet = stringXmlRet + @"</infEvento></retEvento>";
                            }
                        }

                        // status starts as the batch cStat and is overwritten below with each
                        // infEvento's own cStat, so the later tests and the final write use the
                        // per-event value.
                        if (status == "128") //EVENTO RETORNADO 
                        {
                            foreach (XmlNode nodeEventRet in eEvent.GetElementsByTagName("retEvento"))
                            {
                                XmlElement eEventRet = (XmlElement)nodeEventRet;

                                foreach (XmlNode nodeInfEven in eEventRet.GetElementsByTagName("infEvento"))
                                {
                                    XmlElement eEventRetInf = (XmlElement)nodeInfEven;

                                    // The infEvento inner XML is rebuilt the same way, which
                                    // guarantees a chNFe element even if the reply lacked one.
                                    stringXmlRet = eEventRetInf.InnerXml;
                                    stringXmlRet = this.LeArquivoEnvioGeraRetorno(nomeArquivo, stringXmlRet, OperacoesWebNFeEnum.NfeRecepcaoEvento);

                                    if (stringXmlRet.IndexOf("</retEvento>") == -1)
                                    {
                                        stringXmlRet = stringXmlRet + @"</infEvento></retEvento>";
                                    }

                                    // The rebuilt string is parsed on its own so chNFe can be read
                                    // whether it came from the reply or from the request file.
                                    XmlDocument xmlDoc = new XmlDocument();
                                    xmlDoc.XmlResolver = null;
                                    xmlDoc.LoadXml(stringXmlRet);
                                    chaveNFe = xmlDoc.GetElementsByTagName("chNFe")[0].InnerText;
                                    status = eEventRetInf.GetElementsByTagName("cStat")[0].InnerText;
                                    tpEvento = eEventRetInf.GetElementsByTagName("tpEvento")[0].InnerText;

                                    // For "135", "136" or "155", the distribution file is skipped
                                    // for the tpEvento values "210200", "210210", "210220" and
                                    // "210240". In every one of these cases the request is moved
                                    // into PastaEnviadoAutorizadoProcessados.
                                    if (status == "135" || status == "136" || status == "155")
                                    {
                                        if (tpEvento != "210200" && tpEvento != "210210" && tpEvento != "210220" && tpEvento != "210240")
                                        {
                                            // eEventRet.OuterXml is the whole retEvento element,
                                            // which GeraXmlDistEvent places after the request's
                                            // evento inside procEventoNFe.
                                            string procEventoNFe = eEventRet.OuterXml;

                                            //Chamar Rotina para gravar o XML de Distribuição
                                            GeraXmlDistEvent(nomeArquivo, procEventoNFe, chaveNFe);
                                        }

                                        OperacoesArquivo.Move(nomeArquivo, (ConfiguracaoEmpresa.PastaEnviadoAutorizadoProcessados + "\\"));
                                    }
                                    else if (status == "493")
                                    {
                                        OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                                    }
                                    else if (status == "578" || status == "579")
                                    {
                                        OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                                    }
                                    else if (status == "573" && (tpEvento != "210200" && tpEvento != "210210" && tpEvento != "210220" && tpEvento != "210240")) //Duplicidade Evento (nSeqEvento inválido)
                                    {
                                        // For "573" with other event types, the request is renamed
                                        // from the event extension to the consultation extension
                                        // and moved into PastaEnvio. The final write step is then
                                        // skipped for this case.
                                        string nomeArqConsulta = OperacoesArquivo.ExtraiNomeArq(nomeArquivo, ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML") + (ConfiguracaoEmpresa.EXT_CONSNFE + ".XML");
                                        OperacoesArquivo.Renomeia(nomeArquivo, nomeArqConsulta);
                                        // Renomeia keeps the file in its folder, so the moved path
                                        // is that folder plus the new name.
                                        OperacoesArquivo.Move(OperacoesArquivo.ExtrairDiretorio(nomeArquivo) + nomeArqConsulta, (ConfiguracaoEmpresa.PastaEnvio + "\\"));
                                    }
                                    else
                                    {
                                        OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (status == "242")
                                OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroSchema + "\\");
                            else
                                OperacoesArquivo.Move(nomeArquivo, ConfiguracaoEmpresa.PastaErroEnvio + "\\");
                        }

                        // With several retEvento, tpEvento, status and stringXmlRet hold the last
                        // event's values, and only that one shapes the single return file.
                        if (tpEvento == "110140")
                        {
                            //MONTANDO RETORNO
                            XmlRetorno(ConfiguracaoEmpresa.EXT_ENVEPEC + ".XML", ConfiguracaoEmpresa.EXT_RETEPEC + ".XML", stringXmlRet, nomeArquivo);
                        }
                        else if (status != "573" || (status == "573" && (tpEvento == "210200" || tpEvento == "210210" || tpEvento == "210220" || tpEvento == "210240")))
                        {
                            // Written for every status except "573" on event types outside the
                            // four "2102xx" codes, where the request has already been turned into
                            // a consultation.
                            XmlRetorno(finalEnvio + ".XML", finalRetorno + ".XML", stringXmlRet, nomeArquivo);
                        }
                    }
                }
                else
                {
                    //MONTANDO RETORNO
                    XmlRetorno(finalEnvio + ".XML", finalRetorno + ".XML", stringXmlRet, nomeArquivo);
                }
            }
            catch (Exception ex)
            {
                // Rewrapped with the method signature and the full inner exception text.
                throw new Exception("LerRetornoEvent(string stringXmlRet, string nomeArquivo) -> " + ex);
            }
            finally
            {
                xmlDocUnico = null;
            }
        }

        /// <summary>
        /// Loads the request file nomeArquivo and, by operation, builds a reply fragment around
        /// stringXmlRet. Cancellation, inutilization and authorization leave their outer elements
        /// open for the caller to close. Events get retEvento/infEvento opened in front. NfceEnvio
        /// discards the input and returns a complete dadosQRCODE block. Any other operation returns
        /// the input unchanged. sufixo is appended to the opening tag names, for example "infProt"
        /// plus "SINC" gives "&lt;infProtSINC&gt;".
        /// </summary>
        private string LeArquivoEnvioGeraRetorno(string nomeArquivo, string stringXmlRet, OperacoesWebNFeEnum operacoesWebNFeEnum,
                                                string sufixo = "")
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The request is loaded from a path, so every caller must call this before the request
            // file is moved or deleted.
            xmlDoc.Load(nomeArquivo);

            if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeCancelamento)
            {
                // Cancellation: the key comes from the first infCanc under cancNFe. Both closing
                // tags are removed, the opening pair is added only when "<retCancNFe" is absent,
                // and chNFe, a current dhRecbto and an empty nProt are appended.
                string chaveCancel = "";
                foreach (XmlNode nodePedCanc in xmlDoc.GetElementsByTagName("cancNFe"))
                {
                    foreach (XmlElement infNode in ((XmlElement)nodePedCanc).GetElementsByTagName("infCanc"))
                    {
                        chaveCancel = infNode.GetElementsByTagName("chNFe")[0].InnerText;
                        break;
                    }
                }
                xmlDoc = null;

                // Removing the closings lets the new elements be appended inside infCanc; the
                // caller must append "</infCanc></retCancNFe>" again.
                stringXmlRet = stringXmlRet.Replace("</infCanc>", "");
                stringXmlRet = stringXmlRet.Replace("</retCancNFe>", "");
                if (stringXmlRet.IndexOf("<retCancNFe").Equals(-1))
                {
                    stringXmlRet = "<retCancNFe" + sufixo + @"><infCanc>" + stringXmlRet;
                }
                stringXmlRet = stringXmlRet + @"<chNFe>" + chaveCancel +
                                  "</chNFe><dhRecbto>" + FormataDataXML(DateTime.Now) +
                                  "</dhRecbto><nProt>" + "</nProt>";
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeInutilizacao)
            {
                // Inutilization: the request's first infInut supplies ano, CNPJ, mod, serie,
                // nNFIni, nNFFin and cUF. Each must exist, or the indexer returns null and the
                // access throws.
                string ano = "";
                string CNPJ = "";
                string mod = "";
                string serie = "";
                string nNFIni = "";
                string nNFFin = "";
                string cUF = "";
                foreach (XmlNode nodePedInut in xmlDoc.GetElementsByTagName("inutNFe"))
                {
                    foreach (XmlElement infNode in ((XmlElement)nodePedInut).GetElementsByTagName("infInut"))
                    {
                        ano = infNode.GetElementsByTagName("ano")[0].InnerText;
                        CNPJ = infNode.GetElementsByTagName("CNPJ")[0].InnerText;
                        mod = infNode.GetElementsByTagName("mod")[0].InnerText;
                        serie = infNode.GetElementsByTagName("serie")[0].InnerText;
                        nNFIni = infNode.GetElementsByTagName("nNFIni")[0].InnerText;
                        nNFFin = infNode.GetElementsByTagName("nNFFin")[0].InnerText;
                        cUF = infNode.GetElementsByTagName("cUF")[0].InnerText;
                        break;
                    }
                }
                xmlDoc = null;
                // The input is placed right after the opening infInut, before the copied request
                // fields, and neither element is closed.
                stringXmlRet = "<retInutNFe" + sufixo + @"><infInut>" + stringXmlRet +
                    "<ano>" + ano + "</ano><CNPJ>" + CNPJ + "</CNPJ><mod>" + mod + "</mod><serie>" + serie + "</serie><nNFIni>" + nNFIni + "</nNFIni><nNFFin>" + nNFFin + "</nNFFin><cUF>" + cUF + "</cUF>" +
                               "<dhRecbto>" + FormataDataXML(DateTime.Now) + "</dhRecbto><nProt>" + "</nProt>";

            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeRecepcao ||
                     operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeRetRecepcao
                     )
            {
                // Authorization and receipt query: the chNFe and tpAmb found are appended after
                // the input inside an opening infProt element, which the caller must close. A name
                // matching none of the extensions leaves both values empty.
                string chaveEnvi = "";
                string tpAmb = "";
                if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_EMISSAO + ".XML") ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_CONSNFE) ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_CONS + ".XML") ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCAN + ".XML") ||
                    nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SVCRS + ".XML"))
                {
                    foreach (XmlNode nodePedEnvi in xmlDoc.GetElementsByTagName("infNFe"))
                    {
                        XmlElement infNode = (XmlElement)nodePedEnvi;
                        // Replace removes every "NFe" in the Id value, so an Id of "NFe" plus 44
                        // digits yields the bare key.
                        chaveEnvi = infNode.Attributes["Id"].Value.Replace("NFe", "");
                        foreach (XmlElement ideNode in infNode.GetElementsByTagName("ide"))
                        {
                            // tpAmb is read by position as the sixteenth child of ide, so it
                            // depends on the exact child order in the request. Fewer than 16
                            // children throws ArgumentOutOfRangeException.
                            tpAmb = ideNode.ChildNodes[15].InnerText;
                            break;
                        }
                    }
                    xmlDoc = null;
                }
                else if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_DPEC + ".XML"))
                {
                    // DPEC requests take the first chNFe and tpAmb found anywhere in the document.
                    chaveEnvi = xmlDoc.GetElementsByTagName("chNFe")[0].InnerText;
                    tpAmb = xmlDoc.GetElementsByTagName("tpAmb")[0].InnerText;
                    xmlDoc = null;
                }

                // Nothing is closed here; RegistraPendenciaEnvioRetorno and the Registra* methods
                // append the status fields and "</infProt>".
                stringXmlRet = stringXmlRet + "<infProt" + sufixo + "><tpAmb>" + tpAmb + @"</tpAmb>";

                stringXmlRet = stringXmlRet + "<chNFe>" + chaveEnvi + @"</chNFe>";
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeRecepcaoEvento)
            {
                // Tratamento do XML de retorno do evento
                stringXmlRet = @"<retEvento" + sufixo + @"><infEvento>" + stringXmlRet;

                // Events: retEvento/infEvento has just been opened in front of the input. When the
                // input has no "</chNFe>", the last infEvento of the request supplies chNFe and
                // tpEvento, and its dhEvento is written as dhRegEvento.
                if (stringXmlRet.IndexOf(@"</chNFe>") == -1)
                {
                    string chave = string.Empty;
                    string tipoEvento = string.Empty;
                    string dhEvento = string.Empty;
                    foreach (XmlNode nodeRet in xmlDoc.GetElementsByTagName("envEvento"))
                    {
                        foreach (XmlNode nodeEvento in ((XmlElement)nodeRet).GetElementsByTagName("evento"))
                        {
                            foreach (XmlNode nodeInfEvento in ((XmlElement)nodeEvento).GetElementsByTagName("infEvento"))
                            {
                                XmlElement node = (XmlElement)nodeInfEvento;
                                chave = node.GetElementsByTagName("chNFe")[0].InnerText;
                                tipoEvento = node.GetElementsByTagName("tpEvento")[0].InnerText;
                                dhEvento = node.GetElementsByTagName("dhEvento")[0].InnerText;
                            }
                        }
                    }

                    stringXmlRet = stringXmlRet + "<chNFe>" + chave + "</chNFe>" +
                        "<tpEvento>" + tipoEvento + "</tpEvento>" +
                        "<dhRegEvento>" + dhEvento + "</dhRegEvento>";
                }
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfceEnvio)
            {
                // NFC-e: the returned dadosQRCODE block holds the key from the Id and, when ide
                // has no hSaiEnt, dhEmi. It also holds the destination CNPJ or else CPF, and vNF
                // and vICMS with dots turned to commas. The input string is ignored.
                string chaveEnvi = string.Empty;
                string cpfDestNfce = string.Empty;
                string cnpjDestNfce = string.Empty;
                string dataEmissao = string.Empty;
                string valorTotal = string.Empty;
                string vlICMSTotal = string.Empty;

                foreach (XmlNode nodePedEnvi in xmlDoc.GetElementsByTagName("infNFe"))
                {
                    XmlElement infNode = (XmlElement)nodePedEnvi;
                    chaveEnvi = infNode.Attributes["Id"].Value.Replace("NFe", "");

                    foreach (XmlNode nodeRet in ((XmlElement)nodePedEnvi).GetElementsByTagName("ide"))
                    {
                        XmlElement ide = (XmlElement)nodeRet;

                        // dataEmissao is filled only when ide has no hSaiEnt element; otherwise it
                        // stays empty.
                        if (ide.GetElementsByTagName("hSaiEnt")[0] == null)
                        {
                            dataEmissao = ide.GetElementsByTagName("dhEmi")[0].InnerText;
                        }
                    }

                    foreach (XmlNode nodeRet in ((XmlElement)nodePedEnvi).GetElementsByTagName("dest"))
                    {
                        XmlElement dest = (XmlElement)nodeRet;

                        if (dest.GetElementsByTagName("CNPJ")[0] != null)
                        {
                            cnpjDestNfce = dest.GetElementsByTagName("CNPJ")[0].InnerText;
                        }
                        else if (dest.GetElementsByTagName("CPF")[0] != null)
                        {
                            cpfDestNfce = dest.GetElementsByTagName("CPF")[0].InnerText;
                        }
                    }

                    foreach (XmlNode nodeRet in ((XmlElement)nodePedEnvi).GetElementsByTagName("total"))
                    {
                        foreach (XmlNode nodeInfEvento in ((XmlElement)nodeRet).GetElementsByTagName("ICMSTot"))
                        {
                            XmlElement node = (XmlElement)nodeInfEvento;

                            // Only the decimal point is changed: "10.50" becomes "10,50".
                            // MontaQrCODE instead keeps the dot through Formata2CasasDecimais.
                            valorTotal = node.GetElementsByTagName("vNF")[0].InnerText.Replace(".", ",");
                            vlICMSTotal = node.GetElementsByTagName("vICMS")[0].InnerText.Replace(".", ",");
                        }
                    }
                }

                stringXmlRet = "<dadosQRCODE>" +
                               "<chNFe>" + chaveEnvi + "</chNFe>" +
                               "<dataEmissao>" + dataEmissao + "</dataEmissao>" +
                               "<CPF>" + cpfDestNfce + "</CPF>" +
                               "<CNPJ>" + cnpjDestNfce + "</CNPJ>" +
                               "<vNF>" + valorTotal + "</vNF>" +
                               "<vICMS>" + vlICMSTotal + "</vICMS>" +
                               "</dadosQRCODE>";
            }

            xmlDoc = null;
            return stringXmlRet;
        }

        /// <summary>
        /// Builds and writes a rejection reply with cStat 225 for a request that failed schema
        /// validation. Authorization, cancellation and inutilization each get their own shape; for
        /// any other operation an empty reply is written. The validation text is cut down first,
        /// then wrapped with a fixed prefix and capped in length.
        /// </summary>
        public void RegistraFalhaSchema(string arquivoXml, OperacoesWebNFeEnum operacoesWebNFeEnum, string finalArqEnvio,
                                    string finalArqRetorno, string falha)
        {
            string sFalhaOrigem = falha;
            // When both markers are present, only the text from "Erro:" up to just before "Final
            // da validação" is kept. If the second marker comes before the first, the negative
            // length makes Substring throw.
            if (falha.IndexOf("Erro:") != -1 && falha.IndexOf("Final da validação") != -1)
            {
                sFalhaOrigem = falha.Substring(falha.IndexOf("Erro:"), falha.IndexOf("Final da validação") - falha.IndexOf("Erro:"));
            }

            sFalhaOrigem =  "Rejeição: Falha no schema XML da NFe: " + sFalhaOrigem;
            // A text of 256 characters or more is cut to its first 254; texts of up to 255 pass
            // unchanged.
            if (sFalhaOrigem.Length > 255)
            {
                // Campo xMotivo aceita no maximo 255 caracteres
                sFalhaOrigem = sFalhaOrigem.Substring(0, 254);
            }

            //MONTANDO RETORNO
            StringBuilder retorno = new StringBuilder();

            if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeRecepcao)
            {
                // retorno is still empty at this point, so the helper returns just the opening
                // infProt with tpAmb and chNFe from the request.
                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, retorno.ToString(), operacoesWebNFeEnum));
                retorno.AppendFormat("<verAplic>MONITOR_NFE</verAplic>");
                retorno.AppendFormat("<dhRecbto>{0}</dhRecbto><cStat>225</cStat>", this.FormataDataXML(DateTime.Now));
                // The reason is inserted as is and the infProt element is closed here.
                retorno.AppendFormat("<xMotivo>{0}</xMotivo></infProt>", sFalhaOrigem);
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeCancelamento)
            {
                StringBuilder cancNFe = new StringBuilder();
                cancNFe.Append(@"<retCancNFe>");
                cancNFe.Append(@"<infCanc>");
                cancNFe.Append(@"<verAplic>MONITOR_NFE</verAplic>");
                cancNFe.Append(@"<cStat>225</cStat>");
                cancNFe.AppendFormat(@"<xMotivo>{0}</xMotivo>",  sFalhaOrigem);
                // The state code comes from the configured Estado via ConvertUF, not from the
                // request.
                cancNFe.AppendFormat("<cUF>{0}</cUF>", ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado));
                // Because the fragment already starts with "<retCancNFe", the helper does not add
                // a second opening. It appends chNFe, dhRecbto and an empty nProt after cUF.
                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, cancNFe.ToString(), OperacoesWebNFeEnum.NfeCancelamento));

                // The helper never leaves "</retCancNFe>" in place, so this always appends the
                // closing pair.
                if (retorno.ToString().IndexOf("</retCancNFe>") == -1)
                {
                    retorno.Append(@"</infCanc></retCancNFe>");
                }
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeInutilizacao)
            {
                StringBuilder inutNFe = new StringBuilder();
                inutNFe.Append(@"<verAplic>MONITOR_NFE</verAplic>");
                inutNFe.Append(@"<cStat>225</cStat>");
                inutNFe.AppendFormat(@"<xMotivo>{0}</xMotivo>", sFalhaOrigem);


                // The status fields end up first inside infInut, followed by the request fields
                // copied by the helper.
                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, inutNFe.ToString(), OperacoesWebNFeEnum.NfeInutilizacao));
                if (retorno.ToString().IndexOf("</retInutNFe>") == -1)
                {
                    retorno.Append(@"</infInut></retInutNFe>");
                }
            }

            // XmlRetorno reads arquivoXml again only in the DPEC case; the request must still
            // exist for the helper calls above.
            this.XmlRetorno(finalArqEnvio, finalArqRetorno, retorno.ToString(), arquivoXml);
        }


        /// <summary>
        /// Same shapes as RegistraFalhaSchema with cStat 225 and a fixed expired-certificate
        /// reason. Operations other than the three listed again produce an empty reply.
        /// </summary>
        public void RegistraCertificadoVencido(string arquivoXml, OperacoesWebNFeEnum operacoesWebNFeEnum, string finalArqEnvio,
                                            string finalArqRetorno)
        {
            //MONTANDO RETORNO
            StringBuilder retorno = new StringBuilder();

            if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeRecepcao)
            {
                // The helper gets an empty string, so the result is the open infProt header that
                // the lines below complete and close.
                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, retorno.ToString(), operacoesWebNFeEnum));
                retorno.AppendFormat("<verAplic>MONITOR_NFE</verAplic>");
                retorno.AppendFormat("<dhRecbto>{0}</dhRecbto><cStat>225</cStat>", this.FormataDataXML(DateTime.Now));
                retorno.Append("<xMotivo>Rejeição: Certificado digital vencido</xMotivo></infProt>");
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeCancelamento)
            {
                StringBuilder cancNFe = new StringBuilder();
                cancNFe.Append(@"<retCancNFe>");
                cancNFe.Append(@"<infCanc>");
                cancNFe.Append(@"<verAplic>MONITOR_NFE</verAplic>");
                cancNFe.Append(@"<cStat>225</cStat>");
                cancNFe.Append(@"<xMotivo>Rejeição: Certificado digital vencido</xMotivo>");
                cancNFe.AppendFormat("<cUF>{0}</cUF>", ConvertUF.returnCodigoUF(ConfiguracaoEmpresa.Estado));
                // As in RegistraFalhaSchema, the fragment already opens retCancNFe, so only the
                // request's key and stamps are appended.
                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, cancNFe.ToString(), OperacoesWebNFeEnum.NfeCancelamento));

                if (retorno.ToString().IndexOf("</retCancNFe>") == -1)
                {
                    retorno.Append(@"</infCanc></retCancNFe>");
                }
            }
            else if (operacoesWebNFeEnum == OperacoesWebNFeEnum.NfeInutilizacao)
            {
                StringBuilder inutNFe = new StringBuilder();
                inutNFe.Append(@"<verAplic>MONITOR_NFE</verAplic>");
                inutNFe.Append(@"<cStat>225</cStat>");
                inutNFe.Append(@"<xMotivo>Rejeição: Certificado digital vencido</xMotivo>");


                retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, inutNFe.ToString(), OperacoesWebNFeEnum.NfeInutilizacao));
                if (retorno.ToString().IndexOf("</retInutNFe>") == -1)
                {
                    retorno.Append(@"</infInut></retInutNFe>");
                }
            }

            //MONTANDO RETORNO
            this.XmlRetorno(finalArqEnvio, finalArqRetorno, retorno.ToString(), arquivoXml);
        }

        /// <summary>
        /// Builds a reply for a request that could not be completed. The open header comes from
        /// LeArquivoEnvioGeraRetorno with sufixo, followed by verAplic "MONITOR_NFE", a current
        /// dhRecbto, the given cStat and xMotivo, and the closing tags for the operation with the
        /// same sufixo. For example, NfeRecepcao with "SINC" yields
        /// "&lt;infProtSINC&gt;…&lt;/infProtSINC&gt;". Operations without a closing case, such as
        /// NfceEnvio, get no closing tags.
        /// </summary>
        public void RegistraPendenciaEnvioRetorno(string arquivoXml, string finalArqEnvio, string finalArqRetorno,
                                            string status, string motivo, OperacoesWebNFeEnum operacao, string sufixo = "")
        {
            //MONTANDO RETORNO
            StringBuilder retorno = new StringBuilder();
            // Passing the still-empty builder text makes the helper produce only the header. For
            // events this means chNFe, tpEvento and dhRegEvento are always taken from the request.
            retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, retorno.ToString(), operacao, sufixo));

            retorno.Append(@"<verAplic>MONITOR_NFE</verAplic>");
            retorno.AppendFormat(@"<dhRecbto>{0}</dhRecbto><cStat>{1}</cStat>", this.FormataDataXML(DateTime.Now), status);
            retorno.AppendFormat(@"<xMotivo>{0}</xMotivo>", motivo);
            // Authorization and receipt query share the infProt closing; the sufixo must match the
            // one given to the helper above.
            if (operacao == OperacoesWebNFeEnum.NfeRecepcao ||
                operacao == OperacoesWebNFeEnum.NfeRetRecepcao)
                retorno.AppendFormat(@"</infProt{0}>", sufixo);
            else if (operacao == OperacoesWebNFeEnum.NfeCancelamento)
                retorno.AppendFormat(@"</infCanc></retCancNFe{0}>", sufixo);
            else if (operacao == OperacoesWebNFeEnum.NfeInutilizacao)
                retorno.AppendFormat(@"</infInut></retInutNFe{0}>", sufixo);
            else if (operacao == OperacoesWebNFeEnum.NfeRecepcaoEvento)
                retorno.AppendFormat(@"</infEvento></retEvento{0}>", sufixo);

            //MONTANDO RETORNO
            this.XmlRetorno(finalArqEnvio, finalArqRetorno, retorno.ToString(), arquivoXml);
        }

        /// <summary>
        /// Variant of RegistraPendenciaEnvioRetorno without sufixo and without an event closing.
        /// Loading the request first means a malformed or missing file throws before any reply is
        /// written.
        /// </summary>
        public void RegistraPendenciaEnvioRetornoCanc(string arquivoXml, string finalArqEnvio, string finalArqRetorno,string status, string motivo, OperacoesWebNFeEnum operacao)
        {
            //MONTANDO RETORNO
            StringBuilder retorno = new StringBuilder();
            string conteudoArq = string.Empty;

            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.Load(arquivoXml);
            conteudoArq = xmlDocUnico.InnerXml;
            xmlDocUnico.LoadXml(conteudoArq);
            
            // Same header construction as the general variant, but with no suffix on the tag
            // names.
            retorno.Append(this.LeArquivoEnvioGeraRetorno(arquivoXml, retorno.ToString(), operacao));

            retorno.Append(@"<verAplic>MONITOR_NFE</verAplic>");
            retorno.AppendFormat(@"<dhRecbto>{0}</dhRecbto><cStat>{1}</cStat>", this.FormataDataXML(DateTime.Now), status);
            retorno.AppendFormat(@"<xMotivo>{0}</xMotivo>", motivo);
            if (operacao == OperacoesWebNFeEnum.NfeRecepcao)
                retorno.Append(@"</infProt>");
            else if (operacao == OperacoesWebNFeEnum.NfeCancelamento)
                retorno.Append(@"</infCanc></retCancNFe>");
            else if (operacao == OperacoesWebNFeEnum.NfeInutilizacao)
                retorno.Append(@"</infInut></retInutNFe>");

            //MONTANDO RETORNO
            this.XmlRetorno(finalArqEnvio, finalArqRetorno, retorno.ToString(), arquivoXml);
        }

        /// <summary>
        /// Treats the argument as a file path and reads it through XmlToString.
        /// </summary>
        internal XmlNode StringToXmlNode(string xmlNfeDadosMsg)
        {
            return StringToXmlNode(xmlNfeDadosMsg, true);
        }

        /// <summary>
        /// Returns the root element of the XML, taken from a file when arq is true or from the
        /// string itself otherwise, as a node owned by a new XmlDocument. Callers append it to
        /// other documents with ImportNode or similar.
        /// </summary>
        internal XmlNode StringToXmlNode(string xmlNfeDadosMsg, bool arq)
        {
            XmlTextReader dados;

            if (arq)
                dados = new XmlTextReader(new StringReader(XmlToString(xmlNfeDadosMsg)));
            else
                dados = new XmlTextReader(new StringReader(xmlNfeDadosMsg));

            XmlDocument XMLTMP = new XmlDocument();
            //Vai ao elemento raiz: sem a declaração XML, o ReadNode no início consumiria a raiz e o laço não terminaria
            dados.MoveToContent();
            // After MoveToContent the reader sits on the root element. This loop skips any nodes
            // with an empty name so that ReadNode below returns the element itself.
            while (dados.Name.Trim().Equals(""))
                XMLTMP.ReadNode(dados);
            return XMLTMP.ReadNode(dados);
        }

        /// <summary>
        /// Reads versao, nRec and tpAmb from the retEnviNFe elements of the reply file, with the
        /// last one winning. It then writes a consReciNFe query into PastaEnviadoProcessamento and
        /// returns its path. The name is the reply's base name without EXT_RETEMISSAO plus ".XML",
        /// with EXT_CONSRECIBO plus ".XML" appended.
        /// </summary>
        internal string MontaRetRecepcao(string xmlNfeDadosRetorno)
        {
            XmlDocument xmlDocRetorno = new XmlDocument();
            string versao = "";
            string tpAmb = "";
            string recibo = "";

            try
            {
                xmlDocRetorno.Load(xmlNfeDadosRetorno);
                foreach (XmlElement nodeInfRec in xmlDocRetorno.GetElementsByTagName("retEnviNFe"))
                {
                    // A retEnviNFe without a versao attribute throws NullReferenceException, which
                    // is logged and rethrown.
                    versao = nodeInfRec.Attributes["versao"].Value;
                    recibo = nodeInfRec.GetElementsByTagName("nRec")[0].InnerText;
                    tpAmb = nodeInfRec.GetElementsByTagName("tpAmb")[0].InnerText;
                }
                xmlDocRetorno = null;
            }
            catch (Exception eMontaRetRecepcao)
            {
                LogApp.WriteMsg("Erro ao executar a função MontaRetRecepcao(): " + xmlNfeDadosRetorno + eMontaRetRecepcao.Message);
                // Unlike MontaRetDPEC, errors here stop the method, so no query file is written
                // for an unreadable reply.
                throw eMontaRetRecepcao;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            // Values are trimmed; with no retEnviNFe in the file all three are empty and the query
            // is written with empty fields.
            sb.AppendFormat("<consReciNFe versao=\"{0}\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", versao.Trim());
            sb.AppendFormat("<tpAmb>{0}</tpAmb>", tpAmb.Trim());
            sb.AppendFormat("<nRec>{0}</nRec>", recibo.Trim());
            sb.Append("</consReciNFe>");

            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                         OperacoesArquivo.ExtraiNomeArq(xmlNfeDadosRetorno, ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML") +
                         ConfiguracaoEmpresa.EXT_CONSRECIBO + ".XML";

            OperacoesArquivo.CriaArquivo(arq, sb.ToString().Trim());

            xmlDocRetorno = null;
            return arq;
        }

        /// <summary>
        /// Builds a consDPEC query from the first retDPEC of the reply file and returns the path
        /// written in PastaEnviadoProcessamento. The verAplic text is used both as the versao
        /// attribute and as the verAplic element. Errors are only logged, so a query with empty
        /// fields is still written.
        /// </summary>
        internal string MontaRetDPEC(string xmlNfeDadosRetorno)
        {
            XmlDocument xmlDocRetorno = new XmlDocument();
            string versao = "";
            string tpAmb = "";
            string chaveNfe = "";
            try
            {
                xmlDocRetorno.Load(xmlNfeDadosRetorno);
                LogApp.WriteMsg("MontaRetDPEC - Arquivo recebido da Sefaz:" + xmlNfeDadosRetorno);
                foreach (XmlElement nodeInfRec in xmlDocRetorno.GetElementsByTagName("retDPEC"))
                {
                    tpAmb = nodeInfRec.GetElementsByTagName("tpAmb")[0].InnerText;
                    versao = nodeInfRec.GetElementsByTagName("verAplic")[0].InnerText;
                    // A chNFe found anywhere under retDPEC is taken first; otherwise the first
                    // envDPEC's chNFe is read.
                    if (nodeInfRec.GetElementsByTagName("chNFe")[0] != null)
                        chaveNfe = nodeInfRec.GetElementsByTagName("chNFe")[0].InnerText;
                    else
                        foreach (XmlElement nodeEnvDpec in nodeInfRec.GetElementsByTagName("envDPEC"))
                        {
                            chaveNfe = nodeEnvDpec.GetElementsByTagName("chNFe")[0].InnerText;
                            break;
                        }
                    break;
                }
            }
            catch (Exception eMontaRetDPEC)
            {
                // Not rethrown: execution continues with whatever values were read before the
                // error.
                LogApp.WriteMsg("Erro ao executar a função MontaRetDPEC(): " + xmlNfeDadosRetorno + eMontaRetDPEC.Message);                
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<consDPEC versao=\"{0}\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", versao.Trim());
            sb.AppendFormat("<tpAmb>{0}</tpAmb>", tpAmb.Trim());
            sb.AppendFormat("<verAplic>{0}</verAplic>", versao.Trim());
            sb.AppendFormat("<chNFe>{0}</chNFe>", chaveNfe.Trim());
            sb.Append("</consDPEC>");

            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" +
                         OperacoesArquivo.ExtraiNomeArq(xmlNfeDadosRetorno, ConfiguracaoEmpresa.EXT_RETDPEC + ".XML") +
                         ConfiguracaoEmpresa.EXT_CONSRECIBODPEC + ".XML";

            OperacoesArquivo.CriaArquivo(arq, sb.ToString().Trim());

            xmlDocRetorno = null;
            return arq;
        }

        /// <summary>
        /// Reads the NFC-e request file and returns a QRCode object. It takes the key from the
        /// infNFe Id minus "NFe", dhEmi, the destination identifier, vNF, vICMS and the signature's
        /// DigestValue. dhEmi and the digest are hex-encoded, the amounts formatted with two
        /// decimals, and a SHA-1 hash computed over the parameters followed directly by the CSC.
        /// The URL is the state's base address, the parameters and "&amp;cHashQRCode=" with that
        /// hash.
        /// </summary>
        internal QRCode MontaQrCODE(string xmlDadosEnvio)
        {
            //Buscando dados do arquivo para montar url de consulta do QRCode
            string chNFe = string.Empty;
            string cpfDest = string.Empty;
            string cnpjDest = string.Empty;
            string dhEmi = string.Empty;
            string vNF = string.Empty;
            string vICMS = string.Empty;
            string digVal = string.Empty;

            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.Load(xmlDadosEnvio);

            // Each value is overwritten on every match, so with several infNFe, ide, dest, ICMSTot
            // or Reference elements the last one wins.
            foreach (XmlNode nodePedidos in xmlDocUnico.GetElementsByTagName("infNFe"))
            {
                XmlElement infNode = (XmlElement)nodePedidos;
                chNFe = infNode.Attributes["Id"].Value.Replace("NFe", "");

                //Parte 02
                foreach (XmlNode ideNode in infNode.GetElementsByTagName("ide"))
                {
                    XmlElement ide = (XmlElement)ideNode;

                    if (ide.GetElementsByTagName("dhEmi")[0] != null)
                    {
                        dhEmi = ide.GetElementsByTagName("dhEmi")[0].InnerText;
                    }
                }

                //Parte 03
                foreach (XmlNode nodeRet in infNode.GetElementsByTagName("dest"))
                {
                    XmlElement dest = (XmlElement)nodeRet;

                    if (dest.GetElementsByTagName("CNPJ")[0] != null)
                    {
                        // CNPJ is checked first; the CPF and then idEstrangeiro values are stored
                        // in cpfDest, so a foreign identifier is sent as cDest when present.
                        cnpjDest = dest.GetElementsByTagName("CNPJ")[0].InnerText;
                    }
                    else if (dest.GetElementsByTagName("CPF")[0] != null)
                    {
                        cpfDest = dest.GetElementsByTagName("CPF")[0].InnerText;
                    }
                    else if (dest.GetElementsByTagName("idEstrangeiro")[0] != null)
                    {
                        cpfDest = dest.GetElementsByTagName("idEstrangeiro")[0].InnerText;
                    }
                }

                //Parte 15.l) 
                foreach (XmlNode nodeRet in infNode.GetElementsByTagName("total"))
                {
                    foreach (XmlNode nodeInfEvento in ((XmlElement)nodeRet).GetElementsByTagName("ICMSTot"))
                    {
                        XmlElement node = (XmlElement)nodeInfEvento;

                        vNF = node.GetElementsByTagName("vNF")[0].InnerText;
                        vICMS = node.GetElementsByTagName("vICMS")[0].InnerText;
                    }
                }
            }

            //Parte 05 h)
            foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("Signature"))
            {
                foreach (XmlNode nodeInfEvento in ((XmlElement)node).GetElementsByTagName("SignedInfo"))
                {                    
                    foreach (XmlNode nodeRet in ((XmlElement)nodeInfEvento).GetElementsByTagName("Reference"))
                    {
                        XmlElement evento = (XmlElement)nodeRet;
                        // A Reference without DigestValue makes the indexer return null and throws
                        // NullReferenceException.
                        digVal = evento.GetElementsByTagName("DigestValue")[0].InnerText;
                    }
                }
            }

            //Montando QRCode com a URL
            QRCode qrCode;

            qrCode = new QRCode();
            qrCode.chNFe = chNFe;
            // The QR version sent is the fixed text "100".
            qrCode.nVersao = "100";
            // tpAmb is "1" only when Ambiente upper-cased equals "PRODUÇÃO"; any other value
            // yields "2".
            qrCode.tpAmb = ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2";

            // CPF (or foreign id) wins over CNPJ when both were filled.
            if (!string.IsNullOrEmpty(cpfDest))
            {
                qrCode.cDest = cpfDest;
            }
            else if (!string.IsNullOrEmpty(cnpjDest))
            {
                qrCode.cDest = cnpjDest;
            }

            // dhEmi and DigestValue are sent as the hex codes of their characters, for example
            // "-03:00" becomes "2d30333a3030".
            qrCode.dataEmissao = ConverterHexadecimal(dhEmi);
            // Formata2CasasDecimais reads the text with a dot as decimal separator and needs a
            // non-empty value, or it throws FormatException.
            qrCode.vNF = Formata2CasasDecimais(vNF);
            qrCode.vICMS = Formata2CasasDecimais(vICMS);
            qrCode.digestValue = ConverterHexadecimal(digVal);
            qrCode.csc = ConfiguracaoEmpresa.CSC;
            qrCode.cIdToken = ConfiguracaoEmpresa.IDTokem;

            string parametrosUrl = string.Empty;
            string hash = string.Empty;

            // Without a destination, the cDest parameter is left out of both the URL parameters
            // and the hashed text.
            if (!string.IsNullOrEmpty(qrCode.cDest) && qrCode.cDest.Trim() != "")
            {
                parametrosUrl = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&cDest={3}&dhEmi={4}&vNF={5}&vICMS={6}&digVal={7}&cIdToken={8}",
                                                                 qrCode.chNFe, qrCode.nVersao, qrCode.tpAmb, qrCode.cDest, qrCode.dataEmissao,
                                                                 qrCode.vNF, qrCode.vICMS, qrCode.digestValue, qrCode.cIdToken);

                // The hashed text equals the URL parameters with the CSC appended directly after
                // cIdToken, with no separator. The CSC itself never appears in the URL.
                hash = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&cDest={3}&dhEmi={4}&vNF={5}&vICMS={6}&digVal={7}&cIdToken={8}{9}",
                                               qrCode.chNFe, qrCode.nVersao, qrCode.tpAmb, qrCode.cDest, qrCode.dataEmissao,
                                               qrCode.vNF, qrCode.vICMS, qrCode.digestValue, qrCode.cIdToken, qrCode.csc);
            }
            else
            {
                parametrosUrl = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&dhEmi={3}&vNF={4}&vICMS={5}&digVal={6}&cIdToken={7}",
                                                                 qrCode.chNFe, qrCode.nVersao, qrCode.tpAmb, qrCode.dataEmissao,
                                                                 qrCode.vNF, qrCode.vICMS, qrCode.digestValue, qrCode.cIdToken);

                hash = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&dhEmi={3}&vNF={4}&vICMS={5}&digVal={6}&cIdToken={7}{8}",
                                               qrCode.chNFe, qrCode.nVersao, qrCode.tpAmb, qrCode.dataEmissao,
                                               qrCode.vNF, qrCode.vICMS, qrCode.digestValue, qrCode.cIdToken, qrCode.csc);
            }

            // GerarHashSHA1 returns 40 uppercase hex characters computed from the ASCII bytes of
            // the text; any non-ASCII character is hashed as "?".
            qrCode.cHashQRCode = GerarHashSHA1(hash, Encoding.ASCII);
            string urlSEFAZ = MontaUrlConsultaQRCode();

            // The base address is joined directly to the parameters, so it must end where the
            // query string starts. An unlisted state gives an empty base and a URL made of
            // parameters only.
            string UrlQRCode = string.Format("{0}{1}&cHashQRCode={2}", urlSEFAZ, parametrosUrl, qrCode.cHashQRCode);
            qrCode.url = UrlQRCode;

            return qrCode;
        }

        /// <summary>
        /// Método auxiliar para montar QRCode que é utilizado apenas para o retorno após a consulta da nota
        /// </summary>
        /// <param name="xmlDadosEnvio">arquivo xml de envio de origem, para efetuar a busca das informações para gerar a hash</param>
        /// <returns>retorna uma string completa com a url para leitura do qrcode</returns>
        internal string MontaQrCODECompleto(string xmlDadosEnvio)
        {
            //Buscando dados do arquivo para montar url de consulta do QRCode
            string chNFe = string.Empty;
            string cpfDest = string.Empty;
            string cnpjDest = string.Empty;
            string dhEmi = string.Empty;
            string vNF = string.Empty;
            string vICMS = string.Empty;
            string digVal = string.Empty;

            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.Load(xmlDadosEnvio);

            foreach (XmlNode nodePedidos in xmlDocUnico.GetElementsByTagName("infNFe"))
            {
                XmlElement infNode = (XmlElement)nodePedidos;
                chNFe = infNode.Attributes["Id"].Value.Replace("NFe", "");

                //Parte 02
                foreach (XmlNode ideNode in infNode.GetElementsByTagName("ide"))
                {
                    XmlElement ide = (XmlElement)ideNode;

                    if (ide.GetElementsByTagName("dhEmi")[0] != null)
                    {
                        dhEmi = ide.GetElementsByTagName("dhEmi")[0].InnerText;
                    }
                }

                //Parte 03
                foreach (XmlNode nodeRet in infNode.GetElementsByTagName("dest"))
                {
                    XmlElement dest = (XmlElement)nodeRet;

                    // Same extraction as MontaQrCODE except that idEstrangeiro is not read, so a
                    // foreign buyer yields no cDest here. Only the URL string is returned.
                    if (dest.GetElementsByTagName("CNPJ")[0] != null)
                    {
                        cnpjDest = dest.GetElementsByTagName("CNPJ")[0].InnerText;
                    }
                    else if (dest.GetElementsByTagName("CPF")[0] != null)
                    {
                        cpfDest = dest.GetElementsByTagName("CPF")[0].InnerText;
                    }
                }

                //Parte 15.l) 
                foreach (XmlNode nodeRet in infNode.GetElementsByTagName("total"))
                {
                    foreach (XmlNode nodeInfEvento in ((XmlElement)nodeRet).GetElementsByTagName("ICMSTot"))
                    {
                        XmlElement node = (XmlElement)nodeInfEvento;

                        vNF = node.GetElementsByTagName("vNF")[0].InnerText;
                        vICMS = node.GetElementsByTagName("vICMS")[0].InnerText;
                    }
                }
            }

            //Parte 05 h)
            foreach (XmlNode node in xmlDocUnico.GetElementsByTagName("Signature"))
            {
                foreach (XmlNode nodeInfEvento in ((XmlElement)node).GetElementsByTagName("SignedInfo"))
                {
                    foreach (XmlNode nodeRet in ((XmlElement)nodeInfEvento).GetElementsByTagName("Reference"))
                    {
                        XmlElement evento = (XmlElement)nodeRet;
                        digVal = evento.GetElementsByTagName("DigestValue")[0].InnerText;
                    }
                }
            }

            //Montando QRCode com a URL

            string nVersao = "100";
            // Same tpAmb rule as MontaQrCODE: "1" only for "PRODUÇÃO" after upper-casing.
            string tpAmb = ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2";
            string cDest = string.Empty;

            if (!string.IsNullOrEmpty(cpfDest))
            {
                cDest = cpfDest;
            }
            else if (!string.IsNullOrEmpty(cnpjDest))
            {
                cDest = cnpjDest;
            }

            string dataEmissao = ConverterHexadecimal(dhEmi);
            string vNFOut = Formata2CasasDecimais(vNF);
            string vICMSOut = Formata2CasasDecimais(vICMS);
            string digestValue = ConverterHexadecimal(digVal);
            string csc = ConfiguracaoEmpresa.CSC;
            string cIdToken = ConfiguracaoEmpresa.IDTokem;

            string parametrosUrl = string.Empty;
            string hash = string.Empty;

            // The parameter order and the CSC appended to the hashed text match MontaQrCODE, so
            // both produce the same URL for a request with a CPF or CNPJ.
            if (!string.IsNullOrEmpty(cDest))
            {
                parametrosUrl = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&cDest={3}&dhEmi={4}&vNF={5}&vICMS={6}&digVal={7}&cIdToken={8}",
                                                                 chNFe, nVersao, tpAmb, cDest, dataEmissao,vNFOut, vICMSOut, digestValue, cIdToken);

                hash = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&cDest={3}&dhEmi={4}&vNF={5}&vICMS={6}&digVal={7}&cIdToken={8}{9}",
                                               chNFe, nVersao, tpAmb, cDest, dataEmissao, vNFOut, vICMSOut, digestValue, cIdToken, csc);
            }
            else
            {
                parametrosUrl = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&dhEmi={3}&vNF={4}&vICMS={5}&digVal={6}&cIdToken={7}",
                                                                 chNFe, nVersao, tpAmb, dataEmissao, vNFOut, vICMSOut, digestValue, cIdToken);

                hash = string.Format("chNFe={0}&nVersao={1}&tpAmb={2}&dhEmi={3}&vNF={4}&vICMS={5}&digVal={6}&cIdToken={7}{8}",
                                               chNFe, nVersao, tpAmb, dataEmissao, vNFOut, vICMSOut, digestValue, cIdToken, csc);
            }

            string cHashQRCode = GerarHashSHA1(hash, System.Text.Encoding.ASCII);
            string urlSEFAZ = MontaUrlConsultaQRCode();
            string urlQRCodeReturn = string.Format("{0}{1}&cHashQRCode={2}", urlSEFAZ, parametrosUrl, cHashQRCode);

            return urlQRCodeReturn;
        }

        /// <summary>
        /// Replaces each UTF-16 character with its code in lowercase hex without padding and joins
        /// the results. For example ":" becomes "3a". Codes below 16 give a single digit, and a
        /// character like "Ç" gives "c7", so the output cannot always be split back into
        /// characters. A null text throws.
        /// </summary>
        public string ConverterHexadecimal(string text)
        {
            StringBuilder stringBuilder = new StringBuilder();

            char[] characteres = text.ToCharArray();
            foreach (char item in characteres)
            {
                int intValue = Convert.ToInt32(item);
                string intHex = string.Format("{0:x}", intValue);
                stringBuilder.Append(intHex);
            }

            return stringBuilder.ToString().ToLower();
        }

        /// <summary>
        /// Hashes the bytes of text in the given encoding with SHA-1. BitConverter produces pairs
        /// like "AB-CD"; removing the dashes leaves 40 uppercase hex characters. Errors are
        /// rethrown as a plain Exception carrying only the message.
        /// </summary>
        public static string GerarHashSHA1(string text, System.Text.Encoding enc)
        {
            try
            {
                var _encoding = enc.GetBytes(text);

                var _sha1 = new SHA1CryptoServiceProvider();

                return BitConverter.ToString(_sha1.ComputeHash(_encoding)).Replace("-", "");
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Parses with en-US rules and prints with two decimals, replacing any comma with a dot.
        /// "10.5" gives "10.50" under any current culture. A comma in the input is read as a
        /// thousands separator, so "10,5" gives "105.00". An empty or non-numeric text throws
        /// FormatException.
        /// </summary>
        public static string Formata2CasasDecimais(string coluna)
        {
            decimal replace = Convert.ToDecimal(coluna, new CultureInfo("en-US"));
            return string.Format("{0:0.00}", replace).Replace(",", ".");
        }

        /// <summary>
        /// Handles a receipt query reply for an authorization batch. Without protNFe it writes an
        /// infProt holding the request's key, a current dhRecbto and the whole reply body. With
        /// protNFe it writes each protocol's infProt to arqRet, building distribution files for
        /// status "100". NFC-e requests get a rebuilt infProt, with QR data added when authorized.
        /// The return file is handed over once per retConsReciNFe.
        /// </summary>
        internal void LeReciboConsulta(string xmlRet, string xmlDadosEnvio, string xmlDadosRetorno)
        {
            string arqRet = ConfiguracaoEmpresa.PastaRetorno + "\\" + OperacoesArquivo.ExtraiNomeArq(xmlDadosRetorno, "");
            MemoryStream ms = StringXmlToStream(xmlRet);
            XmlDocument xmlDocRet = new XmlDocument();
            xmlDocRet.XmlResolver = null;
            this.DadosStat = string.Empty;
            this.DadosRec = string.Empty;
            this.DadosMed = 0;
            try
            {
                xmlDocRet.Load(ms);
                // Only retConsReciNFe replies are handled; with none, nothing is written and only
                // the Dados* properties are cleared.
                foreach (XmlElement nodeRet in xmlDocRet.GetElementsByTagName("retConsReciNFe"))
                {
                    this.DadosStat = nodeRet.GetElementsByTagName("cStat")[0].InnerText;
                    // nRec must be present in the reply or the indexer returns null and the access
                    // throws.
                    string _rec = nodeRet.GetElementsByTagName("nRec")[0].InnerText;

                    XmlNodeList protNFeNode = nodeRet.GetElementsByTagName("protNFe");
                    if (protNFeNode.Count == 0)
                    {                        
                        XmlDocument xmlEnvio = new XmlDocument();
                        xmlEnvio.Load(xmlDadosEnvio);
                        XmlNodeList netNFe = xmlEnvio.GetElementsByTagName("NFe");
                        string _id = "";
                        foreach (XmlNode nodeEnvi in netNFe)
                        {
                            foreach (XmlElement infEnvi in ((XmlElement)nodeEnvi).GetElementsByTagName("infNFe"))
                            {
                                _id = infEnvi.GetAttribute("Id");
                                break;
                            }
                        }
                        string cInfProt = nodeRet.InnerXml;

                        // The Id minus "NFe" gives the key, and the whole reply body is wrapped
                        // inside the new infProt.
                        cInfProt = string.Format(@"<infProt><chNFe>{0}</chNFe><dhRecbto>{1}</dhRecbto>", _id.Replace("NFe", ""), this.FormataDataXML(DateTime.Now)) +
                                 cInfProt + @"</infProt>";
                        cInfProt = this.AjustaFusoString(cInfProt, false);
                        OperacoesArquivo.CriaArquivo(arqRet, cInfProt);
                    }
                    else
                    {
                        foreach (XmlElement nodeProt in protNFeNode)
                        {
                            // DadosStat is overwritten per protocol. A "100" for a request whose
                            // path does not contain EXT_NFCE_ENV (checked case-sensitively) builds
                            // the distribution file with the whole protNFe.
                            this.DadosStat = nodeProt.GetElementsByTagName("cStat")[0].InnerText;
                            string chaveProt = nodeProt.GetElementsByTagName("chNFe")[0].InnerText;
                            string _dhRecbto = nodeProt.GetElementsByTagName("dhRecbto")[0].InnerText;

                            //Chamar Rotina para gravar o XML de Distribuição
                            if (this.DadosStat == "100" && !xmlDadosEnvio.Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV))
                                GeraXmlDistNFe(xmlDadosEnvio, nodeProt.OuterXml, chaveProt);
                            
                            // Item(0) is null when protNFe has no infProt, and the OuterXml access
                            // below then throws.
                            XmlNode nodeProtItem = nodeProt.GetElementsByTagName("infProt").Item(0);
                            string cInfProt = nodeProtItem.OuterXml;

                            // This time-zone pass is what non-NFC-e files keep; the NFC-e branch
                            // rebuilds the text and applies the pass again.
                            cInfProt = this.AjustaFusoString(cInfProt, false);

                            if (xmlDadosEnvio.Contains(ConfiguracaoEmpresa.EXT_NFCE_ENV))
                            {
                                string tpAmb = string.Empty;
                                string verAplic = string.Empty;
                                string cStat = string.Empty;
                                string xMotivo = string.Empty;
                                string chNFe = string.Empty;
                                string dhRecbto = string.Empty;
                                string digVal = string.Empty;
                                string nProt = string.Empty;

                                if (this.DadosStat == "100")
                                {
                                    // For status "100" the eight values are read by position, so
                                    // infProt must have exactly this child order. Other statuses
                                    // read them by name, leaving missing ones empty.
                                    tpAmb = nodeProtItem.ChildNodes[0].InnerText;
                                    verAplic = nodeProtItem.ChildNodes[1].InnerText;
                                    chNFe = nodeProtItem.ChildNodes[2].InnerText;
                                    dhRecbto = nodeProtItem.ChildNodes[3].InnerText;
                                    nProt = nodeProtItem.ChildNodes[4].InnerText;
                                    digVal = nodeProtItem.ChildNodes[5].InnerText;
                                    cStat = nodeProtItem.ChildNodes[6].InnerText;
                                    xMotivo = nodeProtItem.ChildNodes[7].InnerText;
                                }
                                else
                                {
                                    if (nodeProtItem["tpAmb"] != null) tpAmb = nodeProtItem["tpAmb"].InnerText;
                                    if (nodeProtItem["verAplic"] != null) verAplic = nodeProtItem["verAplic"].InnerText;
                                    if (nodeProtItem["chNFe"] != null) chNFe = nodeProtItem["chNFe"].InnerText;
                                    if (nodeProtItem["dhRecbto"] != null) dhRecbto = nodeProtItem["dhRecbto"].InnerText;
                                    if (nodeProtItem["nProt"] != null) nProt = nodeProtItem["nProt"].InnerText;
                                    if (nodeProtItem["digVal"] != null) digVal = nodeProtItem["digVal"].InnerText;
                                    if (nodeProtItem["cStat"] != null) cStat = nodeProtItem["cStat"].InnerText;
                                    if (nodeProtItem["xMotivo"] != null) xMotivo = nodeProtItem["xMotivo"].InnerText;
                                }

                                string strXml = string.Empty;
                                string resultDist = string.Empty;

                                strXml = "<infProt xmlns=\"http://www.portalfiscal.inf.br/nfe\">";
                                strXml += string.Format("<tpAmb>{0}</tpAmb>", tpAmb);
                                strXml += string.Format("<verAplic>{0}</verAplic>", verAplic);
                                strXml += string.Format("<chNFe>{0}</chNFe>", chNFe);
                                strXml += string.Format("<dhRecbto>{0}</dhRecbto>", dhRecbto);
                                strXml += string.Format("<nProt>{0}</nProt>", nProt);
                                strXml += string.Format("<digVal>{0}</digVal>", digVal);
                                strXml += string.Format("<cStat>{0}</cStat>", cStat);
                                strXml += string.Format("<xMotivo>{0}</xMotivo>", xMotivo);
                                if (this.DadosStat == "100")
                                {
                                    // MontaQrCODE re-reads the request file to compute the QR
                                    // fields; the base URL is fetched separately for the
                                    // urlConsulta element.
                                    var QrCode = MontaQrCODE(xmlDadosEnvio);
                                    var urlSEFAZ = MontaUrlConsultaQRCode();

                                    strXml += string.Format("<nVersao>{0}</nVersao>", QrCode.nVersao);
                                    strXml += string.Format("<cDest>{0}</cDest>", QrCode.cDest);
                                    strXml += string.Format("<dhEmiHexadecimal>{0}</dhEmiHexadecimal>", QrCode.dataEmissao);
                                    strXml += string.Format("<vNF>{0}</vNF>", QrCode.vNF);
                                    strXml += string.Format("<vICMS>{0}</vICMS>", QrCode.vICMS);
                                    strXml += string.Format("<digValHexadecimal>{0}</digValHexadecimal>", QrCode.digestValue);
                                    strXml += string.Format("<cIdToken>{0}</cIdToken>", QrCode.cIdToken);
                                    strXml += string.Format("<urlConsulta>{0}</urlConsulta>", urlSEFAZ);
                                    strXml += string.Format("<cHashQRCode>{0}</cHashQRCode>", QrCode.cHashQRCode);
                                    strXml += string.Format("</infProt>");

                                    // The protNFe wrapper always carries versao "3.10", whatever
                                    // ConfiguracaoEmpresa.Versao says.
                                    resultDist = string.Format("<protNFe versao=\"3.10\">{0}</protNFe>", strXml);

                                    GeraXmlDistNFe(xmlDadosEnvio, resultDist, chaveProt);
                                }
                                else
                                {
                                    strXml += string.Format("</infProt>");
                                }

                                cInfProt = AjustaFusoString(strXml, false);
                                // Every protNFe in the batch writes to the same arqRet path.
                                OperacoesArquivo.CriaArquivo(arqRet, cInfProt);
                            }
                            else
                            {                                
                                OperacoesArquivo.CriaArquivo(arqRet, cInfProt);
                            }
                        }
                    }
                    // Called once per retConsReciNFe, after all of its protocols have been
                    // written.
                    OperacoesArquivo.MoveParaRetorno(arqRet);
                }
            }
            catch (Exception e)
            {
                // Rewrapped with the method signature and the full inner exception text.
                throw new Exception("LeReciboConsulta(string xmlRet, string xmlDadosEnvio, string xmlDadosRetorno) -> " + e);
            }
            finally
            {                
                ms = null;
                xmlDocRet = null;
            }
        }

        /// <summary>
        /// Keeps the cStat of the first retConsDPEC. Any error is only logged, leaving DadosStat
        /// empty rather than stopping the caller.
        /// </summary>
        internal void LeReciboConsultaDPEC(string xmlRet)
        {
            this.DadosStat = string.Empty;
            this.DadosRec = string.Empty;
            this.DadosMed = 0;
            MemoryStream ms = StringXmlToStream(xmlRet);
            XmlDocument xmlDocRet = new XmlDocument();
            xmlDocRet.XmlResolver = null;
            try
            {
                xmlDocRet.Load(ms);
                foreach (XmlElement nodeRet in xmlDocRet.GetElementsByTagName("retConsDPEC"))
                {
                    this.DadosStat = nodeRet.GetElementsByTagName("cStat")[0].InnerText;
                    break;
                }
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaDPEC(string xmlRet) -> " + ex.Message);
            }
            finally
            {
                ms = null;
                xmlDocRet = null;
            }
        }

        #endregion

        #region Acertos de XML

        /// <summary>
        /// Removes the exact declaration text (double quotes, "UTF-8", no space before "?&gt;") and
        /// wraps the rest in enviNFe. idLote is left-padded to 15 digits, so "42" becomes
        /// "000000000000042". indSinc 0 is added only for version "3.10". A declaration written
        /// differently stays inside the result.
        /// </summary>
        internal string EnviNFe(string xmlDados)
        {
            xmlDados = xmlDados.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"{0}\"><idLote>{1}</idLote>{2}",
                ConfiguracaoEmpresa.Versao, ConfiguracaoEmpresa.IdLote.PadLeft(15, '0'),(ConfiguracaoEmpresa.Versao=="3.10"?"<indSinc>0</indSinc>":""));
            sb.Append(xmlDados);
            sb.Append("</enviNFe>");
            return sb.ToString().Trim();
        }
        
        /// <summary>
        /// Adds the NFC-e QR group to a request node. It reads the infNFe of the last NFe in the
        /// file without its default namespace declaration and places infNFeSupl with the QR URL in
        /// CDATA right after it. The result is returned as a new node.
        /// </summary>
        internal XmlNode EnviNFCe(string caminhoArquivo, XmlNode xmlDados)
        {
            string xmlinicial = xmlDados.OuterXml;

            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.Load(caminhoArquivo);

            string conteudoArq = string.Empty;
            XmlNodeList nfe = xmlDocUnico.GetElementsByTagName("NFe");
            string infnfe = string.Empty;

            foreach (XmlNode node in nfe)
            {
                infnfe = ((XmlElement)node).GetElementsByTagName("infNFe")[0].OuterXml;
            }

            // The declaration is removed so this text matches how infNFe appears inside
            // xmlDados.OuterXml, where the namespace is inherited from NFe.
            infnfe = infnfe.Replace(" xmlns=\"http://www.portalfiscal.inf.br/nfe\"", string.Empty);

            var urlConsultaQRCode = MontaQrCODE(caminhoArquivo);

            //Montando grupo infNFeSupl (Parte 05 da nota Fiscal) para QRCode
            string infNFeSupl = string.Format("<infNFeSupl><qrCode><![CDATA[{0}]]></qrCode></infNFeSupl>", urlConsultaQRCode.url);

            string NewinfNfe = string.Format("{0}{1}", infnfe, infNFeSupl);
            // Plain text replacement: if the infNFe text does not occur exactly in the node's
            // markup, nothing changes and the result has no infNFeSupl.
            string newXml = xmlinicial.Replace(infnfe, NewinfNfe);

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.Append(newXml);

            // false makes StringToXmlNode parse this string instead of treating it as a file path.
            XmlNode xmlOUT = StringToXmlNode(sb.ToString().Trim(), false);

            LogApp.WriteMsg("Montando QRCode " + sb.ToString().Trim());
            return xmlOUT;
        }

        /// <summary>
        /// Same enviNFe wrapper as the string overload, applied to a node's markup and parsed back
        /// into a node.
        /// </summary>
        internal XmlNode EnviNFe(XmlNode xmlDados)
        {
            StringBuilder sb = new StringBuilder();

            string NFe = xmlDados.OuterXml;

            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sb.AppendFormat("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"{0}\"><idLote>{1}</idLote>{2}",
                ConfiguracaoEmpresa.Versao, ConfiguracaoEmpresa.IdLote.PadLeft(15, '0'), (ConfiguracaoEmpresa.Versao == "3.10" ? "<indSinc>0</indSinc>" : ""));
            sb.Append(NFe);
            sb.Append("</enviNFe>");

            return StringToXmlNode(sb.ToString().Trim(), false);
        }

        #endregion

        #region RetornosDiversos

        /// <summary>
        /// Authorization reply with cStat "887" whose reason starts "ENVIO ABORTADO:" followed by
        /// the connection text from TrataExcecaoConexao.
        /// </summary>
        internal void XmlPendenciaEnvio(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados, Exception exOriginal)
        {
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", string.Format("ENVIO ABORTADO: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeRecepcao);
        }
        internal void XmlTempoVidaProcessamento(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados, OperacoesWebNFeEnum operacao)
        {
            // The "SINC" suffix renames the opening and closing tags, for example to infProtSINC,
            // so this reply differs from the normal one.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "885", "ATUALIZAÇÃO DE TEMPO DE VIDA DE PROCESSAMENTO", operacao,"SINC");
        }


        internal void XmlPendenciaEnvioEvento(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados, Exception exOriginal)
        {
            // Event version of the aborted-send reply; the event header takes chNFe, tpEvento and
            // dhRegEvento from the request.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", string.Format("ENVIO ABORTADO: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeRecepcaoEvento);
        }

        internal void XmlPendenciaRetorno(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados, Exception exOriginal)
        {
            // Same shape as the aborted-send reply with cStat "888" and a reason saying the note
            // could not be queried.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "888", string.Format("RETORNO ABORTADO, NÃO FOI POSSÍVEL CONSULTAR A NOTA: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeRecepcao);
        }

        internal void XmlPendenciaInternet(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados)
        {
            // Fixed cStat "889" with a no-connection reason and no exception text.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "889", "SEM CONEXÃO COM INTERNET", OperacoesWebNFeEnum.NfeRecepcao);
        }

        internal void XmlErroNaoCatalogado(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados, string status, string motivo, OperacoesWebNFeEnum operacao)
        {
            // Passes the given status and reason straight through for any operation.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, status, motivo, operacao);
        }

        internal void XmlPendenciaRetornoInutilizacao(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados,
        Exception exOriginal)
        {
            // The raw exception message is used as the reason, without the TrataExcecaoConexao
            // mapping.
            this.RegistraPendenciaEnvioRetorno(XMLNFeDados, finalArqEnvio, finalArqRetorno, "999", exOriginal.Message, OperacoesWebNFeEnum.NfeInutilizacao);
        }

        /// <summary>
        /// The operation is chosen by exact comparison of finalArqEnvio with the cancellation or
        /// inutilization suffix plus ".XML"; anything else counts as authorization. In every case
        /// the reply is written first and the request is then moved to PastaErroEnvio. The reply
        /// needs the request file at its original path.
        /// </summary>
        internal void XmlPendenciaEnvioCan(string finalArqEnvio, string finalArqRetorno, string XMLNFeDados,
                                            Exception exOriginal)
        {
            if (finalArqEnvio == ConfiguracaoEmpresa.EXT_PEDCAN + ".XML")
            {
                this.RegistraPendenciaEnvioRetornoCanc(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", string.Format("ENVIO ABORTADO: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeCancelamento);
                OperacoesArquivo.Move(XMLNFeDados, (ConfiguracaoEmpresa.PastaErroEnvio + "\\"));
            }
            else if (finalArqEnvio == ConfiguracaoEmpresa.EXT_PEDINU + ".XML")
            {
                this.RegistraPendenciaEnvioRetornoCanc(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", string.Format("ENVIO ABORTADO: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeInutilizacao);
                OperacoesArquivo.Move(XMLNFeDados, (ConfiguracaoEmpresa.PastaErroEnvio + "\\"));
            }
            else
            {
                this.RegistraPendenciaEnvioRetornoCanc(XMLNFeDados, finalArqEnvio, finalArqRetorno, "887", string.Format("ENVIO ABORTADO: {0}", TrataExcecaoConexao(exOriginal)), OperacoesWebNFeEnum.NfeRecepcao);
                OperacoesArquivo.Move(XMLNFeDados, (ConfiguracaoEmpresa.PastaErroEnvio + "\\"));
            }

        }

        /// <summary>
        /// Throws "PENDENTE DE RETORNO" when the batch cStat, or the cStat of any protNFe, is one
        /// of "105" to "109". Otherwise DadosStat ends with the last status read. Load errors
        /// propagate unwrapped.
        /// </summary>
        internal void TrataStatusConsulta(string XMLNFeRetorno)
        {
            MemoryStream ms = StringXmlToStream(XMLNFeRetorno);
            XmlDocument xmlDocRet = new XmlDocument();
            xmlDocRet.XmlResolver = null;
            xmlDocRet.Load(ms);

            foreach (XmlElement nodeRet in xmlDocRet.GetElementsByTagName("retConsReciNFe"))
            {
                this.DadosStat = nodeRet.GetElementsByTagName("cStat")[0].InnerText;
                if (this.DadosStat == "105" || this.DadosStat == "106" || this.DadosStat == "107" || this.DadosStat == "108" || this.DadosStat == "109")
                {
                    throw new Exception("PENDENTE DE RETORNO");
                }

                XmlNodeList protNFeNode = nodeRet.GetElementsByTagName("protNFe");
                if (protNFeNode.Count != 0)
                {
                    foreach (XmlElement nodeProt in protNFeNode)
                    {
                        this.DadosStat = nodeProt.GetElementsByTagName("cStat")[0].InnerText;
                        if (this.DadosStat == "105" || this.DadosStat == "106" || this.DadosStat == "107" || this.DadosStat == "108" || this.DadosStat == "109")
                        {
                            throw new Exception("PENDENTE DE RETORNO");
                        }
                    }
                }
            }
        }
        #endregion

        #region Métodos de Envio de E-Mail

        /// <summary>
        /// Sends one HTML message through SMTP with the configured host, port, credentials and
        /// optional SSL. Every file in filesInFolder is attached except paths containing ".CONF" in
        /// any letter case. It returns true on success. On failure it logs the error, records the
        /// note number and message in the "APP NF-e.ErroEmail" file and returns false instead of
        /// throwing.
        /// </summary>
        internal bool EnviaEmail(MailAddressCollection to, MailAddressCollection bcc, MailAddress replyTo, string subject, string body
           , string displayName, string[] filesInFolder, string _numNota)
            {
                // A user name without "@" is turned into an address by appending "@" and the SMTP
                // host name.
                string emailOrigem = ConfiguracaoEmpresa.Email_Usuario.Contains("@") ? ConfiguracaoEmpresa.Email_Usuario
                                                                                    : ConfiguracaoEmpresa.Email_Usuario + "@" + ConfiguracaoEmpresa.Email_Smtp;

                bool sentSuccessfully = true;
                // Create and configure smtp client use this for internal email server
                SmtpClient smtpClient = new SmtpClient();
                smtpClient.Host = ConfiguracaoEmpresa.Email_Smtp;

                //Utilize this if email server requires outgoing credentials
                System.Net.NetworkCredential SMTPUserInfo = new System.Net.NetworkCredential(ConfiguracaoEmpresa.Email_Usuario,
                                                                                            ConfiguracaoEmpresa.Email_Senha);
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = SMTPUserInfo;
                
                // SSL is enabled only for the exact value "SIM"; otherwise the client default
                // applies.
                if (ConfiguracaoEmpresa.Email_RequerSegura.Equals("SIM"))
                    smtpClient.EnableSsl = true;

                // Convert.ToInt32 throws on a non-numeric port before any mail is built.
                smtpClient.Port = Convert.ToInt32(ConfiguracaoEmpresa.Email_Porta);

                MailMessage message = new System.Net.Mail.MailMessage();
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = true;
                // The display name is the given name, " - ", and the company's trade name.
                message.From = new System.Net.Mail.MailAddress(emailOrigem, displayName + " - " + Empresa.NomeFantasia);

                #region Email_Destinatários_Cópias_ResponderPara

                // to must not be null; bcc and replyTo are optional.
                foreach(System.Net.Mail.MailAddress emailTo in to)
                {
                    message.To.Add(emailTo);
                }

                if (bcc != null)
                {
                    foreach(System.Net.Mail.MailAddress emailBcc in bcc)
                    {
                        message.Bcc.Add(emailBcc);
                    }
                }

                if (replyTo != null)
                    message.ReplyTo = replyTo;

                #endregion
                
                foreach (string file in filesInFolder)
                {
                    if (!file.ToUpper().Contains(".CONF"))
                    {
                        message.Attachments.Add(new System.Net.Mail.Attachment(file));
                    }
                }

                try
                {
                    // The send waits at most 60000 milliseconds.
                    smtpClient.Timeout = 60000;
                    smtpClient.Send(message);
                    sentSuccessfully = true;
                }
                catch (Exception emailEx)
                {
                    if (emailEx.InnerException != null)
                    {
                        LogApp.WriteMsg(String.Format("Erro no envio do email {0} - {1}", emailEx.Message, emailEx.InnerException.Message));
                    }
                    else
                    {
                        LogApp.WriteMsg(String.Format("Erro no envio do email {0}", emailEx.Message));
                    }

                    // The error file is created when missing, and the entry is then appended to it
                    // with a StreamWriter in append mode.
                    if (!System.IO.File.Exists(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.ErroEmail"))
                    {
                        OperacoesArquivo.CriaArquivo(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.ErroEmail", _numNota + "^" + emailEx.Message);
                    }

                    StreamWriter _sw = null;
                    try
                    {
                        _sw = new StreamWriter(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail + "\\" + "APP NF-e.ErroEmail", true);
                        // Each line has the form note number, "^", error message.
                        _sw.WriteLine(_numNota + "^" + emailEx.Message);
                    }
                    finally
                    {
                        if (_sw != null)
                        {
                            _sw.Flush(); //fechar o arquivo
                            _sw.Close();
                            _sw.Dispose();
                            _sw = null;
                        }
                    }

                    sentSuccessfully = false;
                }

                // Disposing the message releases the attachment streams, so the attached files can
                // be moved or deleted afterwards.
                message.Dispose();
                smtpClient.Dispose();
                message = null;
                filesInFolder = null;
                return sentSuccessfully;
            }


        #endregion



        #region Métodos de Validações

        /// <summary>
        /// Builds a consSitNFe query for the note behind a request file. The key comes from the
        /// first NFe Id minus "NFe", the first infCanc chNFe, or the last infEvento chNFe, in that
        /// order of checks. Other files make it return without writing. The query is written to
        /// NomeArq, after the source is moved to PastaEnviadoProcessamento when MoveArqOrigem is
        /// true.
        /// </summary>
        public void MontaConsultaNF(string XMLNFeDados, string NomeArq, bool MoveArqOrigem)
        {
            XmlDocument xmlDocRet = new XmlDocument();
            string Id = "";
            xmlDocRet.Load(XMLNFeDados);

            XmlNodeList xmlNFe = xmlDocRet.GetElementsByTagName("NFe");
            XmlNodeList xmlCanc = xmlDocRet.GetElementsByTagName("cancNFe");
            XmlNodeList xmlEvento = xmlDocRet.GetElementsByTagName("envEvento");
            XmlNodeList xmlprocEvento = xmlDocRet.GetElementsByTagName("procEventoNFe");

            try
            {
                // Pedido de Envio de NFe
                if (xmlNFe.Count > 0)
                {
                    foreach (XmlNode node in xmlNFe)
                    {
                        // The first infNFe under the first NFe supplies the Id; a missing Id
                        // attribute throws and is only logged.
                        Id = ((XmlElement)node).GetElementsByTagName("infNFe")[0].Attributes["Id"].Value;
                        Id = Id.Replace("NFe", "");
                        break;
                    }
                }
                // Pedido de Cancelamento de NFe
                else if (xmlCanc.Count > 0)
                {
                    foreach (XmlNode node in xmlCanc)
                    {
                        foreach (XmlElement chave in ((XmlElement)node).GetElementsByTagName("infCanc"))
                        {
                            Id = chave.GetElementsByTagName("chNFe")[0].InnerText;
                            break;
                        }
                    }
                }
                //Evento 
                else if (xmlEvento.Count > 0)
                {
                    foreach (XmlNode node in xmlEvento)
                    {

                        foreach (XmlElement eventos in ((XmlElement)node).GetElementsByTagName("evento"))
                        {
                            foreach (XmlElement chave in eventos.GetElementsByTagName("infEvento"))
                            {
                                // No break here, so with several infEvento the last key wins.
                                Id = chave.GetElementsByTagName("chNFe")[0].InnerText;
                            }
                        }
                    }
                }
                else
                {
                    // Files that are neither an NF-e, a cancellation nor an event batch produce no
                    // query and are not moved.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the query is still written, possibly with an empty
                // chNFe.
                LogApp.WriteMsg("Erro ao executar a função MontaConsultaNF(): " + XMLNFeDados + ex.Message);
            }

            if (xmlEvento.Count > 0)
            {
                XmlDocument xmlDocRet1 = new XmlDocument();
                xmlDocRet1.Load(XMLNFeDados);

                string tpEvento = xmlDocRet1.GetElementsByTagName("tpEvento")[0].InnerText;
                string nSeqEvento = xmlDocRet1.GetElementsByTagName("nSeqEvento")[0].InnerText;
            }
            /*
             * Criar arquivo para consulta
             */
            StringBuilder sConsStatServ = new StringBuilder();
            sConsStatServ.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            sConsStatServ.AppendFormat(@"<consSitNFe xmlns=""http://www.portalfiscal.inf.br/nfe"" versao=""{0}"">", ConfiguracaoEmpresa.VersaoConsulta);
            // tpAmb is 1 only when Ambiente upper-cased is "PRODUÇÃO", otherwise 2.
            sConsStatServ.AppendFormat(@"<tpAmb>{0}</tpAmb>", ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO") ? 1 : 2);
            sConsStatServ.Append(@"<xServ>CONSULTAR</xServ>");
            sConsStatServ.AppendFormat(@"<chNFe>{0}</chNFe>", Id);
            sConsStatServ.Append(@"</consSitNFe>");

            // The move happens before the new query is written, so NomeArq may be in the source's
            // old folder without clashing.
            if (MoveArqOrigem)
            {
                // Move o arquivo de origem da enviada
                OperacoesArquivo.Move(XMLNFeDados, (ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\"));
            }

            //Cria o arquivo na pasta das enviadas
            OperacoesArquivo.CriaArquivo(NomeArq, sConsStatServ.ToString().Trim());
        }

        /// <summary>
        /// Processes a consultation reply. The reply is re-addressed inside
        /// PastaEnviadoProcessamento, and the matching request name is found by swapping the return
        /// suffix for the query suffix, with the NFC-e pair checked first. The request's content
        /// decides the branch: NF-e protocol, cancellation or event. The found result is written to
        /// the return folder and a distribution file built. Otherwise an error reply is written, or
        /// in manual mode the message is collected and thrown after both files are deleted.
        /// </summary>
        public void TrataRetornoConsultaNF(string XMLNFeDados, bool ConsultaManual)
        {
            string pathRetorno = (ConfiguracaoEmpresa.PastaRetorno + "\\");
            string arqConsultaVerificacao = OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, "");
            
            // Only the name of XMLNFeDados is kept; the reply is read from
            // PastaEnviadoProcessamento, not from the incoming path.
            arqConsultaVerificacao = (ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + arqConsultaVerificacao);

            string nomeOriginalEnvio = string.Empty;
            if (XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_RETCONS))
            {
                nomeOriginalEnvio = OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, ConfiguracaoEmpresa.EXT_NFCE_RETCONS + ".XML")
                                        + (ConfiguracaoEmpresa.EXT_NFCE_CONS + ".XML");
                nomeOriginalEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + nomeOriginalEnvio;
            }
            else
            {
                nomeOriginalEnvio = OperacoesArquivo.ExtraiNomeArq(XMLNFeDados, ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML")
                                        + (ConfiguracaoEmpresa.EXT_CONSNFE + ".XML");
                nomeOriginalEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + nomeOriginalEnvio;
            }

            // The request is passed to Assinatura.AssinaXml before being loaded below.
            Assinatura.AssinaXml(nomeOriginalEnvio, false);

            XmlDocument xmlDocUnico = new XmlDocument();
            xmlDocUnico.Load(arqConsultaVerificacao);

            XmlDocument xmlDocOriginalEnvio = new XmlDocument();
            xmlDocOriginalEnvio.Load(nomeOriginalEnvio);

            XmlNodeList nodeRetCon = xmlDocUnico.GetElementsByTagName("retConsSitNFe");
            XmlNodeList nodeRetProt = xmlDocUnico.GetElementsByTagName("protNFe");
            XmlNodeList nodeRetCancNFe = xmlDocUnico.GetElementsByTagName("retCancNFe");
            XmlNodeList nodeRetEventoNFe = xmlDocUnico.GetElementsByTagName("procEventoNFe");

            string cStat = string.Empty;
            string xMotivo = string.Empty;
            StringBuilder msgRetornoTratamentoConsulta = new StringBuilder();
            XmlElement eInfCanc;
            // With several retConsSitNFe, the cStat and xMotivo of the last one are used in the
            // messages below.
            foreach (XmlNode node in nodeRetCon)
            {
                eInfCanc = (XmlElement)node;
                cStat = eInfCanc.GetElementsByTagName("cStat")[0].InnerText;
                xMotivo = eInfCanc.GetElementsByTagName("xMotivo")[0].InnerText;
            }

            //RETORNO DA NF-e
            if (xmlDocOriginalEnvio.GetElementsByTagName("NFe").Count > 0 ||
                    xmlDocOriginalEnvio.GetElementsByTagName("infNFe").Count > 0)
            {
                if (nodeRetProt.Count > 0)
                {
                    foreach (XmlElement node in nodeRetProt)
                    {
                        XmlNodeList nodeInfProt = node.GetElementsByTagName("infProt");
                        string chaveProt = string.Empty;

                        // Only the first infProt of the first protNFe is written; the breaks stop
                        // after one.
                        foreach (XmlElement eInfProt in nodeInfProt)
                        {
                            chaveProt = eInfProt.GetElementsByTagName("chNFe")[0].InnerText;
                            string arqRetorno = OperacoesArquivo.ExtraiNomeArq(arqConsultaVerificacao, ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML") +
                                                (ConfiguracaoEmpresa.EXT_RETEMISSAO + ".XML");
                            //Da NFC-e o retorno guarda o nome da consulta (-NFCE-RETCONS)
                            if (XMLNFeDados.ToUpper().Contains(ConfiguracaoEmpresa.EXT_NFCE_RETCONS))
                                arqRetorno = OperacoesArquivo.ExtraiNomeArq(arqConsultaVerificacao, "");
                            // NFC-e replies keep the consultation name, while NF-e replies swap
                            // the suffix to EXT_RETEMISSAO.
                            arqRetorno = pathRetorno + OperacoesArquivo.ExtraiNomeArq(arqRetorno, "");

                            string protRetorno = eInfProt.OuterXml;
                            protRetorno = AjustaFusoString(protRetorno, false);

                            OperacoesArquivo.CriaArquivo(arqRetorno, protRetorno);
                            OperacoesArquivo.MoveParaRetorno(arqRetorno);
                            break;
                        }

                        //Chamar Rotina para gravar o XML de Distribuição
                        GeraXmlDistNFe(nomeOriginalEnvio, node.OuterXml, chaveProt);
                        // GeraXmlDistNFe, called just above, receives the whole protNFe and the
                        // key of the first infProt, then this break stops after the first
                        // protocol.
                        break;
                    }
                }
                else
                {
                    LogApp.WriteMsg("Não foi possível gerar o retorno da consulta. Situação: " + cStat + " / Motivo: " + xMotivo);
                    // Automatic runs write an error reply with the query's cStat and xMotivo. The
                    // operation is picked by the request's content, cancellation and event checks
                    // first.
                    if (!ConsultaManual)
                    {
                        //Tratar NF-e não enviada ao Sefaz
                        if (xmlDocOriginalEnvio.GetElementsByTagName("cancNFe").Count > 0 || xmlDocOriginalEnvio.GetElementsByTagName("infCanc").Count > 0)
                        {
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                        nomeOriginalEnvio, cStat, xMotivo, OperacoesWebNFeEnum.NfeCancelamento);
                        }
                        else if (xmlDocOriginalEnvio.GetElementsByTagName("evento").Count > 0 || xmlDocOriginalEnvio.GetElementsByTagName("infEvento").Count > 0)
                        {
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                        nomeOriginalEnvio, cStat, xMotivo, OperacoesWebNFeEnum.NfeRecepcaoEvento);
                        }
                        else
                        {
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                        nomeOriginalEnvio, cStat, xMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                        }
                    }
                    else
                    {
                        msgRetornoTratamentoConsulta.Append("Não foi possível gerar o retorno da consulta. Situação: " + cStat + " / Motivo: " + xMotivo);
                    }
                }
            }
            //RETORNO DE CANCELAMENTO 
            else if (xmlDocOriginalEnvio.GetElementsByTagName("cancNFe").Count > 0 || xmlDocOriginalEnvio.GetElementsByTagName("infCanc").Count > 0)
            {
                if (nodeRetCancNFe.Count > 0)
                {
                    foreach (XmlElement node in nodeRetCancNFe)
                    {
                        XmlNodeList nodeInfCanc = node.GetElementsByTagName("infCanc");
                        string chaveCanc = string.Empty;

                        foreach (XmlNode eInfCanc1 in nodeInfCanc)
                        {
                            chaveCanc = ((XmlElement)eInfCanc1).GetElementsByTagName("chNFe")[0].InnerText;
                            string arqRetorno = OperacoesArquivo.ExtraiNomeArq(arqConsultaVerificacao, ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML") +
                                                (ConfiguracaoEmpresa.EXT_RETCAN + ".XML");
                            arqRetorno = pathRetorno + OperacoesArquivo.ExtraiNomeArq(arqRetorno, "");

                            // The whole retCancNFe is written, then the time-zone pass is applied
                            // to the file before it is handed over.
                            OperacoesArquivo.CriaArquivo(arqRetorno, node.OuterXml);
                            AjustaFuso(arqRetorno, false);
                            OperacoesArquivo.MoveParaRetorno(arqRetorno);
                            break;
                        }

                        //Chamar Rotina para gravar o XML de Distribuição
                        GeraXmlDistCanc(nomeOriginalEnvio, node.OuterXml, chaveCanc);
                        // Only the first retCancNFe is used, after GeraXmlDistCanc has received it
                        // with its key.
                        break;
                    }
                }
                else
                {
                    LogApp.WriteMsg("XML de consulta cancelamento, porém a nota ainda é válida.");
                    if (!ConsultaManual)
                    {
                        // No retCancNFe means the cancellation was not recorded, reported with
                        // fixed status "886".
                        this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                        nomeOriginalEnvio, "886", "RETORNO ABORTADO: CANCELAMENTO NÃO HOMOLOGADO NA RECEITA. NOTA FISCAL AINDA É VÁLIDA", OperacoesWebNFeEnum.NfeCancelamento);
                    }
                    else
                    {
                        msgRetornoTratamentoConsulta.Append("XML de consulta cancelamento, porém a nota ainda é válida.");
                    }
                }
            }
            else if (xmlDocOriginalEnvio.GetElementsByTagName("evento").Count > 0 || xmlDocOriginalEnvio.GetElementsByTagName("infEvento").Count > 0)
            {
                // The request's first tpEvento and nSeqEvento must exist; they select which
                // procEventoNFe in the reply belongs to this request.
                string tpEvento = xmlDocOriginalEnvio.GetElementsByTagName("tpEvento")[0].InnerText;
                string nSeqEvento = xmlDocOriginalEnvio.GetElementsByTagName("nSeqEvento")[0].InnerText;

                if (nodeRetEventoNFe.Count > 0)
                {
                    int intContador = 0;
                    foreach (XmlElement node in nodeRetEventoNFe)
                    {
                        XmlNodeList nodeRetInfEvento = node.GetElementsByTagName("retEvento");
                        string chaveEvento = string.Empty;
                        string tpEventoRetEvent = node.GetElementsByTagName("tpEvento")[0].InnerText;
                        string nSeqEventoRetEvent = node.GetElementsByTagName("nSeqEvento")[0].InnerText;

                        // Both values are compared as text, so "1" and "01" do not match.
                        if (tpEvento == tpEventoRetEvent && nSeqEvento == nSeqEventoRetEvent)
                        {
                            foreach (XmlElement eInfEvento in nodeRetInfEvento)
                            {
                                XmlNodeList nodeInfEvento = eInfEvento.GetElementsByTagName("infEvento");
                                string prot = string.Empty;
                                foreach (XmlElement eInfEvento1 in nodeInfEvento)
                                {
                                    chaveEvento = eInfEvento1.GetElementsByTagName("chNFe")[0].InnerText;
                                    string arqRetorno = OperacoesArquivo.ExtraiNomeArq(arqConsultaVerificacao, ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML") +
                                                        (ConfiguracaoEmpresa.EXT_RETEVENT + ".XML");
                                    arqRetorno = pathRetorno + OperacoesArquivo.ExtraiNomeArq(arqRetorno, "");

                                    // The whole retEvento is written as the return file, then
                                    // passed through the time-zone pass and handed over.
                                    OperacoesArquivo.CriaArquivo(arqRetorno, eInfEvento.OuterXml);
                                    AjustaFuso(arqRetorno, false);
                                    OperacoesArquivo.MoveParaRetorno(arqRetorno);
                                    break;
                                }

                                //Chamar Rotina para gravar o XML de Distribuição
                                GeraXmlDistEvent(nomeOriginalEnvio, eInfEvento.OuterXml, chaveEvento);

                                // The counter records a match; the break keeps one retEvento per
                                // procEventoNFe.
                                intContador += 1;
                                break;
                            }
                        }
                    }

                    // Zero means the reply has events, but none with this type and sequence.
                    if (intContador == 0)
                    {
                        LogApp.WriteMsg("XML de consulta evento, porém não existe o evento " + tpEvento + "/" + nSeqEvento + " vinculado a nota fiscal.");

                        if (!ConsultaManual)
                        {
                            this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                                    nomeOriginalEnvio, "886", "RETORNO ABORTADO: EVENTO " + tpEvento + "/" + nSeqEvento + " NÃO REGISTRADO NO SEFAZ", OperacoesWebNFeEnum.NfeRecepcaoEvento);
                        }
                        else
                        {
                            msgRetornoTratamentoConsulta.Append("XML de consulta evento, porém não existe o evento " + tpEvento + "/" + nSeqEvento + " vinculado a nota fiscal.");
                        }
                    }
                }
                else
                {
                    LogApp.WriteMsg("XML de consulta evento, porém a nota fiscal não possui nenhum registro de evento.");

                    if (!ConsultaManual)
                    {
                        this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                                nomeOriginalEnvio, "886", "RETORNO ABORTADO: EVENTO " + tpEvento + "/" + nSeqEvento + " NÃO REGISTRADO NO SEFAZ", OperacoesWebNFeEnum.NfeRecepcaoEvento);
                    }
                    else
                    {
                        msgRetornoTratamentoConsulta.Append("XML de consulta evento, porém a nota fiscal não possui nenhum registro de evento.");
                    }
                }
            }
            else
            {
                LogApp.WriteMsg(string.Format("XML utilizado para consulta não é referente a Emissão, Cancelamento ou Eventos (Cancelamento/Carta de Correção). {0} {1}",
                        (string.IsNullOrEmpty(cStat) ? "" : "Situação: " + cStat), (string.IsNullOrEmpty(xMotivo) ? "" : "/ Motivo: " + xMotivo)));
                if (!ConsultaManual)
                {
                    //Tratar NF-e não enviada ao Sefaz xml de entrada não é referente a emissão, cancelamento ou evento
                    this.XmlErroNaoCatalogado(ConfiguracaoEmpresa.EXT_CONSNFE + ".XML", ConfiguracaoEmpresa.EXT_RETCONSNFE + ".XML",
                                nomeOriginalEnvio, cStat, xMotivo, OperacoesWebNFeEnum.NfeRecepcao);
                }
                else
                {
                    msgRetornoTratamentoConsulta.Append(string.Format("XML utilizado para consulta não é referente a Emissão, Cancelamento ou Eventos (Cancelamento/Carta de Correção). {0} {1}",
                        (string.IsNullOrEmpty(cStat) ? "" : "Situação: " + cStat), (string.IsNullOrEmpty(xMotivo) ? "" : "/ Motivo: " + xMotivo)));
                }
            }

            // Both files are deleted after any branch that did not throw, so neither is kept for a
            // retry.
            OperacoesArquivo.Deleta(arqConsultaVerificacao);
            OperacoesArquivo.Deleta(nomeOriginalEnvio);
            xmlDocOriginalEnvio = null;

            if (msgRetornoTratamentoConsulta.ToString().Trim() != String.Empty)
            {
                // Only manual runs collect text, so automatic runs never throw here for a missing
                // result.
                throw new Exception(msgRetornoTratamentoConsulta.ToString());
            }

        }

        /// <summary>
        /// Removes every &lt;vFator&gt;…&lt;/vFator&gt; element from the file text. It rewrites the
        /// file only when at least one was found. The length removed is the distance to the closing
        /// tag plus 9, the length of "&lt;/vFator&gt;". In
        /// "&lt;a&gt;&lt;vFator&gt;1&lt;/vFator&gt;&lt;/a&gt;", i is 3 and the closing tag starts
        /// at 12, so 12-3+9=18 characters go.
        /// </summary>
        public void RetiraFator(string xmlDados)
        {
            string text = this.XmlToString(xmlDados);

            if (text.IndexOf("<vFator>").Equals(-1))
            {
                return;
            }

            while (!text.IndexOf("<vFator>").Equals(-1))
            {
                int i = text.IndexOf("<vFator>");
                // IndexOf finds the first closing tag in the text, so each pass removes exactly
                // the first element. A self-closing <vFator/> is not matched.
                int p = text.IndexOf("</vFator>") - i + 9;
                text = text.Remove(i, p);
            }
            // The file is deleted and recreated with the new text instead of being overwritten in
            // place.
            OperacoesArquivo.Deleta(xmlDados);
            OperacoesArquivo.CriaArquivo(xmlDados, text);
        }

        /// <summary>
        /// Rewrites time offsets in a file. Nothing happens when the configured Fuso is "-03:00".
        /// With envio true, every "-03:00" becomes Fuso; with false, every Fuso becomes "-03:00".
        /// The match is plain text anywhere in the file, not only in date fields. The file is
        /// rewritten only when a match exists.
        /// </summary>
        public void AjustaFuso(string xmlDados, bool envio)
        {
            if (ConfiguracaoEmpresa.Fuso.Equals("-03:00"))
            {
                return;
            }

            string text = string.Empty;
            if (envio)
            {
                text = this.XmlToString(xmlDados);
                if (text.IndexOf("-03:00").Equals(-1))
                {
                    return;
                }

                // String.Replace already replaces all occurrences, so the loop runs again only if
                // the new text still contains the searched one.
                while (!text.IndexOf("-03:00").Equals(-1))
                {
                    text = text.Replace("-03:00", ConfiguracaoEmpresa.Fuso);
                }
            }
            else
            {
                text = this.XmlToString(xmlDados);
                if (text.IndexOf(ConfiguracaoEmpresa.Fuso).Equals(-1))
                {
                    return;
                }
                while (!text.IndexOf(ConfiguracaoEmpresa.Fuso).Equals(-1))
                {
                    text = text.Replace(ConfiguracaoEmpresa.Fuso, "-03:00");
                }
            }
            OperacoesArquivo.Deleta(xmlDados);
            OperacoesArquivo.CriaArquivo(xmlDados, text);
        }

        /// <summary>
        /// String form of AjustaFuso with the same rules; it returns the input unchanged when Fuso
        /// is "-03:00" or nothing matches.
        /// </summary>
        public string AjustaFusoString(string xmlDados, bool envio)
        {
            string text = xmlDados;

            if (ConfiguracaoEmpresa.Fuso.Equals("-03:00"))
            {
                return text;
            }

            if (envio)
            {
                if (xmlDados.IndexOf("-03:00").Equals(-1))
                {
                    return text;
                }
                while (!text.IndexOf("-03:00").Equals(-1))
                {
                    text = text.Replace("-03:00", ConfiguracaoEmpresa.Fuso);
                }
            }
            else
            {
                if (xmlDados.IndexOf(ConfiguracaoEmpresa.Fuso).Equals(-1))
                {
                    return text;
                }
                while (!text.IndexOf(ConfiguracaoEmpresa.Fuso).Equals(-1))
                {
                    text = text.Replace(ConfiguracaoEmpresa.Fuso, "-03:00");
                }
            }

            return text;
        }

        #endregion

        #region Outros

        /// <summary>
        /// Writes a consNFeDest query with the environment, the company CNPJ, fixed indNFe 1 and
        /// indEmi 0, and the stored ultNSU, or "0" when empty. The file is built in the temp folder
        /// and moved into PastaAssinados.
        /// </summary>
        public void GeraXMLManifesto()
        {
            StringBuilder sConsStatServ = new StringBuilder();
            sConsStatServ.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            sConsStatServ.AppendFormat(@"<consNFeDest versao=""{0}"" xmlns=""http://www.portalfiscal.inf.br/nfe"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">", ConfiguracaoEmpresa.VersaoManifesto);
            sConsStatServ.AppendFormat(@"<tpAmb>{0}</tpAmb>", ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO" ? "1" : "2");
            sConsStatServ.Append(@"<xServ>CONSULTAR NFE DEST</xServ>");
            sConsStatServ.AppendFormat(@"<CNPJ>{0}</CNPJ>", Empresa.Cnpj);
            sConsStatServ.Append(@"<indNFe>1</indNFe>");
            sConsStatServ.Append(@"<indEmi>0</indEmi>");
            sConsStatServ.AppendFormat(@"<ultNSU>{0}</ultNSU>", ConfiguracaoEmpresa.Manifesto_NSU == "" ? "0" : ConfiguracaoEmpresa.Manifesto_NSU);
            sConsStatServ.Append(@"</consNFeDest>");

            // The name uses the CNPJ and a timestamp to the second, so two queries in the same
            // second get the same name.
            string Arq = Path.GetTempPath() + Empresa.Cnpj + DateTime.Now.ToString("yyyy-MM-ddTHHmmss") + ConfiguracaoEmpresa.EXT_CONSDEST + ".xml";
            OperacoesArquivo.CriaArquivo(Arq, sConsStatServ.ToString().Trim());
            OperacoesArquivo.Move(Arq, (ConfiguracaoEmpresa.PastaAssinados + "\\"));
        }

        public string FormataDataXML(DateTime pData)
        {
            // The ":" characters in this custom format are the current culture's time separator.
            string sData = pData.ToString("yyyy-MM-ddTHH:mm:ss");
            string versao = ConfiguracaoEmpresa.Versao;

            // The configured offset is added only for version "3.10"; other versions get a time
            // without offset.
            if (versao == "3.10")
            {
                sData = (pData.ToString("yyyy-MM-ddTHH:mm:ss") + ConfiguracaoEmpresa.Fuso);
            }

            return sData;
        }

        /// <summary>
        /// Used by XmlRetorno for DPEC replies. It reads the first chNFe of the request file and
        /// saves the reply to a fixed temporary file in PastaRetorno. It then reads the file back
        /// line by line and inserts a retDPEC block with that key after the first line that
        /// contains "Motivo". Line breaks are dropped, and the temporary file is deleted
        /// afterwards.
        /// </summary>
        public string LeArquivoEnvioGeraRetorno(string xmlRetorno, string ArquivoXmlEnvio)
        {
            string chaveNFe = string.Empty;

            XmlDocument xlArqEnvio = new XmlDocument();
            XmlDocument xlArqRetorno = new XmlDocument();
            xlArqRetorno.XmlResolver = null;

            xlArqEnvio.Load(ArquivoXmlEnvio);
            xlArqRetorno.LoadXml(xmlRetorno);

            chaveNFe = xlArqEnvio.GetElementsByTagName("chNFe")[0].InnerText;

            string nomeArquivoDPEC = ConfiguracaoEmpresa.PastaRetorno + "\\" + "tratandoRetornoDPEC.xml";
            // XmlDocument.Save writes one element per line here, which is what the line-by-line
            // scan relies on.
            xlArqRetorno.Save(nomeArquivoDPEC);
            StreamReader sr = new StreamReader(nomeArquivoDPEC);
            string contStr = string.Empty;
            string stringXmlRet = string.Empty;
            bool blocoIncluido = false;
            while ((contStr = sr.ReadLine()) != null)
            {
                // The check runs before appending the current line, so the block lands right after
                // the first line containing "Motivo". If only the last line contains it, no block
                // is added.
                if (!blocoIncluido && stringXmlRet.Contains("Motivo"))
                {
                    stringXmlRet = stringXmlRet + "<retDPEC><infDPECReg><envDPEC><infDPEC><resNFe><chNFe>" + chaveNFe + @"</chNFe></resNFe></infDPEC></envDPEC></infDPECReg></retDPEC>";
                    blocoIncluido = true;
                }
                stringXmlRet += contStr;
            }
            sr.Close();
            // The fixed name "tratandoRetornoDPEC.xml" is reused by each call and removed here.
            File.Delete(nomeArquivoDPEC);

            return stringXmlRet;
        }

        /// <summary>
        /// Returns false when an EPEC event (tpEvento "110140") has the same CNPJ or CPF for the
        /// sender and for the detEvento dest, and true otherwise. With several EPEC events the last
        /// one decides, and a node without any returns true.
        /// </summary>
        public bool VerificarEpec(XmlNode XmlEnvido)
        {
            bool retorno = true;
            string cnpjEnvio = string.Empty;
            string cnpjDest = string.Empty;
            XmlElement eEvent = (XmlElement)XmlEnvido;
            foreach (XmlNode nodeInfEven in eEvent.GetElementsByTagName("infEvento"))
            {
                XmlElement eEventRetInf = (XmlElement)nodeInfEven;
                if (eEventRetInf.GetElementsByTagName("tpEvento")[0].InnerText == "110140")
                {
                    // The first CNPJ found anywhere under infEvento is taken, in document order;
                    // CPF is used only when there is no CNPJ at all.
                    if (eEventRetInf.GetElementsByTagName("CNPJ")[0] == null)
                        cnpjEnvio = eEventRetInf.GetElementsByTagName("CPF")[0].InnerText;
                    else
                        cnpjEnvio = eEventRetInf.GetElementsByTagName("CNPJ")[0].InnerText;

                    foreach (XmlNode nodeDetEvento in ((XmlElement)nodeInfEven).GetElementsByTagName("detEvento"))
                    {
                        foreach (XmlNode nodeDest in ((XmlElement)nodeDetEvento).GetElementsByTagName("dest"))
                        {
                            XmlElement destEpec = (XmlElement)nodeDest;
                            // As above, the dest CNPJ is preferred and CPF is the fallback; when
                            // neither exists, the indexer returns null and the access throws.
                            if (destEpec.GetElementsByTagName("CNPJ")[0] != null)
                                cnpjDest = destEpec.GetElementsByTagName("CNPJ")[0].InnerText;
                            else
                                cnpjDest = destEpec.GetElementsByTagName("CPF")[0].InnerText;
                        }
                    }

                    // Plain text comparison: "0123" and "123" count as different.
                    retorno = cnpjEnvio == cnpjDest ? false : true;
                }
            }
            return retorno;
        }

        /// <summary>
        /// Maps connection errors to short Portuguese texts for reply reasons. WebException
        /// statuses are matched first, with any other status giving the exception message without
        /// inspecting inner exceptions. Other exceptions are unwrapped through InnerException until
        /// a known type or the innermost message is found.
        /// </summary>
        private string TrataExcecaoConexao(Exception ex)
        {
            if (ex is WebException)
            {
                switch (((WebException)ex).Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                        return "Falha para conectar no webservice";
                    case WebExceptionStatus.ConnectionClosed:
                        return "Conexão com o webservice foi finalizada";
                    case WebExceptionStatus.RequestCanceled:
                        return "Requisição com o webservice foi cancelada";
                    case WebExceptionStatus.Timeout:
                        return "Tempo limite da operação foi atingido";
                    case WebExceptionStatus.UnknownError:
                        return "Erro desconhecido";
                    default:
                        return ex.Message;
                }
            }
            else if (ex is HttpListenerException)
            {
                return "Erro ao processar a requisição HTTPS";
            }
            else if (ex is System.TimeoutException)
            {
                return "Tempo limite da operação foi atingido";
            }
            else if (ex.InnerException != null)
            {
                // A wrapper Exception whose inner WebException has status Timeout yields the
                // timeout text.
                return TrataExcecaoConexao(ex.InnerException);
            }

            return ex.Message;
        }

        public string chNfe { get; set; }
        public string dataEmissao { get; set; }

        /// <summary>
        /// Carrier for the NFC-e QR data built by MontaQrCODE. dataEmissao and digestValue hold
        /// hex-encoded text, vNF and vICMS two-decimal amounts with a dot, cHashQRCode 40 uppercase
        /// hex characters, and url the full query address.
        /// </summary>
        public class QRCode
        {
            public string nVersao { get; set; }
            public string tpAmb { get; set; }
            public string chNFe { get; set; }
            public string cDest { get; set; }
            public string dataEmissao { get; set; }
            public string vNF { get; set; }
            public string vICMS { get; set; }
            public string digestValue { get; set; }
            public string csc { get; set; }
            public string cIdToken { get; set; }
            public string cHashQRCode { get; set; }
            public string url { get; set; }
        }

        /// <summary>
        /// Returns the QR consultation base address for the configured state and environment, or an
        /// empty string for states without an entry. Production is chosen only when Ambiente
        /// upper-cased equals "PRODUÇÃO". The caller appends the parameter string directly after
        /// this value.
        /// </summary>
        public string MontaUrlConsultaQRCode()
        {
            string consultaQRCode = string.Empty;
            if (ConfiguracaoEmpresa.Ambiente.ToUpper() == "PRODUÇÃO")
            {
                switch (ConfiguracaoEmpresa.Estado)
                {
                    case "AC":
                        consultaQRCode = "www.sefaznet.ac.gov.br/nfce/qrcode?";
                        break;
                    case "AM":
                        consultaQRCode = "sistemas.sefaz.am.gov.br/nfceweb/consultarNFCe.jsp?";
                        break;
                    case "BA":
                        consultaQRCode = "http://nfe.sefaz.ba.gov.br/servicos/nfce/modulos/geral/NFCEC_consulta_chave_acesso.aspx?";
                        break;
                    case "DF":
                        consultaQRCode = "http://dec.fazenda.df.gov.br/ConsultarNFCe.aspx?";
                        break;
                    case "ES":
                        consultaQRCode = "http://app.sefaz.es.gov.br/ConsultaNFCe/qrcode.aspx?";
                        break;
                    case "GO":
                        consultaQRCode = "http://nfe.sefaz.go.gov.br/nfeweb/sites/nfce/danfeNFCe?";
                        break;
                    case "MA":
                        consultaQRCode = "http://www.nfce.sefaz.ma.gov.br/portal/consultarNFCe.jsp?";
                        break;
                    case "MS":
                        consultaQRCode = "http://www.dfe.ms.gov.br/nfce/qrcode?";
                        break;
                    case "MT":
                        consultaQRCode = "http://www.sefaz.mt.gov.br/nfce/consultanfce?";
                        break;
                    case "PA":
                        consultaQRCode = "www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
                        break;
                    case "PB":
                        consultaQRCode = "http://www.receita.pb.gov.br/nfce?";
                        break;
                    case "PR":
                        consultaQRCode = "http://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
                        break;
                    case "PE":
                        consultaQRCode = "http://nfce.sefaz.pe.gov.br/nfce-web/consultarNFCe?";
                        break;
                    case "RJ":
                        consultaQRCode = "http://www4.fazenda.rj.gov.br/consultaNFCe/QRCode?";
                        break;
                    case "RN":
                        consultaQRCode = "http://nfce.set.rn.gov.br/consultarNFCe.aspx?";
                        break;
                    case "RO":
                        consultaQRCode = "http://www.nfce.sefin.ro.gov.br/consultanfce/consulta.jsp?";
                        break;
                    case "RR":
                        consultaQRCode = "https://www.sefaz.rr.gov.br/nfce/servlet/qrcode?";
                        break;
                    case "SP":
                        consultaQRCode = "https://www.nfce.fazenda.sp.gov.br/NFCeConsultaPublica/Paginas/ConsultaQRCode.aspx?";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The non-production table has no entries for some states listed in production, so
                // those return an empty base there.
                switch (ConfiguracaoEmpresa.Estado)
                {
                    case "AC":
                        consultaQRCode = "www.hml.sefaznet.ac.gov.br/nfce/qrcode?";
                        break;
                    case "AM":
                        consultaQRCode = "http://homnfce.sefaz.am.gov.br/nfceweb/consultarNFCe.jsp?";
                        break;
                    case "BA":
                        consultaQRCode = "http://hnfe.sefaz.ba.gov.br/servicos/nfce/modulos/geral/NFCEC_consulta_chave_acesso.aspx?";
                        break;
                    case "DF":
                        consultaQRCode = "http://dec.fazenda.df.gov.br/ConsultarNFCe.aspx?";
                        break;
                    case "ES":
                        consultaQRCode = "http://app.sefaz.es.gov.br/ConsultaNFCe";
                        break;
                    case "MS":
                        consultaQRCode = "http://www.dfe.ms.gov.br/nfce/qrcode?";
                        break;
                    case "MT":
                        consultaQRCode = "http://homologacao.sefaz.mt.gov.br/nfce/consultanfce?";
                        break;
                    case "PA":
                        consultaQRCode = "www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
                        break;
                    case "PB":
                        consultaQRCode = "http://www.receita.pb.gov.br/nfcehom?";
                        break;
                    case "PR":
                        consultaQRCode = "http://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";
                        break;
                    case "PE":
                        consultaQRCode = "http://nfcehomolog.sefaz.pe.gov.br/nfce-web/consultarNFCe?";
                        break;
                    case "RJ":
                        consultaQRCode = "http://www4.fazenda.rj.gov.br/consultaNFCe/QRCode?";
                        break;
                    case "RO":
                        consultaQRCode = "http://www.nfce.sefin.ro.gov.br/consultanfce/consulta.jsp?";
                        break;
                    case "RR":
                        consultaQRCode = "http://200.174.88.103:8080/nfce/servlet/qrcode?";
                        break;
                    case "SP":
                        consultaQRCode = "https://www.homologacao.nfce.fazenda.sp.gov.br/NFCeConsultaPublica/Paginas/ConsultaQRCode.aspx?";
                        break;
                    default:
                        break;
                }
            }
            return consultaQRCode;
        }

        /// <summary>
        /// Returns the Description attribute text of an enum value, or its name when there is none.
        /// For a number not defined in the enum, ToString yields the digits. GetField then returns
        /// null and the call throws NullReferenceException.
        /// </summary>
        public static string GetEnumDescription(System.Enum value)
        {
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }


        /// <summary>
        /// Records a SAT document in the Modelo2 distribution format; it stops only when the flag
        /// is exactly "NÃO", so any other value continues. The number, date, time and series are
        /// cut from the reply text, the operation is chosen from the file name and the destination
        /// is read from the xmlPlus file. An e-mail copy of the reply is attempted in finally.
        /// </summary>
        public void GeraXmlDistSAT(string nomeArquivo, string xmlPlus, string xmlEnvio, string xmlRetorno, string chaveNFe, string numeroSessao, string chaveConsulta)
        {
            if (ConfiguracaoEmpresa.GeraXMLDistribuicaoModelo2 == "NÃO")
            {
                return;
            }
            //Variáveis
            StreamWriter _sw = null;
            string retorno = string.Empty;
            XmlDocument xmlDocUnico = new XmlDocument();
            try
            {                
                // xmlPlus is a file path; it must exist even for cancellations, where its content
                // is not read.
                xmlDocUnico.Load(xmlPlus);

                retorno = xmlRetorno;

                MDistribuicao distribuicao = new MDistribuicao();
                distribuicao.EmpresaFilial = ConfiguracaoEmpresa.CodEmpresa;
                // Tipo and Operacao here are not upper-cased, unlike in the NF-e methods.
                distribuicao.Tipo = GetEnumDescription(TipoNota.SATCFe);    // MODELO SAT - 4

                string query1 = "<nCFe>";
                int start1 = xmlRetorno.IndexOf(query1) + query1.Length;
                int end1 = xmlRetorno.IndexOf("</nCFe>", start1);
                // Same slicing rule as elsewhere: "<nCFe>" is 6 characters and both tags must be
                // present in the reply.
                distribuicao.Numero = xmlRetorno.Substring(start1, end1 - start1);

                // Names containing EXT_SAT_ENV count as issues, and all others as cancellations.
                if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SAT_ENV)) distribuicao.Operacao = GetEnumDescription(TipoOperacao.Saida);
                else distribuicao.Operacao = GetEnumDescription(TipoOperacao.Cancelamento);               

                distribuicao.NumeroRecibo = numeroSessao;

                string query = "<dEmi>";
                int start = xmlRetorno.IndexOf(query) + query.Length;
                int end = xmlRetorno.IndexOf("</dEmi>", start);
                string dataEmissao = xmlRetorno.Substring(start, end - start);

                string query2 = "<hEmi>";
                int start2 = xmlRetorno.IndexOf(query2) + query2.Length;
                int end2 = xmlRetorno.IndexOf("</hEmi>", start2);
                string horaEmissao = xmlRetorno.Substring(start2, end2 - start2);

                // dEmi must have at least 8 characters and hEmi at least 6: "YYYYMMDD" and
                // "hhmmss" become "YYYY-MM-DD" and "hh:mm:ss".
                string dataEmissaoX = dataEmissao.Substring(0, 4) + "-" + dataEmissao.Substring(4, 2) + "-" + dataEmissao.Substring(6, 2);
                string horaEmissaoX = horaEmissao.Substring(0, 2) + ":" + horaEmissao.Substring(2, 2) + ":" + horaEmissao.Substring(4, 2);
                distribuicao.DataRecibo = string.Format("{0}T{1}", dataEmissaoX, horaEmissaoX);

                distribuicao.ChaveDocto = chaveNFe;
                distribuicao.ChaveConsultaDocto = chaveConsulta;
                distribuicao.ArquivoDist = retorno;

                string query3 = "<nserieSAT>";
                int start3 = xmlRetorno.IndexOf(query3) + query3.Length;
                int end3 = xmlRetorno.IndexOf("</nserieSAT>", start3);
                distribuicao.Serie = xmlRetorno.Substring(start3, end3 - start3);

                // Skips 9 characters: the 3 of the "CFe" prefix, the one removed for the UF below,
                // plus 6 before the CNPJ as in the NF-e key.
                string cnpjEmitente = chaveNFe.Substring(9, 14);
                distribuicao.CnpjEmitente = cnpjEmitente;

                if (nomeArquivo.ToUpper().Contains(ConfiguracaoEmpresa.EXT_SAT_ENV))
                {
                    foreach (XmlNode nodeRet in xmlDocUnico.GetElementsByTagName("NFe"))
                    {
                        foreach (XmlNode nodePedidos in ((XmlElement)nodeRet).GetElementsByTagName("infNFe"))
                        {
                            foreach (XmlNode nodeInfEvento in ((XmlElement)nodePedidos).GetElementsByTagName("dest"))
                            {
                                XmlElement node = (XmlElement)nodeInfEvento;

                                if (node.GetElementsByTagName("CNPJ")[0] != null)
                                {
                                    if (!string.IsNullOrEmpty(node.GetElementsByTagName("CNPJ")[0].InnerText))
                                    {
                                        distribuicao.CpfCnpjDestinatario = node.GetElementsByTagName("CNPJ")[0].InnerText.PadLeft(14, '0');
                                    }
                                    else
                                    {
                                        // An empty CNPJ element is stored as fourteen zeros.
                                        distribuicao.CpfCnpjDestinatario = "00000000000000";
                                    }
                                    
                                }
                                else if (node.GetElementsByTagName("CPF")[0] != null)
                                {
                                    if (!string.IsNullOrEmpty(node.GetElementsByTagName("CPF")[0].InnerText))
                                    {
                                        distribuicao.CpfCnpjDestinatario = node.GetElementsByTagName("CPF")[0].InnerText.PadLeft(11, '0');
                                    }
                                    else
                                    {
                                        // An empty CPF element is stored as twelve zeros.
                                        distribuicao.CpfCnpjDestinatario = "000000000000";
                                    }                                    
                                }

                                if (node.GetElementsByTagName("xNome")[0] != null)
                                {
                                    // Here xNome fills NomeDestinatario and xFant fills
                                    // RazaoSocialDestinatario, the reverse of GeraXmlDistNFe; when
                                    // missing, both default to "CONSUMIDOR".
                                    distribuicao.NomeDestinatario = node.GetElementsByTagName("xNome")[0].InnerText;
                                }
                                else
                                {
                                    distribuicao.NomeDestinatario = "CONSUMIDOR";
                                }
                                if (node.GetElementsByTagName("xFant")[0] != null)
                                {
                                    distribuicao.RazaoSocialDestinatario = node.GetElementsByTagName("xFant")[0].InnerText;
                                }
                                else
                                {
                                    distribuicao.RazaoSocialDestinatario = "CONSUMIDOR";
                                }

                                foreach (XmlNode nodeEnder in node.GetElementsByTagName("enderDest"))
                                {
                                    XmlElement eEnderDest = (XmlElement)nodeEnder;

                                    if (eEnderDest.GetElementsByTagName("UF")[0] != null)
                                    {
                                        distribuicao.UfDestino = eEnderDest.GetElementsByTagName("UF")[0].InnerText;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    distribuicao.CpfCnpjDestinatario = string.Empty;
                    distribuicao.NomeDestinatario = string.Empty;
                    distribuicao.RazaoSocialDestinatario = string.Empty;

                    // The UF code is the two digits after the "CFe" prefix, cast to Estados and
                    // turned into its description.
                    string estado = GetEnumDescription((Estados)(Convert.ToInt32(chaveNFe.Replace("CFe","").Substring(0, 2))));
                    distribuicao.UfDestino = estado;
                }

                GeraXmlDistribuicaoModelo2(distribuicao, nomeArquivo);
            }
            catch (Exception ex)
            {
                // Errors are wrapped with a prefix naming GeraXmlDistNFe, so logs from this method
                // carry that text.
                throw new Exception(@"GeraXmlDistNFe(string arqNFe, string retProtNfe, string chaveNFe) -> " + ex);
            }
            finally
            {
                if (_sw != null)
                {
                    _sw.Flush(); //fechar o arquivo
                    _sw.Close();
                    _sw.Dispose();
                }
                // Runs in finally, so the reply is copied for e-mail even after a failure; the
                // copy is named with the key plus EXT_EMISSAO.
                EnviaEmail(chaveNFe + ConfiguracaoEmpresa.EXT_EMISSAO, retorno, xmlEnvio);
            }
            xmlDocUnico = null;
            _sw = null;
        }

        /// <summary>
        /// Serializes the MDistribuicao with XmlSerializer into a string and writes it as
        /// "&lt;base&gt;-ProcDocto.xml" in PastaEnviadoAutorizado, the base being arqNFe's name
        /// without ".XML". Every caller's "SIM" branch ends here.
        /// </summary>
        public void GeraXmlDistribuicaoModelo2(MDistribuicao distribuicao, string arqNFe)
        {            
            XmlSerializer serializer = new XmlSerializer(distribuicao.GetType());

            OperacoesSAT.Utf8StringWriter stringwriter = new OperacoesSAT.Utf8StringWriter();
            XmlWriter textWriter = XmlWriter.Create(stringwriter);
            serializer.Serialize(textWriter, distribuicao);
            // Turning every "&lt;" and "&gt;" back into "<" and ">" makes the escaped ArquivoDist
            // text real markup. It also applies to those entities in any other field.
            string xmlEnvioDistribuicao = stringwriter.ToString().Replace("&lt;", "<").Replace("&gt;", ">");// grava string em xml
            string arqDist = string.Empty;

            //Instanciar o arquivo a ser gravado
            arqDist = ConfiguracaoEmpresa.PastaEnviadoAutorizado + "\\" + OperacoesArquivo.ExtraiNomeArq(arqNFe, ".XML") + "-ProcDocto.xml";
            StreamWriter _sw = File.CreateText(arqDist);
            //Gravar o conteúdo no XML de Distribuição
            _sw.Write(xmlEnvioDistribuicao);
            // The writer is closed here without try/finally, so an exception from Write leaves the
            // file handle to be released later.
            _sw.Flush(); _sw.Close(); _sw.Dispose();
        }

        #endregion
    }
}
