/*
 * Runs the IssWeb Fiorilli NFS-e operations for this city through reflection over a service object
 * supplied by the caller. Each outgoing operation builds its message with XMLISSWeb2Fiorilli;
 * generation and cancellation also pass through Assina, which signs it in a temporary file and
 * deserializes the result. Next, OperacoesWSNFSeFact fills a web-service proxy by ref, and Executa
 * calls the named proxy method with retries and stores the serialized reply in
 * servicoNFe.XMLNFeRetorno. The Le* methods then parse those replies with
 * RetornoXMLISSWeb2Fiorilli and write the chosen result back to XMLNFeRetorno. ConsultaLote makes
 * no call and only reloads a stored reply.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.SP_P_Guararapes;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Regras para a prefeitura de Valentim Gentil (SP) - IssWeb Fiorilli, ABRASF 2.01: a NFS-e é
    /// gerada na hora (gerarNfse), consultada por RPS (consultarNfsePorRps) e cancelada (cancelarNfse)
    /// pelo serviço WebservicePrefeitura, com usuário e senha da prefeitura. Mensagens montadas por
    /// XMLISSWeb2Fiorilli e lidas por RetornoXMLISSWeb2Fiorilli.
    /// </summary>
    public class OperacoesNFseValentimGentil : OperacoesNFSe
    {
        /// <summary>
        /// Shared by LeReciboConsultaLote and LeRetornoCancelamento; each call overwrites it with
        /// its own parsed or error result.
        /// </summary>
        private string XmlRetorno = string.Empty;

        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            XMLISSWeb2Fiorilli montaXML = new XMLISSWeb2Fiorilli(docto);
            // The signature covers the InfDeclaracaoPrestacaoServico element, and the signed
            // object is what gets both saved and sent.
            GerarNfseEnvio envio = Assina(montaXML.GerarNfseEnvio(), "InfDeclaracaoPrestacaoServico");

            Type tipoNFe = servicoNFe.GetType();
            // The outgoing file name is read from the caller's object and becomes the basis for
            // the name of the saved copy.
            string XMLNFeDados = tipoNFe.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();
            GeraXmlPrefeitura(envio, XMLNFeDados);

            object objServico = null;
            object objCabecalho = null;
            // Both variables start null and are filled by ref; only the service proxy is used
            // afterwards.
            new OperacoesWSNFSeFact().RecepcaoLote(ref objServico, ref objCabecalho);

            // On final failure, Executa calls XmlPendenciaEnvioNFSe on the caller's object, unless
            // the failure was the connectivity check.
            return Executa(servicoNFe, objServico, "gerarNfse", envio, docto, finalArqEnvio, finalArqRetorno, "XmlPendenciaEnvioNFSe");
        }

        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            ConsultarNfseRpsEnvio consulta = new XMLISSWeb2Fiorilli(docto).ConsultarNfseRps();
            // The query is not signed; it is only serialized for the log before being sent.
            LogApp.WriteMsg("Enviando ConsultarNfsePorRps: " + AuxiliarNFSe.SerializeXml(consulta).OuterXml);

            object objServico = null;
            object objCabecalho = null;
            new OperacoesWSNFSeFact().ConsultaNFSe_RPS(ref objServico, ref objCabecalho);

            return Executa(servicoNFe, objServico, "consultarNfsePorRps", consulta, docto, finalArqEnvio, finalArqRetorno, "XmlPendenciaRetornoNFSe");
        }

        /// <summary>A NFS-e é gerada no envio: a resposta guardada do gerarNfse já traz a nota.</summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The docto and file-suffix parameters go unused; the reply is read whole from
            // arqRetorno, trimmed, and set as XMLNFeRetorno.
            string retorno = File.ReadAllText(arqRetorno);
            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno.Trim() });
        }

        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            // The signature covers InfPedidoCancelamento.
            CancelarNfseEnvio cancelamento = Assina(new XMLISSWeb2Fiorilli(docto).CancelarNfseEnvio(), "InfPedidoCancelamento");

            object objServico = null;
            object objCabecalho = null;
            new OperacoesWSNFSeFact().CancelaNFSe(ref objServico, ref objCabecalho);

            return Executa(servicoNFe, objServico, "cancelarNfse", cancelamento, docto, finalArqEnvio, finalArqRetorno, "XmlPendenciaEnvioNFSe");
        }

        public string LeReciboEnvio(string retorno)
        {
            return new RetornoXMLISSWeb2Fiorilli().GerarNfseResposta(retorno);
        }

        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoNFe = servicoNFe.GetType();
            try
            {
                string notaAutorizada = string.Empty;
                // The parser returns general result text and fills notaAutorizada by ref; the
                // note, when present, takes priority for XMLNFeRetorno.
                XmlRetorno = new RetornoXMLISSWeb2Fiorilli().ConsultaLoteResposta(retorno, ref notaAutorizada);
                tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                                     new object[] { string.IsNullOrEmpty(notaAutorizada) ? XmlRetorno : notaAutorizada });
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // The fixed error text is also pushed into XMLNFeRetorno, so the caller sees it
                // there as well as in the return value.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { XmlRetorno });
            }
            return XmlRetorno;
        }

        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            try
            {
                string cancelamento = string.Empty;
                // The same pattern applies: the cancellation text filled by ref wins over the
                // general result when it is not empty.
                XmlRetorno = new RetornoXMLISSWeb2Fiorilli().CancelarNfseResposta(retorno, ref cancelamento);
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe,
                                                  new object[] { string.IsNullOrEmpty(cancelamento) ? XmlRetorno : cancelamento });
            }
            catch (Exception ex)
            {
                // In this catch the error text is only returned and assigned to the field;
                // XMLNFeRetorno is not changed.
                XmlRetorno = "<Erro>200</Erro><DescErro>" + ex.Message + "</DescErro>";
            }
            return XmlRetorno;
        }

        public bool VerificaRPSJaInformado(string retorno)
        {
            // Both checks run on upper-cased text, so the tag-delimited code E10 or the phrase
            // match in any letter case.
            return retorno.ToUpper().Contains(">E10<") || retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // The cast means only a GerarNfseEnvio can be passed; any other type throws
            // InvalidCastException.
            string conteudo = AuxiliarNFSe.SerializeXml((GerarNfseEnvio)xml).OuterXml;

            // The file goes into PastaEnviadoProcessamento, named from nomeArquivoEnvio through
            // ExtraiNomeArq with the suffix "-NFCE-ENV-TRANSF.XML".
            string arquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" +
                OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") +
                "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(arquivo, conteudo);
            OperacoesArquivo.GravaBackup(arquivo, "");
            // The working file is removed right after GravaBackup, so the folder does not keep it.
            OperacoesArquivo.Deleta(arquivo);
            LogApp.WriteMsg("Enviando XML: " + conteudo);
        }

        private static string Serializa(object resposta)
        {
            // A null reply becomes an empty string, which Executa then sets as XMLNFeRetorno.
            if (resposta == null)
            {
                return string.Empty;
            }
            using (StringWriter escritor = new AuxiliarNFSe.Utf8StringWriter())
            {
                new XmlSerializer(resposta.GetType()).Serialize(escritor, resposta);
                return escritor.ToString();
            }
        }

        /// <summary>Assina a mensagem (tag <paramref name="tag"/>) num arquivo temporário e a lê de volta.</summary>
        private static T Assina<T>(T mensagem, string tag)
        {
            string xml = AuxiliarNFSe.SerializeXml(mensagem).OuterXml;
            // Random seeded with the current millisecond makes the temporary file name; it is
            // built under PastaEnviadoProcessamento.
            string arquivo = ConfiguracaoEmpresa.PastaEnviadoProcessamento + @"\" + "AssinandoNFSe.tmp" + new Random(DateTime.Now.Millisecond).Next();
            OperacoesArquivo.CriaArquivo(arquivo, xml);
            try
            {
                // AssinaXml works on the file by path, and the message is then read back from that
                // same file as a new T.
                Assinatura.AssinaXml(arquivo, tag, false);
                using (TextReader leitor = new StreamReader(arquivo))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
                }
            }
            finally
            {
                // The temporary file is deleted whether signing or deserializing succeeds or
                // throws.
                OperacoesArquivo.Deleta(arquivo);
            }
        }

        /// <summary>
        /// Chama o método do serviço com a mensagem, usuário e senha da prefeitura, nas tentativas da
        /// configuração, e deixa a resposta serializada em XMLNFeRetorno.
        /// </summary>
        private bool Executa(object servicoNFe, object objServico, string metodo, object mensagem, MDoctoNFSe docto,
                             string finalArqEnvio, string finalArqRetorno, string pendencia)
        {
            Type tipoServico = objServico.GetType();
            Type tipoNFe = servicoNFe.GetType();

            // The certificate is attached before the proxy and timeout are set, and all three are
            // set once, outside the retry loop.
            Certificado.RelacionarCertObj(objServico);
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                tipoServico.InvokeMember("Proxy", BindingFlags.SetProperty, null, objServico, new object[] { Proxy.DefinirProxy() });
            }
            // AguardaConexao is read as seconds, e.g. "30" gives a timeout of 30000 ms.
            int tempoConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            tipoServico.InvokeMember("Timeout", BindingFlags.SetProperty, null, objServico, new object[] { tempoConexao });

            bool executado = false;
            // Tentativas is parsed on every pass; a value of 0 or less skips the loop, and the
            // method then returns false without calling the service.
            for (int tentativa = 1; tentativa <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativa++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                    {
                        // This message text is the marker that later picks
                        // XmlPendenciaInternetNFSe over the given pending method.
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);
                    }

                    // The argument order is message, prefecture user code, prefecture password.
                    object resposta = tipoServico.InvokeMember(metodo, BindingFlags.InvokeMethod, null, objServico,
                                                               new object[] { mensagem, ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura });
                    string retorno = Serializa(resposta);
                    LogApp.WriteMsg("Retorno de " + metodo + ": " + retorno);

                    tipoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
                    executado = true;
                }
                catch (Exception ex)
                {
                    executado = false;
                    // Only the last attempt records a pending item and rethrows; with Tentativas
                    // 3, failures on attempts 1 and 2 just sleep and retry.
                    if (tentativa == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + ex.Message);
                        // Both pending methods receive the send and return names with ".XML"
                        // appended.
                        tipoNFe.InvokeMember(ex.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET") ? "XmlPendenciaInternetNFSe" : pendencia,
                                             BindingFlags.InvokeMethod, null, servicoNFe, new object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // The rethrown exception carries the inner exception's message when there
                        // is one, otherwise the outer message.
                        if (ex.InnerException == null)
                            throw new Exception(ex.Message);
                        throw new Exception(ex.InnerException.Message);
                    }
                    // This pause of Intervalo seconds happens only between attempts, never after
                    // the last one.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                // The first successful call ends the loop, so the method returns true or throws.
                if (executado)
                {
                    break;
                }
            }
            return executado;
        }
    }
}
