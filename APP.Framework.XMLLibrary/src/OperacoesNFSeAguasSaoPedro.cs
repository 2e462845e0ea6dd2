/*
 * Builds, signs and sends NFS-e requests to a municipal web service, then records the responses on
 * a caller-supplied object through reflection. XMLISSWeb2 turns the document into a request
 * object. For generation and cancellation, that object is serialized to UTF-8 text, its root
 * namespaces are trimmed, and it is written to a temp file and signed. The signed file is then
 * read back both as text (into XmlEnvio) and as an object. Each send method gets a service proxy
 * from OperacoesWSNFSeFact, attaches the certificate, proxy and timeout, and retries up to
 * Tentativas times. The Le* methods parse the returned text with RetornoXMLISSWeb2 and store the
 * result in XmlRetorno and the caller's XMLNFeRetorno property.
 */
using System.Xml;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Reflection;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSHomologacaoNFSe;
using SP_H_AguasSaoPedro = APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro;



namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every interaction with servicoNFe goes through reflection by member name, so that object
    /// must expose XMLNFeDados, XMLNFeRetorno and the XmlPendencia* methods with matching
    /// signatures, or InvokeMember throws MissingMethodException.
    /// </summary>
    public class OperacoesNFSeAguasSaoPedro : OperacoesNFSe
    {
        //== GLOBAIS ==
        private String XmlEnvio = "";
        /// <summary>
        /// Holds the last value produced by LeReciboConsultaLote or LeRetornoCancelamento,
        /// including their error markers, and is overwritten on each call.
        /// </summary>
        private String XmlRetorno = "";
        private Boolean consultaLote;

        #region REGION - FUNÇÕES IMPLEMENTAÇÃO

        /// <summary>
        /// Generates and sends one NFS-e. It returns true after the first successful attempt. It
        /// returns false only if Tentativas is zero or negative, because then the loop never runs.
        /// On the last failed attempt it records a pending state on servicoNFe and throws instead
        /// of returning.
        /// </summary>
        public Boolean RecepcaoLote(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            //do processo de configuração
            XMLISSWeb2 xml = new XMLISSWeb2(docto);

            //precisa ser como está de acordo com o modelo aguas são pedro
            SP_H_AguasSaoPedro.GerarNfseEnvio xmlp = xml.GerarNfseEnvio();

            //ler arquivo e substitu
            XmlSerializer xmlSerializer = new XmlSerializer(xmlp.GetType());
            // StringWriter reports UTF-16 by default, so XmlWriter would declare
            // encoding="utf-16". This subclass makes the declaration say utf-8.
            Utf8StringWriter textWriter = new Utf8StringWriter();
            XmlWriter writer = XmlWriter.Create(textWriter);

            xmlSerializer.Serialize(writer, xmlp);

            string xmlSerializado = textWriter.ToString();

            // XmlSerializer adds xsi and xsd prefix declarations to the root. This keeps only the
            // default ABRASF namespace. The match is exact text, so if the serializer's attribute
            // order or spacing differs, the string is left unchanged.
            xmlSerializado = xmlSerializado.Replace("<GerarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">", "<GerarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");

            //executar a assinatura        
            Random Random = new Random(System.DateTime.Now.Millisecond);
            // Gives a name like AssinandoNFSe.tmp123456 in the processing folder. The seed is only
            // the current millisecond (0–999), so two calls in the same millisecond produce the
            // same name.
            String nomeArquivoXML = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + Random.Next();

            OperacoesArquivo.CriaArquivo(nomeArquivoXML, xmlSerializado);
            // The signing step works on a file path, which is why the XML has to be written to
            // disk first and read back afterwards.
            Assinatura.AssinaXml(nomeArquivoXML, false);

            StreamReader objReader = new StreamReader(nomeArquivoXML);
            // Keeps the signed text in the shared field. The object sent below is rebuilt from the
            // same file.
            XmlEnvio = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();
            objReader = null;

            //transformar no objeto 
            XmlSerializer deserializar = new XmlSerializer(xmlp.GetType());
            // The service call takes an object, not text, so the signed file is deserialized
            // again. XmlSerializer ignores elements the type does not map, so only what
            // GerarNfseEnvio models reaches the request.
            TextReader textReader = new StreamReader(nomeArquivoXML);
            SP_H_AguasSaoPedro.GerarNfseEnvio xmlEnvio = (SP_H_AguasSaoPedro.GerarNfseEnvio)deserializar.Deserialize(textReader);
            textReader.Close();

            // apaga o arquivo após o processamento do XML
            OperacoesArquivo.Deleta(nomeArquivoXML);

            Boolean bRetorno = false;
            Object servico = null;
            Object cabecMsg = null;

            OperacoesWSNFSeFact wsfact = new OperacoesWSNFSeFact();
            // The factory fills servico through ref. If it leaves servico null, the GetType call
            // below throws NullReferenceException.
            wsfact.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tServicoNFe = servicoNFe.GetType();

            // The certificate is attached to the proxy before proxy, timeout or any call is set,
            // so every attempt in the loop uses it.
            Certificado.RelacionarCertObj(servico);

            // Only the exact, case-sensitive value "SIM" turns on the proxy.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds. For example, "30" gives 30 * 1000 = 30000 ms for the
            // proxy's Timeout.
            Int32 iTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;   // O tempo de execucao do WebService de consulta, estava muito lento em algumas empresas              
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { iTimeOut });

            // The send file name comes from the caller object and is only used to name the copy
            // written by GeraXmlPrefeitura.
            String nomeArquivoEnvio = tServicoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, new object[] { }).ToString();

            //criar documento e passar para prefeitura 
            GeraXmlPrefeitura(xmlp, nomeArquivoEnvio);

            //realiza v\ezes tentativas para efetuar o envio
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                // With Tentativas = 3 and Intervalo = 5, attempts 1 and 2 each sleep 5000 ms after
                // failing. Attempt 3 logs, records the pending state and throws.
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        // This exact text is what the catch block searches for to choose the
                        // internet-pending path over the send-pending path, so both must change
                        // together.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    //chama o sistema da prefeitura
                    var oRetorno = tipoServico.InvokeMember("gerarNfse", BindingFlags.InvokeMethod, null, servico, new Object[] {xmlEnvio, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });
                    // InvokeMember wraps any exception thrown by the service in
                    // TargetInvocationException. The real SOAP or HTTP error is then in
                    // InnerException, which is why the catch block looks there.
                    SP_H_AguasSaoPedro.GerarNfseResposta gerarResp = (SP_H_AguasSaoPedro.GerarNfseResposta)oRetorno;

                    //escrever arquivo retorno da recepção?
                    var RetornoWSstring = AuxiliarNFSe.SerializeXml<SP_H_AguasSaoPedro.GerarNfseResposta>(gerarResp).OuterXml;
                    // Logs the serialized response, which is also the value stored on servicoNFe
                    // below.
                    LogApp.WriteMsg("Retorno do Enviando XML: " + RetornoWSstring);

                    //Criar XmlRetEnviXML em caso de sucesso
                    tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { RetornoWSstring });

                    // This is set only after the response has been stored on servicoNFe, so a
                    // failure while storing still counts as a failed attempt and is retried.
                    bRetorno = true;
                }
                catch (Exception e)
                {
                    //marcar como falso retorno
                    bRetorno = false;

                    //verifica se a quantidade de tentativas chegou ao máximo
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        // Logging and pending-state recording happen only on the final attempt.
                        // Earlier failures leave no trace apart from the sleep.
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);                        
                        if (e.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + e.InnerException.Message);
                        }

                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            // Both pending methods receive the base names with ".XML" appended,
                            // for example finalArqEnvio "123-env" becomes "123-env.XML".
                            tServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (e.InnerException == null)
                        {
                            // Callers receive a plain Exception carrying only the message. The
                            // original type and stack trace are not kept.
                            throw new Exception(e.Message);
                        }
                        else
                        {
                            // This is normally the service's own error unwrapped from the
                            // reflection wrapper.
                            throw new Exception(e.InnerException.Message);
                        }
                    }
                    else
                    {
                        // Intervalo is in seconds and blocks the calling thread between attempts.
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                // Leaves the loop on the first success so the service is not called again.
                if (bRetorno == true)
                {
                    break;
                }
            }

            return bRetorno;
        }

        /// <summary>
        /// Queries an NFS-e by its RPS, without signing the request. Whenever it returns normally
        /// the result is true. Failures show up only as the exception thrown on the last attempt,
        /// after a pending state is recorded.
        /// </summary>
        public Boolean ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            XMLISSWeb2 xml = new XMLISSWeb2(docto);
            // The request object comes from EnviarLoteRpsResposta on XMLISSWeb2, and its type is
            // ConsultarNfseRpsEnvio.
            SP_H_AguasSaoPedro.ConsultarNfseRpsEnvio xmlenvio = xml.EnviarLoteRpsResposta();
            
            Object servico = null;
            Object cabecMsg = null;

            OperacoesWSNFSeFact wsfact = new OperacoesWSNFSeFact();
            wsfact.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            Int32 iTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;   // O tempo de execucao do WebService de consulta, estava muito lento em algumas empresas              
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { iTimeOut });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request is logged wrapped in a one-item list, so the logged XML is the
                    // list serialization and not the bare request element.
                    LogApp.WriteMsg("Enviando ConsultarNfsePorRps: " + AuxiliarNFSe.SerializeXml<SP_H_AguasSaoPedro.ConsultarNfseRpsEnvio>(new List<SP_H_AguasSaoPedro.ConsultarNfseRpsEnvio>() { xmlenvio }).OuterXml );

                    SP_H_AguasSaoPedro.ConsultarNfseRpsResposta response = (SP_H_AguasSaoPedro.ConsultarNfseRpsResposta)tipoServico.InvokeMember("consultarNfsePorRps", BindingFlags.InvokeMethod, null, servico, new Object[] { xmlenvio, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });

                    // The response is also serialized inside a one-item list before being stored
                    // as XMLNFeRetorno.
                    tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { AuxiliarNFSe.SerializeXml<SP_H_AguasSaoPedro.ConsultarNfseRpsResposta>(new List<SP_H_AguasSaoPedro.ConsultarNfseRpsResposta>() { response }).OuterXml });
                    // Success exits directly here. Any exception skips this line and goes to the
                    // retry logic.
                    break;
                }
                catch (Exception e)
                {
                    //verifica se a quantidade de tentativas chegou ao máximo
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            // Non-connection failures in this query are recorded with
                            // XmlPendenciaRetornoNFSe rather than XmlPendenciaEnvioNFSe.
                            tServicoNFe.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the XML file at arqRetorno and stores its full text as XMLNFeRetorno.
        /// XmlDocument.Load throws if the file is missing or not well-formed XML.
        /// </summary>
        public void ConsultaLote(object servicoNFe, String arqRetorno,MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            XmlDocument xmlConsultoLote = new XmlDocument();
            xmlConsultoLote.Load(arqRetorno);

            Type tServicoNFe = servicoNFe.GetType();    
            tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlConsultoLote.OuterXml });            
        }
        
        /// <summary>
        /// Cancels an NFS-e. It follows the same sign-then-send sequence and retry rules as
        /// RecepcaoLote, with the same return and exception behaviour, but uses the cancelarNfse
        /// operation and a CancelarNfseEnvio request.
        /// </summary>
        public Boolean CancelaNFSe(object servicoNFe, MDoctoNFSe docto, String finalArqEnvio, String finalArqRetorno)
        {
            //do processo de configuração
            XMLISSWeb2 xml = new XMLISSWeb2(docto);
            SP_H_AguasSaoPedro.CancelarNfseEnvio xmlcancelar = xml.CancelarNfseEnvio();

            //precisa ser como está de acordo com o modelo aguas são pedro
            //ler arquivo e substitu
            XmlSerializer xmlSerializer = new XmlSerializer(xmlcancelar.GetType());
            Utf8StringWriter textWriter = new Utf8StringWriter();
            XmlWriter writer = XmlWriter.Create(textWriter);

            xmlSerializer.Serialize(writer, xmlcancelar);

            string xmlSerializado = textWriter.ToString();

            // This is the same exact-text namespace trimming as for generation, applied to the
            // CancelarNfseEnvio root.
            xmlSerializado = xmlSerializado.Replace("<CancelarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">", "<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">");

            //executar a assinatura        
            Random Random = new Random(System.DateTime.Now.Millisecond);
            String nomeArquivoXML = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + Random.Next();

            OperacoesArquivo.CriaArquivo(nomeArquivoXML, xmlSerializado);
            Assinatura.AssinaXml(nomeArquivoXML, false);

            StreamReader objReader = new StreamReader(nomeArquivoXML);
            XmlEnvio = objReader.ReadToEnd();
            objReader.Close();
            objReader.Dispose();
            objReader = null;

            //transformar no objeto 
            XmlSerializer deserializar = new XmlSerializer(xmlcancelar.GetType());
            TextReader textReader = new StreamReader(nomeArquivoXML);
            // The object sent to cancelarNfse is this one, rebuilt from the signed file, not
            // xmlcancelar.
            SP_H_AguasSaoPedro.CancelarNfseEnvio xmlCancelar = (SP_H_AguasSaoPedro.CancelarNfseEnvio)deserializar.Deserialize(textReader);
            textReader.Close();

            // apaga o arquivo após o processamento do XML
            OperacoesArquivo.Deleta(nomeArquivoXML);
            //fim do processo de configuração

            Boolean bRetorno = false;
            Object servico = null;
            Object cabecMsg = null;
            

            OperacoesWSNFSeFact wsfact = new OperacoesWSNFSeFact();
            // The service proxy is obtained through the factory's RecepcaoLote method. The
            // operation invoked on it below is cancelarNfse.
            wsfact.RecepcaoLote(ref servico, ref cabecMsg);

            Type tipoServico = servico.GetType();
            Type tServicoNFe = servicoNFe.GetType();

            Certificado.RelacionarCertObj(servico);

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new Object[] { Proxy.DefinirProxy() });
            }

            Int32 iTimeOut = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;   // O tempo de execucao do WebService de consulta, estava muito lento em algumas empresas              
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new Object[] { iTimeOut });

            //realiza v\ezes tentativas para efetuar o envio
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    //chama o sistema da prefeitura
                    var oRetorno = tipoServico.InvokeMember("cancelarNfse", BindingFlags.InvokeMethod, null, servico, new Object[] { xmlCancelar, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });
                    SP_H_AguasSaoPedro.CancelarNfseResposta _xmlCancelarResposta = (SP_H_AguasSaoPedro.CancelarNfseResposta)oRetorno;

                    //escrever arquivo retorno da recepção?
                    var RetornoWSstring = AuxiliarNFSe.SerializeXml<SP_H_AguasSaoPedro.CancelarNfseResposta>(new List<SP_H_AguasSaoPedro.CancelarNfseResposta>() { _xmlCancelarResposta }).OuterXml;

                    //Criar XmlRetEnviXML em caso de sucesso
                    tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { RetornoWSstring });
                    
                    // As in RecepcaoLote, success is marked only after XMLNFeRetorno has been set
                    // on servicoNFe.
                    bRetorno = true;
                }
                catch (Exception e)
                {
                    //marcar como falso retorno
                    bRetorno = false;

                    //verifica se a quantidade de tentativas chegou ao máximo
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + e.Message);

                        if (e.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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
                    else
                    {
                        System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                    }
                }

                if (bRetorno == true)
                {
                    break;
                }
            }

            return bRetorno;            
        }
        
        /// <summary>
        /// Returns whatever GerarNfseResposta extracts from the raw response text, without touching
        /// servicoNFe or XmlRetorno.
        /// </summary>
        public String LeReciboEnvio(String retorno)
        {            
            RetornoXMLISSWeb2 rec = new RetornoXMLISSWeb2();
            return rec.GerarNfseResposta(retorno);
        }

        public String LeReciboConsultaLote(object servicoNFe, String retorno)
        {
            Type tServicoNFe = servicoNFe.GetType();            

            try
            {
                String XMLNFeRetorno = string.Empty;
                RetornoXMLISSWeb2 receber = new RetornoXMLISSWeb2();

                // The parser returns a status string and can also fill XMLNFeRetorno through ref.
                // The ref value takes precedence when it is not empty.
                XmlRetorno = receber.ConsultaLoteResposta(retorno, ref XMLNFeRetorno);

                if (!string.IsNullOrEmpty(XMLNFeRetorno))
                {
                    tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XMLNFeRetorno });
                }
                else
                {
                    //criar aqui o retorno
                    tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch
            {
                // Any failure, including one from the reflective set, returns the text "200". In
                // that case XMLNFeRetorno on servicoNFe may not have been updated.
                XmlRetorno = "200"; //sinaliza problema na resposta
            }

            return XmlRetorno;
        }

        public String LeRetornoCancelamento(object servicoNFe, String retorno)
        {
            try
            {
                String XMLNFeRetorno = string.Empty;
                RetornoXMLISSWeb2 receber = new RetornoXMLISSWeb2();
                
                // Unlike the lot query, XMLNFeRetorno is stored even when the parser leaves it
                // empty.
                XmlRetorno = receber.CancelarNfseResposta(retorno, ref XMLNFeRetorno);

                Type tServicoNFe = servicoNFe.GetType();

                //criar aqui o retorno XML
                tServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XMLNFeRetorno });
            }
            catch (Exception ex)
            {
                // On failure the returned text is two sibling elements carrying "200" and the
                // exception message, not the parser's format.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Used only so the XML declaration written through a StringWriter names UTF-8, which
        /// matches what the signing step receives from the temp file.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        public bool VerificaRPSJaInformado(String retorno)
        {
            // The match ignores case because the response is upper-cased first, so "Rps já
            // informado" also matches. A null retorno throws.
            return retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        public void GeraXmlPrefeitura(Object xml, String nomeArquivoEnvio)
        {
            // The cast requires a GerarNfseEnvio, and any other type throws InvalidCastException.
            // The text written and logged is the unsigned serialization of that object.
            var str = AuxiliarNFSe.SerializeXml<SP_H_AguasSaoPedro.GerarNfseEnvio>((SP_H_AguasSaoPedro.GerarNfseEnvio)xml).OuterXml;

            // The name is what ExtraiNomeArq returns for nomeArquivoEnvio with EXT_NFCE_ENV +
            // ".XML", followed by "-NFCE-ENV-TRANSF.XML", placed in the processing folder.
            string nomeCompletoArquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + '\\' + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";            
            OperacoesArquivo.CriaArquivo(nomeCompletoArquivo, str);
            OperacoesArquivo.GravaBackup(nomeCompletoArquivo, "");
            // The working file is deleted right after GravaBackup is given its path, so the
            // processing folder keeps nothing from this step.
            OperacoesArquivo.Deleta(nomeCompletoArquivo);

            LogApp.WriteMsg("Enviando XML: " + str);
        }
        #endregion
    }
}
