/*
 * Sends and cancels RPS lots through a client object that OperacoesWSNFSeFact builds and that is
 * driven only by reflection, using XML built by MontaXMLGoverna. The service replies are strings
 * stored unchanged in the caller's XMLNFeRetorno property; the Le* methods later parse them with
 * RetornoXMLGoverna and keep the parsed text in XmlRetorno. The lot query reads a local reply file
 * instead of calling the service, and the RPS query is not supported. Network calls retry up to
 * Tentativas times, Intervalo seconds apart, and on the last failure write a pendency file and
 * throw.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;
    using ArmazenaXML;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Fields hold per-call data, so calls on one instance overwrite each other's XmlEnvio and
    /// XmlRetorno.
    /// </summary>
    public class OperacoesNFSeItuiutaba : OperacoesNFSe
    {
        /// <summary>
        /// Holds the lot XML or the cancel XML, whichever of RecepcaoLote and CancelaNFSe ran last.
        /// </summary>
        private string XmlEnvio = string.Empty;
        private string XmlRetorno = string.Empty;

        /// <summary>
        /// Builds the lot with tcLoteRps, saves a copy and sends it as one string. The raw reply is
        /// logged and stored in XMLNFeRetorno unparsed; LeReciboEnvio interprets it later. Returns
        /// true after the first attempt that does not throw, whatever the reply says.
        /// </summary>
        public bool RecepcaoLote(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLGoverna montaXML = new MontaXMLGoverna(docto);

            XmlEnvio = montaXML.tcLoteRps();

            bool emitido = false;

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();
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

            // AguardaConexao holds seconds; "30" gives a Timeout of 30000 ms.
            int tempoResposta = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;

            typeNfe.InvokeMember("Timeout",
                                BindingFlags.SetProperty,
                                null,
                                servico,
                                new object[] { tempoResposta }
                               );

            string _RetornoWebservice = string.Empty;

            string nomeArquivoEnvio = typeServ.InvokeMember("XMLNFeDados",
                                                    BindingFlags.GetProperty,
                                                    null,
                                                    servicoNFe,
                                                    new object[] { }
                                                   ).ToString();

            // The copy is saved once, before the loop, so retries do not write it again.
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);

            // With Tentativas "0" or less the loop never runs and the method returns false without
            // sending.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // The cast needs a string reply; any other type throws InvalidCastException,
                    // which counts as a failed attempt.
                    _RetornoWebservice = (string)typeNfe.InvokeMember("RecepcionarLoteRps",
                                                                      BindingFlags.InvokeMethod,
                                                                      null,
                                                                      servico,
                                                                      new object[] { XmlEnvio }
                                                                     );

                    LogApp.WriteMsg("Retorno do Enviando XML: " + _RetornoWebservice);

                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { _RetornoWebservice }
                                         );

                    emitido = true;
                }
                catch (Exception e)
                {
                    emitido = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        // Only the internet-check exception carries this text; errors from
                        // InvokeMember arrive wrapped in TargetInvocationException and take the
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
                            typeServ.InvokeMember("XmlPendenciaEnvioNFSe",
                                                  BindingFlags.InvokeMethod,
                                                  null,
                                                  servicoNFe,
                                                  new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" }
                                                 );
                        }

                        // The inner message holds the service's own error when reflection wrapped
                        // it; the new exception keeps only the text.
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

                if (emitido)
                    break;
            }

            return emitido;
        }

        public bool ConsultaNFSe_RPS(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Always throws; this variant offers no RPS query.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes no service call: reads the whole arqRetorno file, trims it and stores it in
        /// XMLNFeRetorno; docto and the two file-name arguments are not used.
        /// </summary>
        public void ConsultaLote(Object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // Created before the try, so a missing or unreadable file throws here and the finally
            // block does not run.
            StreamReader sr = new StreamReader(arqRetorno);

            try
            {
                string strRetorno = sr.ReadToEnd();

                Type typeServ = servicoNFe.GetType();

                typeServ.InvokeMember("XMLNFeRetorno",
                                      BindingFlags.SetProperty,
                                      null,
                                      servicoNFe,
                                      new object[] { strRetorno.Trim() });
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on error, so the file is released either way.
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }

        /// <summary>
        /// Builds the cancel XML with tcLoteCancelamento and sends it with
        /// RecepcionarLoteNotasCanceladas on the client the factory builds for lot sending. The raw
        /// reply goes to XMLNFeRetorno unparsed and is interpreted later by LeRetornoCancelamento.
        /// Returns true after the first attempt that does not throw; the last failure writes a
        /// pendency file and throws.
        /// </summary>
        public bool CancelaNFSe(Object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLGoverna montaXML = new MontaXMLGoverna(docto);

            XmlEnvio = montaXML.tcLoteCancelamento();

            bool cancelado = false;

            Object servico = null, cabecMsg = null;

            OperacoesWSNFSeFact operFact = new OperacoesWSNFSeFact();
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

            string _RetornoWebservice = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Verifica se há conexão com a internet
                    if (!(InternetCs.IsConnectedToInternet()))
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    // Unlike RecepcaoLote, this reply is not logged.
                    _RetornoWebservice = (string)typeNfe.InvokeMember("RecepcionarLoteNotasCanceladas",
                                                                      BindingFlags.InvokeMethod,
                                                                      null,
                                                                      servico,
                                                                      new object[] { XmlEnvio });

                    typeServ.InvokeMember("XMLNFeRetorno",
                                          BindingFlags.SetProperty,
                                          null,
                                          servicoNFe,
                                          new object[] { _RetornoWebservice }
                                         );

                    cancelado = true;
                }
                catch (Exception e)
                {
                    cancelado = false;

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
        /// Parses a send reply with RecepcionarConsultaRPS; the RPS series and number it returns
        /// through out parameters are discarded, and only the parsed text is kept and returned.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string serieRPS = string.Empty;
            string numeroRPS = string.Empty;
            RetornoXMLGoverna retu = new RetornoXMLGoverna();
            XmlRetorno = retu.RecepcionarConsultaRPS(retorno, out serieRPS, out numeroRPS);
            return XmlRetorno;
        }

        /// <summary>
        /// Parses a lot-query reply with tcRetornoNFSe. Additional data, when present, goes into
        /// XMLNFeRetorno; otherwise the parsed text does. The parsed text is returned either way,
        /// and any exception yields a fixed error 200 text that is both stored and returned.
        /// </summary>
        public string LeReciboConsultaLote(Object servicoNFe, string retorno)
        {
            Type typeServ = servicoNFe.GetType();

            try
            {
                string dadosAdicionais_nfse = string.Empty;
                RetornoXMLGoverna retu = new RetornoXMLGoverna();
                XmlRetorno = retu.tcRetornoNFSe(retorno, out dadosAdicionais_nfse);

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
        /// Parses a cancel reply and always stores the additional data in XMLNFeRetorno, even when
        /// it is empty, while returning the parsed text. On an exception it returns an error 200
        /// text with the exception message, and XMLNFeRetorno keeps its earlier value if the
        /// failure came before the store.
        /// </summary>
        public string LeRetornoCancelamento(Object servicoNFe, string retorno)
        {
            try
            {
                string dadosAdicionais_nfse = string.Empty;
                RetornoXMLGoverna retu = new RetornoXMLGoverna();
                XmlRetorno = retu.RecepcionarLoteNotasCanceladas(retorno, out dadosAdicionais_nfse);

                Type typeServ = servicoNFe.GetType();

                typeServ.InvokeMember("XMLNFeRetorno",
                                      BindingFlags.SetProperty,
                                      null,
                                      servicoNFe,
                                      new object[] { dadosAdicionais_nfse });
            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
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
        /// Writes the XML to a working file in the processing folder named from the send file plus
        /// "-NFCE-ENV-TRANSF.XML", passes that path to GravaBackup, deletes it and logs the whole
        /// XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string _xml = xml.ToString();

            string working_pasta_Enviado = ConfiguracaoEmpresa.PastaEnviadoProcessamento;
            string arq_tmp_Processamento = OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML");
            string working_arq_Enviado = working_pasta_Enviado + @"\" + arq_tmp_Processamento + "-NFCE-ENV-TRANSF.XML";

            // GravaBackup receives the path while the file exists, so it must run between creation
            // and deletion.
            OperacoesArquivo.CriaArquivo(working_arq_Enviado, _xml);
            OperacoesArquivo.GravaBackup(working_arq_Enviado, "");
            OperacoesArquivo.Deleta(working_arq_Enviado);

            LogApp.WriteMsg("Enviando XML: " + xml);

        }
    }
}
