/*
 * Builds, signs and sends NFS-e requests (issue, query by RPS, cancel) to a web service whose
 * client object comes from OperacoesWSNFSeFact and is driven only by reflection, then reads the
 * replies back. Issue and cancel share one path: XMLISSWeb2 builds a typed request, which is
 * serialized, written to a temporary file, signed there, and deserialized again before sending.
 * Each send sets the certificate, optional proxy and timeout on the client, then retries up to
 * ConfiguracaoEmpresa.Tentativas times. Every reply, or an error marker, is pushed into the
 * caller's servicoNFe object through its XMLNFeRetorno property. The Le* methods parse stored
 * replies with RetornoXMLISSWeb2 and share the XmlRetorno field.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;
using APP.Framework.ArmazenaXML;
using APP.Framework.HomologaWebServices;
using APP.Framework.ModeloNFSe;
using APP.Framework.NfceWebServices;
using APP.Framework.WebServices;
using APP.Framework.WSHomologacaoNFSe;
using APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro;
using APP.Framework.WSProducaoNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Specialisation of OperacoesNFSe; every call on the web service client and on servicoNFe goes
    /// through Type.InvokeMember, so a missing member name fails at run time with a reflection
    /// exception rather than at compile time.
    /// </summary>
    public class OperacoesNFSeNiteroi : OperacoesNFSe
    {
        #region Construtor

        public OperacoesNFSeNiteroi()
        {
        }

        #endregion Construtor

        #region Atributos

        /// <summary>
        /// Receives the signed request text read back from the temporary file in RecepcaoLote and
        /// CancelaNFSe; each call overwrites it.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed result from LeReciboConsultaLote or LeRetornoCancelamento, shared by both,
        /// so it holds whichever ran last.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private bool consultaLote = false;

        #endregion Atributos

        #region Métodos Sobrescritos

        /// <summary>
        /// Returns true once an attempt succeeds; returns false without sending if Tentativas is
        /// zero or negative, and throws after the last failed attempt. Setup failures before the
        /// loop (serialization, signing, reflection on the client) are not retried.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSWeb2 xData = new XMLISSWeb2(docto);

            GerarNfseEnvio xml = xData.GerarNfseEnvio();

            XmlSerializer serializer = new XmlSerializer(xml.GetType());
            // Utf8StringWriter makes the XmlWriter declare UTF-8 instead of the UTF-16 a plain
            // StringWriter reports.
            var stringWriter = new Utf8StringWriter();
            var xmlWriter = XmlWriter.Create(stringWriter);
            serializer.Serialize(xmlWriter, xml);
            string xmlSerialized = stringWriter.ToString();
            // Drops the xsi and xsd declarations that XmlSerializer adds, leaving only the default
            // namespace; the match is exact text, so any change in attribute order or spacing
            // leaves the string untouched.
            xmlSerialized = xmlSerialized.Replace("<GerarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">", "<GerarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");

            // Seeding with the current millisecond gives a name like AssinandoNFSe.tmp123456 in
            // the processing folder; two calls in the same millisecond get the same seed and
            // therefore the same file name.
            Random rnd = new Random(DateTime.Now.Millisecond);
            //grava tmp
            string arqDestinoAssinarTemp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqDestinoAssinarTemp, xmlSerialized);

            //assina arquivo temporario
            Assinatura.AssinaXml(arqDestinoAssinarTemp, false);
            // The signing step rewrites the file in place, so this read sees the signed text, not
            // xmlSerialized.
            StreamReader srXML = new StreamReader(arqDestinoAssinarTemp);
            XmlEnvio = srXML.ReadToEnd();
            srXML.Close();
            srXML.Dispose();
            srXML = null;

            //devolve o arquivo assinado
            XmlSerializer serializer1 = new XmlSerializer(xml.GetType());
            // The object sent to the service is rebuilt from the signed file, so it carries only
            // what the serializer maps back from the signed XML.
            TextReader reader = new StreamReader(arqDestinoAssinarTemp);
            var xmlAssinado = (GerarNfseEnvio)serializer1.Deserialize(reader);

            // The reader must be closed before Deleta, or the file is still open when it is
            // removed.
            reader.Close();
            //Deleta arquivo temporario
            OperacoesArquivo.Deleta(arqDestinoAssinarTemp);

            bool wsOk = false;

            object servProc = null; //Serviço do WebService (Inicia o objeto que fará a conexão)
            object cabMsg = null; //Cabeçalho

            // The factory fills servProc (the web service client) and cabMsg by ref; servProc must
            // be non-null or GetType below throws.
            OperacoesWSNFSeFact o = new OperacoesWSNFSeFact();
            o.RecepcaoLote(ref servProc, ref cabMsg);
            Type servProcType = servProc.GetType();
            Type servicoNFeType = servicoNFe.GetType();

            //Passa o certificado digital para o WS
            Certificado.RelacionarCertObj(servProc);

            //Proxy

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // The proxy is set only when UtilizaProxy is exactly "SIM", a case-sensitive
                // match.
                servProcType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servProc, new object[] { Proxy.DefinirProxy() });
            }

            //Tempo de resposta para TimeOut
            int timeOutTime = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            // AguardaConexao is in seconds: "30" becomes 30000 ms; a non-numeric value throws
            // FormatException here, before any send.
            servProcType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servProc, new object[] { timeOutTime });

            // obtem o xml da nota com o método auxiliar
            string xmlNota = servicoNFeType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();

            //Envio de XML para a Prefeitura
            GeraXmlPrefeitura(xml, xmlNota);

            // With Tentativas = 3, failures on attempts 1 and 2 sleep Intervalo seconds each, and
            // a failure on attempt 3 records the pendency and throws.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    //Verifica se existe conexão com a internet. 
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // RecepcionarLoteRps receives the deserialized signed object; its
                    // GerarNfseResposta is turned back into XML so it can be logged and stored as
                    // text.
                    var retorno = AuxiliarNFSe.SerializeXml((GerarNfseResposta)servProcType.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servProc, new Object[] { xmlAssinado }));
                    LogApp.WriteMsg("Retorno do Enviando XML: " + retorno.OuterXml);

                    // grava o xml do retorno na nota

                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno.OuterXml });
                    // Only reached if every step above succeeded, so a failure while storing the
                    // reply also counts as a failed attempt and is retried.
                    wsOk = true;                  
                }
                catch (Exception excecao)
                {
                    wsOk = false;
                    // Tentativas is parsed again on each failure, so the last attempt is the one
                    // whose index equals its current value.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excecao.Message);

                        if (excecao.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + excecao.InnerException.Message);
                        }

                        // Matches the text thrown above when there is no connection; any other
                        // failure is recorded as a send pendency instead. Both calls pass the file
                        // names with ".XML" appended.
                        if (excecao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.Default | BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.Default | BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The rethrown exception keeps only one message, the inner one when
                        // present, so the original type and stack trace are lost to the caller.
                        if (excecao.InnerException == null)
                        {
                            throw new Exception(excecao.Message);
                        }
                        else
                        {
                            throw new Exception(excecao.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Intervalo is in seconds and blocks the calling thread; on a UI thread
                        // the window stops responding during the wait.
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Leaves the loop on the first success, so the service is not called again.
                if (wsOk)
                {
                    break; //sai do loop
                }
            }

            return wsOk;
        }

        /// <summary>
        /// Returns true on success and also when Tentativas is zero or negative, because nothing in
        /// the loop changes the result; failures surface only as exceptions.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSWeb2 xData = new XMLISSWeb2(docto);

            // The query request comes from EnviarLoteRpsResposta and is sent unsigned, unlike
            // issue and cancel.
            ConsultarNfseRpsEnvio xml = xData.EnviarLoteRpsResposta();

            object servProc = null; //Serviço do WebService (Inicia o objeto que fará a conexão)
            object cabMsg = null; //Cabeçalho

            OperacoesWSNFSeFact o = new OperacoesWSNFSeFact();
            o.ConsultaNFSe_RPS(ref servProc, ref cabMsg);
            Type servProcType = servProc.GetType();
            Type servicoNFeType = servicoNFe.GetType();

            //Passa o certificado digital para o WS
            Certificado.RelacionarCertObj(servProc);

            //Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servProcType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servProc, new object[] { Proxy.DefinirProxy() });
            }

            //Tempo de resposta para TimeOut
            int timeOutTime = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            servProcType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servProc, new object[] { timeOutTime });

            ConsultarNfseRpsResposta retorno;
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    //Verifica se existe conexão com a internet.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // Unlike RecepcionarLoteRps, this call passes CodPrefeitura and
                    // SenhaPrefeitura next to the request object.
                    retorno = (ConsultarNfseRpsResposta)servProcType.InvokeMember("consultarNfsePorRps", BindingFlags.InvokeMethod, null, servProc,
                        new Object[] { xml, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });

                    // Interpolating the reply object logs its ToString() result, not its XML.
                    LogApp.WriteMsg($"Retorno ConsultaNFSe_RPS: {retorno}");

                    // grava o xml do retorno na nota
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { AuxiliarNFSe.SerializeXml(retorno).OuterXml });
                    // Breaks directly on success instead of using a flag, which is why this method
                    // needs no wsOk.
                    break; //sai do loop
                }
                catch (Exception excecao)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excecao.Message);

                        if (excecao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            // A non-connection failure here is recorded as a reply pendency
                            // (XmlPendenciaRetornoNFSe), not a send pendency.
                            servicoNFeType.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (excecao.InnerException == null)
                        {
                            throw new Exception(excecao.Message);
                        }
                        else
                        {
                            throw new Exception(excecao.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Makes no web call; it loads the reply file at arqRetorno and stores its XML in
        /// servicoNFe, so a missing or malformed file throws from Load.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno,MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            System.Xml.XmlDocument retorno = new System.Xml.XmlDocument();
            retorno.Load(arqRetorno);

            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno.OuterXml });
        }

        /// <summary>
        /// Same flow as RecepcaoLote, including signing, retry, pendency handling and return value,
        /// but it builds a CancelarNfseEnvio.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSWeb2 xData = new XMLISSWeb2(docto);

            CancelarNfseEnvio xml = xData.CancelarNfseEnvio();

            XmlSerializer serializer = new XmlSerializer(xml.GetType());
            var stringWriter = new Utf8StringWriter();
            var xmlWriter = XmlWriter.Create(stringWriter);
            serializer.Serialize(xmlWriter, xml);
            string xmlSerialized = stringWriter.ToString();
            // Same namespace trimming as for the issue request, here applied to the
            // CancelarNfseEnvio root element.
            xmlSerialized = xmlSerialized.Replace("<CancelarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">", "<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");

            Random rnd = new Random(DateTime.Now.Millisecond);
            //grava tmp
            string arqDestinoAssinarTemp = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqDestinoAssinarTemp, xmlSerialized);

            //assina arquivo temporario
            Assinatura.AssinaXml(arqDestinoAssinarTemp, false);
            StreamReader srXML = new StreamReader(arqDestinoAssinarTemp);
            XmlEnvio = srXML.ReadToEnd();
            srXML.Close();
            srXML.Dispose();
            srXML = null;

            //devolve o arquivo assinado
            XmlSerializer serializer1 = new XmlSerializer(xml.GetType());
            TextReader reader = new StreamReader(arqDestinoAssinarTemp);
            var xmlAssinado = (CancelarNfseEnvio)serializer1.Deserialize(reader);

            reader.Close();
            //Deleta arquivo temporario
            OperacoesArquivo.Deleta(arqDestinoAssinarTemp);

            bool wsOk = false;

            object servProc = null; //Serviço do WebService (Inicia o objeto que fará a conexão)
            object cabMsg = null; //Cabeçalho

            OperacoesWSNFSeFact o = new OperacoesWSNFSeFact();
            // The client comes from the factory's RecepcaoLote method, so cancel uses the same
            // kind of client object as issue.
            o.RecepcaoLote(ref servProc, ref cabMsg);
            Type servProcType = servProc.GetType();
            Type servicoNFeType = servicoNFe.GetType();

            //Passa o certificado digital para o WS
            Certificado.RelacionarCertObj(servProc);

            //Proxy

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                servProcType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servProc, new object[] { Proxy.DefinirProxy() });
            }

            //Tempo de resposta para TimeOut
            int timeOutTime = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            servProcType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servProc, new object[] { timeOutTime });
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    //Verifica se existe conexão com a internet. 
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // cancelarNfse gets the signed cancel object plus CodPrefeitura and
                    // SenhaPrefeitura, and its reply is serialized to XML before being stored.
                    var retorno = (CancelarNfseResposta)servProcType.InvokeMember("cancelarNfse", BindingFlags.InvokeMethod, null, servProc, new Object[] { xmlAssinado
                        , ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });

                    // grava o xml do retorno na nota
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { AuxiliarNFSe.SerializeXml(retorno).OuterXml });
                    wsOk = true;
                }
                catch (Exception excecao)
                {
                    wsOk = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excecao.Message);

                        if (excecao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFeType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.Default | BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            // A failed cancel is filed with the same send pendency method used for
                            // a failed issue.
                            servicoNFeType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.Default | BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (excecao.InnerException == null)
                        {
                            throw new Exception(excecao.Message);
                        }
                        else
                        {
                            throw new Exception(excecao.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (wsOk)
                {
                    break; //sai do loop
                }
            }

            // False only when Tentativas is zero or negative; otherwise it is true, or the method
            // has already thrown.
            return wsOk;
        }

        /// <summary>
        /// Parses a GerarNfse reply text and returns the result of RetornoXMLISSWeb2 directly, with
        /// no catch, so parse errors reach the caller.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLISSWeb2 retornoXML = new RetornoXMLISSWeb2();
            return retornoXML.GerarNfseResposta(retorno);
        }

        /// <summary>
        /// On success it returns the parser's result; if anything in the try throws, it returns the
        /// fixed code "200" and leaves servicoNFe unchanged.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type servicoNFeType = servicoNFe.GetType();

            try
            {
                string vRetornoXmlNFe = string.Empty;
                RetornoXMLISSWeb2 retornoXML = new RetornoXMLISSWeb2();
                XmlRetorno = retornoXML.ConsultaLoteResposta(retorno, ref vRetornoXmlNFe);

                // Stores the NFS-e XML the parser extracted when there is one, and otherwise
                // stores the parser's summary result.
                if (!string.IsNullOrEmpty(vRetornoXmlNFe))
                {
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { vRetornoXmlNFe });
                }
                else
                {
                    servicoNFeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // This fallback also covers a failure of the reflection call that stores the
                // reply.
                XmlRetorno = "200";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// On error it returns a fragment such as
        /// &lt;Erro&gt;200&lt;/Erro&gt;&lt;DescErro&gt;message&lt;/DescErro&gt;, which has two root
        /// elements, so callers can't load it as one XML document.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string vRetornoXmlCanc = string.Empty;
                RetornoXMLISSWeb2 retornoXML = new RetornoXMLISSWeb2();
                XmlRetorno = retornoXML.CancelarNfseResposta(retorno, ref vRetornoXmlCanc);

                // Stores the extracted cancel XML as it is, even when the parser left it empty.
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { vRetornoXmlCanc });
            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        #endregion Métodos Sobrescritos

        #region Implementação

        /// <summary>
        /// StringWriter reports UTF-16 by default, and XmlWriter copies that into the XML
        /// declaration; this override makes the declaration say utf-8.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Checks whether a reply says the RPS was already informed, so a repeated submission can
        /// be recognised; the check ignores case because the text is upper-cased first.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            bool existeRPS = false;
            if (retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
            {
                existeRPS = true;
            }
            return existeRPS;
        }

        #endregion Implementação

        #region Envio de XML para a Prefeitura

        /// <summary>
        /// Logs the unsigned issue request and keeps a backup of it; the temporary file is deleted
        /// right after GravaBackup, so only the backup copy remains.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast means only a GerarNfseEnvio can be passed; any other object throws
            // InvalidCastException.
            string t = AuxiliarNFSe.SerializeXml((GerarNfseEnvio)xml).OuterXml;

            // The file name comes from ExtraiNomeArq applied to nomeArquivoEnvio with the NFC-e
            // send extension plus ".XML" removed, followed by the suffix -NFCE-ENV-TRANSF.XML.
            string arqEnvioTransf = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnvioTransf, t);
            OperacoesArquivo.GravaBackup(arqEnvioTransf, "");
            OperacoesArquivo.Deleta(arqEnvioTransf);

            LogApp.WriteMsg("Enviando XML: " + t);
        }

        #endregion Envio de XML para a Prefeitura
    }
}
