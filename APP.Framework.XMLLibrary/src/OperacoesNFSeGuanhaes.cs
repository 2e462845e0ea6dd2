/*
 * Sends, queries and cancels service-invoice lots through a SOAP client object that
 * OperacoesWSNFSeFact creates and that is driven only by reflection. Each outcome is written as
 * plain text into the caller's servicoNFe object through its XMLNFeRetorno property. Every network
 * method follows the same path: get the client, attach the certificate, optionally set a proxy,
 * set the timeout, then run up to Tentativas attempts of internet check, remote call and
 * translation of the reply. Sending and cancelling open a session first and close it afterwards,
 * sharing the token through HashIdentificador, so those three steps must stay in that order. The
 * Le* methods parse stored replies with RetornoXMLEL and keep the last parsed text in XmlRetorno.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;
    using ArmazenaXML;
    using System;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Instances keep per-call data in fields, so calls on one instance overwrite each other's
    /// XmlEnvio, XmlRetorno and HashIdentificador.
    /// </summary>
    public class OperacoesNFSeGuanhaes : OperacoesNFSe
    {
        /// <summary>
        /// Lot XML built by RecepcaoLote; CancelaNFSe only logs it, so there it holds whatever the
        /// last RecepcaoLote on this instance built, or an empty string on a fresh instance.
        /// </summary>
        private string XmlEnvio = string.Empty;
        /// <summary>
        /// Last text parsed by LeReciboConsultaLote or LeRetornoCancelamento, which is also what
        /// those methods return.
        /// </summary>
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Session token returned by autenticarContribuinte; it must be set before
        /// EnviarLoteRpsEnvio and FinalizaPrestrador read it.
        /// </summary>
        private string HashIdentificador = string.Empty;

        /// <summary>
        /// Calls autenticarContribuinte(CodPrefeitura, SenhaPrefeitura) on the client and keeps the
        /// returned string for the later send and finalizarSessao calls; a null result stays null
        /// after the cast.
        /// </summary>
        private void IdentificacaoPrestrador(Object wsNfe)
        {
            Type typeNfe = wsNfe.GetType();

            HashIdentificador = (string)typeNfe.InvokeMember("autenticarContribuinte",
                                                              BindingFlags.InvokeMethod,
                                                              null,
                                                              wsNfe,
                                                              new object[] { ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura }
                                                             );
        }

        /// <summary>
        /// Closes the session opened by IdentificacaoPrestrador by passing back the stored token,
        /// so it has to run after that call on the same client object.
        /// </summary>
        private void FinalizaPrestrador(Object wsNfe)
        {
            Type typeNfe = wsNfe.GetType();

            typeNfe.InvokeMember("finalizarSessao",
                                  BindingFlags.InvokeMethod,
                                  null,
                                  wsNfe,
                                  new object[] { HashIdentificador }
                                 );
        }

        /// <summary>
        /// Builds the lot XML, saves a copy, then sends it with up to Tentativas attempts. Returns
        /// true after the first attempt that does not throw, even if the reply carries error
        /// messages; those reach XMLNFeRetorno as "code|text^" pairs, while an accepted lot becomes
        /// "date|lot|protocol". After the last failed attempt it writes a pendency file and throws.
        /// </summary>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLEL montaXML = new MontaXMLEL(docto);

            XmlEnvio = montaXML.LoteRps();

            bool emitido = false;

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();
            // Fills servico (and cabecMsg) by reference; servico is the client every reflective
            // call below goes to, so a null here makes GetType throw before any attempt.
            operFact.RecepcaoLote(ref servico, ref cabecMsg);

            Type typeNfe = servico.GetType();
            Type typeServ = servicoNFe.GetType();

            // Done once before the loop, so every retry reuses the same prepared client.
            Certificado.RelacionarCertObj(servico);

            //#Critério Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Only the exact text "SIM" enables the proxy, since string.Equals compares
                // ordinally and is case-sensitive; "sim" leaves it off.
                typeNfe.InvokeMember("Proxy",
                                    BindingFlags.SetProperty,
                                    null,
                                    servico,
                                    new object[] { Proxy.DefinirProxy() }
                                   );
            }

            // AguardaConexao holds seconds and Timeout expects milliseconds: "30" gives 30000. A
            // non-numeric value makes Convert.ToInt32 throw before any attempt.
            int tempoResposta = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            typeNfe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                servico,
                                new object[] { tempoResposta }
                               );

            // Reads the caller's send file name; it only names the saved copy, the XML itself
            // comes from XmlEnvio.
            string nomeArquivoEnvio = typeServ.InvokeMember("XMLNFeDados",
                                                    BindingFlags.GetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new object[] { }
                                                   ).ToString();

            // Written once, before the loop, so retries do not create the copy again.
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // Tentativas is converted again at every check; with "0" or a negative value the body
            // never runs and the method returns false without calling the service.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The token from this call is passed into the send and then into
                    // finalizarSessao, so authenticate, send and finalize must keep this order.
                    IdentificacaoPrestrador(servico);

                    // Arguments are the city code, the session token and the lot XML as one
                    // string.
                    Object nfseLoteRetorno = typeNfe.InvokeMember("EnviarLoteRpsEnvio",
                                                                  BindingFlags.InvokeMethod,
                                                                  null,
                                                                  servico,
                                                                  new object[] { ConfiguracaoEmpresa.CodPrefeitura, HashIdentificador, XmlEnvio }
                                                                 );

                    FinalizaPrestrador(servico);

                    #region Inserido

                    // Stays empty when the reply is null or its message array is empty, and that
                    // empty text is still stored in XMLNFeRetorno.
                    string retorno = "";
                    if (nfseLoteRetorno != null)
                    {
                        Type typeNfseLoteRetorno = nfseLoteRetorno.GetType();

                        string[] mensagens = (string[])typeNfseLoteRetorno.InvokeMember("mensagens",
                                                             BindingFlags.GetProperty,
                                                             null,
                                                             nfseLoteRetorno,
                                                             new object[] { }
                                                            );

                        // Any non-null message array is treated as the error case, even an empty
                        // one; the lot data is read only when the array is null.
                        if (mensagens != null)
                        {
                            foreach (string erros in mensagens)
                            {
                                // Each message is cut at '-' and only its first two pieces are
                                // kept: "E1-Invalid-field" gives "E1|Invalid^".
                                var codigoErro = erros.Split('-');
                                retorno += (codigoErro[0] + "|" + codigoErro[1] + "^");
                            }
                        }
                        else
                        {
                            DateTime dataRecebimento = (DateTime)typeNfseLoteRetorno.InvokeMember("dataRecebimento",
                                                                BindingFlags.GetProperty,
                                                                null,
                                                                nfseLoteRetorno,
                                                                new object[] { }
                                                               );

                            string numeroLote = (string)typeNfseLoteRetorno.InvokeMember("numeroLote",
                                                            BindingFlags.GetProperty,
                                                            null,
                                                            nfseLoteRetorno,
                                                            new object[] { }
                                                           );

                            string numeroProtocolo = (string)typeNfseLoteRetorno.InvokeMember("numeroProtocolo",
                                                            BindingFlags.GetProperty,
                                                            null,
                                                            nfseLoteRetorno,
                                                            new object[] { }
                                                           );

                            // The date uses the current culture's default DateTime text, so the
                            // first field's layout depends on the machine settings.
                            retorno += (dataRecebimento + "|" + numeroLote + "|" + numeroProtocolo);
                        }
                    }

                    #endregion

                    // Written after every completed call, whether the reply held errors or lot
                    // data.
                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { retorno }
                                         );

                    // Set only when no exception occurred; the check after the catch then breaks
                    // out of the loop.
                    emitido = true;
                }
                catch (Exception e)
                {
                    emitido = false;

                    // With Tentativas "3", failures on attempts 1 and 2 wait Intervalo seconds and
                    // retry; a failure on attempt 3 ends here.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // Only the exception thrown by the internet check carries this text;
                        // failures inside InvokeMember arrive wrapped in
                        // TargetInvocationException, whose own message differs, so they take the
                        // send-pendency branch.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            //Cria Arquivo PendenciaInternet
                            typeServ.InvokeMember("XmlPendenciaInternetNFSe",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  servicoNFe,
                                                  new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else // Arquivo de Pendência
                        {
                            // Both pendency calls receive the caller's send and reply file names
                            // with ".XML" appended.
                            typeServ.InvokeMember("XmlPendenciaEnvioNFSe",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  servicoNFe,
                                                  new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }
                                                 );
                        }

                        // Reflection wraps the service's error in InnerException, so its message
                        // is preferred; the new exception carries only that text, not the original
                        // type or stack.
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                    }
                    else
                    {
                        // Intervalo holds seconds; the calling thread blocks for the whole wait.
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (emitido)
                    break;
            }

            return emitido;
        }

        /// <summary>
        /// Reads the lot number and protocol from the stored send reply and asks the service for
        /// the lot's state, without opening a session. The reply becomes either "text|text^" error
        /// pairs or "numero|idRps" for returned notes, stored in XMLNFeRetorno. After the last
        /// failed attempt it writes a return-pendency file and throws.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            string numeroLote = string.Empty;
            string protocolo = string.Empty;
            RetornoXMLEL retu = new RetornoXMLEL();
            // Both values are filled by reference from the arqRetorno file; only protocolo is
            // sent, numeroLote is used for logging.
            retu.RecuperaNumProtocolo(arqRetorno, ref numeroLote, ref protocolo);

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();

            // Uses the lot-query client from the factory, while CancelaNFSe reuses the send
            // client.
            operFact.ConsultaLote(ref servico, ref cabecMsg);

            Type typeNfe = servico.GetType();
            Type typeServ = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //#Critério Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeNfe.InvokeMember("Proxy",
                                    BindingFlags.SetProperty,
                                    null,
                                    servico,
                                    new object[] { Proxy.DefinirProxy() }
                                   );
            }

            int tempoResposta = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            typeNfe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                servico,
                                new object[] { tempoResposta }
                               );

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Consultanto situação do lote: " + numeroLote);

                    // Sends only the city code and protocol; no session token is involved.
                    Object nfseLoteRetorno = typeNfe.InvokeMember("ConsultarLoteRpsEnvio",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       servico,
                                                       new object[] { ConfiguracaoEmpresa.CodPrefeitura, protocolo });

                    #region Inserido

                    string retorno = "";
                    if (nfseLoteRetorno != null)
                    {
                        Type typeNfseLoteRetorno = nfseLoteRetorno.GetType();

                        string[] mensagens = (string[])typeNfseLoteRetorno.InvokeMember("mensagens",
                                                             BindingFlags.GetProperty,
                                                             null,
                                                             nfseLoteRetorno,
                                                             new object[] { }
                                                            );

                        Object[] notasFiscais = (Object[])typeNfseLoteRetorno.InvokeMember("notasFiscais",
                                                                    BindingFlags.GetProperty,
                                                                    null,
                                                                    nfseLoteRetorno,
                                                                    new object[] { }
                                                                );
                        // Error messages take precedence: notes are read only when the message
                        // array is null.
                        if (mensagens != null)
                        {
                            foreach (string erros in mensagens)
                            {
                                // Blank messages are skipped so they add no empty pair.
                                if (!erros.Trim().Equals(string.Empty))
                                {
                                    // Keeps the text before the first "Mensagem:" and after the
                                    // last one: "Code 1 Mensagem: Lot pending" gives "Code 1 | Lot
                                    // pending^". With no marker both sides are the whole message.
                                    string[] msg = erros.Split(new string[] { "Mensagem:" }, StringSplitOptions.None);
                                    retorno += (msg[0] + "|" + msg[msg.Length - 1] + "^");
                                }
                            }
                        }
                        else if (notasFiscais != null)
                        {
                            foreach (Object nf in notasFiscais)
                            {
                                Type typeNfseProvedor = nf.GetType();

                                // The cast expects the note number boxed as int; any other type
                                // throws InvalidCastException, which counts as a failed attempt.
                                int numero = (int)typeNfseProvedor.InvokeMember("numero",
                                                                                BindingFlags.GetProperty,
                                                                                null,
                                                                                nf,
                                                                                new object[] { }
                                                                               );

                                //número|idRps, como RetornoXMLEL.ConsultaReciboResposta o lê
                                retorno += Convert.ToString(numero) + "|" + typeNfseProvedor.InvokeMember("idRps", BindingFlags.GetProperty, null, nf, new object[] { });
                            }
                        }
                    }

                    #endregion
                    // Stored even when empty, for example when the reply or both arrays are null.
                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { retorno });
                }
                catch (Exception e)
                {
                    // Every final failure here writes the return-pendency file; there is no
                    // separate branch for the internet-check message.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        typeServ.InvokeMember("XmlPendenciaRetornoNFSe",
                                                   BindingFlags.InvokeMethod,
                                                   null,
                                                   servicoNFe,
                                                   new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }
                                                  );

                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        // continue skips the break below so the next attempt runs.
                        continue;
                    }
                }

                // Reached only after an attempt completes without throwing, which ends the
                // retries.
                break;
            }
        }

        /// <summary>
        /// Cancels the note whose number is docto.Numero, using the send client and the same
        /// session open and close as RecepcaoLote. Returns true only when the service returns a
        /// non-null reply; the reply's messages, or a local timestamp for a cancelled note, go to
        /// XMLNFeRetorno.
        /// </summary>
        public bool CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The note number as text is the only identifier sent to the service.
            string id_Nota = docto.Numero.ToString();

            bool cancelado = false;

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();
            // The cancel call runs on the client the factory builds for lot sending.
            operFact.RecepcaoLote(ref servico, ref cabecMsg);

            Type typeNfe = servico.GetType();
            Type typeServ = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //#Critério Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeNfe.InvokeMember("Proxy",
                                    BindingFlags.SetProperty,
                                    null,
                                    servico,
                                    new object[] { Proxy.DefinirProxy() }
                                   );
            }

            int tempoResposta = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            typeNfe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                servico,
                                new object[] { tempoResposta }
                               );

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);

                    // A session is opened and closed around the cancel call even though the token
                    // is not one of its arguments.
                    IdentificacaoPrestrador(servico);

                    #region Inserido

                    // Arguments are the city code and the note number.
                    Object cancelaLote = typeNfe.InvokeMember("CancelarNfseEnvio",
                                                                   BindingFlags.InvokeMethod,
                                                                   null,
                                                                   servico,
                                                                   new object[] { ConfiguracaoEmpresa.CodPrefeitura, id_Nota }
                                                          );

                    FinalizaPrestrador(servico);

                    string retorno = "";
                    if (cancelaLote != null)
                    {
                        Type typeloteCancelado = cancelaLote.GetType();

                        string[] mensagens = (string[])typeloteCancelado.InvokeMember("mensagens",
                                                                                       BindingFlags.GetProperty,
                                                                                       null,
                                                                                       cancelaLote,
                                                                                       new object[] { }
                                                                                      );

                        // Only tested for null; its content is not read.
                        Object notasFiscaisCanceladas = typeloteCancelado.InvokeMember("nfeRpsNotaFiscal",
                                                                                       BindingFlags.GetProperty,
                                                                                       null,
                                                                                       cancelaLote,
                                                                                       new object[] { }
                                                                                      );
                        if (mensagens != null)
                        {
                            foreach (string erros in mensagens)
                            {
                                if (!erros.Trim().Equals(string.Empty))
                                {
                                    string[] msg = erros.Split(new string[] { "Mensagem:" }, StringSplitOptions.None);
                                    retorno += (msg[0] + "|" + msg[msg.Length - 1] + "^");
                                }
                            }
                        }
                        else if (notasFiscaisCanceladas != null)
                        {
                            // The 'T' in the pattern is not a format specifier, so it appears
                            // literally between the local date and time.
                            string dataHora = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                            retorno += dataHora;
                        }
                    }
                    #endregion

                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { retorno }
                                         );

                    // A null reply counts as a miss: it waits Intervalo seconds and moves on
                    // without a pendency file, so if every attempt gets null the method returns
                    // false without throwing.
                    if (cancelaLote != null)
                    {
                        cancelado = true;
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    cancelado = false;

                    // On the last attempt, a thrown error picks the pendency file by the same
                    // message-text rule as RecepcaoLote.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            //Cria Arquivo PendenciaInternet
                            typeServ.InvokeMember("XmlPendenciaInternetNFSe",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  servicoNFe,
                                                  new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else // Arquivo de Pendência
                        {
                            typeServ.InvokeMember("XmlPendenciaEnvioNFSe",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  servicoNFe,
                                                  new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }
                                                 );
                        }
                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (cancelado)
                    break;

            }

            return cancelado;
        }

        /// <summary>
        /// Parsing of a send reply is left entirely to RetornoXMLEL.EnviarLoteRpsResposta;
        /// XmlRetorno is not touched.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLEL retu = new RetornoXMLEL();
            return retu.EnviarLoteRpsResposta(retorno);
        }

        /// <summary>
        /// Parses a lot-query reply with ConsultaReciboResposta. Additional data, when the parser
        /// yields any, is what goes into XMLNFeRetorno; otherwise the parsed text does. The parsed
        /// text is returned either way, and any exception yields a fixed error 200 text that is
        /// both stored and returned.
        /// </summary>
        public string LeReciboConsultaLote(Object servicoNFe, string retorno)
        {
            Type typeServ = servicoNFe.GetType();
            string dadosAdicionais_nfse = string.Empty;

            try
            {
                RetornoXMLEL retu = new RetornoXMLEL();
                // dadosAdicionais_nfse is filled by reference inside the parser.
                XmlRetorno = retu.ConsultaReciboResposta(retorno, ref dadosAdicionais_nfse);

                if (!string.IsNullOrEmpty(dadosAdicionais_nfse))
                {
                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { dadosAdicionais_nfse });
                }
                else
                {
                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { XmlRetorno });
                }
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception e)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + e.Message);
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                typeServ.InvokeMember("XMLNFeRetorno",
                                      BindingFlags.SetProperty,
                                      null,
                                      servicoNFe,
                                      new object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Works like LeReciboConsultaLote for a cancel reply, using LeReciboCancelamento. On an
        /// exception it returns an error 200 text carrying the exception message and does not write
        /// XMLNFeRetorno.
        /// </summary>
        public string LeRetornoCancelamento(Object servicoNFe, string retorno)
        {
            try
            {
                string dadosAdicionais_nfse = string.Empty;
                RetornoXMLEL retu = new RetornoXMLEL();
                XmlRetorno = retu.LeReciboCancelamento(retorno, ref dadosAdicionais_nfse);

                // Despite its name, typeNfe here is the type of the caller's servicoNFe, not of a
                // client.
                Type typeNfe = servicoNFe.GetType();

                if (!string.IsNullOrEmpty(dadosAdicionais_nfse))
                {
                    typeNfe.InvokeMember("XMLNFeRetorno",
                                         BindingFlags.SetProperty,
                                         null,
                                         servicoNFe,
                                         new object[] { dadosAdicionais_nfse });
                }
                else
                {
                    typeNfe.InvokeMember("XMLNFeRetorno",
                                         BindingFlags.SetProperty,
                                         null,
                                         servicoNFe,
                                         new object[] { XmlRetorno });

                }
            }
            catch (Exception er)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + er.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Always reports false, whatever the reply text.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return false;
        }

        /// <summary>
        /// Writes the XML to a working file in the processing folder, passes that path to
        /// GravaBackup, deletes the working file and logs the whole XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string _xml = xml.ToString();

            string working_pasta_Enviado = ConfiguracaoEmpresa.PastaEnviadoProcessamento;
            // The base name comes from ExtraiNomeArq applied to the send file name and the
            // EXT_NFCE_ENV + ".XML" suffix; with a base "ABC" the working file is the folder plus
            // "\ABC-NFCE-ENV-TRANSF.XML".
            string arq_tmp_Processamento = OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML");
            string working_arq_Enviado = working_pasta_Enviado + @"\" + arq_tmp_Processamento + "-NFCE-ENV-TRANSF.XML";

            // GravaBackup receives the path while the file exists; deleting before it would leave
            // nothing at that path.
            OperacoesArquivo.CriaArquivo(working_arq_Enviado, _xml);
            OperacoesArquivo.GravaBackup(working_arq_Enviado, "");
            OperacoesArquivo.Deleta(working_arq_Enviado);

            LogApp.WriteMsg("Enviando XML: " + xml);

        }

        /// <summary>
        /// Queries a note by the document's RPS number; the reply object is handed to
        /// TrataRetornoConsultaNFSe_RPS, whose text goes into XMLNFeRetorno. Returns true after the
        /// first attempt that does not throw; after the last failed attempt it writes a
        /// return-pendency file and throws.
        /// </summary>
        public bool ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLEL montaXML = new MontaXMLEL(docto);
            // The RPS number comes from MontaXMLEL for the same document, not from a stored reply.
            string numeroRps = montaXML.NumeroRps();

            bool consultado = false;

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();
            operFact.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            Type typeNfe = servico.GetType();
            Type typeServ = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            //#Critério Proxy
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                typeNfe.InvokeMember("Proxy",
                                    BindingFlags.SetProperty,
                                    null,
                                    servico,
                                    new object[] { Proxy.DefinirProxy() }
                                   );
            }

            int tempoResposta = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            typeNfe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                servico,
                                new object[] { tempoResposta }
                               );

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Consultanto situação do RPS: " + numeroRps);

                    // Argument order here is RPS number then city code, the reverse of the other
                    // calls, which start with the city code.
                    Object nfseRpsRetorno = typeNfe.InvokeMember("ConsultarNfseRpsEnvio",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       servico,
                                                       new object[] { numeroRps, ConfiguracaoEmpresa.CodPrefeitura });

                    RetornoXMLEL retu = new RetornoXMLEL();
                    // Receives the raw reply object, possibly null, together with an empty second
                    // argument.
                    string retorno = retu.TrataRetornoConsultaNFSe_RPS(nfseRpsRetorno, string.Empty);

                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { retorno });

                    consultado = true;
                }
                catch (Exception e)
                {
                    consultado = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        typeServ.InvokeMember("XmlPendenciaRetornoNFSe",
                                                   BindingFlags.InvokeMethod,
                                                   null,
                                                   servicoNFe,
                                                   new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }
                                                  );

                        if (e.InnerException == null)
                            throw new Exception(e.Message);
                        else
                            throw new Exception(e.InnerException.Message);
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (consultado)
                    break;
            }

            return consultado;
        }

    }
}
