/*
 * Runs NFS-e requests (send an RPS batch, query its status, look up an NFS-e by RPS, cancel)
 * against a web service client and parses the replies. Each operation builds its request XML with
 * XMLISSOnline20B into the shared XmlEnvio field. It then gets a client from OperacoesWSNFSeFact,
 * sets its proxy and timeout, and calls its Execute method in a retry loop governed by
 * ConfiguracaoEmpresa. Replies are pushed into the caller's servicoNFe object through its
 * XMLNFeRetorno property. After the last failed attempt, the pending state is recorded through
 * servicoNFe methods before rethrowing. Both servicoNFe and the client are used only by
 * reflection, so their member names must match at runtime or InvokeMember throws.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using APP.Framework.ModeloNFSe;
using System.Reflection;
using APP.Database.XMLDatabase;
using System.Threading;


namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every operation method follows one shape: build the request, prepare the client, retry, then
    /// store the result. A change to retry or pending handling usually has to be repeated in each
    /// of them.
    /// </summary>
    public class OperacoesNFSeItanhaem:OperacoesNFSe 
    {
        /// <summary>
        /// Request XML of the most recent operation; each sending method overwrites it before
        /// calling Execute, so it never carries data between operations.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last parsed reply, written by the Le* methods and returned by them.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string XmlCabec = string.Empty;
        /// <summary>
        /// Set to true by SituacaoLote when the status reply reports state 3 or 4.
        /// </summary>
        private bool consultaLote = false;

        /// <summary>
        /// Sends the RPS batch and returns true once Execute returns without throwing. The reply is
        /// stored on servicoNFe and not inspected here; LeReciboEnvio or VerificaRPSJaInformado
        /// interpret it afterwards.
        /// </summary>
        public bool RecepcaoLote ( object servicoNFe, MDoctoNFSe docto
                                   , string finalArqEnvio
                                   , string finalArqRetorno )
        {
            XMLISSOnline20B oXML = new XMLISSOnline20B(docto, "");
            XmlEnvio = oXML.EnviarLoteRpsEnvio();

            bool enviado = false;
            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact fabricaWS = new OperacoesWSNFSeFact();
            // The factory fills servico by reference; GetType below throws NullReferenceException
            // if it stays null.
            fabricaWS.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipo = servicoNFe.GetType();

            // Equals is case-sensitive, so only the exact value "SIM" turns the proxy on.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy"
                             , BindingFlags.SetProperty
                             , null
                             , servico
                             , new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds; for example, 30 becomes a Timeout of 30000 ms on the
            // client.
            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout"
                         , BindingFlags.SetProperty
                         , null
                         , servico
                         , new object[] { milissegundos });

            String retorno = String.Empty;

            // The servicoNFe file name is read only to name the copy that GeraXmlPrefeitura
            // writes; the request itself is XmlEnvio.
            String arqEnvio = tipo.InvokeMember("XMLNFeDados"
                                        , BindingFlags.GetProperty
                                        , null
                                        , servicoNFe
                                        , new Object[] { }).ToString();
            // The copy is written once, before any attempt, so retries do not produce repeated
            // copies.
            GeraXmlPrefeitura(XmlEnvio, arqEnvio);

            // Tentativas is reread on each pass and converted from configuration; a value of 0 or
            // less skips the loop and the method returns false without sending.
            for (int vez = 1; vez <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); vez++)
            {
                try
                {
                    // Going through the catch means a missing connection uses the same retry and
                    // sleep path as a service error. Its message text is what the pending-type
                    // check below looks for.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    
                        LogApp.WriteMsg( "Enviando XML(Execute): " + XmlEnvio );
                        // The client's Execute takes the request XML string and returns the reply
                        // as a string; the cast fails if it returns another type.
                        retorno = (String)tipoServico.InvokeMember("Execute"
                                       , BindingFlags.InvokeMethod
                                       , null
                                       , servico
                                       , new Object[] { XmlEnvio });
                        LogApp.WriteMsg( 
                              "Retorno do Envio XML(Execute): " + retorno );
                        // The reply is handed back to the caller's object before success is
                        // flagged, so a failure in this setter also counts as a failed attempt and
                        // is retried.
                        tipo.InvokeMember("XMLNFeRetorno"
                                       , BindingFlags.SetProperty
                                       , null
                                       , servicoNFe
                                       , new Object[] { retorno });
                        enviado = true;
                        
                  
                }
                catch (Exception erro)
                {
                    enviado = false;
                    // Only the last attempt records a pending state and throws. Earlier failures
                    // just sleep and loop, for example with Tentativas 3 and Intervalo 5, up to
                    // two 5 s waits before the third try.
                    if (vez == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erro.Message);
                        // The message is matched upper-cased, so only the connectivity exception
                        // thrown above, or any error whose message contains that phrase, takes the
                        // internet-pending path.
                        if (erro.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET")) //vai gerar pendencia de envio
                        {
                            // Both pending methods receive the caller's base names with ".XML"
                            // appended, e.g. "lote123" becomes "lote123.XML".
                            tipo.InvokeMember("XmlPendenciaInternetNFSe"
                                        , BindingFlags.InvokeMethod
                                        , null
                                        , servicoNFe
                                        , new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipo.InvokeMember("XmlPendenciaEnvioNFSe"
                                       , BindingFlags.InvokeMethod
                                       , null
                                       , servicoNFe
                                       , new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The caller gets a new plain Exception carrying only the inner
                        // exception's message when there is one, otherwise the outer message.
                        if (erro.InnerException == null)
                            throw new Exception(erro.Message);
                        else
                            throw new Exception(erro.InnerException.Message);
                    }
                    // Waits Intervalo seconds before the next attempt; it is reached only when
                    // attempts remain.
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }

                if (enviado)
                {
                    break;
                }
            }
            return enviado;
        }

       
        /// <summary>
        /// Reads the protocol from a saved send reply, then polls the status of that batch until
        /// the service reports a final state or attempts run out.
        /// </summary>
        public void SituacaoLote ( object servicoNFe, string arqRetorno,
                                   MDoctoNFSe docto,
                                   string finalArqEnvio,
                                   string finalArqRetorno )
        {
            XmlDocument documento = new XmlDocument();
            // arqRetorno is a file path, not XML text; Load throws if the file is missing or
            // malformed, before any request is built.
            documento.Load(arqRetorno);
            string protocolo   = string.Empty;
            string numeroLote   = string.Empty;

            RetornoXMLISSOnline20B Retornos = new RetornoXMLISSOnline20B();
            // Only the protocol extracted here is used; it becomes the key of the status query.
            Retornos.EnviarLoteRpsResposta(documento.OuterXml, ref numeroLote, ref protocolo);

            XMLISSOnline20B oXML = new XMLISSOnline20B(docto, "");
            // If the saved reply had no protocol, the query is built with an empty one.
            XmlEnvio = oXML.ConsultarSituacaoLoteRpsEnvio(protocolo);

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact fabricaWS = new OperacoesWSNFSeFact();
            fabricaWS.SituacaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipo = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM")) {
                tipoServico.InvokeMember("Proxy"
                             , BindingFlags.SetProperty
                             , null
                             , servico
                             , new object[] { Proxy.DefinirProxy() });
            }

            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout"
                         , BindingFlags.SetProperty
                         , null
                         , servico
                         , new object[] { milissegundos });

            String retorno = String.Empty;

            for (int vez = 1; vez <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); vez++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg("ENVIO DO ConsultarSituacaoLoteRPS: " + XmlEnvio);
                    retorno = (String)tipoServico.InvokeMember("Execute"
                                   , BindingFlags.InvokeMethod
                                   , null
                                   , servico
                                   , new Object[] { XmlEnvio });
                    LogApp.WriteMsg("RETORNO DO ConsultarSituacaoLoteRPS: " + retorno);
                    String situacao = String.Empty;
                    // The parser returns the reply to keep and sets situacao to the batch state;
                    // the switch decides whether to poll again.
                    retorno = Retornos.ConsultaLoteRpsResposta(retorno, ref situacao);

                    switch (situacao)
                    {
                        // State 2 sleeps and consumes an attempt without an error. If every
                        // attempt sees 2, the loop ends and the method returns without storing a
                        // reply on servicoNFe.
                        case "2": // Não Processado

                            System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);

                            continue;
                        // States 3 and 4 return without writing the reply to servicoNFe; the
                        // caller is expected to fetch results through another query.
                        case "3": // Processado com Erro

                            consultaLote = true;

                            return;
                        case "4": // Processado com Sucesso

                            consultaLote = true;

                            return;
                        // Any other state, including an empty one, stores the parsed reply on
                        // servicoNFe and ends polling.
                        default:
                            tipo.InvokeMember("XMLNFeRetorno"
                                       , BindingFlags.SetProperty
                                       , null
                                       , servicoNFe
                                       , new Object[] { retorno });
                            return;
                    }
                   
                }
                catch (Exception erro)
                {
                    // Exceptions, including a missing connection, consume attempts; only the last
                    // one records a return-pending state and rethrows.
                    if (vez == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erro.Message);
                        // This path always uses XmlPendenciaRetornoNFSe and does not distinguish
                        // connection failures the way the send method does.
                        tipo.InvokeMember("XmlPendenciaRetornoNFSe"
                                        , BindingFlags.InvokeMethod
                                        , null
                                        , servicoNFe
                                        , new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });


                        if (erro.InnerException == null)
                            throw new Exception(erro.Message);
                        else
                            throw new Exception(erro.InnerException.Message);
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }
        }

        /// <summary>
        /// Queries the NFS-e matching the document's RPS. It returns true once Execute succeeds and
        /// the reply is stored on servicoNFe, and throws after the last failed attempt.
        /// </summary>
        public Boolean ConsultaNFSe_RPS ( object servicoNFe, 
                                         MDoctoNFSe docto,
                                         string finalArqEnvio,
                                         string finalArqRetorno )
        {
            bool enviado = false;

	        XMLISSOnline20B oXML = new XMLISSOnline20B(docto, "");
	        // The query is built from docto alone, so no protocol or earlier reply is needed.
	        XmlEnvio = oXML.ConsultarNfseRpsEnvio();

	        object servico = null;
	        object cabecMsg = null;
	        OperacoesWSNFSeFact fabricaWS = new OperacoesWSNFSeFact();
	        fabricaWS.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

	        Type tipoServico = servico.GetType();
	        Type tipo = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy"
                             , BindingFlags.SetProperty
                             , null
                             , servico
                             , new object[] { Proxy.DefinirProxy() });
            }

            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout"
                         , BindingFlags.SetProperty
                         , null
                         , servico
                         , new object[] { milissegundos });

	        String retorno = String.Empty;

	        for ( int vez = 1; vez <= Convert.ToInt32( ConfiguracaoEmpresa.Tentativas ); vez++ )
	        {
		        try
		        {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg( "Enviando consulta de NFS-e por RPS(ConsultarNFSePorRPS): " + XmlEnvio );
                    retorno = (String)tipoServico.InvokeMember("Execute"
							       , BindingFlags.InvokeMethod
							       , null
							       , servico
							       , new Object[] { XmlEnvio } );

                    LogApp.WriteMsg("RETORNO DO ConsultarNFSePorRPS: " + retorno);
                    // The raw reply is stored unparsed; LeReciboConsultaLote can parse it later.
                    tipo.InvokeMember("XMLNFeRetorno"
							       , BindingFlags.SetProperty
							       , null
							       , servicoNFe
							       , new Object[] { retorno } );


                    enviado = true;
                    
		        }
		        catch ( Exception erro )
		        {
					enviado = false;
					// This method records no pending state on failure; it only logs and rethrows
					// on the last attempt.
					if (vez == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erro.Message);
						if (erro.InnerException == null)
							throw new Exception( erro.Message );
						else
							throw new Exception( erro.InnerException.Message );
					}
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

		        if ( enviado )
		        {
			        break;
		        }
	        }
	        return enviado;
        }
        /// <summary>
        /// Batch lookup is done as an NFS-e by RPS query. arqRetorno is not read, and the boolean
        /// result is dropped, so failures reach the caller only as exceptions.
        /// </summary>
        public void ConsultaLote ( object servicoNFe, string arqRetorno,
                                   MDoctoNFSe docto,
                                   string finalArqEnvio,
                                   string finalArqRetorno )
        {
            ConsultaNFSe_RPS(servicoNFe, docto, finalArqEnvio, finalArqRetorno);
        }
        /// <summary>
        /// Sends the cancellation request and returns true once Execute succeeds. The reply is
        /// stored raw on servicoNFe; LeRetornoCancelamento interprets it.
        /// </summary>
        public bool CancelaNFSe ( object servicoNFe, 
                                  MDoctoNFSe docto,
                                  string finalArqEnvio,
                                  string finalArqRetorno )
        {
            bool cancelado = false;

            XMLISSOnline20B oXML = new XMLISSOnline20B(docto, "");
            // Cancellation data comes from docto, so it must already identify the NFS-e to cancel.
            XmlEnvio = oXML.CancelarNfseEnvio();

            object servico = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact fabricaWS = new OperacoesWSNFSeFact();
            fabricaWS.CancelaNFSe(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tipo = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy"
                             , BindingFlags.SetProperty
                             , null
                             , servico
                             , new object[] { Proxy.DefinirProxy() });
            }

            int milissegundos = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout"
                         , BindingFlags.SetProperty
                         , null
                         , servico
                         , new object[] { milissegundos });

            String retorno = String.Empty;

            for (int vez = 1; vez <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); vez++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    LogApp.WriteMsg("ENVIO DE CANCELAMENTO: " + XmlEnvio);
                    retorno = (String)tipoServico.InvokeMember("Execute"
                                   , BindingFlags.InvokeMethod
                                   , null
                                   , servico
                                   , new Object[] { XmlEnvio });
                    LogApp.WriteMsg("RETORNO DO CANCELAMENTO: " + retorno);
                    tipo.InvokeMember("XMLNFeRetorno"
                                   , BindingFlags.SetProperty
                                   , null
                                   , servicoNFe
                                   , new Object[] { retorno });
                    cancelado = true;


                }
                catch (Exception erro)
                {
                    cancelado = false;
                    if (vez == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erro.Message);
                        // Same split as the send path: connection failures become
                        // internet-pending, anything else becomes send-pending.
                        if (erro.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET")) //vai gerar pendencia de envio
                        {
                            tipo.InvokeMember("XmlPendenciaInternetNFSe"
                                        , BindingFlags.InvokeMethod
                                        , null
                                        , servicoNFe
                                        , new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipo.InvokeMember("XmlPendenciaEnvioNFSe"
                                       , BindingFlags.InvokeMethod
                                       , null
                                       , servicoNFe
                                       , new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (erro.InnerException == null)
                            throw new Exception(erro.Message);
                        else
                            throw new Exception(erro.InnerException.Message);
                    }
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }


                // Leaves the loop on the first success, so the reply stored on servicoNFe is from
                // that single attempt.
                if (cancelado)
                {
                    break;
                }
            }
            return cancelado;
        }

        /// <summary>
        /// Parses a send reply string and returns the text the parser yields. The batch number and
        /// protocol it extracts are not returned.
        /// </summary>
        public string LeReciboEnvio( string retorno )
        {
	        string numeroLote = string.Empty;
	        string protocolo = string.Empty;

	        RetornoXMLISSOnline20B Retornos = new RetornoXMLISSOnline20B();
	        // XmlRetorno is also updated, so it holds this result until the next Le* call.
	        XmlRetorno = Retornos.EnviarLoteRpsResposta(retorno
						                                   , ref numeroLote
						                                   , ref protocolo );
	        return XmlRetorno;
        }

        /// <summary>
        /// Parses a query reply and stores the result on servicoNFe. It returns a fixed error XML
        /// instead of throwing when parsing or the setter fails.
        /// </summary>
        public string LeReciboConsultaLote ( object servicoNFe, string retorno )
        {
            Type tipo = servicoNFe.GetType();
            try
            {
                String RespConsResposta = String.Empty;
                
                RetornoXMLISSOnline20B Retornos = new RetornoXMLISSOnline20B();
                // The parser returns a general reply and may also fill RespConsResposta with a
                // more specific reply text.
                XmlRetorno = Retornos.ConsultaLoteRpsResposta(retorno, ref RespConsResposta);

                // The specific reply is preferred when the parser filled it; otherwise the general
                // parsed reply is stored.
                if (!String.IsNullOrEmpty(RespConsResposta))
                {
                    tipo.InvokeMember("XMLNFeRetorno"
                                       , BindingFlags.SetProperty
                                       , null
                                       , servicoNFe
                                       , new Object[] { RespConsResposta });
                }
                else
                {
                    tipo.InvokeMember("XMLNFeRetorno"
                                   , BindingFlags.SetProperty
                                   , null
                                   , servicoNFe
                                   , new Object[] { XmlRetorno });
                }

                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);

            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // The error code and text are constants, so callers see the same message for any
                // exception here. The message is also stored on servicoNFe, which replaces the
                // reply the caller would otherwise read.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";

                tipo.InvokeMember("XMLNFeRetorno"
                                       , BindingFlags.SetProperty
                                       , null
                                       , servicoNFe
                                       , new Object[] { XmlRetorno });

            }

            return XmlRetorno;

        }

        /// <summary>
        /// Parses a cancellation reply and stores the preferred text on servicoNFe. On an exception
        /// it returns an error XML built from the exception message.
        /// </summary>
        public string LeRetornoCancelamento ( object servicoNFe, string retorno )
        { 
	        try
	        {
		        string xmlRetCancelamento = string.Empty;
		        RetornoXMLISSOnline20B Retornos = new RetornoXMLISSOnline20B();
		        // As with the query parser, a specific cancellation text may be filled alongside
		        // the general result.
		        XmlRetorno = Retornos.CancelarNfseResposta(retorno, ref xmlRetCancelamento);

		        Type tipo = servicoNFe.GetType();
		        // The specific cancellation XML wins when present, otherwise the general parsed
		        // result is stored.
		        if ( !string.IsNullOrEmpty( xmlRetCancelamento ) )
		        {
			        tipo.InvokeMember( "XMLNFeRetorno"
								                , BindingFlags.SetProperty
								                , null
								                , servicoNFe
								                , new object[] { xmlRetCancelamento } );
		        }
		        else
		        {
			        tipo.InvokeMember( "XMLNFeRetorno"
								                , BindingFlags.SetProperty
								                , null
								                , servicoNFe
								                , new object[] { XmlRetorno } );
		        }
	        }
	        catch ( Exception erro )
	        {
		        // Unlike LeReciboConsultaLote, this error path does not call the XMLNFeRetorno
		        // setter, so servicoNFe keeps whatever it held before.
		        XmlRetorno = "<Erro>200</Erro><DescErro>"+erro.Message+"</DescErro>";
	        }
	        return XmlRetorno;
        }

        /// <summary>
        /// Reports whether a reply says the RPS was already sent, matching either the bracketed
        /// code text or the Portuguese phrase, case-insensitively through ToUpper.
        /// </summary>
        public bool VerificaRPSJaInformado( string retorno )
        {
	        // The non-short-circuit | runs both searches; a null retorno throws
	        // NullReferenceException.
	        return ( retorno.ToUpper().Contains( ">E10<" ) | retorno.ToUpper().Contains( "RPS JÁ INFORMADO" ) );

        }

        /// <summary>
        /// Writes the request XML to the processing folder, copies it to backup, then deletes the
        /// working file, so only the backup copy remains.
        /// </summary>
        public void GeraXmlPrefeitura(Object xml, String nomeArquivoEnvio)
        {
            String xmlEnvio = xml.ToString();
            // The name comes from the servicoNFe file name with the send extension plus ".XML"
            // passed to ExtraiNomeArq, followed by the suffix "-NFSE-ENV-TRANSF.XML".
            String arqXmlEnvio = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") + "-NFSE-ENV-TRANSF.XML";
            // The order matters: GravaBackup works from the file on disk, so it must run after
            // CriaArquivo and before Deleta.
            OperacoesArquivo.CriaArquivo(arqXmlEnvio, xmlEnvio);
            OperacoesArquivo.GravaBackup(arqXmlEnvio, "");
            OperacoesArquivo.Deleta(arqXmlEnvio);
            // Only a log entry is written here; nothing is sent. The request itself is sent later
            // by RecepcaoLote.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }

}
