/*
 * Sends NFS-e requests (lot submission, RPS query, lot-status query and cancellation) to a
 * municipal web service and reads back its answers. Each sending method builds its request XML
 * with MontaXMLDSFNet and, except for the lot-status query, signs it through a temporary file. It
 * then gets a service object from OperacoesWSNFSeFact and drives it by reflection, retrying as
 * many times as ConfiguracaoEmpresa.Tentativas allows. Answers are pushed into the caller's
 * servicoNFe object through its XMLNFeRetorno property. The Le* methods later parse the stored
 * answers with RetornoXMLDSFNet. The XmlEnvio and XmlRetorno fields are shared between calls, so
 * one instance should not run two operations at once.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using APP.Database.XMLDatabase;
using APP.Framework.ModeloDistribuicao;
using APP.Framework.ModeloNFSe;

using Microsoft.Win32;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every web-service call goes through reflection on two loosely typed objects. The first is
    /// the service proxy, where Proxy and Timeout are set and enviar, consultarNFSeRps,
    /// consultarLote or cancelar are invoked by name. The second is servicoNFe, where XMLNFeRetorno
    /// is set and the XmlPendencia* methods are invoked. Renaming any of those members elsewhere
    /// breaks this class only at run time.
    /// </summary>
    public class OperacoesNFSeCampinas : OperacoesNFSe
    {
        #region VARIAVEIS
        /// <summary>
        /// Holds the request of the most recent send: first the unsigned XML from MontaXMLDSFNet,
        /// then the signed text read back from the temporary file. Each sending method overwrites
        /// it.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Holds the parsed result from the last Le* call, which is also the value that call
        /// returns.
        /// </summary>
        private string XmlRetorno = string.Empty;
        #endregion

        #region RecepcaoLote
        /// <summary>
        /// Returns true as soon as one attempt gets an answer from enviar. If Tentativas is 0 or
        /// less, the loop never runs and the method returns false. On the last failed attempt it
        /// registers a pendency on servicoNFe and throws a new Exception that carries only a
        /// message.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // ServicePointManager.Expect100Continue is a process-wide setting. The caller's value
            // is saved here and written back just before the return.
            bool expect100ContinueOriginal = System.Net.ServicePointManager.Expect100Continue;
            System.Net.ServicePointManager.Expect100Continue = false;
            // The signed request is built from docto's data here. Everything after this point
            // sends this.XmlEnvio, never the unsigned text.
            MontaXMLDSFNet xml = new MontaXMLDSFNet(docto);
            this.XmlEnvio = xml.ReqEnvioLoteRPS();
            System.Random rnd = new Random(System.DateTime.Now.Millisecond);
            // The name is the processing folder, then "AssinandoNFSe.tmp", then a random
            // non-negative int, for example "AssinandoNFSe.tmp184467". The random suffix keeps
            // separate sends from picking the same file name.
            string arqVERIFICA = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqVERIFICA, this.XmlEnvio);             //Gera um arquivo TEMP
            // Signing works on a file path, so the XML is written to disk first and read back
            // afterwards. The later ReadToEnd only sees the signed content because this call has
            // already finished.
            Assinatura.AssinaXml(arqVERIFICA, false);                       //Assina o XML
            StreamReader streamEnvioAssinado = new StreamReader(arqVERIFICA); //Obtém a INFNFE do XML assinado
            this.XmlEnvio = streamEnvioAssinado.ReadToEnd();
            streamEnvioAssinado.Close();
            streamEnvioAssinado.Dispose();
            streamEnvioAssinado = null;
            // The temporary file is deleted once its signed text is in memory. The file exists
            // only between creation and this line.
            OperacoesArquivo.Deleta(arqVERIFICA);

            bool NfeOK = false;
            object servico = null;
            object cabecMsg = null;

            //Escolheu o Serviço a ser executado
            OperacoesWSNFSeFact svc = new OperacoesWSNFSeFact();
            // The factory fills servico by ref with the proxy for lot submission. Every reflective
            // call below depends on this object not being null.
            svc.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type objNfeType = servicoNFe.GetType();

            //Aciona o Web-Service
            Certificado.RelacionarCertObj(servico);

            // Only the exact text "SIM" turns on the proxy. Any other value, including "sim",
            // leaves the service's default proxy in place.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is in seconds and Timeout takes milliseconds, so "30" becomes 30000.
            // A value that is not numeric throws here, before any attempt is made.
            int tmp_cnx = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1] { tmp_cnx });
            String cRetorno = string.Empty;

            //Gera Arquivo de Envio Ambiente de Prefeitura
            //------------
            string xmlEnvioNFSe = objNfeType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            // The signed request is stored as a transfer file. The file name comes from
            // servicoNFe's XMLNFeDados, which is passed in as the nomeArquivoEnvio argument.
            GeraXmlPrefeitura(this.XmlEnvio, xmlEnvioNFSe);
            //------------

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                //Envia a NFSe para a SEFAZ via WebService
                try
                {

                    // A failed connectivity check is thrown as an exception so it goes down the
                    // same retry path as a service error. Its message text is matched later to
                    // pick which kind of pendency to register.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The signed XML string is the only argument to enviar, and the answer comes
                    // back as a string. A non-string result would make this cast throw, and that
                    // counts as a failed attempt.
                    cRetorno = (String)tipoServico.InvokeMember("enviar", BindingFlags.InvokeMethod, null, servico, new object[1] { this.XmlEnvio });
                    // The raw answer is handed to servicoNFe unparsed. Reading it is left to
                    // LeReciboEnvio and VerificaRPSJaInformado.
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { cRetorno });

                    NfeOK = true;
                }
                catch (Exception exErroConexao)
                {

                    NfeOK = false;
                    // Only the final attempt raises an error. With Tentativas = 3, failures on
                    // attempts 1 and 2 each sleep and loop again, and a failure on attempt 3 falls
                    // into this block.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exErroConexao.Message);
                        // The message built for a missing internet connection contains this text,
                        // so that case is stored as an internet pendency. Every other failure is
                        // stored as a send pendency. In both cases the file names are the given
                        // prefixes plus ".XML".
                        if (exErroConexao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            objNfeType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            objNfeType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // A new Exception is thrown with the inner exception's message when there
                        // is one, which is usually where the service's real error sits. Otherwise
                        // it uses the outer message.
                        if (exErroConexao.InnerException == null)
                        {
                            throw new Exception(exErroConexao.Message);
                        }
                        else
                        {
                            throw new Exception(exErroConexao.InnerException.Message);
                        }
                    }
                    // Intervalo is in seconds. With Intervalo = 5, each failed attempt blocks the
                    // thread for 5000 ms before the next one.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                // A successful attempt ends the loop, so the service receives the request only
                // once.
                if (NfeOK) //sai do FOR caso tenha conectado ao WebService
                {
                    break;
                }
            }
            // The setting is written back to the value saved at the start of the method.
            System.Net.ServicePointManager.Expect100Continue = expect100ContinueOriginal;
            //Verifica se o WebService retorno OK
            return NfeOK;
        }

        /// <summary>
        /// Works like RecepcaoLote, but calls consultarNFSeRps and logs both the request and the
        /// answer. On the last failure it throws without registering any pendency, and it does not
        /// change Expect100Continue.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLDSFNet xml = new MontaXMLDSFNet(docto);
            // The RPS query is built from docto and signed the same way as a lot submission.
            this.XmlEnvio = xml.ReqConsultaNFSeRPS();

            System.Random rnd = new Random(System.DateTime.Now.Millisecond);
            string arqVERIFICA = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqVERIFICA, this.XmlEnvio);             //Gera um arquivo TEMP
            Assinatura.AssinaXml(arqVERIFICA, false);                       //Assina o XML
            StreamReader streamEnvioAssinado = new StreamReader(arqVERIFICA); //Obtém a INFNFE do XML assinado
            this.XmlEnvio = streamEnvioAssinado.ReadToEnd();
            streamEnvioAssinado.Close();
            streamEnvioAssinado.Dispose();
            streamEnvioAssinado = null;
            OperacoesArquivo.Deleta(arqVERIFICA);

            bool NfeOK = false;
            object servico = null;
            object cabecMsg = null;

            //Escolheu o Serviço a ser executado
            OperacoesWSNFSeFact svc = new OperacoesWSNFSeFact();
            svc.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type objNfeType = servicoNFe.GetType();

            //Aciona o Web-Service
            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1] { Proxy.DefinirProxy() });
            }
            int tmp_cnx = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1] { tmp_cnx });
            String cRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                //Envia a NFSe para a SEFAZ via WebService
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando Consulta NFSe por RPS: " + this.XmlEnvio);
                    // The whole signed query is sent as a single string. The answer is stored in
                    // XMLNFeRetorno exactly as received.
                    cRetorno = (String)tipoServico.InvokeMember("consultarNFSeRps", BindingFlags.InvokeMethod, null, servico, new object[1] { this.XmlEnvio });

                    LogApp.WriteMsg("Retorno do Enviando Consulta NFSe por RPS: " + cRetorno);
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { cRetorno });
                    NfeOK = true;
                }
                catch (Exception exErroConexao)
                {
                    NfeOK = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exErroConexao.Message);
                        if (exErroConexao.InnerException == null)
                        {
                            throw new Exception(exErroConexao.Message);
                        }
                        else
                        {
                            throw new Exception(exErroConexao.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (NfeOK) //sai do FOR caso tenha conectado ao WebService
                {
                    break;
                }
            }
            //Verifica se o WebService retorno OK
            return NfeOK;
        }

        /// <summary>
        /// Uses the answer from a previous lot submission saved at arqRetorno. It asks the service
        /// for the lot's situation until the service reports success or the attempts run out. This
        /// method neither returns a value nor signs its request.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument docRetornoProtocolo = new XmlDocument();
            // XmlDocument.Load throws if the file is missing or is not well-formed XML. That
            // happens before any network activity.
            docRetornoProtocolo.Load(@arqRetorno);

            string xmlConsulta = string.Empty;
            string numProtocolo = string.Empty;
            MontaXMLDSFNet montaXML = new MontaXMLDSFNet(docto);
            RetornoXMLDSFNet xml = new RetornoXMLDSFNet();
            // The protocol number is pulled out of the submission answer by ref. The query built
            // on the next line depends on it.
            xml.RetornoEnvioLoteRPS(docRetornoProtocolo.OuterXml, ref numProtocolo);
            xmlConsulta = montaXML.ConsultarSituacaoLoteRpsEnvio(numProtocolo);
            object servico = null;
            object cabecMsg = null;

            //Escolheu o Serviço a ser executado
            OperacoesWSNFSeFact svc = new OperacoesWSNFSeFact();
            // The factory fills servico with the proxy for lot-situation queries. It is configured
            // below with the same proxy and timeout rules as the other operations.
            svc.SituacaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type objNfeType = servicoNFe.GetType();

            //Aciona o Web-Service
            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1] { Proxy.DefinirProxy() });
            }
            int tmp_cnx = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1] { tmp_cnx });
            String cRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                //Envia ao Ws
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML de consulta lote: " + xmlConsulta);
                    cRetorno = (String)tipoServico.InvokeMember("consultarLote", BindingFlags.InvokeMethod, null, servico, new object[1] { xmlConsulta });

                    LogApp.WriteMsg("Retorno do Enviando XML de consulta lote: " + cRetorno);
                    string sucess = string.Empty;
                    string xmlNfse = string.Empty;
                    // The parser returns the content to keep and reports the lot situation in
                    // sucess by ref. The xmlNfse value it sets is overwritten below when sucess is
                    // "true".
                    cRetorno = xml.ConsultarSituacaoLoteRpsResposta(cRetorno, ref sucess, ref xmlNfse);
                    LogApp.WriteMsg("Situação do lote: " + sucess);

                    // Only the exact string "true" counts as processed. Any other situation,
                    // including an empty one, waits and uses up an attempt without raising an
                    // error.
                    if (sucess == "true")
                    {
                        // The text returned by ConsultarSituacaoLoteRpsResposta, not the raw
                        // service answer, is what servicoNFe receives.
                        xmlNfse = cRetorno;
                        objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlNfse });
                    }
                    else
                    {
                        // The lot is not ready yet, so the method waits Intervalo seconds and asks
                        // again. If this happens on the last attempt, the loop ends with no
                        // exception and no XMLNFeRetorno set.
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                }
                catch (Exception exErroConexao)
                {
                    // Only exceptions reach this block. On the last attempt a return pendency is
                    // registered before rethrowing, unlike a lot that is simply unfinished.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exErroConexao.Message);

                        objNfeType.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exErroConexao.InnerException == null)
                        {
                            throw new Exception(exErroConexao.Message);
                        }
                        else
                        {
                            throw new Exception(exErroConexao.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                // This line is reached only after a successful status, because both other paths
                // end with continue.
                break;
            }
        }

        /// <summary>
        /// Works like RecepcaoLote for cancellation. It signs the request from ReqCancelamentoNFSe,
        /// calls cancelar with retries, and registers an internet or send pendency on the last
        /// failure. The process-wide Expect100Continue is set to false and then written back.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool expect100ContinueOriginal = System.Net.ServicePointManager.Expect100Continue;
            System.Net.ServicePointManager.Expect100Continue = false;
            MontaXMLDSFNet xml = new MontaXMLDSFNet(docto);
            this.XmlEnvio = xml.ReqCancelamentoNFSe();

            System.Random rnd = new Random(System.DateTime.Now.Millisecond);
            string arqVERIFICA = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rnd.Next();
            OperacoesArquivo.CriaArquivo(arqVERIFICA, this.XmlEnvio);             //Gera um arquivo TEMP
            Assinatura.AssinaXml(arqVERIFICA, false);                       //Assina o XML
            StreamReader streamEnvioAssinado = new StreamReader(arqVERIFICA); //Obtém a INFNFE do XML assinado
            this.XmlEnvio = streamEnvioAssinado.ReadToEnd();
            streamEnvioAssinado.Close();
            streamEnvioAssinado.Dispose();
            streamEnvioAssinado = null;
            OperacoesArquivo.Deleta(arqVERIFICA);

            bool NfeOK = false;
            object servico = null;
            object cabecMsg = null;

            //Escolheu o Serviço a ser executado
            OperacoesWSNFSeFact svc = new OperacoesWSNFSeFact();
            svc.CancelaNFSe(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type objNfeType = servicoNFe.GetType();

            //Aciona o Web-Service
            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[1] { Proxy.DefinirProxy() });
            }
            int tmp_cnx = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[1] { tmp_cnx });
            String cRetorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                //Envia a NFSe para a SEFAZ via WebService
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando Cancelamento NFSE: " + this.XmlEnvio);
                    // The service method is named cancelar. The answer is logged and then stored
                    // in servicoNFe without any parsing.
                    cRetorno = (String)tipoServico.InvokeMember("cancelar", BindingFlags.InvokeMethod, null, servico, new object[1] { this.XmlEnvio });
                    LogApp.WriteMsg("Retorno do Enviando Cancelamento NFSE: " + cRetorno);

                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { cRetorno });
                    NfeOK = true;
                }
                catch (Exception exErroConexao)
                {
                    NfeOK = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exErroConexao.Message);
                        if (exErroConexao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            objNfeType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            objNfeType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (exErroConexao.InnerException == null)
                        {
                            throw new Exception(exErroConexao.Message);
                        }
                        else
                        {
                            throw new Exception(exErroConexao.InnerException.Message);
                        }
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (NfeOK) //sai do FOR caso tenha conectado ao WebService
                {
                    break;
                }
            }
            System.Net.ServicePointManager.Expect100Continue = expect100ContinueOriginal;
            //Verifica se o WebService retorno OK
            return NfeOK;
        }

        /// <summary>
        /// Parses a submission answer with RetornoXMLDSFNet.Enviar and returns its main result. The
        /// protocol number and error message it fills by ref are not used here. The result is also
        /// kept in XmlRetorno.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string errorMsg = string.Empty;
            string numProtocolo = string.Empty;
            RetornoXMLDSFNet xml = new RetornoXMLDSFNet();
            XmlRetorno = xml.Enviar(retorno, ref numProtocolo, ref errorMsg);

            return XmlRetorno;
        }

        /// <summary>
        /// The returned string and the XMLNFeRetorno value can differ. When an authorized note is
        /// found, servicoNFe gets that note and the caller gets the parser's result. In every other
        /// case both get the same string.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            LogApp.WriteMsg("retorno: " + retorno);
            Type objNfeType = servicoNFe.GetType();
            try
            {
                string _nfAutorizada = string.Empty;
                RetornoXMLDSFNet xml = new RetornoXMLDSFNet();
                // _nfAutorizada is filled by ref only when the answer contains an authorized note.
                // An empty value sends control to the error branch below.
                XmlRetorno = xml.ConsultaLoteRpsResposta(retorno, ref _nfAutorizada);
                LogApp.WriteMsg("XmlRetorno: " + XmlRetorno);

                if (!string.IsNullOrEmpty(_nfAutorizada))
                {
                    LogApp.WriteMsg("_nfAutorizada: " + _nfAutorizada);
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _nfAutorizada });
                }
                else
                {
                    LogApp.WriteMsg("XmlRetorno1: " + XmlRetorno);
                    // A bare "200" result is replaced with an error fragment, so the caller sees a
                    // readable description and not just the code.
                    if (XmlRetorno == "200")
                    {
                        XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                    }
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // Any parsing failure gives the same fragment as the "200" case. This way
                // servicoNFe always receives a value, and no exception leaves this method.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Follows the same pattern as LeReciboConsultaLote, but for cancellation answers. Here a
        /// parsing exception gives code 999 with the exception message, not a fixed text.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            Type objNfeType = servicoNFe.GetType();

            try
            {
                string _nfAutorizada = string.Empty;
                RetornoXMLDSFNet xml = new RetornoXMLDSFNet();
                // The parser's return value acts as the error text, and the cancelled note comes
                // back in _nfAutorizada by ref.
                XmlRetorno = xml.Cancelar(retorno, ref _nfAutorizada);

                if (!string.IsNullOrEmpty(_nfAutorizada))
                {
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _nfAutorizada });
                    if (XmlRetorno == string.Empty) XmlRetorno = "100"; //Cancelar devolve vazio quando não há erros
                }
                else
                {
                    objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeRetornoCancelamento(object servicoNFe, string retorno). Erro: " + ex.Message);
                // The exception message is placed into the fragment as it is, so characters such
                // as "<" end up inside the error XML without escaping.
                XmlRetorno = "<Erro>999</Erro><DescErro>" + ex.Message + "</DescErro>";
                objNfeType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }
        #endregion

        #region Métodos Auxiliares
        /// <summary>
        /// Returns true when the answer says the RPS was already sent. That shows up either as the
        /// code E10 between tags, for example "&lt;Codigo&gt;E10&lt;/Codigo&gt;", or as one of the
        /// two phrases.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            // Everything is uppercased before matching, so the checks ignore case. An accented
            // "já" becomes "JÁ" and matches the first phrase.
            return (retorno.ToUpper().Contains(">E10<") || (retorno.ToUpper().Contains("RPS JÁ INFORMADO")) || retorno.ToUpper().Contains("RPS JA PROCESSADO"));
        }

        /// <summary>
        /// Despite the parameter names, the first argument is the XML content and the second is
        /// only the source for the file name. RecepcaoLote passes the signed request and
        /// servicoNFe's XMLNFeDados, in that order.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            //Recebe a Nota Confirmada
            string Nota = xml.ToString();

            //Grava a Nota no Processamento
            string arqENVIO = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\"
                                + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML")
                                + "-NFCE-ENV-TRANSF.XML";

            // The file is written to the processing folder, copied to backup and deleted right
            // away, so only the backup copy remains. The name ends in "-NFCE-ENV-TRANSF.XML".
            OperacoesArquivo.CriaArquivo(arqENVIO, Nota);
            OperacoesArquivo.GravaBackup(arqENVIO, "");
            OperacoesArquivo.Deleta(arqENVIO);

            // The full XML content is written to the application log after the file is stored.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
        #endregion
    }
}
