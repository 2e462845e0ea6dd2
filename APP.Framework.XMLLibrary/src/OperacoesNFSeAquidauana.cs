/*
 * Sends NFS-e requests to a web-service client obtained from OperacoesWSNFSeFact and reads the
 * replies; the requests are lot reception, lot status query, query by RPS and cancellation. Each
 * sending method builds its request XML with XMLISSOnlineAeg from an MDoctoNFSe and keeps it in
 * XmlEnvio. It then sets the client's proxy and timeout by reflection from ConfiguracaoEmpresa and
 * calls the named service method inside a retry loop. Reply strings are written back by reflection
 * to the caller's servicoNFe object through its XMLNFeRetorno property. In most operations a final
 * failure calls the caller's pending-folder methods and rethrows the error. The LeRecibo/LeRetorno
 * methods parse replies with RetornoXMLISSOnlineAeg and keep the result in XmlRetorno.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using APP.Framework.ModeloNFSe;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Implements OperacoesNFSe for one municipal service; every web-service and servicoNFe access
    /// is a late-bound InvokeMember call, so the member names in the strings must match the client
    /// and the servicoNFe type exactly, or a missing-member exception is thrown at runtime.
    /// </summary>
    public class OperacoesNFSeAquidauana : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote when the status reply code is "3" or "4".
        /// </summary>
        private bool consultaLote;
        /// <summary>
        /// Request XML of the most recent operation; every sending method reassigns it before
        /// configuring the client, so a request from an earlier call is not resent.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last reply parsed by the LeRecibo/LeRetorno methods, which is also their return value.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;

        /// <summary>
        /// Sends the RPS lot synchronously and returns true once a reply string was received and
        /// stored in servicoNFe.XMLNFeRetorno, without inspecting its content; finalArqEnvio and
        /// finalArqRetorno, with ".XML" appended, only name the pending files on the final failure.
        /// </summary>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            // The request is built once before the loop, so every retry resends the same XML.
            this.XmlEnvio = new XMLISSOnlineAeg(docto, "").EnviarLoteRpsEnvio();

            bool operacaoEfetuada = false;

            Object oWebService = null;
            Object dadosRetorno = null;

            OperacoesWSNFSeFact servicoEnvio = new OperacoesWSNFSeFact();

            // The factory fills oWebService by reference; the next line calls GetType on it, so a
            // null client ends the method with a NullReferenceException before any attempt.
            servicoEnvio.RecepcaoLote(ref oWebService, ref dadosRetorno);

            //Recupera tipos dos objetos
            System.Type tipoObjCliente = oWebService.GetType();
            System.Type tipoEnvio = servicoNFe.GetType();

            // Equals is case-sensitive, so only the exact text "SIM" turns the proxy on.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoObjCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, oWebService, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and the client Timeout in milliseconds, e.g. 30 becomes
            // 30000.
            int aguardaConexao = Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoObjCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, oWebService, new object[] { aguardaConexao });

            String arqRetorno = String.Empty;
            // servicoNFe.XMLNFeDados is read by reflection to get the input file name, which
            // GeraXmlPrefeitura uses to name its copy.
            String nomeArquivoEnvio = tipoEnvio.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // The copy is written before the first attempt, so it is produced even when every
            // attempt fails.
            this.GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // The bound is re-read each pass; with Tentativas 3, attempts 1 and 2 sleep Intervalo
            // seconds after an error and attempt 3 moves the files to pending and rethrows, while
            // 0 or less skips the loop and returns false without contacting the service.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The connection check throws inside the try, so a missing connection counts
                    // as a failed attempt and gets the same retry and pending handling as a
                    // service error.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML(Execute): " + XmlEnvio);

                    // The service method takes the XML as a string and its result is cast to
                    // string, so a reply of another type fails the attempt.
                    arqRetorno = (String)tipoObjCliente.InvokeMember("RecepcionarLoteRpsSincrono", BindingFlags.InvokeMethod, null, oWebService, new object[] { XmlEnvio });
                    LogApp.WriteMsg("Retorno do Envio XML(Execute): " + arqRetorno);

                    //Grava dados da resposta na classe ServicoWebENVIO

                    tipoEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });
                    // Set only after the reply was stored, so an error in the XMLNFeRetorno setter
                    // also counts as a failed attempt.
                    operacaoEfetuada = true;
                }
                catch (Exception ex)
                {
                    operacaoEfetuada = false;
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        //Se errou a última tentativa de comunicação para enviar, 
                        //o erro correu na rede, joga pra pasta de pendência e 
                        //devolve a mensagem de erro para o método que enviou.
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // The connection-check message starts with this text, so a lost connection
                        // goes to the internet-pending method and any other error to the
                        // sending-pending method.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoEnvio.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoEnvio.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // Reflection wraps exceptions thrown inside the invoked member in
                        // TargetInvocationException, so the inner message is the service error
                        // itself; only that message text is passed on in a new Exception.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Intervalo is also in seconds, and the calling thread blocks for the
                        // whole wait.
                        System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Leaves the loop on the first success so the lot is not sent twice.
                if (operacaoEfetuada == true)
                    break;
            }

            return operacaoEfetuada;
        }

        /// <summary>
        /// Reads the lot-sending reply from the file named by arqRetorno, takes its protocol, and
        /// polls the lot status with ConsultarLoteRps until a final code arrives or the attempts
        /// run out; results go to servicoNFe.XMLNFeRetorno or to consultaLote instead of a return
        /// value.
        /// </summary>
        public void SituacaoLote(Object servicoNFe, String arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            #region 1. Analisa XML de retorno do envio p/ montar XML de envio (ConsultarSituacaoLoteRPS)

            //Carrega XML de retorno do envio p/ montar XML de envio (ConsultarSituacaoLoteRPS)
            XmlDocument xmlDocRetorno = new XmlDocument();
            // XmlDocument.Load with a string treats it as a file path or URL, not XML text, so
            // arqRetorno here must name a file, unlike the retorno taken by LeReciboEnvio.
            xmlDocRetorno.Load(arqRetorno);

            //Carrega dados necessários para montar XML de consulta situacao do lote
            String protocolo = String.Empty;
            //Verifica dados de tags de erro e NroProtocolo para compor XML envio (ConsultarSituacaoLoteRPS)
            String numeroLote = String.Empty;
            // The same reader instance is reused inside the polling loop to parse each status
            // reply.
            RetornoXMLISSOnlineAeg retornoLeitura = new RetornoXMLISSOnlineAeg();
            // numeroLote and protocolo are filled by reference; only protocolo goes into the
            // status request, and the method's return value is discarded here.
            retornoLeitura.EnviarLoteRpsResposta(xmlDocRetorno.OuterXml, ref numeroLote, ref protocolo);

            //Montar XML de envio (ConsultarSituacaoLoteRPS)
            this.XmlEnvio = new XMLISSOnlineAeg(docto, "").ConsultarSituacaoLoteRpsEnvio(protocolo);

            #endregion

            #region 2. Envio XML via ConsultarSituacaoLoteRPS

            //objetos de controle
            Object oWebService = null;
            Object dadosResposta = null;

            OperacoesWSNFSeFact servicoEnvio = new OperacoesWSNFSeFact();

            //Pega webService definido para o UF e retira objeto do WS e o Request
            servicoEnvio.SituacaoLote(ref oWebService, ref dadosResposta);

            //Recupera tipos dos objetos
            System.Type tipoObjCliente = oWebService.GetType();
            System.Type tipoEnvio = servicoNFe.GetType();

            //Verifica se o envio é atraves do proxy do cliente
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoObjCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, oWebService, new object[] { Proxy.DefinirProxy() });
            }

            //Calcula timeout de envio
            int aguardaConexao = Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;

            //Define timeout
            tipoObjCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, oWebService, new object[] { aguardaConexao });

            //Envia XML consultarSituacaoLote
            String arqRetornoConsulta = String.Empty;
            // With Tentativas 3 and code "2" on every pass, the service is polled three times with
            // Intervalo seconds between, and the method then ends without writing XMLNFeRetorno or
            // throwing.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("ENVIO DO ConsultarSituacaoLoteRPS: " + XmlEnvio);

                    // The status request built from the protocol is sent through the client's
                    // ConsultarLoteRps method.
                    arqRetornoConsulta = (String)tipoObjCliente.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, oWebService, new object[] { XmlEnvio });

                    LogApp.WriteMsg("RETORNO DO ConsultarSituacaoLoteRPS: " + arqRetornoConsulta);

                    //Grava dados da resposta na classe ServicoWebENVIO
                    String descErr = String.Empty;
                    // ConsultaLoteRpsResposta replaces the raw reply with its parsed form and puts
                    // a status code in descErr, which selects the branch below.
                    arqRetornoConsulta = (String)retornoLeitura.ConsultaLoteRpsResposta(arqRetornoConsulta, ref descErr);

                    switch (descErr)
                    {
                        // Code "2": wait and poll again; continue here skips the break after the
                        // switch and starts the next loop pass.
                        case "2":
                            System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                            continue;
                        // Codes "3" and "4" only set consultaLote; XMLNFeRetorno is left
                        // unchanged.
                        case "3":
                        case "4":
                            this.consultaLote = true;

                            break;
                        // Any other code, including an empty one, stores the parsed reply on
                        // servicoNFe.
                        default:
                            tipoEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetornoConsulta });
                            break;
                    }

                    // Reached for every code except "2", so polling ends after the first final
                    // answer.
                    break;
                }
                catch (Exception ex)
                {
                    // Unlike RecepcaoLote, a final failure here, including a lost connection,
                    // always goes to XmlPendenciaRetornoNFSe.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        //Se errou a última tentativa de comunicação para enviar, 
                        //o erro correu na rede, joga pra pasta de pendência e 
                        //devolve a mensagem de erro para o método que enviou.
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        tipoEnvio.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Método com a única finalidade de consultar a NFSe por RPS.
        /// Ou seja, se a NFSe foi gerada e já existe uma consulta por esse motivo,
        /// a NFSe com o número já gerado retorna sem gerar uma nova,
        /// evitando assim que o ISS devido seja recalculado.
        /// Esse processo é pedido pelo próprio órgão governamental, pois da muito problema a nota gerada e depois cancelada
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="docto"></param>
        /// <param name="finalArqEnvio"></param>
        /// <param name="finalArqRetorno"></param>
        /// <returns></returns>
        public bool ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            bool operacaoEfetuada = false;
            
            this.XmlEnvio = new XMLISSOnlineAeg(docto, "").ConsultarNfseRpsEnvio();
            
            Object oWebService = null;
            Object dadosRetorno = null;

            OperacoesWSNFSeFact servicoEnvio = new OperacoesWSNFSeFact();

            servicoEnvio.ConsultaNFSe_RPS(ref oWebService, ref dadosRetorno);

            //Recupera tipos dos objetos
            System.Type tipoObjCliente = oWebService.GetType();
            System.Type tipoEnvio = servicoNFe.GetType();

            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoObjCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, oWebService, new object[] { Proxy.DefinirProxy()});
            }

            int aguardaConexao = Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoObjCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, oWebService, new object[] { aguardaConexao });

            string arqRetorno = String.Empty;

            // Same retry scheme as RecepcaoLote, but on the final failure no pending method is
            // called; the error is only logged and rethrown.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS(ConsultarNFSePorRPS): " + XmlEnvio);
                    arqRetorno = (String)tipoObjCliente.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, oWebService, new object[] { XmlEnvio });
                    LogApp.WriteMsg("RETORNO DO ConsultarNFSePorRPS: " + arqRetorno);
                    tipoEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });
                    // True as soon as any reply was stored, whether it reports a found NFS-e or an
                    // error, so callers must read XMLNFeRetorno to tell them apart.
                    operacaoEfetuada = true;
                }
                catch (Exception ex)
                {
                    operacaoEfetuada = false;
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        //Se errou a última tentativa de comunicação para enviar, 
                        //devolve a mensagem de erro para o método que enviou.
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);


                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (operacaoEfetuada == true)
                    break;
            }

            return operacaoEfetuada;

        }

        /// <summary>
        /// Does no lot polling of its own: it forwards to ConsultaNFSe_RPS, ignores arqRetorno and
        /// discards the boolean result, while exceptions from the final attempt still reach the
        /// caller.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, String arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            ConsultaNFSe_RPS( servicoNFe,  docto,  finalArqEnvio, finalArqRetorno);
        }

        /// <summary>
        /// Sends the cancellation with the same timeout, retry and pending-folder handling as
        /// RecepcaoLote and returns true once any reply was stored; LeRetornoCancelamento is what
        /// interprets that reply.
        /// </summary>
        public bool CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            //{{*** CANCELAMENTO AQUIDAUANA ***}}
            XmlEnvio = new XMLISSOnlineAeg(docto, "").CancelarNfseEnvio();

            Boolean operacaoEfetuada = false;

            Object oWebService = null;
            Object dadosRetorno = null;

            OperacoesWSNFSeFact servicoEnvio = new OperacoesWSNFSeFact();

            servicoEnvio.CancelaNFSe(ref oWebService, ref dadosRetorno);

            //Recupera tipos dos objetos
            System.Type tipoObjCliente = oWebService.GetType();
            System.Type tipoEnvio = servicoNFe.GetType();

            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoObjCliente.InvokeMember("Proxy", BindingFlags.SetProperty, null, oWebService, new object[] { Proxy.DefinirProxy() });
            }

            int aguardaConexao = Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;

            tipoObjCliente.InvokeMember("Timeout", BindingFlags.SetProperty, null, oWebService, new object[] { aguardaConexao });

            String arqRetorno = String.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("ENVIO DE CANCELAMENTO: " + XmlEnvio);

                    // The reply from CancelarNfse is stored raw; it is parsed only later, by
                    // LeRetornoCancelamento.
                    arqRetorno = (String)tipoObjCliente.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, oWebService, new object[] { XmlEnvio });

                    LogApp.WriteMsg("RETORNO DO CANCELAMENTO: " + arqRetorno);

                    tipoEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { arqRetorno });

                    operacaoEfetuada = true;
                }
                catch (Exception ex)
                {
                    operacaoEfetuada = false;
                    
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        //Se errou a última tentativa de comunicação para enviar, 
                        //o erro correu na rede, joga pra pasta de pendência e 
                        //devolve a mensagem de erro para o método que enviou.
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoEnvio.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoEnvio.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (operacaoEfetuada == true)
                    break;
            }

            return operacaoEfetuada;
        }

        /// <summary>
        /// Parses an EnviarLoteRps reply given as XML text; the lot number and protocol read by
        /// reference are dropped, and only the parsed result is kept in XmlRetorno and returned.
        /// </summary>
        public string LeReciboEnvio(String retorno)
        {
            String protocolo = String.Empty;
            String numeroLote = String.Empty;

            RetornoXMLISSOnlineAeg retornoLeitura = new RetornoXMLISSOnlineAeg();
            XmlRetorno = retornoLeitura.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot query reply; when the reader reports an authorized note, that note goes to
        /// XMLNFeRetorno, otherwise the parsed reply does.
        /// </summary>
        public string LeReciboConsultaLote(Object servicoNFe, String retorno)
        {
            // Read outside the try, so a null servicoNFe throws to the caller instead of producing
            // the error fragment below.
            System.Type tipoRetEnvio = servicoNFe.GetType();

            try
            {
                String notaAutorizada = String.Empty;

                RetornoXMLISSOnlineAeg retornoLeitura = new RetornoXMLISSOnlineAeg();
                XmlRetorno = retornoLeitura.ConsultaLoteRpsResposta(retorno, ref notaAutorizada);

                if (!string.IsNullOrEmpty(notaAutorizada))
                {
                    tipoRetEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { notaAutorizada });
                }
                else
                {
                    tipoRetEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // On any parse or reflection error a fixed fragment with code 200 replaces the
                // result and is also stored on servicoNFe, so the caller sees a failure rather
                // than an earlier value; it is two sibling elements with no root element.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoRetEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Same pattern as LeReciboConsultaLote, but the type of servicoNFe is read inside the try,
        /// so any error, null input included, becomes the returned string.
        /// </summary>
        public String LeRetornoCancelamento(Object servicoNFe, String retorno)
        {
            try
            {
                String dadosRetorno = String.Empty;

                RetornoXMLISSOnlineAeg retornoLeitura = new RetornoXMLISSOnlineAeg();
                XmlRetorno = retornoLeitura.CancelarNfseResposta(retorno, ref dadosRetorno);

                System.Type tipoRetEnvio = servicoNFe.GetType();

                // Data returned separately by the reader takes precedence; only when it is null or
                // empty is the parsed reply stored instead.
                if (!string.IsNullOrEmpty(dadosRetorno))
                {
                    tipoRetEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { dadosRetorno });
                }
                else
                {
                    tipoRetEnvio.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // Only the returned string carries the error; XMLNFeRetorno is not updated on this
                // path.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        public bool VerificaRPSJaInformado(String retorno)
        {            
            // Both tests run on the upper-cased reply, so case is ignored; e.g. a reply containing
            // "<Codigo>E10</Codigo>" or "Rps já informado" returns true, and a null retorno throws
            // NullReferenceException.
            if (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Somente para gerar o xml, p/ prefeitura
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="nomeArquivoEnvio"></param>
        public void GeraXmlPrefeitura(Object xml, String nomeArquivoEnvio)
        {
            // xml is typed Object, so ToString yields the XML text only when a string is passed,
            // as RecepcaoLote does.
            string conteudo = xml.ToString();

            // The path is PastaEnviadoProcessamento, a backslash, the name ExtraiNomeArq derives
            // from nomeArquivoEnvio and the EXT_ENVNFSE + ".XML" suffix, then
            // "-NFSE-ENV-TRANSF.XML".
            string nomeArqEnvio = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" +
            OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, @"" + APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") + "-NFSE-ENV-TRANSF.XML";

            // The file is written, passed to GravaBackup and then deleted, so it does not stay in
            // the processing folder; GravaBackup runs before the delete.
            OperacoesArquivo.CriaArquivo(nomeArqEnvio, conteudo);
            OperacoesArquivo.GravaBackup(nomeArqEnvio, "");
            OperacoesArquivo.Deleta(nomeArqEnvio);

            // This logs the request once; RecepcaoLote logs it again before each attempt.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
