/*
 * Sends RPS documents to a municipal eISS web service, queries and cancels notes, and reads back
 * the replies. All calls go by reflection, both on a service object from OperacoesWSNFSeFact and
 * on the caller's servicoNFe object. Each network method sets up the service the same way:
 * certificate, an optional proxy, and a timeout taken from ConfiguracaoEmpresa. It then runs a
 * retry loop whose count and pause also come from that configuration, and writes the result to
 * servicoNFe's XMLNFeRetorno property. RecepcaoLote stores the serialized first RPS in XmlEnvio,
 * and ConsultaNFSe_RPS later logs and writes that value, so a query reuses what the last send on
 * the same instance produced. A failure on the last attempt creates pending files through
 * servicoNFe and rethrows the message.
 */
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    public class OperacoesNFSePatosDeMinas : OperacoesNFSe
    {
        /// <summary>
        /// Holds the serialized first RPS from the last RecepcaoLote call on this instance.
        /// ConsultaNFSe_RPS reads it, so before any send it is still null.
        /// </summary>
        private string XmlEnvio;
        /// <summary>
        /// Holds the result of LeRetornoCancelamento, which is also that method's return value.
        /// </summary>
        private string XmlRetorno;

        /// <summary>
        /// Validates the RPS with ValidaRPS and sends it with ProcessaRPS only when validation
        /// returns 0. Either reply is turned into text and set on servicoNFe. Returns true once an
        /// attempt gets through without an exception, even if validation reported a non-zero code.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var ret = false;
            XMLeISS xml = new XMLeISS(docto);
            // ProcessaRPS builds the RPS array from docto. Only element 0 is copied to the file
            // and to XmlEnvio, while the whole array is passed to the web service.
            eISSWService_RPSInfo[] rpsInfo = xml.ProcessaRPS();
            System.Object servico = null;
            System.Object cabecMsg = null;

            var factWs = new OperacoesWSNFSeFact();
            // The factory fills servico by reference, and every later call is made on it by
            // reflection, so if the factory leaves it null the GetType call below throws.
            factWs.RecepcaoLote(ref servico, ref cabecMsg);

            var tipoServico = servico.GetType();
            var tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            // The proxy is set only when UtilizaProxy is exactly "SIM". The comparison is
            // case-sensitive, so "sim" leaves the service without one.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds and Timeout takes milliseconds, so 30 becomes 30000.
            var timeout = Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { timeout });

            // GeraXmlPrefeitura builds the copy's file name from the name held in XMLNFeDados.
            var nomeArquivoEnvio = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();

            ////** Gera o arquivo com a cópia do XML enviado a prefeitura 
            XmlEnvio = AuxiliarNFSe.SerializeXml(new List<eISSWService_RPSInfo> { rpsInfo[0] }).OuterXml;
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);


            // Attempts run from 1 to Tentativas. With Tentativas 3 and Intervalo 5, two failures
            // cost two 5-second pauses and the third failure rethrows. With Tentativas 0 the loop
            // does not run and the method returns false.
            for (int i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The connection check throws a message with fixed upper-case text, which the
                    // catch block later searches for to choose the internet pending file.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(String.Format("{0}{1}Nota: {2}", "FALHA DA CONEXÃO COM A INTERNET", Environment.NewLine, docto.Numero));
                    }

                    var xmlEnvio = AuxiliarNFSe.SerializeXml(new List<eISSWService_RPSInfo> { rpsInfo[0] }).OuterXml.ToString();
                    //**** ENVIO PARA A PREFEITURA *********

                    object objRetornoVRps =
                        tipoServico.InvokeMember("ValidaRPS", BindingFlags.InvokeMethod, null, servico,
                            new Object[] { Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura), Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura, rpsInfo[0].dtEmissaoRPS, rpsInfo[0].dtEmissaoRPS, 1, rpsInfo });

                    // ValidaRPS receives the prefecture code as int, the password, the first RPS's
                    // emission date for both date arguments, the constant 1 and the full RPS
                    // array. Its retorno property is read by name, and 0 lets the RPS go on to
                    // ProcessaRPS.
                    var resultRps = objRetornoVRps.GetType().InvokeMember("retorno", BindingFlags.GetProperty, null, objRetornoVRps, new Object[] { });
                    var retorno = string.Empty;
                    if (Convert.ToInt32(resultRps) != 0)
                    {
                        // A non-zero code skips ProcessaRPS, and the validation answer itself
                        // becomes the text stored on servicoNFe.
                        retorno = xml.TrataProcessoRpsValidaRps(objRetornoVRps, retorno);  
                    }
                    else
                    {
                        // ProcessaRPS gets the same arguments as ValidaRPS, and TrataProcessoRps
                        // turns its answer into the stored text.
                        object objRetornoRPS =
                            tipoServico.InvokeMember("ProcessaRPS", BindingFlags.InvokeMethod, null, servico,
                                new Object[]
                                {
                                    Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura),
                                    Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura, rpsInfo[0].dtEmissaoRPS, rpsInfo[0].dtEmissaoRPS, 1, rpsInfo
                                });
                        retorno = xml.TrataProcessoRps(objRetornoRPS, retorno);
                    }

                    // XMLNFeRetorno is set on every attempt that completes, whichever branch ran.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { retorno });
                    ret = true;

                }
                catch (Exception e)
                {
                    ret = false;
                    // Only the last attempt reaches this block; earlier failures fall through to
                    // the pause and the next attempt.
                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        // The choice between the two pending files rests on the message text
                        // thrown above. Any other error, such as a web service fault, leads to
                        // XmlPendenciaEnvioNFSe. Both calls get the caller's file endings with
                        // .XML appended.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe,
                                                  new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe,
                                                  new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                            
                        // The rethrown exception carries only a message, taken from the inner
                        // exception when there is one, so callers see a plain Exception.
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }

                    // Intervalo is in seconds, so 5 pauses the thread for 5000 ms between
                    // attempts.
                    Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (ret)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Queries the web service with ConsultaNFe for the note numbered docto.Numero and stores
        /// the parsed answer on servicoNFe. Setup and retry rules match RecepcaoLote, but the last
        /// failure only logs and rethrows, without pending files.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var ret = false;

            XMLeISS montaXML = new XMLeISS(docto);

            System.Object servico = null;
            System.Object cabecMsg = null;

            var factWs = new OperacoesWSNFSeFact();
            factWs.RecepcaoLote(ref servico, ref cabecMsg);

            var tipoServico = servico.GetType();
            var tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            var timeout = Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { timeout });

            var retorno = string.Empty;

            // XmlEnvio is not rebuilt here. It holds the RPS from the last RecepcaoLote on this
            // instance, and that copy is written again under this call's file name.
            var nomeArquivoEnvio = tipoServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new Object[] { }).ToString();

            //** Gera o arquivo com a cópia do XML enviado a prefeitura 
            GeraXmlPrefeitura(XmlEnvio, nomeArquivoEnvio);


            for (int i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(String.Format("{0}{1}Nota: {2}", "FALHA DA CONEXÃO COM A INTERNET", Environment.NewLine, docto.Numero));
                    }

                    //**** ENVIO PARA A PREFEITURA *********
                    LogApp.WriteMsg("Enviando consulta de NFS-e por RPS: " + XmlEnvio);

                    // docto.Numero must convert to int. A non-numeric value throws inside the try,
                    // so it is retried like a network error and rethrown after the last attempt.
                    // The last argument is the constant 0.
                    object objRetornoVRps = tipoServico.InvokeMember("ConsultaNFe", BindingFlags.InvokeMethod,
                           null, servico,
                           new Object[] { Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura), Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura, Convert.ToInt32(docto.Numero), 0 });

                    // TrataRetornoConsulta turns the answer object into text, and an exception
                    // there also counts as a failed attempt.
                    retorno = montaXML.TrataRetornoConsulta(objRetornoVRps);

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                             new Object[] { retorno });
                    ret = true;
                }
                catch (Exception e)
                {
                    ret = false;
                    // Failures are logged only on the last attempt, just before the rethrow.
                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }

                    Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (ret)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the saved response file arqRetorno and puts its trimmed text on servicoNFe without
        /// calling the web service. The reader is closed in finally whether or not the read
        /// succeeds.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var stReader = new System.IO.StreamReader(arqRetorno);
            string xmlArq;
            try
            {
                xmlArq = stReader.ReadToEnd();

                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                     new Object[] { xmlArq.Trim() });

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                stReader.Close();
                stReader.Dispose();
                stReader = null;
            }
        }

        /// <summary>
        /// Asks the web service to cancel the note docto.Numero with docto.MotivoCancelamento,
        /// using the same setup and retry loop as the other calls. Returns true when the reply code
        /// is 0 or its message says the note is already cancelled.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var ret = false;

            var montaXML = new XMLeISS(docto);

            var retorno = string.Empty;

            System.Object servico = null;
            System.Object cabecMsg = null;

            var factWs = new OperacoesWSNFSeFact();
            factWs.RecepcaoLote(ref servico, ref cabecMsg);

            var tipoServico = servico.GetType();
            var tipoServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (Database.XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            var timeout = Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { timeout });

            for (int i = 1; i <= Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception(String.Format("{0}{1}Nota: {2}", "FALHA DA CONEXÃO COM A INTERNET", Environment.NewLine, docto.Numero));
                    }

                    //**** ENVIO PARA A PREFEITURA *********
                    LogApp.WriteMsg("Enviando XML Cancelamento do RPS: " + docto.Numero);

                    // The result is cast straight to eISSWService_RetornoCancelaNFe, so a reply of
                    // another type throws inside the try and is retried.
                    eISSWService_RetornoCancelaNFe retornoCancelamento = (eISSWService_RetornoCancelaNFe)tipoServico.InvokeMember("CancelaNFe", BindingFlags.InvokeMethod, null, servico, new Object[] { Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.CodPrefeitura), Database.XMLDatabase.ConfiguracaoEmpresa.SenhaPrefeitura, Convert.ToInt32(docto.Numero), docto.MotivoCancelamento });
                    // A reply that is neither success nor already-cancelled raises no exception.
                    // In that case ret stays false and the loop sends again without pausing, since
                    // the pause runs only in the catch. After the last attempt the method returns
                    // false.
                    if (retornoCancelamento.retorno == 0 || retornoCancelamento.mensagem.ToUpper().Contains("NOTA JÁ CANCELADA"))
                    {
                        LogApp.WriteMsg("RPS cancelado com sucesso!");
                        ret = true;
                    }

                    // The answer is converted and stored on servicoNFe whether or not cancellation
                    // succeeded, so the last reply is kept.
                    retorno = montaXML.TrataCancelamentoRps(retornoCancelamento, retorno);

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                             new Object[] { retorno });

                }
                catch (Exception e)
                {
                    ret = false;
                    if (i == Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // As in RecepcaoLote, the pending file chosen depends on the
                        // internet-failure text.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe,
                                                  new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe,
                                                  new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }

                    Thread.Sleep(Convert.ToInt32(Database.XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (ret)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the same fixed status string whatever retorno holds.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            return "103|";
        }

        /// <summary>
        /// Parses retorno with the RetornoXMLSigIss002 reader and stores its output on servicoNFe.
        /// Returns "100" whenever parsing does not throw.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            string pRetorno = string.Empty;

            var retornoSig002 = new RetornoXMLSigIss002();
            pRetorno = retornoSig002.TrataRetorno.ConsultaReciboResposta(retorno);

            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                                 new Object[] { pRetorno });

            return "100";
        }

        /// <summary>
        /// Lets RetornoXMLeISS parse the cancellation answer. When the parser fills pRetorno, that
        /// text goes to servicoNFe and "100" is returned; otherwise the parser's own return value
        /// is stored and returned. Any exception becomes an &lt;Erro&gt;200&lt;/Erro&gt; fragment
        /// with the message, instead of propagating.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            var type = servicoNFe.GetType();
            var xmlRetornoProt = new RetornoXMLeISS();
            try
            {
                string pRetorno = string.Empty;
                XmlRetorno = xmlRetornoProt.RetornoCancelamentoNota(retorno, ref pRetorno);

                if (!string.IsNullOrEmpty(pRetorno))
                {
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                     new Object[] { pRetorno });
                    XmlRetorno = "100";
                }
                else
                {
                    type.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                         new Object[] { XmlRetorno });
                }
            }
            catch (Exception e)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + e.Message + "</DescErro>";
            }

            return XmlRetorno;
        }


        /// <summary>
        /// Compares in upper case, so "rps já informado" also matches. Returns true for a code E10
        /// between tags, e.g. &lt;Codigo&gt;E10&lt;/Codigo&gt;, for the phrase RPS JÁ INFORMADO, or
        /// when both NOTA FISCAL and TRANSMITIDA appear anywhere in the text.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO") || 
                            (retorno.ToUpper().Contains("NOTA FISCAL") && retorno.ToUpper().Contains("TRANSMITIDA"));
        }

        /// <summary>
        /// Writes the content to the processing folder and passes its path to GravaBackup. It then
        /// deletes the file from that folder and logs the content.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // A string is written as is. Any other object is cast to eISSWService_NFeInfo and
            // serialized, and an object of a different type throws InvalidCastException.
            var conteudo = xml as string ?? AuxiliarNFSe.SerializeXml((eISSWService_NFeInfo)xml).OuterXml;
            // The name comes from handing nomeArquivoEnvio and EXT_NFCE_ENV plus .XML to
            // ExtraiNomeArq, followed by the -NFCE-ENV-TRANSF.XML suffix.
            var finalEnvio = Database.XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(finalEnvio, conteudo);
            OperacoesArquivo.GravaBackup(finalEnvio, "");
            OperacoesArquivo.Deleta(finalEnvio);
            LogApp.WriteMsg("Enviando XML: " + conteudo);
        }
    }
}
