/*
 * Builds, sends and interprets the NFS-e requests for the Barretos (SP) municipal web service:
 * issuing a note from an RPS, looking up an issued note, and cancelling one. Each public operation
 * has the matching builder turn an MDoctoNFSe into a request object, gets a client from
 * OperacoesWSNFSeFact, and applies proxy and timeout settings to it by reflection. It then calls
 * the service method by name in a retry loop driven by ConfiguracaoEmpresa, flattens the reply
 * into a pipe-delimited string and stores it in the caller's XMLNFeRetorno property. Before any
 * request XML is logged, values named senha or autenticidade are masked.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.CompilerServices;
using APP.Database.XMLDatabase;
using APP.Framework;
using APP.Framework.ModeloNFSe;
using APP.Framework.ArmazenaXML;
using APP.Framework.WSProducaoNFSe.SP_P_Barretos;
using System.Reflection;
using System.Collections.Generic;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Works on the client and on servicoNFe only through reflection, so the member names given as
    /// strings must exist on those runtime types or InvokeMember throws at run time.
    /// </summary>
    public class OperacoesNFSeBarretos : OperacoesNFSe
    {
        /// <summary>
        /// Outcome of the most recent operation. The retry loops read it to decide whether to stop,
        /// and the operations return it.
        /// </summary>
        private Boolean Return;
        /// <summary>
        /// Source of the MsgErrosProducao array passed as the second argument of every service
        /// call.
        /// </summary>
        private RetornoXMLSigIssBarretos XmlRetorno = new RetornoXMLSigIssBarretos();
        private MontaXMLSigIssBarretos MontaXml;
        /// <summary>
        /// Request object built by the latest operation. It is replaced on each call, so it
        /// reflects only the last operation run on this instance.
        /// </summary>
        private Object XmlEnvio = new Object();
        /// <summary>
        /// Error array handed to the service together with XmlEnvio. It is re-read from XmlRetorno
        /// at the start of each operation.
        /// </summary>
        private Object MsgErros = new Object();
        /// <summary>
        /// Issues a note: builds a tcDescricaoRps, archives and logs it, then calls GerarNota up to
        /// Tentativas times. It returns true on the first attempt that gets through. If the last
        /// attempt fails, it records a pending item on servicoNFe and rethrows.
        /// </summary>
        public Boolean RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            this.MontaXml = new MontaXMLSigIssBarretos(docto);
            LogApp.WriteMsg("Ln 1 - RecepcaoLote");
            this.XmlEnvio = this.MontaXml.EnvioProducao.Rps();
            LogApp.WriteMsg("Ln 2 - RecepcaoLote");
            this.MsgErros = this.XmlRetorno.MsgErrosProducao;
            LogApp.WriteMsg("Ln 3 - RecepcaoLote");
            this.Return = false;
            Object svc = null;
            Object resultado = null;
            OperacoesWSNFSeFact operWS = new OperacoesWSNFSeFact();
            LogApp.WriteMsg("Ln 4 - RecepcaoLote");
            // The factory is expected to fill svc with the web-service client. The same call is
            // used for issue, query and cancel, and the operation is chosen later by the method
            // name passed to InvokeMember.
            operWS.RecepcaoLote(ref svc, ref resultado);
            LogApp.WriteMsg("Ln 5 - RecepcaoLote");
				Type svcTye = svc.GetType();
            LogApp.WriteMsg("Ln 6 - RecepcaoLote");
				Type svcTypeNFe = servicoNFe.GetType();
            LogApp.WriteMsg("Ln 7 - RecepcaoLote");

            // The proxy is applied only when the setting is exactly "SIM" (case-sensitive).
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                svcTye.InvokeMember("Proxy", BindingFlags.SetProperty, null, svc, new Object[] { Proxy.DefinirProxy() });

            LogApp.WriteMsg("Ln 8 - RecepcaoLote");
            // AguardaConexao is in seconds and Timeout takes milliseconds, so a setting of 30
            // becomes 30000.
            Int32 tempoTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            svcTye.InvokeMember("Timeout", BindingFlags.SetProperty, null, svc, new Object[] { tempoTimeOut });

            LogApp.WriteMsg("Ln 9 - RecepcaoLote");
            String xmlNfe = svcTypeNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();

            // Runs once, before the loop, so the request is archived and logged a single time no
            // matter how many attempts follow.
            this.GeraXmlPrefeitura(this.XmlEnvio, xmlNfe);
            LogApp.WriteMsg("Ln 10 - RecepcaoLote");

            // With Tentativas = 3 and Intervalo = 5: attempts 1 and 2 fail and each waits 5 s, and
            // a failure on attempt 3 records the pending item and throws. If Tentativas is 0 or
            // less, the loop never runs and false is returned.
            for (Int32 tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                LogApp.WriteMsg("Ln 11 - RecepcaoLote");
                try
                {
                    // Goes through the same catch path as a service failure. The message text is
                    // later matched to choose the internet-pending branch.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg("Ln 12 - RecepcaoLote");

                    // Serialized here only for the log. XmlParaLog masks the credential fields
                    // first.
                    String xmlEnv = AuxiliarNFSe.SerializeXml<tcDescricaoRps>(new List<tcDescricaoRps> { (tcDescricaoRps) this.XmlEnvio }).OuterXml;
                    LogApp.WriteMsg("Enviando XML: " + XmlParaLog(xmlEnv));
    
                    LogApp.WriteMsg("Ln 13 - RecepcaoLote");
    
                    // The args array is kept in a variable because reflection writes by-reference
                    // parameter values back into it, and TrataRetorno reads args[1] after the
                    // call.
                    Object[] args = new Object[] { this.XmlEnvio, this.MsgErros };
    
                    LogApp.WriteMsg("Ln 14 - RecepcaoLote");
                    Object retorno = svcTye.InvokeMember("GerarNota", BindingFlags.InvokeMethod, null, svc, args);

                    LogApp.WriteMsg("Ln 15 - RecepcaoLote");
                    String strRetorno = String.Empty;
                    LogApp.WriteMsg("Ln 16 - RecepcaoLote");
                    String msgErro = "";
                    // strRetorno stays empty if the service returns null, so an empty string is
                    // then stored in XMLNFeRetorno and the attempt still counts as success.
                    TrataRetorno(args, retorno, ref strRetorno, ref msgErro);
                    LogApp.WriteMsg("Ln 17 - RecepcaoLote");
                    svcTypeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });
                    LogApp.WriteMsg("Ln 18 - RecepcaoLote");
                    this.Return = true;
                }
                catch (Exception ew)
                {
                    this.Return = false;

                    LogApp.WriteMsg("Ln 19 - NOVO RECEPCAOLOTE");
                    LogApp.WriteMsg("ERRO:" + (ew.InnerException ?? ew).ToString());
                    // Only the final attempt records a pending item and throws. Earlier failures
                    // just wait and retry.
                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ew.Message);
                        // The message is upper-cased before matching, so this catches the
                        // exception thrown on the no-connection check above. Any other failure is
                        // recorded as a send pendency instead.
                        if (ew.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            LogApp.WriteMsg("Ln 20 - RecepcaoLote");
                            svcTypeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            LogApp.WriteMsg("Ln 21 - RecepcaoLote");
                            svcTypeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        // The rethrown exception carries only a message: the inner exception's
                        // message if one exists (as with reflection-wrapped service faults),
                        // otherwise the outer one.
                        if (ew.InnerException == null)
                        {
                            throw new Exception(ew.Message);
                        }
                        else
                        {
                            throw new Exception(ew.InnerException.Message);
                        }
                    }
                    else
                    {
                        LogApp.WriteMsg("Ln 22 - RecepcaoLote");
                        // Intervalo is in seconds, so a setting of 5 pauses 5000 ms before the
                        // next attempt.
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        LogApp.WriteMsg("Ln 23 - RecepcaoLote");
                    }
                }
                LogApp.WriteMsg("Ln 24 - RecepcaoLote");

                if (this.Return)
                {
                    break;
                }
                LogApp.WriteMsg("Ln 25 - RecepcaoLote");
            }
            LogApp.WriteMsg("Ln 26 - RecepcaoLote");

            return this.Return;
        }
        /// <summary>
        /// Flattens a GerarNota or CancelarNota reply. Resultado 1 gives "nota|autenticidade|", for
        /// example Nota 123 and autenticidade "ABC" give "123|ABC|". Any other Resultado gives "|"
        /// plus each DescricaoErro followed by "|", closed with "^". A null reply leaves both
        /// strings unchanged.
        /// </summary>
        private static void TrataRetorno(Object[] _args, Object _retorno, ref String _strRetorno, ref String _msgErro)
        {
            if (_retorno != null)
            {
                Type tpRetorno = _retorno.GetType();

                // Resultado is read through ToString and Convert, so the property may be any type
                // whose text is an integer.
                if (Convert.ToInt32(tpRetorno.InvokeMember("Resultado", BindingFlags.GetProperty, null, _retorno, new Object[] { }).ToString()) == 1)
                {
                    Object retNota = tpRetorno.InvokeMember("Nota", BindingFlags.GetProperty, null, _retorno, new Object[] { });
                    Object retAutenticidade = tpRetorno.InvokeMember("autenticidade", BindingFlags.GetProperty, null, _retorno, new Object[] { });

                    // A missing authenticity code becomes empty text, so the string still has two
                    // pipe-separated fields.
                    if (retAutenticidade == null)
                    {
                        retAutenticidade = "";
                    }
                    _strRetorno += retNota + "|" + retAutenticidade + "|";
                }
                else
                {
                    // args[1] holds whatever the invoked method left in its second argument. Each
                    // item is read by reflection for its DescricaoErro.
                    foreach (Object item in (Object[])_args[1])
                    {
                        Type tp_item = item.GetType();
                        _msgErro += (String)tp_item.InvokeMember("DescricaoErro", BindingFlags.GetProperty, null, item, new Object[] { }) + "|";
                    }
                    // With errors "A" and "B", msgErro is "A|B|" and the result is "|A|B|^". If
                    // every description is blank, the fixed uncatalogued-error text is used
                    // instead.
                    if (_msgErro.Trim() != "")
                    {
                        _strRetorno = "|" + _msgErro + "^";
                    }
                    else
                    {
                        _strRetorno = "|ERRO NÃO CATALOGADO^";
                    }
                }
            }
        }
        /// <summary>
        /// Looks up an issued note by number with ConsultarNotaValida. It uses the same setup,
        /// retry, pending-item and rethrow rules as RecepcaoLote, and the reply is formatted by
        /// TrataRetornoConsultaNfse.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            this.MontaXml = new MontaXMLSigIssBarretos(docto);
            // The request carries only CCM, CNPJ, note number and password. Serie and valor are
            // left out here, unlike ConsultarRps.
            this.XmlEnvio = this.MontaXml.EnvioProducao.ConsultarNfse();

            this.MsgErros = this.XmlRetorno.MsgErrosProducao;
            this.Return = false;

            Object svc = null;
            Object resultado = null;

            OperacoesWSNFSeFact operWS = new OperacoesWSNFSeFact();
            operWS.RecepcaoLote(ref svc, ref resultado);
            var svcTye = svc.GetType();
            var svcTypeNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                svcTye.InvokeMember("Proxy", BindingFlags.SetProperty, null, svc, new Object[] { Proxy.DefinirProxy() });

            Int32 tempoTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            svcTye.InvokeMember("Timeout", BindingFlags.SetProperty, null, svc, new Object[] { tempoTimeOut });

            for (Int32 tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    String xmlEnv = AuxiliarNFSe.SerializeXml<tcDadosConsultaNota>(new List<tcDadosConsultaNota> { (tcDadosConsultaNota) this.XmlEnvio }).OuterXml;
                    LogApp.WriteMsg("Enviando XML: " + XmlParaLog(xmlEnv));
                    String xmlEnvio = AuxiliarNFSe.SerializeXml<tcDadosConsultaNota>(new List<tcDadosConsultaNota> { (tcDadosConsultaNota) this.XmlEnvio }).OuterXml.ToString();
                    Object[] args = new Object[] { this.XmlEnvio, this.MsgErros };

                    // The result is cast straight to tcRetornoNota, so a reply of another type
                    // throws InvalidCastException, which the catch treats like any other failed
                    // attempt.
                    tcRetornoNota retorno = (tcRetornoNota) svcTye.InvokeMember("ConsultarNotaValida", BindingFlags.InvokeMethod, null, svc, args);

                    String strRetorno = String.Empty;
                    String msgErro = "";
                    TrataRetornoConsultaNfse(retorno, ref strRetorno, ref msgErro);

                    svcTypeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });
                    this.Return = true;
                }
                catch (Exception ew)
                {
                    this.Return = false;

                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ew.Message);
                        if (ew.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            svcTypeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            svcTypeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        if (ew.InnerException == null)
                        {
                            throw new Exception(ew.Message);
                        }
                        else
                        {
                            throw new Exception(ew.InnerException.Message);
                        }
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (this.Return)
                {
                    break;
                }
            }
            return this.Return;
        }
        /// <summary>
        /// Gives "Nota|autenticidade" with no trailing pipe, for example "123|ABC". A null reply is
        /// reported as "200|Nota não encontrada^".
        /// </summary>
        private static void TrataRetornoConsultaNfse(tcRetornoNota _retorno, ref String _strRetorno, ref String _msgErro)
        {
            if (_retorno != null)
            {
                Int32 retNota = _retorno.Nota;
                String retAutenticidade = _retorno.autenticidade;
                _strRetorno = String.Format("{0}|{1}", retNota, retAutenticidade);
            }
            else
            {
                _strRetorno = "200|Nota não encontrada^";
            }
        }
        /// <summary>
        /// Reads a saved reply file and stores its trimmed text in XMLNFeRetorno. No service call
        /// is made.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, String arqRetorno, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            String xmlRetorno = "";
            Type tpServicoNFe = servicoNFe.GetType();
            // The reader is opened outside the try, so a missing file throws straight from the
            // constructor. The finally block closes the reader even when reading or the property
            // set fails.
            StreamReader sr = new StreamReader(arqRetorno);
            try
            {
                xmlRetorno = sr.ReadToEnd();
                tpServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlRetorno.Trim() });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }
        /// <summary>
        /// Cancels an issued note through CancelarNota. The setup and retry rules match
        /// RecepcaoLote, and the reply is parsed by the same TrataRetorno.
        /// </summary>
        public Boolean CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            this.MontaXml = new MontaXMLSigIssBarretos(docto);
            // Uses the cancellation builder, whose request carries the note number and a fixed
            // reason text.
            this.XmlEnvio = this.MontaXml.CancelamentoProducao.Rps();
            this.MsgErros = this.XmlRetorno.MsgErrosProducao;
            this.Return = false;
            Object svc = null;
            Object resultado = null;

            OperacoesWSNFSeFact operWS = new OperacoesWSNFSeFact();
            operWS.RecepcaoLote(ref svc, ref resultado);

            var svcTye = svc.GetType();
            var svcTypeNFe = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
                svcTye.InvokeMember("Proxy", BindingFlags.SetProperty, null, svc, new Object[] { Proxy.DefinirProxy() });

            Int32 tempoTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            svcTye.InvokeMember("Timeout", BindingFlags.SetProperty, null, svc, new Object[] { tempoTimeOut });

            for (Int32 tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    
                    LogApp.WriteMsg("Enviando XML: " + XmlParaLog(AuxiliarNFSe.SerializeXml<tcDadosCancelaNota>(new List<tcDadosCancelaNota> { (tcDadosCancelaNota) this.XmlEnvio }).OuterXml));
                    Object[] args = new Object[] { this.XmlEnvio, this.MsgErros };
                    // This uses the same args array layout as GerarNota, so TrataRetorno can read
                    // the error list from args[1].
                    var retorno = svcTye.InvokeMember("CancelarNota", BindingFlags.InvokeMethod, null, svc, args);

                    String strRetorno = String.Empty;
                    String msgErro = "";

                    TrataRetorno(args, retorno, ref strRetorno, ref msgErro);

                    svcTypeNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strRetorno });
                    this.Return = true;
                }
                catch (Exception ew)
                {
                    this.Return = false;
                        if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ew.Message);
                            if (ew.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            {
                                // Pending file names here get a lower-case ".xml" suffix, while
                                // the other operations use ".XML".
                                svcTypeNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                            }
                            else
                            {
                                svcTypeNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                            }
                            if (ew.InnerException == null)
                            {
                                throw new Exception(ew.Message);
                            }
                            else
                            {
                                throw new Exception(ew.InnerException.Message);
                            }
                        }
                        else
                        {
                            Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        }
                }

                if (this.Return)
                {
                    break;
                }
            }
            return this.Return;
        }
        /// <summary>
        /// Delegates the parsing of a send receipt to TrataRetornoSigIssBarretos. The false flag
        /// selects its non-cancellation handling.
        /// </summary>
        public String LeReciboEnvio(String retorno)
        {
            RetornoXMLSigIssBarretos xmlRetorno = new RetornoXMLSigIssBarretos();
            return xmlRetorno.TrataRetorno.EnviarLoteRpsResposta(retorno, false);
        }
        /// <summary>
        /// Returns "100" and stores the note in XMLNFeRetorno when the parser reports an authorized
        /// note. Otherwise it returns the parser's status text unchanged.
        /// </summary>
        public String LeReciboConsultaLote(Object servicoNFe, String retorno)
        {
            String strRetorno = String.Empty;
            RetornoXMLSigIssBarretos xmlRetorno = new RetornoXMLSigIssBarretos();
            String notaAutorizada = String.Empty;

            strRetorno = xmlRetorno.TrataRetorno.ConsultaReciboResposta(retorno, ref notaAutorizada);

            if (!String.IsNullOrEmpty(notaAutorizada))
            {
                Type tpServicoNFe = servicoNFe.GetType();
                tpServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { notaAutorizada });
                return "100";
            }

            return strRetorno;
        }
        /// <summary>
        /// Parses a cancellation reply with the same parser as LeReciboEnvio (flag true) and stores
        /// the result in XMLNFeRetorno.
        /// </summary>
        public String LeRetornoCancelamento(Object servicoNFe, String retorno)
        {
            RetornoXMLSigIssBarretos xmlRetorno = new RetornoXMLSigIssBarretos();
            String strRetorno = String.Empty;

            try
            {
                retorno = xmlRetorno.TrataRetorno.EnviarLoteRpsResposta(retorno, true);
                Type tpServicoNFe = servicoNFe.GetType();
                tpServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
            }
            catch
            {
                // Any failure while parsing or storing is reported to the caller as status "200"
                // instead of an exception.
                retorno = "200";
            }
            return retorno;
        }
        /// <summary>
        /// Matches case-insensitively through ToUpper, so any casing of the phrase in the reply
        /// counts as a duplicate RPS.
        /// </summary>
        public Boolean VerificaRPSJaInformado(String retorno)
        {
            return retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }
        /// <summary>
        /// Archives the RPS request: writes it to the processing folder, copies it to backup,
        /// deletes the working file and logs a masked copy. The xml argument must be a
        /// tcDescricaoRps or the cast throws.
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, String nomeArquivoEnvio)
        {
            //Gera XML para ser enviado
            String xmlEnvio = AuxiliarNFSe.SerializeXml<tcDescricaoRps>((tcDescricaoRps) xml).OuterXml;

            // The file name is nomeArquivoEnvio with the EXT_ENVNFSE + ".XML" ending handled by
            // ExtraiNomeArq, followed by "-NFSE-ENV-TRANSF.XML".
            String arqEnvioXML = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") + "-NFSE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arqEnvioXML, xmlEnvio);
            // The backup is taken before the delete, so only the backup copy outlasts this method.
            OperacoesArquivo.GravaBackup(arqEnvioXML, "");
            OperacoesArquivo.Deleta(arqEnvioXML);
            LogApp.WriteMsg("Enviando XML: " + XmlParaLog(xmlEnvio));
        }
        /// <summary>
        /// Returns the XML with every element or attribute whose local name is senha or
        /// autenticidade replaced by eight asterisks, whatever its namespace. For example,
        /// &lt;senha&gt;x&lt;/senha&gt; becomes &lt;senha&gt;********&lt;/senha&gt;. Input that is
        /// not well-formed makes LoadXml throw.
        /// </summary>
        private static String XmlParaLog(String xml)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver stops LoadXml from fetching external DTDs or entities while parsing
            // text meant only for logging.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // local-name() matches the names without regard to namespace prefix. The union covers
            // both element and attribute forms.
            System.Xml.XmlNodeList nos = doc.SelectNodes("//*[local-name()='senha' or local-name()='autenticidade'] | //@*[local-name()='senha' or local-name()='autenticidade']");
            for (Int32 i = 0; i < nos.Count; i++)
            {
                nos[i].InnerText = "********";
            }
            return doc.OuterXml;
        }
    }
    /// <summary>
    /// Bundles the request builders for one document. Each one is built from the same MDoctoNFSe,
    /// so changes a builder makes to it are seen by the others. The constructor leaves
    /// CancelamentoHomologacao unassigned.
    /// </summary>
    public class MontaXMLSigIssBarretos
    {
        public MontaXMLSigIssProducaoBarretos EnvioProducao;
        public MontaXMLCancelamentoSigIssHomologacaoBarretos CancelamentoHomologacao;
        public MontaXMLCancelamentoSigIssProducaoBarretos CancelamentoProducao;
        public MontaXMLErroProducaoBarretos EnvioErro;
        public MontaXMLSigIssBarretos(MDoctoNFSe docto)
        {
            this.EnvioProducao = new MontaXMLSigIssProducaoBarretos(docto);
            this.CancelamentoProducao = new MontaXMLCancelamentoSigIssProducaoBarretos(docto);
            this.EnvioErro = new MontaXMLErroProducaoBarretos(docto);
        }
    }
    /// <summary>
    /// Holds the error array and the reply parser shared by the operations.
    /// </summary>
    public class RetornoXMLSigIssBarretos
    {
        /// <summary>
        /// Nothing in this class assigns it, so it starts as null and is passed to the service
        /// as-is.
        /// </summary>
        public tcEstruturaDescricaoErros[] MsgErrosProducao;
        public tcRetornoNota RetornoProducao = new tcRetornoNota();
        public TrataRetornoSigIssBarretos TrataRetorno;
        public RetornoXMLSigIssBarretos()
        {
            this.TrataRetorno = new TrataRetornoSigIssBarretos();
        }
    }
    /// <summary>
    /// Builds the request objects for issuing and querying notes from the document plus the company
    /// settings in ConfiguracaoEmpresa and Empresa.
    /// </summary>
    public class MontaXMLSigIssProducaoBarretos
    {
        private MDoctoNFSe docto;
        public MontaXMLSigIssProducaoBarretos(MDoctoNFSe docto)
        {
            this.docto = docto;
        }
        /// <summary>
        /// valor is formatted with two decimals and any point swapped for a comma, so 1234.5
        /// becomes "1234,50" whether the culture uses a point or a comma.
        /// </summary>
        public tcDadosConsultaNota ConsultarRps()
        {
            tcDadosConsultaNota ret = new tcDadosConsultaNota()
            {
                autenticidade = ConfiguracaoEmpresa.SenhaPrefeitura,
                nota = Convert.ToInt32(docto.Numero),
                prestador_ccm = Convert.ToInt32(ConfiguracaoEmpresa.CodPrefeitura),
                prestador_cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                serie = docto.Serie,
                valor = String.Format("{0:0.00}", docto.ValorDocumento).Replace(".", ","),
            };
            return ret;
        }
        public tcDadosConsultaNota ConsultarNfse()
        {
            tcDadosConsultaNota ret = new tcDadosConsultaNota()
            {
                prestador_ccm = Convert.ToInt32(ConfiguracaoEmpresa.CodPrefeitura),
                prestador_cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                nota = Convert.ToInt32(docto.Numero),
                autenticidade = ConfiguracaoEmpresa.SenhaPrefeitura,
            };
            return ret;
        }
        /// <summary>
        /// Maps the document onto a tcDescricaoRps field by field. Number conversions throw
        /// FormatException for non-numeric settings or document numbers. The method also changes
        /// the passed document, as noted below.
        /// </summary>
        public tcDescricaoRps Rps()
        {
            tcDescricaoRps ret = new tcDescricaoRps();
            LogApp.WriteMsg("1 - RPS");
            ret.ccm = ConfiguracaoEmpresa.CodPrefeitura;
            LogApp.WriteMsg("2 - RPS");
            ret.cnpj = APP.Database.XMLDatabase.Empresa.Cnpj;
            LogApp.WriteMsg("3 - RPS");
            LogApp.WriteMsg("4 - RPS");
            ret.senha = ConfiguracaoEmpresa.SenhaPrefeitura;
            LogApp.WriteMsg("5 - RPS");
            ret.servico = Convert.ToInt32(ConfiguracaoEmpresa.CodTribMunicipio);
            LogApp.WriteMsg("6 - RPS");
            // Zero tax base gives "is". Otherwise withheld ISS above zero gives "tt", and anything
            // else gives "tp". For example, base 100 with withheld ISS 2 gives "tt".
            ret.situacao = (docto.BaseCalculo == 0 ? "is" : (docto.ValorIssRetido > 0 ? "tt" : "tp"));
            LogApp.WriteMsg("7 - RPS");
            ret.aliquota_simples = Convert.ToString(docto.Aliquota);
            LogApp.WriteMsg("8 - RPS");
            // For this one provider CNPJ, the withheld ISS is added into docto.ValorServicos
            // itself, so each further call on the same document adds it again.
            if (docto.Prestador.Cnpj == "11222333000181")
            {
                docto.ValorServicos = docto.ValorServicos + docto.ValorIssRetido;
                LogApp.WriteMsg("8.1 - RPS");
            }
            // Uses the same two-decimal, comma-separated format as ConsultarRps. Here it is
            // applied to ValorServicos after any adjustment above.
            ret.valor = String.Format("{0:0.00}", docto.ValorServicos).Replace(".", ",");
            LogApp.WriteMsg("9 - RPS");
            ret.@base = Convert.ToString(docto.BaseCalculo);
            LogApp.WriteMsg("10 - RPS");
            ret.retencao_iss = docto.IssRetido;
            LogApp.WriteMsg("11 - RPS");
            ret.irrf = Convert.ToString(docto.ValorIRRetido);
            LogApp.WriteMsg("12 - RPS");
            ret.pis = Convert.ToString(docto.ValorPisRetido);
            LogApp.WriteMsg("13 - RPS");
            ret.cofins = Convert.ToString(docto.ValorCofinsRetido);
            LogApp.WriteMsg("14 - RPS");
            ret.csll = Convert.ToString(docto.ValorCsllRetido);
            LogApp.WriteMsg("15 - RPS");
            ret.inss = Convert.ToString(docto.ValorInssRetido);
            LogApp.WriteMsg("16 - RPS");
            ret.descricaoNF = "";

            // Each item adds "quantity description R$ unit-price _ ", with quantity to one decimal
            // and price in culture-dependent N2 format.
            foreach (MDoctoNFSeItem item in docto.Item)
            {
                ret.descricaoNF += String.Format("{0:0.0}", item.Quantidade) + " " + item.Discriminacao + " " + String.Format("R$ {0:N2}", item.ValorUnit) + " _ ";
            }
            LogApp.WriteMsg("17 - RPS");
            // UF "EX" gives 5. No CNPJ and no CPF gives 1. CPF only gives 2. A CNPJ in the
            // provider's municipality gives 3, and a CNPJ elsewhere gives 4.
            ret.tomador_tipo = docto.Tomador.Uf == "EX" ? 5 : (string.IsNullOrEmpty(docto.Tomador.Cnpj) && string.IsNullOrEmpty(docto.Tomador.Cpf) ? 1 : (string.IsNullOrEmpty(docto.Tomador.Cnpj) ? 2 : (docto.Prestador.CodMun == docto.Tomador.CodMunicipio ? 3 : 4)));
            LogApp.WriteMsg("18 - RPS");
            // Foreign takers get no document number. Otherwise the CNPJ is preferred and the CPF
            // used when it is empty.
            if (docto.Tomador.Uf != "EX")
            {
                ret.tomador_cnpj = string.IsNullOrEmpty(docto.Tomador.Cnpj) ? docto.Tomador.Cpf : docto.Tomador.Cnpj;
            }
            LogApp.WriteMsg("19 - RPS");
            ret.tomador_email = docto.Tomador.Email;
            // A municipal registration is sent only when it is neither "ISENTO" nor empty, and
            // only for a taker in the provider's municipality. Otherwise the field is set to
            // empty.
            if (docto.Tomador.InscricaoMunicipal != "ISENTO" && docto.Tomador.InscricaoMunicipal != "")
            {
                ret.tomador_im = docto.Tomador.CodMunicipio == docto.Prestador.CodMun ? docto.Tomador.InscricaoMunicipal : "";
            }
            LogApp.WriteMsg("20 - RPS");
            // An empty state registration is sent as "ISENTO".
            ret.tomador_ie = docto.Tomador.InscricaoEstadual == "" ? "ISENTO" : docto.Tomador.InscricaoEstadual;
            LogApp.WriteMsg("21 - RPS");
            ret.tomador_razao = docto.Tomador.RazaoSocial;
            LogApp.WriteMsg("22- RPS");
            ret.tomador_endereco = docto.Tomador.Endereco;
            LogApp.WriteMsg("23 - RPS");
            ret.tomador_numero = docto.Tomador.Numero;
            LogApp.WriteMsg("24 - RPS");
            ret.tomador_complemento = docto.Tomador.Complemento;
            LogApp.WriteMsg("25 - RPS");
            ret.tomador_bairro = docto.Tomador.Bairro;
            LogApp.WriteMsg("26 - RPS");
            ret.tomador_CEP = docto.Tomador.Cep;
            LogApp.WriteMsg("27 - RPS");
            ret.tomador_cod_cidade = Convert.ToString(docto.Tomador.CodMunicipio);
            LogApp.WriteMsg("28 - RPS");
            ret.tomador_fone = docto.Tomador.Fone;
            LogApp.WriteMsg("29 - RPS");
            ret.tomador_ramal = "";
            ret.tomador_fax = "";
            // Both municipality fields carry the provider's municipality code, not the taker's.
            ret.cod_outro_municipio = docto.Prestador.CodMun;
            LogApp.WriteMsg("30 - RPS");
            ret.outro_municipio = docto.Prestador.CodMun;
            LogApp.WriteMsg("31 - RPS");

            // Complementary information is appended after the item lines, so it counts toward the
            // length limit below.
            if (!String.IsNullOrEmpty(docto.InfComplementar))
            {
                ret.descricaoNF += docto.InfComplementar;
            }
            LogApp.WriteMsg("32 - RPS");

            // A description longer than 2000 characters is cut down to its first 1999.
            if (ret.descricaoNF.Length > 2000)
            {
                ret.descricaoNF = ret.descricaoNF.Substring(0, 1999);
            }
            LogApp.WriteMsg("33 - RPS");

            ret.rps_num = Convert.ToInt32(docto.Numero);
            LogApp.WriteMsg("34 - RPS");
            ret.rps_serie = docto.Serie;
            LogApp.WriteMsg("35 - RPS");

            // The issue date is sent as separate day, month and year numbers.
            ret.rps_dia = docto.DataEmissao.Day;
            LogApp.WriteMsg("36 - RPS");
            ret.rps_mes = docto.DataEmissao.Month;
            LogApp.WriteMsg("37 - RPS");
            ret.rps_ano = docto.DataEmissao.Year;
            LogApp.WriteMsg("38 - RPS");
            return ret;
        }
    }
    /// <summary>
    /// Builds a single error-description record with empty texts and id 1.
    /// </summary>
    public class MontaXMLErroProducaoBarretos
    {
        private MDoctoNFSe docto;
        public MontaXMLErroProducaoBarretos(MDoctoNFSe docto)
        {
            this.docto = docto;
        }
        public tcEstruturaDescricaoErros MsgErroProd()
        {
            tcEstruturaDescricaoErros ret = new tcEstruturaDescricaoErros()
            {
                DescricaoErro = "",
                DescricaoProcesso = "",
                id = 1
            };
            return ret;
        }
    }
    /// <summary>
    /// Only stores the document; it exposes no request builder.
    /// </summary>
    public class MontaXMLCancelamentoSigIssHomologacaoBarretos
    {
        private MDoctoNFSe docto;
        public MontaXMLCancelamentoSigIssHomologacaoBarretos(MDoctoNFSe docto)
        {
            this.docto = docto;
        }
    }
    /// <summary>
    /// Builds the cancellation request for the note number in the document.
    /// </summary>
    public class MontaXMLCancelamentoSigIssProducaoBarretos
    {
        private MDoctoNFSe docto;
        public MontaXMLCancelamentoSigIssProducaoBarretos(MDoctoNFSe docto)
        {
            this.docto = docto;
        }
        /// <summary>
        /// The reason text is fixed, including its leading space, and the taker's e-mail is sent
        /// with it. CodPrefeitura and the document number must be numeric or Convert throws.
        /// </summary>
        public tcDadosCancelaNota Rps()
        {
            tcDadosCancelaNota ret = new tcDadosCancelaNota()
            {
                ccm = Convert.ToInt32(ConfiguracaoEmpresa.CodPrefeitura),
                cnpj = APP.Database.XMLDatabase.Empresa.Cnpj,
                senha = ConfiguracaoEmpresa.SenhaPrefeitura,
                email = docto.Tomador.Email,
                motivo = " cancelamento de nota fiscal",
                nota = Convert.ToInt32(docto.Numero)
            };
            return ret;
        }
    }
}
