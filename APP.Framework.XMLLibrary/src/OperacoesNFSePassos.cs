/*
 * Sends NFSe requests in the ABRASF 1.00 layout to a municipal web service and reads back its
 * responses. Each operation builds its request XML with MontaXMLAbrasf001 and, for lot sending and
 * cancellation, signs it through a temporary file. It then gets a service object from
 * OperacoesWSNFSeFact, sets certificate, proxy and timeout on it by reflection, and calls the
 * remote method with a fixed header, retrying as configured. Responses go back through the
 * caller's servicoNFe object, reached only by reflection. ConsultaLote depends on SituacaoLote
 * running first and setting the consultaLote field; the Le* methods convert raw responses with
 * RetornoXMLAbrasf001.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using System.Xml;
using System.IO;

using APP.Framework.ModeloDistribuicao;
using APP.Framework.NfceWebServices;
using APP.Framework.HomologaWebServices;
using APP.Framework.WebServices;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using System.Reflection;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every operation creates its own web-service object, so an instance keeps only the last
    /// request and response strings, the lot flag and the header between calls.
    /// </summary>
    public class OperacoesNFSePassos : OperacoesNFSe
    {
        #region "Variaveis..."
        /// <summary>
        /// Request body of the operation in progress; each service method overwrites it before
        /// sending, so concurrent calls on one instance would mix requests.
        /// </summary>
        string XmlEnvio = string.Empty;
        /// <summary>
        /// Last converted response produced by the Le* methods, which also return it.
        /// </summary>
        string XmlRetorno = string.Empty;
        /// <summary>
        /// Set to true by SituacaoLote when the lot status is "3" or "4"; ConsultaLote only sends
        /// ConsultarLoteRps when it is true after that call.
        /// </summary>
        bool consultaLote = false;
        /// <summary>
        /// Header passed as the first argument of every remote call in this class, ahead of the
        /// request body.
        /// </summary>
        string XmlCabec = string.Empty;
        #endregion


        /// <summary>
        /// The header is fixed once here, with the ABRASF namespace and version 1.00 for both the
        /// header and the data.
        /// </summary>
        public OperacoesNFSePassos()
        {
            XmlCabec = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"1.00\"><versaoDados>1.00</versaoDados></cabecalho>";
        }

        #region "Serviços..."
        /// <summary>
        /// Método para enviar de lote de NFSe para Municipios
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="docto"></param>
        /// <param name="finalArqEnvio"></param>
        /// <param name="finalArqRetorno"></param>
        /// <returns></returns>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Builds the EnviarLoteRpsEnvio request from the document data.
            MontaXMLAbrasf001 ObjMonta = new MontaXMLAbrasf001(docto);
            XmlEnvio = ObjMonta.EnviarLoteRpsEnvio();

            #region Assinar XML

            // Seeded with the current millisecond (0 to 999); its next value only feeds the temp
            // file name below.
            Random rdn1 = new Random(DateTime.Now.Millisecond);

            // Example name: the processing folder, then "\AssinandoNFSe.tmp", then a number such
            // as 1234567 appended after the extension.
            string CaminhoTemp = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn1.Next();

            // AssinaXml works on a file path, so the request is written out, signed in place and
            // read back.
            OperacoesArquivo.CriaArquivo(CaminhoTemp, XmlEnvio);

            //Assinando XML
            Assinatura.AssinaXml(CaminhoTemp, false);

            // Reading the file back replaces the unsigned request in XmlEnvio with the signed one
            // that is sent below.
            StreamReader SR1 = new StreamReader(CaminhoTemp);

            XmlEnvio = SR1.ReadToEnd();

            // The reader is closed before Deleta so that the file handle is released and the
            // delete is not blocked by this process.
            SR1.Close();
            SR1.Dispose();
            SR1 = null;

            OperacoesArquivo.Deleta(CaminhoTemp);

            #endregion

            // Becomes true only after a remote call returns and its response has been handed to
            // servicoNFe.
            bool arqEnviado = false;            

            Object servico = null;
            Object cabecMsg = null;

            // The factory's RecepcaoLote fills servico by ref; its concrete type is only known at
            // run time, so every member of it below is reached through InvokeMember.
            OperacoesWSNFSeFact ObjFactoryNFSe = new OperacoesWSNFSeFact();
            ObjFactoryNFSe.RecepcaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();

            // servicoNFe must expose XMLNFeDados, XMLNFeRetorno and the XmlPendencia* methods by
            // these exact names, or InvokeMember throws a missing-member exception.
            Type tipoServicoNFe = servicoNFe.GetType();

            // The certificate is attached before any remote call is made.
            Certificado.RelacionarCertObj(servico);

            //Definir Proxy
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Definir Timeout
            int oTimeout = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);

            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { oTimeout });

            string Retorno = string.Empty;

            // The value of XMLNFeDados is used only as the file name that GeraXmlPrefeitura
            // derives its output name from.
            string ArqXML = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            // The signed request is recorded once, before the retry loop, so retries do not write
            // it again.
            this.GeraXmlPrefeitura(XmlEnvio, ArqXML);

            // Tentativas is converted again on each pass; if it is 0 the body never runs and the
            // method returns false without calling any pending method.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Throwing here sends a missing connection through the same catch as remote
                    // errors, so it is retried and counted like them.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        // The catch block looks for this exact upper-case text with Contains;
                        // change both places together.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }
                    
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);

                    // The header and body go as the two string arguments of RecepcionarLoteRps,
                    // and the result is cast to string.
                    Retorno = (string)tipoServico.InvokeMember("RecepcionarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });

                    LogApp.WriteMsg("Retorno XML: " + Retorno);

                    //Transferindo Retorno
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { Retorno });

                    arqEnviado = true;
                }
                catch (Exception ex)
                {
                    // Only the final attempt gives up; earlier failures sleep and retry. With
                    // Tentativas 3 and Intervalo 5, attempts 1 and 2 each wait 5 seconds and the
                    // third failure throws.
                    arqEnviado = false;

                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        //Colocando o arquivo na pasta pendencia com erro da internet
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Both pending methods get the two final names with ".XML" appended.
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else//Colocando o arquivo na pasta pendencia com erro de Envio
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The real remote error sits in InnerException when the call went through
                        // reflection; either way callers get a plain Exception holding only the
                        // message, without the original type or stack trace.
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
                        // Intervalo is in seconds; the thread is blocked for the whole wait.
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }

                //Se transmitido sai do For...
                if (arqEnviado)
                {
                    break;
                }
            }

            // Every failed last attempt throws, so false is returned only when the loop never ran.
            return arqEnviado;
        }

        /// <summary>
        /// Método para consultar  ou seja, verificar o processamento do lote, se ocorrer algum erro no mesmo
        /// sera colocado o arquivo correspondente na pasta ARQUIVOPENDENCIA
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="arqRetorno"></param>
        /// <param name="docto"></param>
        /// <param name="finalArqEnvio"></param>
        /// <param name="finalArqRetorno"></param>
        public void SituacaoLote(Object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // arqRetorno is a path to the saved response of the lot send; Load reads it from disk.
            XmlDocument docXml = new XmlDocument();

            docXml.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 ObjXML = new RetornoXMLAbrasf001();

            // Only the protocol taken from that response is used to build the status query.
            ObjXML.EnviarLoteRpsResposta(docXml.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf001 ObjMonta = new MontaXMLAbrasf001(docto);
            XmlEnvio = ObjMonta.ConsultarSituacaoLoteRpsEnvio(protocolo);

            Object servico = null;
            Object cabecMsg = null;

            OperacoesWSNFSeFact ObjFactoryNFSe = new OperacoesWSNFSeFact();
            // Uses the factory's SituacaoLote, not RecepcaoLote, to get the service object.
            ObjFactoryNFSe.SituacaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //Definir Proxy
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Definir Timeout
            int oTimeout = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);

            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { oTimeout });

            string Retorno = string.Empty;

            // The loop doubles as polling: status "2" waits Intervalo seconds and asks again,
            // using up one attempt each time.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML ConsultarSituacaoLoteRps: " + XmlEnvio);
                    //Obtendo retorno do pedido e das notas autorizadas

                    Retorno = (string)tipoServico.InvokeMember("ConsultarSituacaoLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });

                    LogApp.WriteMsg("Retorno XML ConsultarSituacaoLoteRps: " + Retorno);

                    string SituacaoLote = string.Empty;

                    // Retorno is replaced by the converted response, and the lot status comes back
                    // through the ref argument.
                    Retorno = ObjXML.ConsultarSituacaoLoteRpsResposta(Retorno, ref SituacaoLote);

                    // If "2" is still the answer on the last attempt, the loop ends without
                    // setting XMLNFeRetorno, changing consultaLote or throwing.
                    if (SituacaoLote == "2")
                    {
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                    else if (SituacaoLote == "3" || SituacaoLote == "4")
                    {
                        // Status "3" or "4" leaves the response unset here; ConsultaLote then
                        // fetches the lot and sets it.
                        consultaLote = true;
                        break;
                    }
                    else
                    {
                        //Transferindo Retorno
                        tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { Retorno });
                        // Any other status hands the converted response to servicoNFe and stops
                        // polling.
                        break;
                    }   
                }
                catch (Exception ex)
                {
                    // Unlike the send methods, a final failure here always goes to the return
                    // pending folder, whether or not the connection check failed.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        //Colocando o arquivo na pasta pendencia de retorno
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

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
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }
            }
        }

        /// <summary>
        /// Queries an NFSe by its RPS; the request is sent unsigned and nothing is written to disk
        /// before sending.
        /// </summary>
        public bool ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool arqEnviado = false;
            MontaXMLAbrasf001 ObjMonta = new MontaXMLAbrasf001(docto);
            XmlEnvio = ObjMonta.ConsultarNfseRpsEnvio();

            Object servico = null;
            Object cabecMsg = null;

            OperacoesWSNFSeFact ObjFactoryNFSe = new OperacoesWSNFSeFact();
            // Gets the service object from the factory's RecepcaoLote, the same entry used for
            // sending lots and cancelling.
            ObjFactoryNFSe.RecepcaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //Definir Proxy
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Definir Timeout
            int oTimeout = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);

            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { oTimeout });

            string Retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }
                    
                    LogApp.WriteMsg("Enviando XML ConsultarNfsePorRps: " + XmlEnvio);
                    //Obtendo retorno do pedido e das notas autorizadas
                    Retorno = (string)tipoServico.InvokeMember("ConsultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });

                    LogApp.WriteMsg("Retorno XML ConsultarNfsePorRps: " + Retorno);
                    
                    //Transferindo Retorno
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { Retorno });

                    arqEnviado = true;
                }
                catch (Exception ex)
                {
                    arqEnviado = false;
                    // On the last failed attempt this method only logs and throws; no pending
                    // method is called on servicoNFe.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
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
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }

                //Se transmitido sai do For...
                if (arqEnviado)
                {
                    break;
                }
            }

            // As in RecepcaoLote, false is possible only when Tentativas makes the loop run zero
            // times.
            return arqEnviado;
        }

        /// <summary>
        /// Envia a solicitaçao para a Prefeitura de Consultar o Lote que foi 
        /// executado primiramente o metodo SituacaoLote.
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="arqRetorno"></param>
        /// <param name="docto"></param>
        /// <param name="finalArqEnvio"></param>
        /// <param name="finalArqRetorno"></param>
        public void ConsultaLote(Object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Exceptions from SituacaoLote reach the caller directly, so nothing below runs after
            // its final failure.
            this.SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);

            // When consultaLote is false, SituacaoLote has either already set XMLNFeRetorno itself
            // or stopped while the status was still "2".
            if (!consultaLote)
            {
                return;
            }

            XmlDocument docXml = new XmlDocument();

            // The same response file is loaded again to recover the protocol for the
            // ConsultarLoteRps request.
            docXml.Load(arqRetorno);

            string protocolo = string.Empty;
            string numeroLote = string.Empty;
            RetornoXMLAbrasf001 ObjXML = new RetornoXMLAbrasf001();

            ObjXML.EnviarLoteRpsResposta(docXml.OuterXml, ref numeroLote, ref protocolo);

            MontaXMLAbrasf001 ObjMonta = new MontaXMLAbrasf001(docto);
            XmlEnvio = ObjMonta.ConsultarLoteRps(protocolo);

            Object servico = null;
            Object cabecMsg = null;

            OperacoesWSNFSeFact ObjFactoryNFSe = new OperacoesWSNFSeFact();
            // The factory's SituacaoLote supplies the service object for this call as well.
            ObjFactoryNFSe.SituacaoLote(ref servico, ref cabecMsg);
            Type tipoServico = servico.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //Definir Proxy
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Definir Timeout
            int oTimeout = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);

            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { oTimeout });

            string Retorno = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + System.Environment.NewLine +
                                            "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML ConsultarLoteRps: " + XmlEnvio);
                    
                    //Obtendo retorno do pedido e das notas autorizadas
                    Retorno = (string)tipoServico.InvokeMember("ConsultarLoteRps", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });

                    LogApp.WriteMsg("Retorno XML ConsultarLoteRps: " + Retorno);

                    //Transferindo Retorno
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { Retorno });
                    // No success flag is kept here; leaving the loop right after the response is
                    // stored is what stops retries.
                    break;
                }
                catch (Exception ex)
                {
                    // A final failure moves the files to the return pending folder and throws;
                    // there is no return value to check.
                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        //Colocando o arquivo na pasta pendencia de retorno
                        tipoServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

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
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }
            }
        }

        /// <summary>
        /// Método para enviar o cancelamento da NFSe 
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="docto"></param>
        /// <param name="finalArqEnvio"></param>
        /// <param name="finalArqRetorno"></param>
        /// <returns></returns>
        public bool CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Cancellation follows the same flow as RecepcaoLote: build, sign through a temp file,
            // then send with retries.
            MontaXMLAbrasf001 ObjMonta = new MontaXMLAbrasf001(docto);

            //Gerar XMLEnvio com a estrutura do XML que será enviado
            XmlEnvio = ObjMonta.CancelarNfseEnvio();

            #region Assinar XML
            // Same temp-file naming as in RecepcaoLote; the file is deleted once the signed text
            // is read back.
            Random rdn1 = new Random(DateTime.Now.Millisecond);

            string CaminhoTemp = APP.Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn1.Next();

            OperacoesArquivo.CriaArquivo(CaminhoTemp, XmlEnvio);

            //Assinando XML
            Assinatura.AssinaXml(CaminhoTemp, false);

            StreamReader SR1 = new StreamReader(CaminhoTemp);

            XmlEnvio = SR1.ReadToEnd();

            SR1.Close();
            SR1.Dispose();
            SR1 = null;

            OperacoesArquivo.Deleta(CaminhoTemp);

            #endregion 

            bool arqEnviado = false;            

            Object servico = null;
            Object cabecMsg = null;

            //Obtendo instancia para utilização do WebService
            OperacoesWSNFSeFact ObjFactoryNFSe = new OperacoesWSNFSeFact();
            // The factory's RecepcaoLote also supplies the service object used for CancelarNfse.
            ObjFactoryNFSe.RecepcaoLote(ref servico, ref cabecMsg);

            //Obtendo o tipo da instancia que representa o WebService
            Type tipoServico = servico.GetType();

            //Obtendo tipo de NFe
            Type tipoServicoNFe = servicoNFe.GetType();

            //Relacionando o certificado com o objeto que representa o Servico                
            Certificado.RelacionarCertObj(servico);

            //Definir Proxy
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Definir Timeout
            int oTimeout = (Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);

            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { oTimeout });

            string Retorno = string.Empty;

            // Unlike RecepcaoLote, no copy of the request goes through GeraXmlPrefeitura before
            // sending.
            for (int i = 1; i <= Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if(!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET"+ System.Environment.NewLine +
                                            "Nota: "+ docto.Numero);
                    }
                    
                    LogApp.WriteMsg("Enviando XML CancelarNfse: " + XmlEnvio);

                    Retorno = (string)tipoServico.InvokeMember("CancelarNfse", BindingFlags.InvokeMethod, null, servico, new object[] { XmlCabec, XmlEnvio });

                    LogApp.WriteMsg("Retorno XML CancelarNfse: " + Retorno);

                    //Transferindo Retorno
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { Retorno });

                    arqEnviado = true;
                }
                catch (Exception ex)
                {
                    arqEnviado = false;

                    if (i == Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        //Colocando o arquivo na pasta pendencia com erro da internet
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else//Colocando o arquivo na pasta pendencia com erro de Envio
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                        System.Threading.Thread.Sleep((Convert.ToInt32(APP.Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000));
                    }
                }

                //Se transmitido sai do For...
                if (arqEnviado)
                {
                    break;
                }
            }

            // Returns true when an attempt succeeded; a failed last attempt throws instead of
            // returning false.
            return arqEnviado;
        }

        #endregion


        /// <summary>
        /// Leitura Recibo gerado pelo Envio de Lote de NFSe
        /// </summary>
        /// <param name="retorno">Arquivo XML de retorno do Envio para a Prefeitura</param>
        /// <returns>XML convertido</returns>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLAbrasf001 objRetornoXML = new RetornoXMLAbrasf001();

            // The protocol and lot number are read but discarded; only the converted response is
            // kept and returned.
            XmlRetorno = objRetornoXML.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }

        /// <summary>
        /// Leitura do recibo de consulta do Lote transmitido. Caso o retorno contenha o XML do lote,
        /// o mesmo é transferido para o serviço; caso contrário é transferido o retorno convertido.
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeReciboConsultaLote(Object servicoNFe, string retorno)
        {
            // GetType runs before the try, so a null servicoNFe throws to the caller instead of
            // producing the "200" result.
            Type tipoServicoNFe = servicoNFe.GetType();

            try
            {
                string xmlLote = string.Empty;
                RetornoXMLAbrasf001 objRetornoXML = new RetornoXMLAbrasf001();

                // xmlLote is filled by ref when the response contains the lot XML; the converted
                // response is the return value.
                XmlRetorno = objRetornoXML.ConsultaLoteRpsResposta(retorno, ref xmlLote);

                // Lot XML takes priority; without it, servicoNFe receives the converted response
                // instead.
                if (!string.IsNullOrEmpty(xmlLote))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { xmlLote });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // On any failure the caller gets the text "200" rather than XML, so callers must
                // test for that value before parsing.
                XmlRetorno = "200";//XML nao são compativeis...
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Leitura recibo do evento de cancelamento
        /// </summary>
        /// <param name="servicoNFe"></param>
        /// <param name="retorno"></param>
        /// <returns></returns>
        public string LeRetornoCancelamento(Object servicoNFe, string retorno)
        {
            try
            {
                string xmlRetorno = string.Empty;
                RetornoXMLAbrasf001 objRetornoXML = new RetornoXMLAbrasf001();

                XmlRetorno = objRetornoXML.CancelarNfseResposta(retorno, ref xmlRetorno);

                // Here GetType is inside the try, so a null servicoNFe is caught and turned into
                // the error result.
                Type tipoServicoNFe = servicoNFe.GetType();

                // As in LeReciboConsultaLote, the XML returned by ref wins over the converted
                // response when it is not empty.
                if (!string.IsNullOrEmpty(xmlRetorno))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { xmlRetorno });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[1] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                // The error result is two sibling elements with no enclosing root, holding "200"
                // and the exception message.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";//XML nao são compativeis...
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Verifica se o NFe foi anteriormente enviado..
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns>true -> se NFe ja enviado; false -> se NFe não enviado ainda</returns>
        public bool VerificaRPSJaInformado(string retorno)
        {
            // Both sides are upper-cased, so the match ignores case: a response containing
            // "<Codigo>E10</Codigo>" or "rps já informado" yields true. A null retorno throws.
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO"));
        }

        /// <summary>
        /// Método que gera o arquivo [Nome Arquivo de Entrada]-NFCE-ENV-TRANSF.XML na pasta EnviadosProcessamento,
        /// grava o backup do mesmo e o remove em seguida.
        /// Esse arquivo representa o envio do XML para a prefeitura.
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="nomeArquivoEnvio"></param>
        public void GeraXmlPrefeitura(Object xml, string nomeArquivoEnvio)
        {
            // Derives the output name from ExtraiNomeArq applied to nomeArquivoEnvio with
            // EXT_NFCE_ENV + ".XML", then appends "-NFCE-ENV-TRANSF.XML".
            string strXml = xml.ToString();

            //Criando arquivo temporário
            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" +
                         OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arq, strXml);

            // The file is deleted right after GravaBackup, so whatever GravaBackup keeps is the
            // only lasting copy.
            OperacoesArquivo.GravaBackup(arq, "");

            OperacoesArquivo.Deleta(arq);

            // In RecepcaoLote this logs the signed request once before the loop, which logs it
            // again on every attempt.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
