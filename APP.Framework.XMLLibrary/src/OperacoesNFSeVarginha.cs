/*
 * Runs the NFS-e operations for one municipal web service: it sends an RPS, polls a protocol,
 * cancels a note and then its RPS, and reads the stored responses. Each remote operation follows
 * the same path. A request is built with MontaXMLETransparencia, and a SOAP client comes from
 * OperacoesWSNFSeFact. The client gets the certificate, an optional proxy and a timeout, and its
 * method is then invoked by reflection inside a retry loop driven by
 * ConfiguracaoEmpresa.Tentativas and Intervalo. Results reach the caller by setting XMLNFeRetorno
 * on the servicoNFe object. On the final failure, a XmlPendencia* method records the pending files
 * and the error is rethrown. The Le* methods share the XmlRetorno field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using APP.Database.XMLDatabase;
using APP.Framework.ArmazenaXML;
using APP.Framework.ModeloNFSe;
using APP.Framework.WebServices;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSProducaoNFSe.MG_P_Varginha;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Keeps per-call results in instance fields, so concurrent calls on one instance would
    /// overwrite each other's XmlEnvio and XmlRetorno.
    /// </summary>
    public class OperacoesNFSeVarginha : OperacoesNFSe, OperacoesNFSeAdicionais
    {
        /// <summary>
        /// Holds the raw text that ConsultaLote reads from the retorno file, before it is turned
        /// into a protocol query.
        /// </summary>
        private string XmlEnvio;
        /// <summary>
        /// Last result produced by LeReciboConsultaLote or LeRetornoCancelamento; it is either
        /// "100" on success or a response/error XML fragment.
        /// </summary>
        private string XmlRetorno;

        public OperacoesNFSeVarginha()
        { }

        /// <summary>
        /// Sends one RPS and returns true on the first attempt that gets a response through
        /// TrataProcessoRps. With Tentativas = 3 and Intervalo = 5, it makes at most three attempts
        /// with a 5 s pause after each of the first two failures; the third failure records a
        /// pendency and throws. If Tentativas is 0 or less, the loop never runs and false is
        /// returned without any call.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool _aux = false;

            MontaXMLETransparencia montaXML = new MontaXMLETransparencia(docto);

            var processaRps = montaXML.ProcessaRPS();

            object objectNFSe = null;
            object objNfseCabecalho = null;

            OperacoesWSNFSeFact wsfnse = new OperacoesWSNFSeFact();
            // The factory fills objectNFSe by ref; if it leaves it null, the GetType call below
            // throws NullReferenceException before any attempt is made.
            wsfnse.RecepcaoLote(ref objectNFSe, ref objNfseCabecalho);

            Type objectType = objectNFSe.GetType();
            Type servicoNFSeType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objectNFSe);
                        
            // The comparison is exact and case-sensitive, so only the text "SIM" turns the proxy
            // on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objectType.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { Proxy.DefinirProxy() });
            }

            #region [ === Instancia as configurações do obj SOAP === ]

            // AguardaConexao is in seconds and the client Timeout is in milliseconds; for example,
            // 30 becomes 30000.
            int time = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objectType.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { time });
            #endregion

            // XMLNFeDados is read only to derive the name of the copy that GeraXmlPrefeitura
            // writes; it runs once here, before and regardless of the retries.
            var arqText = servicoNFSeType.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            this.GeraXmlPrefeitura(processaRps, arqText);

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The message thrown here is matched by substring in the catch to choose the
                    // internet pendency over the send pendency, so changing its text changes which
                    // pendency is recorded.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML: " + AuxiliarNFSe.SerializeXml(new List<Sdt_ProcessarpsIn> { processaRps }).OuterXml);

                    object objAuxiliar = objectType.InvokeMember("PROCESSARPS", System.Reflection.BindingFlags.InvokeMethod, null, objectNFSe, new object[] { processaRps });

                    var retornoWS = "";

                    // TrataProcessoRps turns the service object into the text that becomes
                    // XMLNFeRetorno; it starts from an empty string.
                    retornoWS = montaXML.TrataProcessoRps(objAuxiliar, retornoWS);

                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });

                    // Success is marked only after XMLNFeRetorno is set, so a failure in that
                    // reflection call counts as a failed attempt and causes the RPS to be sent
                    // again.
                    _aux = true;
                }
                catch (Exception ex)
                {
                    _aux = false;

                    // Only the last attempt records a pendency; earlier failures are swallowed and
                    // followed by a pause.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // A new Exception is thrown carrying only the message (the inner one when
                        // present), so the original type and stack trace are not passed on.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (_aux)
                    break;
            }
            return _aux;
        }

        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotImplementedException();
        }

        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotImplementedException();
        }

        public void ConsultaNFSe()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the protocol from a stored retorno file, queries it and polls while the service
        /// reports the batch as still being processed. A response that is empty or contains
        /// "PROCESSAMENTO" uses up an attempt without raising an error. If every attempt gets such
        /// a response, the method returns normally without setting XMLNFeRetorno and without
        /// recording a pendency. Only an exception on the last attempt records
        /// XmlPendenciaRetornoNFSe and throws.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            //lendo o xml retorno da recepaloteasync
            StreamReader reader = new StreamReader(arqRetorno);
            this.XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;

            // The trimmed text, with every "103|" removed, is what ConsultaProtocoloIn parses into
            // the query object.
            var xmlReceber = XmlEnvio.Trim().Replace("103|", "");

            MontaXMLETransparencia montaXML = new MontaXMLETransparencia(docto);
            RetornoXMLETransparencia retorno = new RetornoXMLETransparencia();

            SDT_ConsultaProtocoloIn consultaPtotoloIn = montaXML.ConsultaProtocoloIn(xmlReceber);
            
            object objetctNFSe = null;
            object objNfseCabecalho = null;

            OperacoesWSNFSeFact wsfnse = new OperacoesWSNFSeFact();
            wsfnse.SituacaoLote(ref objetctNFSe, ref objNfseCabecalho);

            Type objectType = objetctNFSe.GetType();
            Type servicoNFSeType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objetctNFSe);
            
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objectType.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, objetctNFSe, new object[] { Proxy.DefinirProxy() });
            }

            #region [ === Instancia as configurações do obj SOAP === ]

            int time = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objectType.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, objetctNFSe, new object[] { time });
            #endregion

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando ConsultaLote: " + AuxiliarNFSe.SerializeXml(new List<SDT_ConsultaProtocoloIn> { consultaPtotoloIn }).OuterXml);

                    object objAuxiliar = objectType.InvokeMember("CONSULTAPROTOCOLO", System.Reflection.BindingFlags.InvokeMethod, null, objetctNFSe, new object[] { consultaPtotoloIn });

                    var retornoWS = "";

                    // The cast throws InvalidCastException if the service returns another type,
                    // and the catch then treats that as a failed attempt.
                    var consultaProtocoloOut = (SDT_ConsultaProtocoloOut)objAuxiliar;
                    retornoWS = AuxiliarNFSe.SerializeXml(new List<SDT_ConsultaProtocoloOut> { consultaProtocoloOut }).OuterXml;

                    LogApp.WriteMsg("Retorno da ConsultaLote " + retornoWS);

                    // The serialized response above is used only for the log; the value passed on
                    // comes from TrataConsultaProtocoloVarginha, which is given the queried
                    // protocol.
                    retornoWS = montaXML.TrataConsultaProtocoloVarginha(consultaPtotoloIn.Protocolo, (SDT_ConsultaProtocoloOut)objAuxiliar);

                    LogApp.WriteMsg("Retorno do TrataConsultaProtocolo " + retornoWS);

                    if (retornoWS == null || string.IsNullOrEmpty(retornoWS) || retornoWS.ToUpper().Contains("PROCESSAMENTO"))
                    {
                        LogApp.WriteMsg(">>>>>NOTA EM PROCESSAMENTO EM CONSULTALOTE<<<<<");
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);

                        continue;
                    }
                    else
                    {
                        LogApp.WriteMsg("INVOCANDO O XMLNFERETONO EM CONSULTALOTE");
                        servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });
                    }

                }
                catch (Exception ex)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        servicoNFSeType.InvokeMember("XmlPendenciaRetornoNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);

                    continue;
                }

                // This is reached only after XMLNFeRetorno has been set, since both the processing
                // branch and the catch use continue.
                break;
            }
        }

        /// <summary>
        /// Cancels the note and returns true once a cancellation response has been handled. When
        /// the handled response contains "100", a second PROCESSARPS call built by CancelamentoRPS
        /// cancels the RPS. The outcome of that second call is only logged and does not change the
        /// return value. If that call throws, however, the whole attempt is retried, including the
        /// note cancellation request.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool _aux = false;

            MontaXMLETransparencia cancelaNFS = new MontaXMLETransparencia(docto);

            var cancelaNf = cancelaNFS.CancelaNfeNota();

            object objectNFSe = null;
            object objNfseCabecalho = null;

            OperacoesWSNFSeFact wsfnse = new OperacoesWSNFSeFact();
            wsfnse.CancelaNFSe(ref objectNFSe, ref objNfseCabecalho);

            Type objectType = objectNFSe.GetType();
            Type servicoNFSeType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objectNFSe);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objectType.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { Proxy.DefinirProxy() });
            }

            #region [ === Instancia as configurações do obj SOAP === ]

            int time = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objectType.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { time });
            #endregion

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando XML: " + AuxiliarNFSe.SerializeXml(new List<Sdt_CancelaNFE> { cancelaNf }).OuterXml);

                    object objAuxiliar = objectType.InvokeMember("CANCELANOTAELETRONICA", System.Reflection.BindingFlags.InvokeMethod, null, objectNFSe, new object[] { cancelaNf });

                    // The response is cast to Sdt_RetornoCancelaNFE just for logging; a different
                    // type makes the attempt fail in the catch.
                    LogApp.WriteMsg("Retorno do cancelamento XML: " + AuxiliarNFSe.SerializeXml(new List<Sdt_RetornoCancelaNFE> { (Sdt_RetornoCancelaNFE)objAuxiliar }).OuterXml);

                    var retornoWS = "";

                    retornoWS = cancelaNFS.TrataCancelamentoRps(objAuxiliar, retornoWS);

                    // This is a plain substring test on the handled text, so any "100" inside it
                    // triggers the RPS cancellation.
                    if (retornoWS.Contains("100"))
                    {
                        LogApp.WriteMsg("Cancelando o RPS");

                        MontaXMLETransparencia cancelaRps = new MontaXMLETransparencia(docto);
                        var dadosParaCancelarRps = cancelaNFS.CancelamentoRPS();

                        object objRetornoRps = objectType.InvokeMember("PROCESSARPS", System.Reflection.BindingFlags.InvokeMethod, null, objectNFSe, new object[] { dadosParaCancelarRps });

                        if (cancelaNFS.TrataProcessoRpsCancelamento(objRetornoRps, retornoWS))
                        {
                            LogApp.WriteMsg("RPS cancelado com sucesso!");
                        }
                        else
                        {
                            LogApp.WriteMsg("Erro ao tentar cancelar o RPS");
                        }

                    }

                    // XMLNFeRetorno always receives the note cancellation result, never the RPS
                    // cancellation result.
                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });

                    _aux = true;
                }
                catch (Exception ex)
                {
                    _aux = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (_aux)
                    break;
            }
            return _aux;
        }

        /// <summary>
        /// Both LeReciboEnvio and LeReciboSituacao return whatever
        /// RetornoXMLETransparencia.TratarErro produces for the given text.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLETransparencia retornoETrans = new RetornoXMLETransparencia();

            string respostaWS = retornoETrans.TratarErro(retorno);

            return respostaWS;
        }

        public string LeReciboSituacao(string retorno)
        {
            RetornoXMLETransparencia retornoETrans = new RetornoXMLETransparencia();

            var respostaWS = retornoETrans.TratarErro(retorno);

            return respostaWS;
        }

        /// <summary>
        /// Interprets a protocol query response. When RetornoConsultaNotaProtocolo fills
        /// _nfAutorizada, that note XML goes to XMLNFeRetorno and "100" is returned. Otherwise the
        /// parsed message goes to XMLNFeRetorno while the raw retorno text is returned. If parsing
        /// throws, no XMLNFeRetorno is set, and the raw text is returned, or a fixed error fragment
        /// when that text is blank.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type servicoNFSeType = servicoNFe.GetType();
            string _resposta = "";
            try
            {
                string _nfAutorizada = "";

                var retornoETrans = new RetornoXMLETransparencia();
                LogApp.WriteMsg("RETORNO LeReciboConsultaLote: " + retorno);
                _resposta = retornoETrans.RetornoConsultaNotaProtocolo(retorno, ref _nfAutorizada);

                if (!string.IsNullOrEmpty(_nfAutorizada))
                {
                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _nfAutorizada });
                    XmlRetorno = "100";
                }
                else
                {
                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _resposta });

                    LogApp.WriteMsg("else(LeReciboConsultaLote) - Conteudo retorno: " + retorno + " - Erro: " + _resposta + " - _nfAutorizada: " + _nfAutorizada);

                    XmlRetorno = retorno;
                    LogApp.WriteMsg(XmlRetorno);
                }
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("Catch(LeReciboConsultaLote) - Conteudo retorno: " + retorno + " - Exception: " + ex.Message);

                if (retorno.Trim().Length > 0)
                {
                    XmlRetorno = retorno;
                }
                else
                {
                    XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                }
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Interprets a cancellation response. It returns "100" and passes the authorized XML on
        /// when RetornoCancelamentoNota fills _nfAutorizada. Otherwise it passes on and returns the
        /// parsed message. On an exception, it returns an error fragment carrying the exception
        /// message without touching XMLNFeRetorno.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            Type servicoNFSeType = servicoNFe.GetType();
            var retornoETrans = new RetornoXMLETransparencia();
            try
            {
                string _nfAutorizada = "";

                XmlRetorno = retornoETrans.RetornoCancelamentoNota(retorno, ref _nfAutorizada);

                if (!string.IsNullOrEmpty(_nfAutorizada))
                {
                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { _nfAutorizada });
                    XmlRetorno = "100";
                }
                else
                {
                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("Catch(LeRetornoCancelamento) - Conteudo retorno: " + retorno + " - Exception: " + ex.Message);

                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// The checks are case-insensitive through ToUpper. The result is true when the text
        /// contains "&gt;E10&lt;", contains "RPS JÁ INFORMADO", or contains both "NOTA FISCAL" and
        /// "TRANSMITIDA". A null retorno throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains(">E10<")
                   || retorno.ToUpper().Contains("RPS JÁ INFORMADO")
                   || (retorno.ToUpper().Contains("NOTA FISCAL") && retorno.ToUpper().Contains("TRANSMITIDA"));
        }

        /// <summary>
        /// Serializes the request (any object other than Sdt_ProcessarpsIn throws
        /// InvalidCastException) and writes it to PastaEnviadoProcessamento. The file name is the
        /// base name of nomeArquivoEnvio, with the EXT_NFCE_ENV + ".XML" ending removed, plus
        /// "-NFCE-ENV-TRANSF.XML". The file is backed up and then deleted, so the copy remains only
        /// through GravaBackup.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            var dados = AuxiliarNFSe.SerializeXml((Sdt_ProcessarpsIn)xml).OuterXml;
            string caminhoArquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(caminhoArquivo, dados);                        
            OperacoesArquivo.GravaBackup(caminhoArquivo, "");
            OperacoesArquivo.Deleta(caminhoArquivo);

            LogApp.WriteMsg("Enviando XML: " + dados);
        }


        /// <summary>
        /// Queries a protocol taken from an MProtocoloNFSe with the same retry and pendency rules
        /// as RecepcaoLote. It uses the factory's ConsultaNFSe client but calls CONSULTAPROTOCOLO
        /// on it. The response is read with TrataProcessoRps, the same handler used after sending
        /// an RPS.
        /// </summary>
        public bool ConsultarProtocolo(object servicoNFe, MProtocoloNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {            
            bool _aux = false;

            MontaXMLETransparencia protocoloVarginha = new MontaXMLETransparencia();

            var protocolo = protocoloVarginha.Protocolo(docto);

            object objectNFSe = null;
            object objNfseCabecalho = null;

            OperacoesWSNFSeFact wsfnse = new OperacoesWSNFSeFact();
            wsfnse.ConsultaNFSe(ref objectNFSe, ref objNfseCabecalho);

            Type objectType = objectNFSe.GetType();
            Type servicoNFSeType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(objectNFSe);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objectType.InvokeMember("Proxy", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { Proxy.DefinirProxy() });
            }

            #region [ === Instancia as configurações do obj SOAP === ]

            int time = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objectType.InvokeMember("Timeout", System.Reflection.BindingFlags.SetProperty, null, objectNFSe, new object[] { time });
            #endregion

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        // The message names the protocol instead of a note number but keeps the
                        // same leading text, so the catch still records the internet pendency.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Envio de Protocolo para consulta: " + docto.LoteRPS.Protocolo);
                    }

                    LogApp.WriteMsg("Enviando XML de Protocolo: " + AuxiliarNFSe.SerializeXml(new List<SDT_ConsultaProtocoloIn> { protocolo }).OuterXml);

                    object objAuxiliar = objectType.InvokeMember("CONSULTAPROTOCOLO", System.Reflection.BindingFlags.InvokeMethod, null, objectNFSe, new object[] { protocolo });

                    var retornoWS = "";

                    retornoWS = protocoloVarginha.TrataProcessoRps(objAuxiliar, retornoWS);

                    servicoNFSeType.InvokeMember("XMLNFeRetorno", System.Reflection.BindingFlags.SetProperty, null, servicoNFe, new object[] { retornoWS });

                    _aux = true;
                }
                catch (Exception ex)
                {
                    _aux = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaInternetNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            servicoNFSeType.InvokeMember("XmlPendenciaEnvioNFSe", System.Reflection.BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        else
                            throw new Exception(ex.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (_aux)
                    break;
            }
            return _aux;

        }

    }

}
