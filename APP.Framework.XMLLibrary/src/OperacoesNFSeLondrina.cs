/*
 * Sends, queries and cancels Londrina NFS-e documents through a web-service client obtained from a
 * factory and driven entirely by reflection, then writes a pipe-delimited result string into the
 * caller's service object. Each network operation builds its request from the document with
 * MontaXMLSigIss, sets proxy and timeout on the client, and repeats the call up to the configured
 * number of attempts, sleeping the configured interval between them. Results are flattened into
 * strings such as "number|code|" or "|errors^" and set on the service object's XMLNFeRetorno
 * property. On the final failed attempt the service object is asked to record a pending item and
 * the error is rethrown. The fields are overwritten at the start of each operation and read by its
 * retry loop, so one instance should run one operation at a time.
 */
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.NfceWebServices;
using APP.Framework.WSHomologacaoNFSe;
using APP.Framework.WSProducaoNFSe;
using PR_P_Londrina103 = APP.Framework.WSProducaoNFSe.PR_P_Londrina103;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Londrina operations; the other methods here only parse reply text or read a saved reply,
    /// without contacting the service.
    /// </summary>
    public class OperacoesNFSeLondrina : OperacoesNFSe
    {
        /// <summary>
        /// Supplies the MsgErrosProducao array passed as the second argument of each web-service
        /// call.
        /// </summary>
        private RetornoXMLSigIss XmlRetorno = new RetornoXMLSigIss();
        /// <summary>
        /// Outcome of the latest attempt; each retry loop exits as soon as it becomes true.
        /// </summary>
        private bool Return = false;
        /// <summary>
        /// Rebuilt from the document on every operation, so the request always reflects the
        /// document passed to that call.
        /// </summary>
        private MontaXMLSigIss MontaXml;
        /// <summary>
        /// Dynamic because it holds different request types: tcDescricaoRps for emission,
        /// tcConsultarNfseServicoPrestadoEnvio for query and tcDescricaoCancelaNota for
        /// cancellation; the casts in the log lines depend on this pairing.
        /// </summary>
        private dynamic XmlEnvio = new object();
        /// <summary>
        /// Error array handed to the service; TrataRetorno reads its entries back from args[1]
        /// after the call.
        /// </summary>
        private dynamic MsgErros = new object();

        /// <summary>
        /// Emits one RPS: builds the request, writes a serialized copy through GeraXmlPrefeitura,
        /// then calls GerarNota with retries. Returns true on the first attempt that completes
        /// without an exception; after the last failed attempt it records a pending item and
        /// throws.
        /// </summary>
        public bool RecepcaoLote(dynamic servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXml = new MontaXMLSigIss(docto);
            XmlEnvio = MontaXml.EnvioProducao.Rps();
            MsgErros = XmlRetorno.MsgErrosProducao;

            Return = false;
            dynamic obj = null;
            dynamic objResult = null;

            // The factory hands back the client through the ref parameter obj; its runtime type is
            // then used for every reflective call below.
            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();
            ws.RecepcaoLote(ref obj, ref objResult);
            Type objType = obj.GetType();

            Type tipo = servicoNFe.GetType();

            // The proxy is applied only when the setting equals "SIM" exactly; any other value,
            // including lowercase, leaves the client's default.
            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objType.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            // AguardaConexao is in seconds while the client expects milliseconds, e.g. 30 becomes
            // 30000.
            int intTimeout = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            objType.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { intTimeout });

            // The service object's XMLNFeDados value only supplies the base name for the copy
            // written by GeraXmlPrefeitura.
            string strARQGerado = tipo.InvokeMember("XMLNFeDados", BindingFlags.GetProperty, null, servicoNFe, null).ToString();

            GeraXmlPrefeitura(XmlEnvio, strARQGerado);

            // Tentativas is reparsed on every check; if it is zero or less the loop never runs and
            // the method returns false without calling the service.
            for (int iCont = 1; iCont <= (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)); iCont++)
            {
                try
                {
                    // A missing connection is raised as an exception so it follows the same retry
                    // path; its message text is matched later to pick the internet pending record.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + AuxiliarNFSe.SerializeXml(new List<PR_P_Londrina103.tcDescricaoRps> { (PR_P_Londrina103.tcDescricaoRps)XmlEnvio }).OuterXml);
                    // args is kept in a variable because InvokeMember writes by-ref outputs back
                    // into this array, and TrataRetorno reads the error list from args[1].
                    object[] args = new object[] { XmlEnvio, MsgErros };
                    dynamic retorno = objType.InvokeMember("GerarNota", BindingFlags.InvokeMethod, null, obj, args);

                    string _strRetorno = string.Empty;
                    string _MsgErro = "";

                    // A rejection returned by the service does not throw; it becomes an error
                    // string and still counts as a completed attempt, so only exceptions cause
                    // retries.
                    TrataRetorno(args, retorno, ref _strRetorno, ref _MsgErro);
                    tipo.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _strRetorno });

                    Return = true;
                }
                catch (Exception exec)
                {
                    Return = false;
                    // Only the last attempt logs and records a pending item; earlier failures wait
                    // Intervalo seconds, e.g. 5 gives a 5000 ms sleep.
                    if (iCont == (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exec.Message);

                        // The message is uppercased before matching, so the marker thrown above is
                        // found regardless of case.
                        if (exec.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipo.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipo.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        // InvokeMember wraps exceptions from the called method in
                        // TargetInvocationException, so the inner message is usually the service's
                        // own error; only the message text is carried into the new exception.
                        if (exec.InnerException == null)
                            throw new Exception(exec.Message);

                        throw new Exception(exec.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32((ConfiguracaoEmpresa.Intervalo)) * 1000));
                }

                if (Return == true)
                    break;
            }

            return Return;
        }

        /// <summary>
        /// Flattens a GerarNota or CancelarNota result. Resultado 1 gives "nota|autenticidade|",
        /// e.g. nota 123 with code ABC gives "123|ABC|"; otherwise each DescricaoErro is joined as
        /// "|err1|err2|^". A null result leaves _strRetorno empty.
        /// </summary>
        private static void TrataRetorno(object[] _args, dynamic _retorno, ref string _strRetorno, ref string _msgErro)
        {
            if (_retorno != null)
            {
                Type _retType = _retorno.GetType();
                // Resultado is converted through its string form, so a non-numeric value throws
                // FormatException, which the caller's loop treats as a failed attempt.
                int intResultado = Convert.ToInt32(_retType.InvokeMember("Resultado", BindingFlags.GetProperty, null, _retorno, new object[] { }).ToString());

                if (intResultado == 1)
                {
                    object autenticidade = _retType.InvokeMember("autenticidade", BindingFlags.GetProperty, null, _retorno, new object[] { });
                    object numeroNF = _retType.InvokeMember("Nota", BindingFlags.GetProperty, null, _retorno, new object[] { });

                    // A null autenticidade becomes an empty field while both separators stay,
                    // keeping the field count fixed.
                    _strRetorno = _strRetorno + numeroNF.ToString() + "|" + (autenticidade == null ? "" : autenticidade.ToString()) + "|";
                }
                else
                {
                    // args[1] must be an object array; if it is null the foreach throws and the
                    // caller's loop treats that as a failed attempt.
                    foreach (dynamic retErro in (object[])_args[1])
                    {
                        Type objType = retErro.GetType();
                        _msgErro = _msgErro + (string)objType.InvokeMember("DescricaoErro", BindingFlags.GetProperty, null, retErro, new object[] { }) + "|";
                    }

                    // Only an empty error array reaches the fallback text; blank descriptions
                    // still leave their "|" separators, so the trimmed string is not empty.
                    if (_msgErro.Trim() != "")
                    {
                        _strRetorno = "|" + _msgErro + "^";
                        return;
                    }

                    _strRetorno = "|ERRO NÃO CATALOGADO^";
                }
            }
        }

        public void SituacaoLote(dynamic servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks up an issued NFS-e through ConsultarNfseServicoPrestado with the same client setup
        /// and retry rules as RecepcaoLote, but writes no file copy; the reply here is a plain
        /// string reduced by TrataRetornoConsultaNfse.
        /// </summary>
        public bool ConsultaNFSe_RPS(dynamic servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXml = new MontaXMLSigIss(docto);

            XmlEnvio = MontaXml.EnvioProducao.ConsultarNfse();
            MsgErros = XmlRetorno.MsgErrosProducao;

            Return = false;
            dynamic obj = null;
            dynamic objResult = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();
            ws.RecepcaoLote(ref obj, ref objResult);
            Type ObjType = obj.GetType();

            Type tipo = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                ObjType.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            int intTimeout = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            ObjType.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { intTimeout });

            for (int iCont = 1; iCont <= (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)); iCont++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + AuxiliarNFSe.SerializeXml(new List<PR_P_Londrina103.tcConsultarNfseServicoPrestadoEnvio> { (PR_P_Londrina103.tcConsultarNfseServicoPrestadoEnvio)XmlEnvio }).OuterXml);
                    XmlDocument _response = AuxiliarNFSe.SerializeXml(new List<PR_P_Londrina103.tcConsultarNfseServicoPrestadoEnvio> { (PR_P_Londrina103.tcConsultarNfseServicoPrestadoEnvio)XmlEnvio });
                    _response.OuterXml.ToString();

                    object[] args = new object[2] { XmlEnvio, MsgErros };
                    // The cast to string throws if the service returns another type, and that
                    // exception is handled as a failed attempt.
                    string retorno = (string)ObjType.InvokeMember("ConsultarNfseServicoPrestado", BindingFlags.InvokeMethod, null, obj, args);

                    string _strRetorno = string.Empty;
                    string _MsgErro = "";

                    TrataRetornoConsultaNfse(retorno, ref _strRetorno, ref _MsgErro);
                    tipo.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _strRetorno });

                    Return = true;
                }
                catch (Exception exec)
                {
                    Return = false;
                    if (iCont == (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exec.Message);

                        if (exec.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipo.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        else
                            tipo.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });

                        if (exec.InnerException == null)
                            throw new Exception(exec.Message);

                        throw new Exception(exec.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32((ConfiguracaoEmpresa.Intervalo)) * 1000));
                }

                if (Return == true)
                    break;
            }

            return Return;
        }

        /// <summary>
        /// Extracts the values of the first &lt;Numero&gt; and &lt;CodigoVerificacao&gt; by plain
        /// text search, e.g.
        /// "&lt;Numero&gt;45&lt;/Numero&gt;...&lt;CodigoVerificacao&gt;X9&lt;/CodigoVerificacao&gt;"
        /// yields "45|X9". If any of the four tags is missing the result is "200|Nota não
        /// encontrada^"; _msgErro is never changed.
        /// </summary>
        private static void TrataRetornoConsultaNfse(string _retorno, ref string _strRetorno, ref string _msgErro)
        {
            if (_retorno != null && _retorno.Contains("<Numero>") && _retorno.Contains("</Numero>") && _retorno.Contains("<CodigoVerificacao>") && _retorno.Contains("</CodigoVerificacao>"))
            {
                string textoInicio = "<Numero>";
                // IndexOf returns the first occurrence, so an earlier element holding a Numero tag
                // would supply the value instead.
                int indiceInicio = _retorno.IndexOf(textoInicio) + textoInicio.Length;
                int indiceFim = _retorno.IndexOf("</Numero>", indiceInicio);
                string numeroNfse = _retorno.Substring(indiceInicio, indiceFim - indiceInicio);

                string textoInicio2 = "<CodigoVerificacao>";
                int indiceInicio2 = _retorno.IndexOf(textoInicio2) + textoInicio2.Length;
                int indiceFim2 = _retorno.IndexOf("</CodigoVerificacao>", indiceInicio2);
                string numeroCodVer = _retorno.Substring(indiceInicio2, indiceFim2 - indiceInicio2);

                _strRetorno = $"{numeroNfse}|{numeroCodVer}";
            }
            else
            {
                _strRetorno = "200|Nota não encontrada^";
            }
        }

        public void ConsultaNFSe()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads a saved reply from arqRetorno and sets its trimmed text as the service object's
        /// XMLNFeRetorno; no web service is contacted. The reader is closed in finally even when
        /// reading fails.
        /// </summary>
        public void ConsultaLote(dynamic servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            StreamReader stmArqRetorno = new StreamReader(arqRetorno);

            try
            {
                string streamXMLRetorno = stmArqRetorno.ReadToEnd();

                Type tipo = servicoNFe.GetType();
                tipo.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { streamXMLRetorno.Trim() });
            }
            catch (Exception exec)
            {
                throw exec;
            }
            finally
            {
                stmArqRetorno.Close();
                stmArqRetorno.Dispose();
                stmArqRetorno = null;
            }

        }

        /// <summary>
        /// Cancels a note through CancelarNota; the request comes from CancelamentoProducao and the
        /// result goes through the same TrataRetorno as emission, so the output formats match.
        /// </summary>
        public bool CancelaNFSe(dynamic servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            MontaXml = new MontaXMLSigIss(docto);

            XmlEnvio = MontaXml.CancelamentoProducao.Rps();
            MsgErros = XmlRetorno.MsgErrosProducao;

            Return = false;
            dynamic obj = null;
            dynamic objResult = null;

            OperacoesWSNFSeFact ws = new OperacoesWSNFSeFact();
            ws.RecepcaoLote(ref obj, ref objResult);
            Type objType = obj.GetType();

            Type tipo = servicoNFe.GetType();

            if (ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM"))
            {
                objType.InvokeMember("Proxy", BindingFlags.SetProperty, null, obj, new object[] { Proxy.DefinirProxy() });
            }

            int intTimeout = (Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000);
            objType.InvokeMember("Timeout", BindingFlags.SetProperty, null, obj, new object[] { intTimeout });

            for (int iCont = 1; iCont <= (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)); iCont++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML: " + AuxiliarNFSe.SerializeXml(new List<PR_P_Londrina103.tcDescricaoCancelaNota> { (PR_P_Londrina103.tcDescricaoCancelaNota)XmlEnvio }).OuterXml);
                    object[] args = new object[] { XmlEnvio, MsgErros };
                    dynamic retorno = objType.InvokeMember("CancelarNota", BindingFlags.InvokeMethod, null, obj, args);

                    string _strRetorno = string.Empty;
                    string _MsgErro = "";

                    TrataRetorno(args, retorno, ref _strRetorno, ref _MsgErro);
                    tipo.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { _strRetorno });

                    Return = true;
                }
                catch (Exception exec)
                {
                    Return = false;
                    if (iCont == (Convert.ToInt32(ConfiguracaoEmpresa.Tentativas)))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + exec.Message);

                        // Pending file names here end in lowercase ".xml", while the other
                        // operations append ".XML".
                        if (exec.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                            tipo.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });
                        else
                            tipo.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new string[] { finalArqEnvio + ".xml", finalArqRetorno + ".xml" });

                        if (exec.InnerException == null)
                            throw new Exception(exec.Message);

                        throw new Exception(exec.InnerException.Message);
                    }
                    else
                        System.Threading.Thread.Sleep((Convert.ToInt32((ConfiguracaoEmpresa.Intervalo)) * 1000));
                }

                if (Return == true)
                    break;
            }

            return Return;
        }

        /// <summary>
        /// Parses an emission reply with the flag false; LeRetornoCancelamento uses the same parser
        /// with the flag true.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            return new RetornoXMLSigIss().TrataRetorno.EnviarLoteRpsResposta(retorno, false);
        }

        public string LeReciboSituacao(string retorno)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// When ConsultaReciboResposta fills notaAutorizada, that note is stored in XMLNFeRetorno
        /// and "100" is returned; otherwise the parser's own result is returned and the service
        /// object is left untouched.
        /// </summary>
        public string LeReciboConsultaLote(dynamic servicoNFe, string retorno)
        {
            string _retorno = string.Empty;
            RetornoXMLSigIss retornoModel = new RetornoXMLSigIss();
            string notaAutorizada = string.Empty;

            _retorno = retornoModel.TrataRetorno.ConsultaReciboResposta(retorno, ref notaAutorizada);

            if (string.IsNullOrEmpty(notaAutorizada))
                return _retorno;

            servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { notaAutorizada });
            return "100";
        }

        /// <summary>
        /// Any exception from parsing or from setting the property is caught and "200" returned; on
        /// success the parsed text is both stored and returned.
        /// </summary>
        public string LeRetornoCancelamento(dynamic servicoNFe, string retorno)
        {
            var retornoSigIss = new RetornoXMLSigIss();

            try
            {
                retorno = retornoSigIss.TrataRetorno.EnviarLoteRpsResposta(retorno, true);
                servicoNFe.GetType().InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new object[] { retorno });
            }
            catch
            {
                retorno = "200";
            }

            return retorno;
        }

        /// <summary>
        /// Uppercasing makes the match case-insensitive; a null retorno throws
        /// NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains("RPS JÁ INFORMADO");
        }

        /// <summary>
        /// Serializes the emission request, writes it under PastaEnviadoProcessamento with the
        /// suffix "-NFCE-ENV-TRANSF.XML", backs that file up and then deletes the working file. The
        /// cast requires xml to be a tcDescricaoRps, so only the emission path can use it.
        /// </summary>
        public void GeraXmlPrefeitura(dynamic xml, string nomeArquivoEnvio)
        {
            string strXml = AuxiliarNFSe.SerializeXml((PR_P_Londrina103.tcDescricaoRps)xml).OuterXml;

            string dependenciasEnvioProcessamento = ConfiguracaoEmpresa.PastaEnviadoProcessamento;
            string strArqPrefeitura = dependenciasEnvioProcessamento + '\\' + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";

            OperacoesArquivo.CriaArquivo(strArqPrefeitura, strXml);
            OperacoesArquivo.GravaBackup(strArqPrefeitura, "");
            OperacoesArquivo.Deleta(strArqPrefeitura);

            // The same serialized text is logged again inside RecepcaoLote before each attempt.
            LogApp.WriteMsg("Enviando XML: " + strXml);
        }
    }
}
