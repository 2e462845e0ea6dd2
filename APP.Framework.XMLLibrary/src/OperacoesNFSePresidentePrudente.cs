/*
 * Sends NFS-e requests to a municipal SimplISS web service and hands each reply back to the
 * caller's service object. Each operation builds a request from the document with MontaXMLSimplISS
 * and gets a client object from OperacoesWSNFSeFact. It sets the client's proxy and timeout by
 * reflection, then calls the remote method by name inside a retry loop sized by
 * ConfiguracaoEmpresa.Tentativas and paced by Intervalo. Replies go into servicoNFe through its
 * XMLNFeRetorno property; on the last failed attempt a pending-file method on servicoNFe runs and
 * the error is rethrown. The credenciais field goes with every call, and consultaLote links
 * SituacaoLote to ConsultaLote, which runs SituacaoLote first.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Xml.Schema;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente;
using System.Collections.Generic;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Regras para a prefeitura de Presidente Prudente - Simpliss
    /// </summary>
    public class OperacoesNFSePresidentePrudente : OperacoesNFSe
    {
        /// <summary>
        /// Login pair sent as the second argument of every remote call. It is filled once in the
        /// constructor, so configuration changes made later do not reach an existing instance.
        /// </summary>
        ddDuasStrings credenciais = new ddDuasStrings();
        /// <summary>
        /// Set to true by SituacaoLote when a status reply has no '^' in it. ConsultaLote reads it
        /// right after calling SituacaoLote to decide whether to query the notes.
        /// </summary>
        bool consultaLote = false;
        
        /// <summary>
        /// Copies the prefeitura code into P1 and the password into P2 when the object is built.
        /// Both are taken from ConfiguracaoEmpresa.
        /// </summary>
        public OperacoesNFSePresidentePrudente()
        {
            credenciais.P1 = ConfiguracaoEmpresa.CodPrefeitura;
            credenciais.P2 = ConfiguracaoEmpresa.SenhaPrefeitura;
        }

        /// <summary>
        /// Sends the RPS lot built from docto and stores the processed reply in
        /// servicoNFe.XMLNFeRetorno. It returns true on the first attempt that succeeds. If every
        /// attempt fails, it records a pending file and throws. It returns false only if Tentativas
        /// is zero or negative, because the loop then never runs.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            Boolean enviado = false;

            MontaXMLSimplISS monta = new MontaXMLSimplISS(docto);
            EnviarLoteRpsEnvio envia = monta.EnviarLoteRpsEnvio();                        

            object OInstancia = null;
            object Oparametros = null;

            // The factory fills OInstancia by ref with the web-service client. Because the client
            // is typed as object, every later access to it goes through reflection.
            OperacoesWSNFSeFact instancia = new OperacoesWSNFSeFact();
            instancia.RecepcaoLote(ref OInstancia, ref Oparametros);

            // Members are reached by name with InvokeMember. A renamed or missing member on either
            // object fails only at run time, with a MissingMethodException or
            // MissingFieldException.
            Type TipoInstancia = OInstancia.GetType();
            Type NFEConfigNFE = servicoNFe.GetType();

            Certificado.RelacionarCertObj(OInstancia);

            // String.Equals is ordinal and case-sensitive, so only the exact value "SIM" turns the
            // proxy on. A null UtilizaProxy throws a NullReferenceException here.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TipoInstancia.InvokeMember("Proxy",
                                            System.Reflection.BindingFlags.SetProperty,
                                            null,
                                            OInstancia,
                                            new object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is read as seconds and turned into milliseconds for the client's
            // Timeout property. For example, "30" gives 30 * 1000 = 30000.
            int Timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            TipoInstancia.InvokeMember("Timeout",
                                    System.Reflection.BindingFlags.SetProperty,
                                    null,
                                    OInstancia,
                                    new object[] { Timeout });


            // The caller's XMLNFeDados value is passed to GeraXmlPrefeitura as the name from which
            // the saved file name is derived. The request is serialized and logged once, before
            // any attempt is made.
            string xmlString = NFEConfigNFE.InvokeMember("XMLNFeDados", System.Reflection.BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();
            GeraXmlPrefeitura(envia, xmlString);

            // Attempts are numbered from 1 so that i can be compared with Tentativas to spot the
            // last one. With Tentativas = 3, failures at i = 1 and i = 2 sleep, and a failure at i
            // = 3 is recorded and rethrown.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Throws a message with a fixed prefix. The catch block later searches for
                    // that prefix to choose the internet-pending path over the send-pending path.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request object and the credentials are passed positionally, so their
                    // order must match the remote RecepcionarLoteRps signature.
                    object OretRecep = TipoInstancia.InvokeMember("RecepcionarLoteRps",
                                                            BindingFlags.InvokeMethod, null,
                                                            OInstancia,
                                                            new object[] { envia, credenciais });

                    string xmlRecebido = string.Empty;

                    // TrataEnvioRecepcao gets the raw reply and an empty string, and its return
                    // value becomes the text stored in XMLNFeRetorno.
                    xmlRecebido = monta.TrataEnvioRecepcao(OretRecep, xmlRecebido);

                    LogApp.WriteMsg("Retorno do Recepção lote: " + xmlRecebido);

                    NFEConfigNFE.InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { xmlRecebido });
                    // Setting the flag inside the try block means that only a full pass through
                    // the call and the store counts as success. The check below then stops the
                    // loop.
                    enviado = true;
                }
                catch (Exception excessao)
                {
                    enviado = false;

                    // Only the last attempt reaches the pending-file and rethrow logic. Earlier
                    // failures just wait and try again.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excessao.Message);

                        if (excessao.InnerException != null)
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + excessao.InnerException.Message);

                        // The message is upper-cased before the search, so the prefix thrown above
                        // matches whatever its case. Any other error, including one from the
                        // service itself, goes to XmlPendenciaEnvioNFSe.
                        if (excessao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Both file names get ".XML" added here, so callers pass finalArqEnvio
                            // and finalArqRetorno without the extension.
                            NFEConfigNFE.InvokeMember("XmlPendenciaInternetNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }
                        else
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaEnvioNFSe",
                                                     BindingFlags.InvokeMethod, null,
                                                     servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }

                        // A new plain Exception is thrown with the inner message when there is
                        // one, otherwise the outer message. Callers therefore get text only,
                        // without the original exception type or stack trace.
                        if (excessao.InnerException == null)
                            throw new Exception(excessao.Message);
                        else
                            throw new Exception(excessao.InnerException.Message);
                    }
                    else
                    {
                        // Intervalo is read as seconds. For example, "5" blocks the thread for
                        // 5000 ms before the next attempt.
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
                if (enviado) { break; }
            }

            return enviado;
        }
                     
        /// <summary>
        /// Asks for the processing status of the lot whose receipt is in arqRetorno and stores the
        /// processed reply in servicoNFe. It returns nothing. Success shows only through
        /// XMLNFeRetorno and the consultaLote field, and failure on the last attempt throws.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLSimplISS monta = new MontaXMLSimplISS(docto);
            // Unlike the send, the request here is built from the earlier reply text rather than
            // from the document alone.
            ConsultarSituacaoLoteRpsEnvio envia = monta.ConsultarSituacaoLoteRpsEnvio(arqRetorno);
            object OInstancia = null;
            object Oparametros = null;

            OperacoesWSNFSeFact instancia = new OperacoesWSNFSeFact();
            instancia.SituacaoLote(ref OInstancia, ref Oparametros);

            Type TipoInstancia = OInstancia.GetType();
            Type NFEConfigNFE = servicoNFe.GetType();

            Certificado.RelacionarCertObj(OInstancia);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TipoInstancia.InvokeMember("Proxy",
                                            System.Reflection.BindingFlags.SetProperty,
                                            null,
                                            OInstancia,
                                            new object[] { Proxy.DefinirProxy() });
            }
            int Timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            TipoInstancia.InvokeMember("Timeout",
                                    System.Reflection.BindingFlags.SetProperty,
                                    null,
                                    OInstancia,
                                    new object[] { Timeout });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request is serialized as a one-item list just to log it. This happens on
                    // every attempt, before the remote call.
                    LogApp.WriteMsg("Enviando situação lote: " + AuxiliarNFSe.SerializeXml(new List<ConsultarSituacaoLoteRpsEnvio>(){envia}).OuterXml);

                    object OretRecSit = TipoInstancia.InvokeMember("ConsultarSituacaoLoteRps",
                                                        BindingFlags.InvokeMethod, null,
                                                        OInstancia,
                                                        new object[] { envia, credenciais });

                    string xmlRecebido = string.Empty;
                    // A null reply counts as "not ready yet": the loop waits and tries again
                    // without raising an error. If every attempt returns null, the loop ends
                    // quietly and neither XMLNFeRetorno nor consultaLote changes.
                    if (OretRecSit == null)
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    xmlRecebido = monta.TrataEnvioSituacaoLote(OretRecSit, xmlRecebido);

                    LogApp.WriteMsg("Tratando situação lote retorno: " + xmlRecebido);

                    NFEConfigNFE.InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { xmlRecebido });

                    // A processed reply without '^' is the only condition that lets ConsultaLote
                    // go on to its note query.
                    if (!xmlRecebido.Contains("^"))
                    {
                        consultaLote = true;
                    }
                }
                catch (Exception excessao)
                {
                    // On the last attempt, errors other than the connectivity one are recorded
                    // through XmlPendenciaRetornoNFSe. RecepcaoLote uses XmlPendenciaEnvioNFSe for
                    // the same case.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excessao.Message);

                        if (excessao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaInternetNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }
                        else
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaRetornoNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }

                        if (excessao.InnerException == null)
                            throw new Exception(excessao.Message);
                        else
                            throw new Exception(excessao.InnerException.Message);
                    }
                    // Waits and retries after a failed attempt that is not the last. The continue
                    // skips the break below.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }

                // Reached only after a non-null reply has been stored, so one successful status
                // reply ends the loop.
                break;
            }
        }
       
        /// <summary>
        /// Looks up the NFS-e for the document's RPS and stores the processed reply in servicoNFe.
        /// It returns true whenever no exception escapes, which includes the case where every
        /// attempt returned null.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXMLSimplISS monta = new MontaXMLSimplISS(docto);
            // The query object comes from EnviarLoteRpsResposta on the builder. ConsultaLote
            // builds its request the same way.
            ConsultarNfseRpsEnvio envia = monta.EnviarLoteRpsResposta();
            object OInstancia = null;
            object Oparametros = null;

            OperacoesWSNFSeFact instancia = new OperacoesWSNFSeFact();
            instancia.ConsultaNFSe_RPS(ref OInstancia, ref Oparametros);

            Type TipoInstancia = OInstancia.GetType();
            Type NFEConfigNFE = servicoNFe.GetType();

            Certificado.RelacionarCertObj(OInstancia);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TipoInstancia.InvokeMember("Proxy",
                                            System.Reflection.BindingFlags.SetProperty,
                                            null,
                                            OInstancia,
                                            new object[] { Proxy.DefinirProxy() });
            }

            int Timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            TipoInstancia.InvokeMember("Timeout",
                                    System.Reflection.BindingFlags.SetProperty,
                                    null,
                                    OInstancia,
                                    new object[] { Timeout });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando ConsultarNfsePorRps: " + AuxiliarNFSe.SerializeXml(new List<ConsultarNfseRpsEnvio>(){envia}).OuterXml);

                    object OretRecSit = TipoInstancia.InvokeMember("ConsultarNfsePorRps",
                                                        BindingFlags.InvokeMethod, null,
                                                        OInstancia,
                                                        new object[] { envia, credenciais });

                    string xmlRecebido = string.Empty;

                    // As in SituacaoLote, a null reply is retried after the interval rather than
                    // treated as an error.
                    if (OretRecSit == null)
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }

                    xmlRecebido = monta.TrataEnvioConsultaNFSe(OretRecSit, xmlRecebido);

                    LogApp.WriteMsg("Retorno ConsultarNfsePorRps: " + xmlRecebido);

                    NFEConfigNFE.InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { xmlRecebido });


                }
                catch (Exception excessao)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excessao.Message);

                        if (excessao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaInternetNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }
                        else
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaRetornoNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }

                        if (excessao.InnerException == null)
                            throw new Exception(excessao.Message);
                        else
                            throw new Exception(excessao.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }

                break;
            }
            return true;
        }

        /// <summary>
        /// Runs SituacaoLote first and then, only if it set consultaLote, queries the notes of the
        /// lot. Any exception from SituacaoLote escapes before the second query starts.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            // If the status step left consultaLote false, for example because every reply was null
            // or had a '^', nothing more is sent.
            if(!consultaLote) return;

            MontaXMLSimplISS monta = new MontaXMLSimplISS(docto);
            ConsultarNfseRpsEnvio envia = monta.EnviarLoteRpsResposta();
            object OInstancia = null;
            object Oparametros = null;

            OperacoesWSNFSeFact instancia = new OperacoesWSNFSeFact();
            // The client comes from the factory's ConsultaLote entry, but the remote method called
            // below is ConsultarNfsePorRps. Its request has the same shape as the one in
            // ConsultaNFSe_RPS.
            instancia.ConsultaLote(ref OInstancia, ref Oparametros);

            Type TipoInstancia = OInstancia.GetType();
            Type NFEConfigNFE = servicoNFe.GetType();

            Certificado.RelacionarCertObj(OInstancia);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TipoInstancia.InvokeMember("Proxy",
                                            System.Reflection.BindingFlags.SetProperty,
                                            null,
                                            OInstancia,
                                            new object[] { Proxy.DefinirProxy() });
            }

            int Timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            TipoInstancia.InvokeMember("Timeout",
                                    System.Reflection.BindingFlags.SetProperty,
                                    null,
                                    OInstancia,
                                    new object[] { Timeout });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("Enviando ConsultaLote: " + AuxiliarNFSe.SerializeXml(new List<ConsultarNfseRpsEnvio>() { envia }).OuterXml);

                    object OretRecSit = TipoInstancia.InvokeMember("ConsultarNfsePorRps",
                                                        BindingFlags.InvokeMethod, null,
                                                        OInstancia,
                                                        new object[] { envia, credenciais });

                    string xmlRecebido = string.Empty;
                    if (OretRecSit == null)
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    // The reply goes through the same TrataEnvioConsultaNFSe handling as
                    // ConsultaNFSe_RPS, so both operations put text of the same form into
                    // XMLNFeRetorno.
                    xmlRecebido = monta.TrataEnvioConsultaNFSe(OretRecSit, xmlRecebido);

                    LogApp.WriteMsg("Retorno ConsultaLote: " + xmlRecebido);

                    NFEConfigNFE.InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { xmlRecebido });
                }
                catch (Exception excessao)
                {
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excessao.Message);

                        if (excessao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaInternetNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }
                        else
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaRetornoNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }

                        if (excessao.InnerException == null)
                            throw new Exception(excessao.Message);
                        else
                            throw new Exception(excessao.InnerException.Message);
                    }
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Sends the cancellation request built from docto and stores the processed reply in
        /// servicoNFe. It returns true on success and throws after the last failed attempt. It
        /// returns false only when Tentativas leaves the loop empty.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool result = false;
            MontaXMLSimplISS monta = new MontaXMLSimplISS(docto);
            CancelarNfseEnvio envia = monta.CancelarNfseEnvio();
            object OInstancia = null;
            object Oparametros = null;

            OperacoesWSNFSeFact instancia = new OperacoesWSNFSeFact();
            instancia.CancelaNFSe(ref OInstancia, ref Oparametros);

            Type TipoInstancia = OInstancia.GetType();
            Type NFEConfigNFE = servicoNFe.GetType();

            Certificado.RelacionarCertObj(OInstancia);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                TipoInstancia.InvokeMember("Proxy",
                                            System.Reflection.BindingFlags.SetProperty,
                                            null,
                                            OInstancia,
                                            new object[] { Proxy.DefinirProxy() });
            }
            int Timeout = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            TipoInstancia.InvokeMember("Timeout",
                                    System.Reflection.BindingFlags.SetProperty,
                                    null,
                                    OInstancia,
                                    new object[] { Timeout });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // Unlike the other operations, there is no connectivity check before this
                    // call. The internet-pending path below is taken only if the caught message
                    // itself contains that text.
                    object OretCance = TipoInstancia.InvokeMember("CancelarNfse",
                                                            BindingFlags.InvokeMethod, null,
                                                            OInstancia,
                                                            new object[] { envia, credenciais });

                    string xmlRecebido = string.Empty;
                    // Unlike the query methods, a null reply is not checked for here; it is passed
                    // straight to TrataEnvioCancelaNFSe.
                    xmlRecebido = monta.TrataEnvioCancelaNFSe(OretCance, xmlRecebido);

                    NFEConfigNFE.InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { xmlRecebido });
                    result = true;
                }
                catch (Exception excessao)
                {
                    result = false;

                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + excessao.Message);

                        if (excessao.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaInternetNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }
                        else
                        {
                            NFEConfigNFE.InvokeMember("XmlPendenciaRetornoNFSe",
                                                      BindingFlags.InvokeMethod, null,
                                                      servicoNFe, new object[] { (finalArqEnvio + ".XML"), (finalArqRetorno + ".XML") });
                        }

                        if (excessao.InnerException == null)
                            throw new Exception(excessao.Message);
                        else
                            throw new Exception(excessao.InnerException.Message);
                    }
                    else
                    {
                        Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
                // Stops after the first successful attempt. A failed attempt that is not the last
                // leaves result false and the loop goes on.
                if (result) { break; }

            }
            return result;
        }

        /// <summary>
        /// Extracts the value the rest of the flow needs from the send reply, using
        /// RetornoXMLSimplISS.EnviarLoteRpsResposta. The text is returned unchanged from that call.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLSimplISS retornoXML = new RetornoXMLSimplISS();
            return retornoXML.EnviarLoteRpsResposta(retorno);
        }

        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            RetornoXMLSimplISS retornoXML = new RetornoXMLSimplISS();
            // The parser returns "code|message". Index 0 is the code and index 1 is the message,
            // so the text must contain a '|' or indexing [1] throws IndexOutOfRangeException. For
            // example, "100|ok" stores "ok" in XMLNFeRetorno and returns "100".
            string[] codMensagem = retornoXML.LeReciboConsultaLote(retorno).Split('|');
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { codMensagem[1].Trim() });

            return codMensagem[0].Trim();
        }

        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            RetornoXMLSimplISS retornoXML = new RetornoXMLSimplISS();
            // Same "code|message" split as the lot receipt, so a reply without a '|' throws
            // IndexOutOfRangeException. The message part is always stored in XMLNFeRetorno.
            string[] codMensagem = retornoXML.LeReciboCancelamento(retorno).Split('|');
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno",
                                                System.Reflection.BindingFlags.SetProperty,
                                                null,
                                                servicoNFe,
                                                new object[] { codMensagem[1].Trim() });

            // Returns the code only when it equals "100", and otherwise returns the message. For
            // example, "100|ok" returns "100", while "X|refused" returns "refused".
            if (codMensagem[0].Trim() != "100")
            {
                return codMensagem[1].Trim();
            }
            else
            {
                return codMensagem[0].Trim();
            }
        }

        /// <summary>
        /// Reports whether the reply text says the RPS was already sent. All three tests use the
        /// upper-cased text, so the case of the service's wording does not matter.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            LogApp.WriteMsg("VerificaRPSJaInformado: " + retorno);
            // True if any one holds: the ">E10<" element content, the phrase "RPS JÁ INFORMADO",
            // or both "NOTA FISCAL" and "TRANSMITIDA" anywhere in the text. The last test does not
            // require the two words to be adjacent.
            bool x = retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO") || (retorno.ToUpper().Contains("NOTA FISCAL") && retorno.ToUpper().Contains("TRANSMITIDA"));            
            LogApp.WriteMsg("Resultado VerificaRPSJaInformado: " + x.ToString());
            return x;
        }        

        /// <summary>
        /// Writes the serialized lot to the processing folder, backs it up, deletes it and logs the
        /// XML. The direct cast means any argument that is not an EnviarLoteRpsEnvio throws
        /// InvalidCastException.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            string conteudoArquivo = AuxiliarNFSe.SerializeXml((EnviarLoteRpsEnvio)xml).OuterXml;

            // The base name is taken from nomeArquivoEnvio using the EXT_NFCE_ENV + ".XML" suffix,
            // and "-NFCE-ENV-TRANSF.XML" is added. A backslash joins it to
            // PastaEnviadoProcessamento.
            string caminhoArequivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, APP.Database.XMLDatabase.ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + @"-NFCE-ENV-TRANSF.XML";

            // The three steps must stay in this order: the file has to exist for GravaBackup to
            // copy it, and Deleta then removes the working copy from the processing folder.
            OperacoesArquivo.CriaArquivo(caminhoArequivo, conteudoArquivo);
            OperacoesArquivo.GravaBackup(caminhoArequivo, "");
            OperacoesArquivo.Deleta(caminhoArequivo);

            LogApp.WriteMsg("Enviando XML: " + conteudoArquivo);
        }      
    }
}
