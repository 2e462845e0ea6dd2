/*
 * Sends NFSe generation and cancellation requests to a municipal web service, queries NFSe by RPS,
 * and reads the replies, all through a caller-supplied servicoNFe object that is reached only by
 * reflection. Generation and cancellation build the request with XMLISSWeb2Assis and serialize it
 * as UTF-8. They then strip the xsi/xsd declarations from the root, write the text to a temporary
 * file for Assinatura.AssinaXml to sign, and read the signed file back into the typed request.
 * Each call gets its client from OperacoesWSNFSeFact, sets the certificate, optional proxy and
 * timeout, and invokes the client by method name inside a retry loop. The loop is driven by
 * ConfiguracaoEmpresa.Tentativas and Intervalo. Replies are serialized into servicoNFe's
 * XMLNFeRetorno property, and the Le* methods parse stored replies with RetornoXMLISSWeb2Assis.
 */
namespace APP.Framework.XMLLibrary
{
    using APP.Database.XMLDatabase;
    using APP.Framework.ModeloNFSe;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public class OperacoesNFSeAssis : OperacoesNFSe
    {
        #region fields
        /// <summary>
        /// Holds the signed request text from the latest RecepcaoLote or CancelaNFSe call on this
        /// instance; each call overwrites it.
        /// </summary>
        string XmlEnvio = string.Empty;
        /// <summary>
        /// Last value produced by LeReciboConsultaLote or LeRetornoCancelamento; calls on the same
        /// instance overwrite each other's value.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private bool consultaLote;

        /// <summary>
        /// StringWriter reports UTF-16 by default, so XmlWriter would declare encoding="utf-16";
        /// overriding Encoding makes the serialized declaration say utf-8.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns true as soon as one gerarNfse call succeeds; on the last failed attempt it
        /// records a pending file and throws, and with Tentativas at zero or below the loop never
        /// runs and false is returned.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, APP.Framework.ModeloNFSe.MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var xml = new XMLISSWeb2Assis(docto);
            var xmlENVIO = xml.GerarNfseEnvio();
            var serializer = new System.Xml.Serialization.XmlSerializer(xmlENVIO.GetType());
            var sw = new Utf8StringWriter();
            var writer = System.Xml.XmlWriter.Create(sw);
            serializer.Serialize(writer, xmlENVIO);
            var output = sw.ToString();

            // The temporary name gets a random numeric suffix, e.g.
            // PastaEnviadoProcessamento\AssinandoNFSe.tmp184467; the seed is the current
            // millisecond, 0 to 999.
            Random random = new Random(System.DateTime.Now.Millisecond);
            string nomeArq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + random.Next();

            // XmlSerializer adds these two namespace declarations to the root by default; the text
            // must match exactly, otherwise Replace leaves the output unchanged and the
            // declarations reach the signer.
            output = output.Replace("<GerarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">", "<GerarNfseEnvio>");
            OperacoesArquivo.CriaArquivo(nomeArq, output);

            // AssinaXml works on the file at nomeArq, and the signed content is read back from
            // that same path, so this step must come before both reads below.
            Assinatura.AssinaXml(nomeArq, false);

            StreamReader SR;
            SR = File.OpenText(nomeArq);
            XmlEnvio = SR.ReadToEnd();
            SR.Close();
            SR.Dispose();
            SR = null;

            LogApp.WriteMsg("============================================== XML: " + XmlEnvio);
            // Deserializes the signed file into the typed GerarNfseEnvio passed to gerarNfse, so
            // the object sent reflects the signed file rather than the unsigned xmlENVIO; the cast
            // assumes GerarNfseEnvio() returns that type.
            var serializer1 = new System.Xml.Serialization.XmlSerializer(xmlENVIO.GetType());
            TextReader textReader1 = new StreamReader(nomeArq);
            var ResultXml = (WSProducaoNFSe.SP_P_Assis.GerarNfseEnvio)serializer1.Deserialize(textReader1);
            textReader1.Close();
            OperacoesArquivo.Deleta(nomeArq);

            var retornoOk = false;

            object servico = null;
            object cabecMsg = null;

            var operacoesWSNFSeFact = new OperacoesWSNFSeFact();
            // The factory fills servico with the web-service client through the ref parameter; if
            // it leaves it null, GetType below throws before any send.
            operacoesWSNFSeFact.RecepcaoLote(ref servico, ref cabecMsg);

            var objType = servico.GetType();

            var xmlDadosType = servicoNFe.GetType();
            // The certificate is attached before the proxy, the timeout and any call.
            Certificado.RelacionarCertObj(servico);

            //Proxy WS
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Timeout do WS
            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });
            string xmlDados = xmlDadosType.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            // Attempts run from 1 to Tentativas; with Tentativas 3 and Intervalo 5, failures sleep
            // 5 s after attempts 1 and 2, and attempt 3 logs and throws instead.
            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    // The thrown message starts with a fixed marker that the catch block searches
                    // for to choose the internet-pending path over the send-pending path.
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    LogApp.WriteMsg("-------------------Enviando XML: " + APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml(ResultXml).OuterXml);
                    // InvokeMember calls gerarNfse by name with the signed request, CodPrefeitura
                    // and SenhaPrefeitura; exceptions from the target come wrapped in
                    // TargetInvocationException, which is why the catch logs inner exceptions.
                    var result = APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml((WSProducaoNFSe.SP_P_Assis.GerarNfseResposta)objType.InvokeMember(
                        "gerarNfse",
                        BindingFlags.InvokeMethod,
                        null,
                        servico,
                        new object[] {
                        ResultXml,
                        ConfiguracaoEmpresa.CodPrefeitura,
                        ConfiguracaoEmpresa.SenhaPrefeitura
                    })); ;
                    LogApp.WriteMsg("Retorno do Enviando XML: " + result.OuterXml);

