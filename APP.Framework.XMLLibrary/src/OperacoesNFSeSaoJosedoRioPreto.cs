/*
 * Builds, signs and sends NFS-e requests to a municipal web service, and reads its replies: lot
 * submission, lot status polling, lot query, query by RPS, and cancellation. Each sending method
 * builds its XML with MontaXmlGissOnline, signs it through a temporary file, gets a web-service
 * client from OperacoesWSNFSeFact, attaches the certificate, proxy and timeout, then calls the
 * remote method by reflection inside a retry loop. Replies are written into the caller's service
 * object through its XMLNFeRetorno property. The fields XmlEnvio, XmlRetorno and consultaLote are
 * shared between calls. ConsultaLote must run SituacaoLote first and goes on only when that call
 * has set consultaLote.
 */
using System;
using System.IO;
using APP.Framework.ModeloNFSe;
using System.Xml;
using System.Threading;
using System.Reflection;
using XMLDatabase = APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Implements the NFS-e operations against the V3 service methods, which take a fixed header
    /// plus the signed request. Every service object is reached only by reflection, so property and
    /// method names are matched at run time, and a wrong name fails only when it is invoked.
    /// </summary>
    public class OperacoesNFSeSaoJosedoRioPreto : OperacoesNFSe
    {
        /// <summary>
        /// Set to true by SituacaoLote when the lot status is "3" or "4". ConsultaLote reads it to
        /// decide whether to run the lot query. Nothing in this class sets it back to false once it
        /// is true.
        /// </summary>
        bool consultaLote = false;
        /// <summary>
        /// Holds the most recent request XML. Each sending method overwrites it twice: once with
        /// the built XML and once with the signed text read back from disk.
        /// </summary>
        string XmlEnvio = string.Empty;
        /// <summary>
        /// Holds the last parsed reply that the LeRecibo and LeRetorno methods produce and return.
        /// </summary>
        string XmlRetorno = string.Empty;
        /// <summary>
        /// Message header sent as the first argument of every V3 call; CancelarNfse is called
        /// without it.
        /// </summary>
        string XmlCabec = string.Empty;

        public OperacoesNFSeSaoJosedoRioPreto()
        {
            // The header declares data version 3 and matches the V3 remote methods called below.
            this.XmlCabec = "<ns2:cabecalho versao=\"3\" xmlns:ns2=\"http://www.ginfes.com.br/cabecalho_v03.xsd\"><versaoDados>3</versaoDados></ns2:cabecalho>";
        }

        #region Métodos

        /// <summary>
        /// Sends a lot of RPS and returns true as soon as one attempt stores a reply in
        /// XMLNFeRetorno. After the last failed attempt it records a pending file chosen from the
        /// error message and then throws. It returns false without sending anything when Tentativas
        /// is zero or negative.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The builder gets the document and the "tipos:" prefix; EnviarLoteRpsEnvio returns
            // the unsigned request text.
            MontaXmlGissOnline m = new MontaXmlGissOnline(docto, "tipos:");
            XmlEnvio = m.EnviarLoteRpsEnvio();

            // The temporary name is the processing folder, then "AssinandoNFSe.tmp", then a random
            // non-negative integer, for example "...\AssinandoNFSe.tmp123456789".
            Random rdn = new Random(DateTime.Now.Millisecond);
            string nomeArqAssinado = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn.Next();
            // Signing works on a file, so the XML is written out, signed in place, read back into
            // XmlEnvio and then deleted. The reader is closed before Deleta, so the file is no
            // longer held open when it is removed.
            OperacoesArquivo.CriaArquivo(nomeArqAssinado, XmlEnvio);
            Assinatura.AssinaXml(nomeArqAssinado, false);
            StreamReader reader = new StreamReader(nomeArqAssinado);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;
            OperacoesArquivo.Deleta(nomeArqAssinado);

            bool flgNFeOk = false;
            //Envio do XML p/ o WebService
            object objWSNFe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact opNFSeFact = new OperacoesWSNFSeFact();
            // The factory fills objWSNFe by reference. If it leaves objWSNFe null, the GetType
            // call below throws before any request is sent.
            opNFSeFact.RecepcaoLote(ref objWSNFe, ref cabecMsg);
            Type typeObjWSNFe = objWSNFe.GetType();
            Type typeServico = servicoNFe.GetType();

            // The client certificate is attached before any call, so every attempt in the loop
            // uses the same certified client.
            Certificado.RelacionarCertObj(objWSNFe);

            // The comparison is exact and case-sensitive, so only the text "SIM" turns on the
            // proxy.
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Passa dados do proxy
                typeObjWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }
            // The setting is in seconds and the client timeout is in milliseconds; for example
            // "30" becomes 30000. A setting that is not numeric makes Convert.ToInt32 throw here,
            // before the loop starts.
            int aguardaConec = (Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeObjWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { aguardaConec });

            string RetornoWSNFe = string.Empty;
            // In this method, the service object's XMLNFeDados value is passed on as the send-file
            // name used to name the backup copy.
            string XMLEnvioNfse = typeServico.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // A backup of the signed request is saved before the first attempt, so it exists even
            // if every attempt fails.
            GeraXmlPrefeitura(XmlEnvio, XMLEnvioNfse);

            // Attempts run from 1 to Tentativas. The settings are read again on each pass and in
            // each catch, and the last attempt is detected by comparing i with that value.
            for (int i = 1; i <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // A missing connection is reported as an exception, so it goes through the
                    // same retry path. Its message text later selects the internet pending file.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    // For the city OLIMPIA, a document whose net value is zero (for example
                    // ValorDocumento 100 minus ValorDeducoes 100) is never sent. Each attempt
                    // throws "886", so after all attempts the exempt-service pending file is
                    // recorded.
                    if (XMLDatabase.ConfiguracaoEmpresa.Cidade.Equals("OLIMPIA") && (docto.ValorDocumento - docto.ValorDeducoes) == 0)
                    {
                        throw new Exception("886");
                    }

                    // The result is cast to string. A non-string return throws and is retried like
                    // any other failure.
                    RetornoWSNFe = (string)typeObjWSNFe.InvokeMember("RecepcionarLoteRpsV3",BindingFlags.InvokeMethod, null, objWSNFe, new Object[] { this.XmlCabec, XmlEnvio }); //Envio do XML p/ o WebService
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { RetornoWSNFe }); //Carrega retorno da NFe recebida pelo webservice
                    flgNFeOk = true;
                }
                catch (Exception e)
                {
                    // On attempts before the last, the failure is dropped and the loop waits
                    // Intervalo seconds before trying again.
                    flgNFeOk = false;
                    if (i == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        // The pending category comes from the uppercased message: first the
                        // internet text, then "886", and otherwise the generic send pending. Each
                        // category receives the send and return file names with ".XML" appended.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeServico.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else if (e.Message.ToUpper().Contains("886"))
                        {
                            typeServico.InvokeMember("XmlPendenciaEnvioServicoIsentoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeServico.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }                        

                        // Only the message text is kept, and the inner exception's message is
                        // preferred. For reflection calls, that inner exception is the service's
                        // own error, not the TargetInvocationException wrapper.
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                // A success leaves the loop at once, so flgNFeOk stays true and is returned.
                if (flgNFeOk)
                {
                    break;
                }
            }
            return flgNFeOk;
        }

        /// <summary>
        /// Polls the status of a submitted lot. It reads the submission reply from the arqRetorno
        /// file to get the protocol, then sends a signed status query up to Tentativas times.
        /// Status "2" waits and uses up an attempt. Statuses "3" and "4" set consultaLote and
        /// return without storing a reply. Any other status stores the parsed reply and stops. If
        /// every attempt sees "2", the method ends without throwing and without storing anything.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XmlDocument XmlDoc = new XmlDocument();
            // With no resolver, loading the reply does not fetch external DTDs or entities.
            XmlDoc.XmlResolver = null;
            XmlDoc.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLGisOnline rX = new RetornoXMLGisOnline();

            // Only the protocol is used from the submission reply; the lot number is discarded.
            rX.EnviarLoteRpsResposta(XmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXmlGissOnline m = new MontaXmlGissOnline(docto, "tipos:");
            XmlEnvio = m.ConsultarSituacaoLoteRpsEnvio(protocolo);

            Random rdn = new Random(DateTime.Now.Millisecond);
            string nomeArqAssinado = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn.Next();
            OperacoesArquivo.CriaArquivo(nomeArqAssinado, XmlEnvio);
            Assinatura.AssinaXml(nomeArqAssinado, false);
            StreamReader reader = new StreamReader(nomeArqAssinado);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;
            OperacoesArquivo.Deleta(nomeArqAssinado);            

            object objWSNFe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact opNFSeFact = new OperacoesWSNFSeFact();
            // The factory's SituacaoLote method supplies the client for the status query.
            opNFSeFact.SituacaoLote(ref objWSNFe, ref cabecMsg);
            Type typeObjWSNFe = objWSNFe.GetType();
            Type typeServico = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objWSNFe);

            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Passa dados do proxy
                typeObjWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            int aguardaConec = (Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeObjWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { aguardaConec });

            string RetornoWSNFe = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The status query is sent with the shared header and the signed XML.
                    RetornoWSNFe = (string)typeObjWSNFe.InvokeMember("ConsultarSituacaoLoteRpsV3",BindingFlags.InvokeMethod, null, objWSNFe, new Object[] { this.XmlCabec, XmlEnvio });
                    string situacao = string.Empty;
                    // The parser replaces RetornoWSNFe with its own result and writes the status
                    // code into situacao, which drives the switch below.
                    RetornoWSNFe = rX.ConsultarSituacaoLoteRpsResposta(RetornoWSNFe, ref situacao);
                    switch (situacao)
                    {
                        // 2 = Lote não Processado ( 3) Lote processado com Erro ( 4 ) Lote Processado com Sucesso.
                        case "2":
                            Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                            // Inside the switch, continue goes to the next loop iteration, so a
                            // "2" status uses up one attempt after the wait.
                            continue;
                        case "3":
                            consultaLote = true;
                            return;
                        case "4":
                            consultaLote = true;
                            return;                            
                    }
                    // When the status is not one of the three handled codes, a null parsed reply
                    // is treated like an unfinished lot: the loop waits and tries again.
                    if (RetornoWSNFe == null)
                    {
                        Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                        continue;
                    }
                    // A non-null reply with an unhandled status is stored for the caller, and the
                    // break after the try ends polling.
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { RetornoWSNFe });
                }
                catch (Exception e)
                {
                    // On the last attempt, any failure records the return-pending file, whatever
                    // its cause, before the exception is thrown again.
                    if (i == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        typeServico.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Queries an NFS-e by its RPS. It follows the same build, sign, send and retry pattern as
        /// RecepcaoLote, but has no zero-value city check and records no pending file when the
        /// final attempt fails; it only logs the error and throws again. It returns true once a
        /// reply is stored.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXmlGissOnline m = new MontaXmlGissOnline(docto, "tipos:");
            XmlEnvio = m.ConsultarNfseRpsEnvio();


            Random rdn = new Random(DateTime.Now.Millisecond);
            string nomeArqAssinado = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn.Next();
            OperacoesArquivo.CriaArquivo(nomeArqAssinado, XmlEnvio);
            // Unlike the other requests, this one is signed through the AssinaXml overload that
            // also receives "Prestador".
            Assinatura.AssinaXml(nomeArqAssinado, "Prestador", false);
            StreamReader reader = new StreamReader(nomeArqAssinado);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;
            OperacoesArquivo.Deleta(nomeArqAssinado);


            bool flgNFeOk = false;
            //Envio do XML p/ o WebService
            object objWSNFe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact opNFSeFact = new OperacoesWSNFSeFact();
            opNFSeFact.ConsultaNFSe_RPS(ref objWSNFe, ref cabecMsg);
            Type typeObjWSNFe = objWSNFe.GetType();
            Type typeServico = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objWSNFe);

            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Passa dados do proxy
                typeObjWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            int aguardaConec = (Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeObjWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { aguardaConec });

            string RetornoWSNFe = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The full signed request is logged on every attempt, before the call.
                    LogApp.WriteMsg("Enviando XML: " + XmlEnvio);
                    // ConsultarNfsePorRpsV3 receives the header and the signed query; its string
                    // reply is stored as is, without parsing.
                    RetornoWSNFe = (string)typeObjWSNFe.InvokeMember("ConsultarNfsePorRpsV3",BindingFlags.InvokeMethod, null, objWSNFe, new Object[] { this.XmlCabec, XmlEnvio }); //Envio do XML p/ o WebService
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { RetornoWSNFe }); //Carrega retorno da NFe recebida pelo webservice
                    flgNFeOk = true;
                }
                catch (Exception e)
                {
                    flgNFeOk = false;
                    if (i == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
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
                    Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (flgNFeOk)
                {
                    break;
                }
            }
            return flgNFeOk;
        }

        public void ConsultaNFSe()
        {
        }

        /// <summary>
        /// Queries the result of a lot. It runs SituacaoLote first and returns unless consultaLote
        /// is true. It then reads the same arqRetorno file again for the protocol, sends a signed
        /// lot query and stores the raw reply. Status polling that ends in a throw also ends this
        /// method, because the exception is not caught here.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            SituacaoLote(servicoNFe, arqRetorno, docto, finalArqEnvio, finalArqRetorno);
            if (!consultaLote)
            {
                return;
            }

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;
            XmlDoc.Load(arqRetorno);
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLGisOnline rX = new RetornoXMLGisOnline();

            // The same submission reply read by SituacaoLote provides the protocol again, so
            // arqRetorno must still exist after the status poll.
            rX.EnviarLoteRpsResposta(XmlDoc.OuterXml, ref numeroLote, ref protocolo);

            MontaXmlGissOnline m = new MontaXmlGissOnline(docto, "tipos:");
            XmlEnvio = m.ConsultarLoteRps(protocolo);


            Random rdn = new Random(DateTime.Now.Millisecond);
            string nomeArqAssinado = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn.Next();
            OperacoesArquivo.CriaArquivo(nomeArqAssinado, XmlEnvio);
            Assinatura.AssinaXml(nomeArqAssinado, false);
            StreamReader reader = new StreamReader(nomeArqAssinado);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;
            OperacoesArquivo.Deleta(nomeArqAssinado);


            
            object objWSNFe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact opNFSeFact = new OperacoesWSNFSeFact();
            // The client comes from the same factory method that SituacaoLote uses, and
            // ConsultarLoteRpsV3 is then invoked on it.
            opNFSeFact.SituacaoLote(ref objWSNFe, ref cabecMsg);
            Type typeObjWSNFe = objWSNFe.GetType();
            Type typeServico = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objWSNFe);

            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Passa dados do proxy
                typeObjWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }

            int aguardaConec = (Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeObjWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { aguardaConec });

            string RetornoWSNFe = string.Empty;
            for (int i = 1; i <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }
                    // On success the reply is stored without parsing, and the break after the try
                    // ends the loop. LeReciboConsultaLote is the method that parses this kind of
                    // reply.
                    RetornoWSNFe = (string)typeObjWSNFe.InvokeMember("ConsultarLoteRpsV3",BindingFlags.InvokeMethod, null, objWSNFe, new Object[] { this.XmlCabec, XmlEnvio });
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { RetornoWSNFe });
                }
                catch (Exception e)
                {
                    if (i == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);
                        // After the last failed attempt, the return-pending file is recorded and
                        // the exception is thrown again, as in SituacaoLote.
                        typeServico.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (e.InnerException == null)
                        {
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Cancels an NFS-e and returns true once a reply is stored. CancelarNfse receives only the
        /// signed XML, with no header. The request and the raw reply are both logged. After the
        /// last failed attempt, either the internet pending file or the generic send pending file
        /// is recorded before the exception is thrown again.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXmlGissOnline m = new MontaXmlGissOnline(docto, "tipos:");
            XmlEnvio = m.CancelarNfseEnvio();

            Random rdn = new Random(DateTime.Now.Millisecond);
            string nomeArqAssinado = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + rdn.Next();
            OperacoesArquivo.CriaArquivo(nomeArqAssinado, XmlEnvio);
            Assinatura.AssinaXml(nomeArqAssinado, false);
            StreamReader reader = new StreamReader(nomeArqAssinado);
            XmlEnvio = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            reader = null;
            OperacoesArquivo.Deleta(nomeArqAssinado);


            bool flgNFeOk = false;
            //Envio do XML p/ o WebService
            object objWSNFe = null;
            object cabecMsg = null;
            OperacoesWSNFSeFact opNFSeFact = new OperacoesWSNFSeFact();
            opNFSeFact.CancelaNFSe(ref objWSNFe, ref cabecMsg);
            Type typeObjWSNFe = objWSNFe.GetType();
            Type typeServico = servicoNFe.GetType();

            Certificado.RelacionarCertObj(objWSNFe);
            
            
            if (XMLDatabase.ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                // Passa dados do proxy
                typeObjWSNFe.InvokeMember("Proxy", BindingFlags.SetProperty, null, objWSNFe, new object[] { Proxy.DefinirProxy() });
            }
            int aguardaConec = (Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.AguardaConexao) * 1000);
            typeObjWSNFe.InvokeMember("Timeout", BindingFlags.SetProperty, null, objWSNFe, new object[] { aguardaConec });

            string RetornoWSNFe = string.Empty;

            for (int i = 1; i <= Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The signed cancellation request is logged before each attempt, and the reply
                    // is logged after it.
                    LogApp.WriteMsg("Enviando XML de cancelamento: " + XmlEnvio);
                    RetornoWSNFe = (string)typeObjWSNFe.InvokeMember("CancelarNfse",BindingFlags.InvokeMethod, null, objWSNFe, new Object[] { XmlEnvio });
                    LogApp.WriteMsg("RETORNO XML CAN: " + RetornoWSNFe);
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { RetornoWSNFe }); //Carrega retorno da NFe recebida pelo webservice
                    flgNFeOk = true;
                }
                catch (Exception e)
                {
                    flgNFeOk = false;
                    if (i == Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        // Only two categories exist here: the internet-failure text, and
                        // everything else as a send pending.
                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            typeServico.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            typeServico.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                    Thread.Sleep(Convert.ToInt32(XMLDatabase.ConfiguracaoEmpresa.Intervalo) * 1000);
                }
                if (flgNFeOk)
                {
                    break;
                }
            }
            return flgNFeOk;
        }
        
        /// <summary>
        /// Parses a lot submission reply, then stores the parser's result in XmlRetorno and returns
        /// it. The lot number and protocol filled by the parser are discarded.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            string protocolo = string.Empty;
            string numeroLote = string.Empty;

            RetornoXMLGisOnline rX = new RetornoXMLGisOnline();

            XmlRetorno = rX.EnviarLoteRpsResposta(retorno, ref numeroLote, ref protocolo);

            return XmlRetorno;
        }
        
        public string LeReciboSituacao(string retorno)
        {
            return string.Empty;
        }

        /// <summary>
        /// Parses a lot query reply. When the parser fills XmlResult, that result becomes
        /// XMLNFeRetorno and a distribution XML is attempted; otherwise the parsed reply itself is
        /// stored. Any failure in parsing or storing replaces the reply with a fixed error 200
        /// text, which is both stored and returned. A null servicoNFe throws before the try.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type typeServico = servicoNFe.GetType();
            try
            {
                string XmlResult = string.Empty;
                RetornoXMLGisOnline rX = new RetornoXMLGisOnline();

                // The parser returns the general reply and puts any NFS-e result into XmlResult,
                // which decides the branch below.
                XmlRetorno = rX.ConsultaLoteRpsResposta(retorno, ref XmlResult);

                if (!string.IsNullOrEmpty(XmlResult))
                {
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlResult });
                    // Failures while building the distribution XML are only logged, so the stored
                    // reply and the return value are not affected.
                    try
                    {
                        string chaveNFe = string.Empty;
                        string xmlNFE = typeServico.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
                        XmlDocument xNfe = new XmlDocument();
                        xNfe.XmlResolver = null;
                        // The XMLNFeDados value is loaded as a file path or URI, not parsed as XML
                        // text.
                        xNfe.Load(xmlNFE);

                        foreach (XmlElement el in xNfe.GetElementsByTagName("NFe"))
                        {
                            foreach (XmlNode fnode in el.GetElementsByTagName("infNFe"))
                            {
                                // The key is the Id of infNFe inside an NFe element, with every
                                // "NFe" removed; for example "NFe123" becomes "123". If there are
                                // several matches, the last one wins, and if there are none the
                                // key stays empty.
                                if (fnode.Attributes["Id"] != null && fnode.Attributes["Id"].Name == "Id")
                                {
                                    chaveNFe = fnode.Attributes["Id"].Value.Replace("NFe", "");
                                }
                            }
                        }

                        XmlDistribuicao xD = new XmlDistribuicao();
                        xD.GeraXmlDistNFSe(xmlNFE, retorno, chaveNFe);
                    }
                    catch ( Exception exc)
                    {
                        LogApp.WriteMsg("Problemas para gerar o XML de distribuição do envio: " + exc.Message);
                    }
                }
                else
                {
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch (Exception)
            {
                // Fixed error text, code 200, telling the caller that the NFS-e may not have been
                // issued.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Reads one of this object's public properties by name through reflection. An unknown name
        /// makes GetProperty return null, and the GetValue call then throws NullReferenceException.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return GetType().GetProperty(propertyName).GetValue(this, null);
        }

        /// <summary>
        /// Parses a cancellation reply. A non-empty XmlResult becomes XMLNFeRetorno and a
        /// cancellation distribution XML is attempted; otherwise the parsed reply is stored. If an
        /// error escapes, the method returns an error 200 text carrying the exception message, but
        /// unlike LeReciboConsultaLote it does not store that text in the service object.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string XmlResult = string.Empty;
                RetornoXMLGisOnline rX = new RetornoXMLGisOnline();

                // The parser returns the general reply and puts any cancellation result into
                // XmlResult.
                XmlRetorno = rX.CancelarNfseResposta(retorno, ref XmlResult);

                Type typeServico = servicoNFe.GetType();
                if (!string.IsNullOrEmpty(XmlResult))
                {
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlResult });
                    try
                    {
                        string chaveNFe = string.Empty;
                        string xmlDad = typeServico.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
                        XmlDocument xNfe = new XmlDocument();
                        xNfe.XmlResolver = null;
                        xNfe.Load(xmlDad);

                        // The key comes from the Id of infCanc inside cancNFe, with every "ID"
                        // removed. Any failure here is only logged.
                        foreach (XmlElement el in xNfe.GetElementsByTagName("cancNFe"))
                        {
                            foreach (XmlNode fnode in el.GetElementsByTagName("infCanc"))
                            {
                                if (fnode.Attributes["Id"] != null && fnode.Attributes["Id"].Name == "Id")
                                {
                                    chaveNFe = fnode.Attributes["Id"].Value.Replace("ID", "");
                                }
                            }
                        }
                        
                        XmlDistribuicao xD = new XmlDistribuicao();
                        xD.GeraXmlDistCancelamento(xmlDad, retorno, chaveNFe);
                    }
                    catch (Exception exc)
                    {
                        LogApp.WriteMsg("Problemas para gerar o XML de distribuição de cancelamento: " + exc.Message);
                    }
                }
                else
                {
                    typeServico.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch(Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        /// <summary>
        /// Reports whether a reply says the RPS was already sent or is out of sequence. It
        /// uppercases the reply and checks four markers, for example
        /// "&lt;Codigo&gt;335&lt;/Codigo&gt;" becomes "&lt;CODIGO&gt;335&lt;/CODIGO&gt;" and
        /// matches. A null reply throws.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return (retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO") || retorno.ToUpper().Contains("<CODIGO>335</CODIGO>") || retorno.ToUpper().Contains("NUMERO DO RPS DEVE SER SUBSEQUENTE"));
        }

        /// <summary>
        /// Saves a backup copy of the request XML. It writes the text to a "-NFSE-ENV-TRANSF.XML"
        /// file in the processing folder, whose base name OperacoesArquivo.ExtraiNomeArq derives
        /// from nomeArquivoEnvio and the send extension. The file is backed up through GravaBackup
        /// and then deleted, and the XML is logged.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The XML is passed as object and turned into text with ToString, so the caller must
            // pass a string or an object whose ToString yields the XML.
            string xmlnfse = xml.ToString();
            string ArqNfseTransf = XMLDatabase.ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, XMLDatabase.ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML") + "-NFSE-ENV" + "-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(ArqNfseTransf, xmlnfse);
            OperacoesArquivo.GravaBackup(ArqNfseTransf, "");
            OperacoesArquivo.Deleta(ArqNfseTransf);
            LogApp.WriteMsg("Enviando XML: " + xml);
        }

        #endregion
    }
}
