/*
 * Builds, signs and sends NFS-e requests to one municipal web service, and turns the replies into
 * text stored on a caller-supplied service object. Issuing and cancelling follow the same path. A
 * XMLISSWeb2Guararapes builder creates the request from the document, and it is serialized to
 * UTF-8 XML and written to a temporary file. The file is signed in place, read back into XmlEnvio
 * and deserialized into the typed request, then deleted. A service object from OperacoesWSNFSeFact
 * gets a certificate, an optional proxy and a timeout, and is called by reflection inside a retry
 * loop whose attempt count and pause come from ConfiguracaoEmpresa. Each result is written by
 * reflection into the XMLNFeRetorno property of servicoNFe, and the Le* methods parse returns
 * through RetornoXMLISSWeb2, keeping the latest in XmlRetorno.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using APP.Database.XMLDatabase;
using APP.Framework.WSProducaoNFSe.SP_P_Guararapes;
using System.Reflection;
using APP.Framework.ModeloNFSe;
using System.Windows.Forms;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Operations for this municipality; every web-service call is made by reflection, so member
    /// names passed to InvokeMember must match the generated proxy and the servicoNFe type exactly.
    /// </summary>
    public class OperacoesNFSeGuararapes : OperacoesNFSe
    {
        private bool consultaLote;

        /// <summary>
        /// Issues an NFS-e for docto and returns true once one attempt succeeds; on the last failed
        /// attempt it records a pending file and throws instead of returning false.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var _XMLISSWeb2 = new XMLISSWeb2Guararapes(docto);
            var xmlEnvioGerar = _XMLISSWeb2.GerarNfseEnvio();

            XmlSerializer serializer = new XmlSerializer(xmlEnvioGerar.GetType());
            //Cria o Stream aonde sera armazenado o XML
            Utf8StringWriter stringWriter = new Utf8StringWriter();
            //Cria o XML Writer
            XmlWriter xmlWriter = XmlWriter.Create(stringWriter);
            //Serializa Objeto para XML
            serializer.Serialize(xmlWriter, xmlEnvioGerar);
            //Cria a String XML
            string xmlGerado = stringWriter.ToString();

            // The random number only makes the temporary file name vary between calls that share
            // the processing folder.
            Random numrandom = new Random(DateTime.Now.Millisecond);

            string caminhoXml = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + numrandom.Next();

            // XmlSerializer adds xsi and xsd namespace declarations to the root; this strips them
            // so the signed XML has a bare root, but only when they appear in exactly this order
            // and spacing.
            xmlGerado = xmlGerado.Replace(@"<GerarNfseEnvio xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">", @"<GerarNfseEnvio>");

            OperacoesArquivo.CriaArquivo(caminhoXml, xmlGerado);
            
            // Signing rewrites the temporary file, so everything read from caminhoXml after this
            // point is the signed XML.
            Assinatura.AssinaXml(caminhoXml, false);

            StreamReader reader = new StreamReader(caminhoXml);

            // XmlEnvio keeps the signed text for this instance; the reader is closed before the
            // file is opened again below.
            XmlEnvio = reader.ReadToEnd();

            reader.Close();
            reader.Dispose();
            reader = null;

            LogApp.WriteMsg("============================================== XML: " + XmlEnvio);
            
            // The request sent is rebuilt from the signed file rather than taken from
            // xmlEnvioGerar, so the typed object carries whatever the signer added.
            var _Xml = new XmlSerializer(xmlEnvioGerar.GetType());
            TextReader Texto = new StreamReader(caminhoXml);
            var xmlEnviar = (GerarNfseEnvio)_Xml.Deserialize(Texto);
            Texto.Close();

            OperacoesArquivo.Deleta(caminhoXml);

            bool funcionou = false;            
            object servico = null;
            object cabecMsg = null;

            var fact = new OperacoesWSNFSeFact();
            // The factory fills servico through the ref argument; if it leaves it null, the
            // GetType call below throws NullReferenceException.
            fact.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            // The proxy is set only when UtilizaProxy is exactly "SIM", because Equals here is
            // case-sensitive.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and Timeout expects milliseconds, e.g. "30" becomes
            // 30000.
            int tempoConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tempoConexao });

            string XMLNFeDados = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();


            // Tentativas is read again on each pass; with Tentativas 3 and Intervalo 5 there are
            // up to three calls with a 5-second sleep after each of the first two failures. With
            // Tentativas 0 the loop never runs and the method returns false.
            for (int nTentativas = 1; nTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); nTentativas++)
            {
                try
                {
                    // A missing connection is raised as an exception so that it uses the same
                    // retry path, and its text is recognised again in the catch.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);                        
                    }

                    LogApp.WriteMsg("-------------------Enviando XML: " + xmlEnviar.SerializeXml().OuterXml);
                                                            
                    // The typed response is turned back into an XML string so that servicoNFe
                    // receives plain text.
                    var retornoDocto = ((GerarNfseResposta)tipoServico.InvokeMember("gerarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { xmlEnviar, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura })).SerializeXml().OuterXml;
                    LogApp.WriteMsg("Retorno do Enviando XML: " + retornoDocto);

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoDocto });

                    funcionou = true;
                }
                catch (Exception ex)
                {
                    funcionou = false;
                    // Only the final failure is logged and reported; earlier failures just wait
                    // and retry.
                    if (nTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // InvokeMember wraps errors from the called method in
                        // TargetInvocationException, so the real service error is usually in the
                        // inner exceptions, logged here up to two levels.
                        if (ex.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.Message);
                        }
                        if (ex.InnerException != null && ex.InnerException.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.InnerException.Message);
                        }
                        // The upper-cased message is matched against the upper-case connectivity
                        // text, choosing the internet-pending handler over the send-pending one;
                        // both receive the final names with ".XML" appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        // A new Exception carries only the message, preferring the inner one, so
                        // the original exception type and stack trace do not reach the caller.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (funcionou) break;
            }

            return funcionou;
        }

        /// <summary>
        /// Looks up an issued NFS-e by its RPS without signing the request, and stores the
        /// serialized reply in XMLNFeRetorno.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var _XMLISSWeb2 = new XMLISSWeb2Guararapes(docto);            
            var consulta = _XMLISSWeb2.EnviarLoteRpsResposta();

            object servico = null;
            object cabecMsg = null;
            var fact = new OperacoesWSNFSeFact();
            fact.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int tempoConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tempoConexao });

            for (int nTentativas = 1; nTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); nTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    
                    // The request is wrapped in a one-item list so the SerializeXml extension can
                    // turn it into loggable XML.
                    LogApp.WriteMsg("Enviando ConsultarNfsePorRps: " + (new List<ConsultarNfseRpsEnvio> { consulta }.SerializeXml().OuterXml));
                    var respConsNFSeRps = (ConsultarNfseRpsResposta)tipoServico.InvokeMember("consultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[] { consulta, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });                    
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { new List<ConsultarNfseRpsResposta> { respConsNFSeRps }.SerializeXml().OuterXml });
                    // Success leaves the loop at once; there is no success flag here, unlike the
                    // issuing and cancelling methods.
                    break;
                }
                catch (Exception ex)
                {
                    if (nTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Non-connectivity failures go to XmlPendenciaRetornoNFSe here, not to the
                        // send-pending handler used when issuing.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }

            // True means only that no exception escaped, which includes the case where Tentativas
            // is 0 and no call was made.
            return true;
        }

        /// <summary>
        /// Loads the return file at arqRetorno and puts its whole XML into XMLNFeRetorno; a missing
        /// or malformed file throws from Load.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument retorno = new XmlDocument();
            retorno.Load(arqRetorno);

            Type tipoServicoNFe = servicoNFe.GetType();

            tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno.OuterXml });
        }

        /// <summary>
        /// Cancels an NFS-e using the same build, strip, sign, reload and retry steps as
        /// RecepcaoLote, but with a CancelarNfseEnvio request.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var _XMLISSWeb2 = new XMLISSWeb2Guararapes(docto);
            var xmlEnvioGerar = _XMLISSWeb2.CancelarNfseEnvio();

            XmlSerializer serializer = new XmlSerializer(xmlEnvioGerar.GetType());
            //Cria o Stream aonde sera armazenado o XML
            Utf8StringWriter stringWriter = new Utf8StringWriter();
            //Cria o XML Writer
            XmlWriter xmlWriter = XmlWriter.Create(stringWriter);
            //Serializa Objeto para XML
            serializer.Serialize(xmlWriter, xmlEnvioGerar);            
            //Cria a String XML
            string xmlGerado = stringWriter.ToString();

            // The namespace declarations are stripped before the file name is chosen; only
            // stripping before signing matters.
            xmlGerado = xmlGerado.Replace(@"<CancelarNfseEnvio xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">", @"<CancelarNfseEnvio>");

            Random numrandom = new Random(DateTime.Now.Millisecond);
            string caminhoXml = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + numrandom.Next();

            OperacoesArquivo.CriaArquivo(caminhoXml, xmlGerado);

            Assinatura.AssinaXml(caminhoXml, false);
            
            StreamReader reader = new StreamReader(caminhoXml);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;

            XmlSerializer _Xml = new XmlSerializer(xmlEnvioGerar.GetType());
            TextReader Texto = new StreamReader(caminhoXml);
            var _Evento = (CancelarNfseEnvio)_Xml.Deserialize(Texto);
            Texto.Close();

            OperacoesArquivo.Deleta(caminhoXml);

            bool funcionou = false;
            object servico = null;
            object cabecMsg = null;

            var fact = new OperacoesWSNFSeFact();
            // The service object is obtained through the factory's RecepcaoLote method, and
            // cancelarNfse is invoked on that object.
            fact.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            int tempoConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { tempoConexao });

            for (int nTentativas = 1; nTentativas <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); nTentativas++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    
                    var cancelar = (CancelarNfseResposta)tipoServico.InvokeMember("cancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { _Evento, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });
                    // The reply is wrapped in a one-item list before serializing, so the stored
                    // XML has a list root rather than a bare CancelarNfseResposta.
                    var Retorno = new List<CancelarNfseResposta> { cancelar }.SerializeXml().OuterXml;

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { Retorno });

                    funcionou = true;
                }
                catch (Exception ex)
                {
                    funcionou = false;
                    if (nTentativas == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        // On the last failure, connectivity errors go to the internet-pending
                        // handler and all others to the send-pending handler, matching
                        // RecepcaoLote.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (funcionou) break;
            }

            return funcionou;
        }

        /// <summary>
        /// Delegates parsing of an issuing reply to RetornoXMLISSWeb2 and does not touch XmlRetorno
        /// or servicoNFe.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLISSWeb2 _RetornoXML = new RetornoXMLISSWeb2();
            return _RetornoXML.GerarNfseResposta(retorno);
        }

        /// <summary>
        /// Parses a lot-query reply into XmlRetorno and stores either the XML produced by the
        /// parser or, when that is empty, the parsed result itself in XMLNFeRetorno.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            // Pega o tipo do objeto passado.
            Type thServicoNFE = servicoNFe.GetType();

            try
            {
                string retornoXML = string.Empty;
                RetornoXMLISSWeb2 _RetornoXML = new RetornoXMLISSWeb2();
                XmlRetorno = _RetornoXML.ConsultaLoteResposta(retorno, ref retornoXML);

                if (!string.IsNullOrEmpty(retornoXML))
                {
                    thServicoNFE.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoXML });
                }
                else
                {
                    thServicoNFE.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // Any failure, including one from the reflection call, is swallowed and reported
                // to the caller only as the string "200".
                XmlRetorno = "200";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a cancellation reply and stores the parser's XML output in XMLNFeRetorno even
        /// when that output is empty.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string retornoXML = string.Empty;
                RetornoXMLISSWeb2 _RetornoXML = new RetornoXMLISSWeb2();
                XmlRetorno = _RetornoXML.CancelarNfseResposta(retorno, ref retornoXML);

                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoXML });
            }
            catch (Exception ex)
            {
                // On failure the caller gets a fragment of two sibling elements, code 200 in Erro
                // and the exception message in DescErro, instead of the parsed result.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Per-instance state: XmlEnvio holds the last signed request and XmlRetorno the last
        /// parsed return, both overwritten by the next call.
        /// </summary>
        private string XmlEnvio = string.Empty;
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Returns true when the upper-cased reply contains the given text; a null retorno throws
        /// NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            bool existeRPSSalvo = false;

            if (retorno.ToUpper().Contains("RPS JÁ IXTANIADO"))
                existeRPSSalvo = true;

            return existeRPSSalvo;
        }

        /// <summary>
        /// Saves a serialized GerarNfseEnvio under a name built from nomeArquivoEnvio, passes it to
        /// GravaBackup and removes it from the processing folder; any other object type throws
        /// InvalidCastException on the cast.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            //Converte o Objeto em XML
            var Conteudo = ((GerarNfseEnvio)xml).SerializeXml().OuterXml;

            string ArquivoSaida = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" +
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
                "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(ArquivoSaida, Conteudo);

            OperacoesArquivo.GravaBackup(ArquivoSaida, "");
            OperacoesArquivo.Deleta(ArquivoSaida);
            LogApp.WriteMsg("Enviando XML: " + Conteudo);
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default, and XmlWriter copies that into the XML
        /// declaration; overriding Encoding makes the declaration say utf-8.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