                    // The serialized reply is stored on servicoNFe, where LeReciboEnvio-style
                    // parsing can later read it.
                    xmlDadosType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { result.OuterXml });
                    retornoOk = true;
                }
                catch (Exception ex)
                {
                    // Before the last attempt a failure is only followed by the pause; nothing is
                    // logged or recorded.
                    retornoOk = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        //Erro
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.Message);
                        }

                        if (ex.InnerException != null && ex.InnerException.InnerException != null)
                        {
                            LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service INNER: " + ex.InnerException.InnerException.Message);
                        }

                        // ToUpper makes the marker search case-insensitive; the pending method
                        // receives finalArqEnvio and finalArqRetorno with ".XML" appended.
                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            xmlDadosType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            xmlDadosType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // Only the message is rethrown, so the original exception type and stack
                        // trace are lost; for a reflection call the inner message is the
                        // web-service error itself.
                        if (ex.InnerException == null)
                        {
                            throw new Exception(ex.Message);
                        }
                        else
                        {
                            throw new Exception(ex.InnerException.Message);
                        }
                    }

                    //Pausa antes de tentar novamente o envio
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                // Leaves the loop on success; retornoOk is reset to false in the catch, so only a
                // successful attempt reaches this break.
                if (retornoOk)
                {
                    break;
                }
            }

            return retornoOk;
        }

        /// <summary>
        /// Not supported by this service; any call throws NotSupportedException.
        /// </summary>
        public void SituacaoLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends the query unsigned, with no temporary file. On success it stores the reply and
        /// returns true; with Tentativas at zero or below it returns true without calling the
        /// service.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var xml = new XMLISSWeb2Assis(docto);
            var xmlENVIO = xml.EnviarLoteRpsResposta();

            object servico = null;
            object cabecMsg = null;

            var operacoesWSNFSeFact = new OperacoesWSNFSeFact();
            // Uses the factory's ConsultaNFSe_RPS variant to obtain the client for
            // consultarNfsePorRps.
            operacoesWSNFSeFact.ConsultaNFSe_RPS(ref servico, ref cabecMsg);

            var objType = servico.GetType();
            var xmlDadosType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);

            //Proxy WS
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Timeout do WS
            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The request is wrapped in a one-item list before SerializeXml, both for this
                    // log line and for the reply below.
                    LogApp.WriteMsg("Enviando ConsultarNfsePorRps: " + APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml(new System.Collections.Generic.List<WSProducaoNFSe.SP_P_Assis.ConsultarNfseRpsEnvio> { xmlENVIO }).OuterXml);

                    var result = (WSProducaoNFSe.SP_P_Assis.ConsultarNfseRpsResposta)objType.InvokeMember(
                        "consultarNfsePorRps",
                        BindingFlags.InvokeMethod,
                        null,
                        servico,
                        new object[] { xmlENVIO, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });

                    // A successful reply is stored and the loop ends at once; there is no
                    // retornoOk flag in this method.
                    xmlDadosType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml(new System.Collections.Generic.List<WSProducaoNFSe.SP_P_Assis.ConsultarNfseRpsResposta> { result }).OuterXml });
                    break;
                }
                catch (Exception ex)
                {
                    // Unlike generation, no inner exceptions are logged here before the rethrow.
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        //Erro
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            xmlDadosType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            // A failed query is recorded through XmlPendenciaRetornoNFSe, not the
                            // send-pending method used by generation and cancellation.
                            xmlDadosType.InvokeMember("XmlPendenciaRetornoNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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

                    //Pausa antes de tentar novamente o envio
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }
            }

            return true;
        }

        public void ConsultaNFSe()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes no web-service call: loads the reply already saved at arqRetorno and stores its
        /// OuterXml on servicoNFe; a missing or malformed file throws from Load.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var xmlRetorno = new System.Xml.XmlDocument();
            xmlRetorno.Load(arqRetorno);
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlRetorno.OuterXml });
        }

        /// <summary>
        /// Follows the same serialize, sign, read-back and retry path as RecepcaoLote, using
        /// CancelarNfseEnvio and the cancelarNfse operation; it returns true on success and throws
        /// after the last failed attempt.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            var xml = new XMLISSWeb2Assis(docto);
            var xmlENVIO = xml.CancelarNfseEnvio();
            var serializer = new System.Xml.Serialization.XmlSerializer(xmlENVIO.GetType());
            var sw = new Utf8StringWriter();
            var writer = System.Xml.XmlWriter.Create(sw);
            serializer.Serialize(writer, xmlENVIO);
            var output = sw.ToString();

            output = output.Replace("<CancelarNfseEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">", "<CancelarNfseEnvio>");

            Random random = new Random(System.DateTime.Now.Millisecond);
            string nomeArq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + "AssinandoNFSe.tmp" + random.Next();

            OperacoesArquivo.CriaArquivo(nomeArq, output);

            Assinatura.AssinaXml(nomeArq, false);

            StreamReader SR;
            SR = File.OpenText(nomeArq);
            // The signed cancel request is kept in XmlEnvio but, unlike in generation, is not
            // logged.
            XmlEnvio = SR.ReadToEnd();
            SR.Close();
            SR.Dispose();
            SR = null;

            var serializer1 = new XmlSerializer(xmlENVIO.GetType());
            TextReader textReader1 = new StreamReader(nomeArq);
            var ResultXml = (WSProducaoNFSe.SP_P_Assis.CancelarNfseEnvio)serializer1.Deserialize(textReader1);
            textReader1.Close();
            OperacoesArquivo.Deleta(nomeArq);

            var retornoOk = false;

            object servico = null;
            object cabecMsg = null;

            var operacoesWSNFSeFact = new OperacoesWSNFSeFact();
            // The client comes from the factory's RecepcaoLote, the same entry used for
            // generation, and cancelarNfse is invoked on it.
            operacoesWSNFSeFact.RecepcaoLote(ref servico, ref cabecMsg);

            var objType = servico.GetType();
            var xmlDadosType = servicoNFe.GetType();
            Certificado.RelacionarCertObj(servico);

            //Proxy WS
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objType.InvokeMember("Proxy", BindingFlags.SetProperty, null, servico, new object[] { Proxy.DefinirProxy() });
            }

            //Timeout do WS
            int aguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            objType.InvokeMember("Timeout", BindingFlags.SetProperty, null, servico, new object[] { aguardaConexao });

            for (int i = 1; i <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); i++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    var result = (WSProducaoNFSe.SP_P_Assis.CancelarNfseResposta)objType.InvokeMember(
                        "cancelarNfse",
                        BindingFlags.InvokeMethod,
                        null,
                        servico,
                        new object[] { ResultXml, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });
                    // The reply is wrapped in a one-item list before serialization, as in the RPS
                    // query.
                    var xmlDados = APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml(new System.Collections.Generic.List<WSProducaoNFSe.SP_P_Assis.CancelarNfseResposta> { result }).OuterXml;
                    xmlDadosType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlDados });
                    retornoOk = true;
                }
                catch (Exception ex)
                {
                    retornoOk = false;
                    if (i == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        //Erro
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);

                        if (ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            xmlDadosType.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            // A failed cancellation is recorded through XmlPendenciaEnvioNFSe, the
                            // same method generation uses.
                            xmlDadosType.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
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

                    //Pausa antes de tentar novamente o envio
                    System.Threading.Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (retornoOk)
                {
                    break;
                }
            }

            return retornoOk;
        }

        /// <summary>
        /// Parsing is delegated entirely to RetornoXMLISSWeb2Assis.GerarNfseResposta, and its
        /// string is returned unchanged.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLISSWeb2Assis retornoXML = new RetornoXMLISSWeb2Assis();
            return retornoXML.GerarNfseResposta(retorno);
        }

        /// <summary>
        /// Not supported; any call throws NotSupportedException.
        /// </summary>
        public string LeReciboSituacao(string retorno)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ConsultaLoteResposta returns a result string and may fill xmlDados by ref. When xmlDados
        /// is non-empty it is stored on servicoNFe; otherwise the returned string is stored. Any
        /// exception turns the result into "200".
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            var xmlDadosType = servicoNFe.GetType();

            try
            {
                var xmlDados = string.Empty;
                RetornoXMLISSWeb2Assis retornoXML = new RetornoXMLISSWeb2Assis();
                XmlRetorno = retornoXML.ConsultaLoteResposta(retorno, ref xmlDados);

                if (!string.IsNullOrEmpty(xmlDados))
                {
                    xmlDadosType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlDados });
                }
                else
                {
                    xmlDadosType.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
                }
            }
            catch
            {
                // XMLNFeRetorno may have been set already if the exception came after that call.
                XmlRetorno = "200";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Returns the parsed cancellation result. On any exception it returns a fragment of the
        /// form &lt;Erro&gt;200&lt;/Erro&gt;&lt;DescErro&gt;message&lt;/DescErro&gt;, with two
        /// sibling elements and no single root.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                var xmlDados = string.Empty;
                RetornoXMLISSWeb2Assis retornoXML = new RetornoXMLISSWeb2Assis();
                XmlRetorno = retornoXML.CancelarNfseResposta(retorno, ref xmlDados);
                // xmlDados is stored even when the parser leaves it empty.
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { xmlDados });
            }
            catch (Exception ex)
            {
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Matches case-insensitively by upper-casing the reply, so "Rps já informado" also
        /// matches; a null retorno throws NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            if (retorno.ToUpper().Contains("RPS JÁ INFORMADO"))
            {
                return true;
            }

            return false;
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast requires a GerarNfseEnvio; any other type throws InvalidCastException.
            string arquivoEnviado = APP.Framework.XMLLibrary.AuxiliarNFSe.SerializeXml((WSProducaoNFSe.SP_P_Assis.GerarNfseEnvio)xml).OuterXml;
            // The name is what ExtraiNomeArq leaves after removing the EXT_NFCE_ENV + ".XML"
            // ending, followed by "-NFCE-ENV-TRANSF.XML", in the processing folder.
            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arq, arquivoEnviado);
            // The file is handed to GravaBackup and then deleted, so nothing stays in the
            // processing folder afterwards.
            OperacoesArquivo.GravaBackup(arq, "");
            OperacoesArquivo.Deleta(arq);
            LogApp.WriteMsg("Enviando XML: " + arquivoEnviado);
        }
        #endregion
    }
}
