/*
 * Sends service-invoice requests to an external web service, covering batch submission,
 * consultation and cancellation, and parses the text replies. Each sending method asks
 * MontaXMLFGMAISS for its field values, gets a proxy object from OperacoesWSNFSeFact, sets its
 * Proxy and Timeout from ConfiguracaoEmpresa, and then calls a proxy method by name through
 * reflection inside a retry loop. The result goes back to the caller only by setting the
 * XMLNFeRetorno property on the servicoNFe object. When the last attempt fails, the method records
 * a pending file through servicoNFe and throws. The Le* methods parse a reply through
 * RetornoXMLFGMAISS, and two of them share the XmlRetorno field.
 */
using System;
using APP.Framework.ModeloNFSe;
using APP.Database.XMLDatabase;
using System.Windows.Forms;
using APP.Framework.XMLLibrary.NFS_e;
using System.Threading;
using APP.Framework.XMLLibrary;
using System.Reflection;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Every call to servicoNFe and to the proxy goes through InvokeMember by member name, so both
    /// objects only need public members with matching names and argument counts. A wrong name or
    /// argument count shows up as an exception at run time, not at compile time.
    /// </summary>
    public class OperacoesNFSeSaoPedro : OperacoesNFSe
    {
        /// <summary>
        /// Holds the last parsed reply from LeReciboConsultaLote or LeRetornoCancelamento. Each
        /// call overwrites it, and the same text is also returned, so one instance should not serve
        /// two such calls at once.
        /// </summary>
        private string XmlRetorno = string.Empty;
        private string consultaLote = string.Empty;

        /// <summary>
        /// Returns true as soon as one EnvNfe call completes without throwing. If the last attempt
        /// fails, the method throws instead of returning false. If Tentativas converts to zero or
        /// less, the loop never runs and the method returns false without contacting the service.
        /// </summary>
        public bool RecepcaoLote(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            bool retRecep = false;
            // These values are positional. The out list given to MontaXML and both EnvNfe argument
            // arrays must keep exactly the same order. The order of this declaration does not
            // matter: inscricaoMun is declared before inscricaoEstadual but is passed after it.
            string prefeitura, usuario, pass, cnpj, cnpjPrestador, inscricaoMun, inscricaoEstadual, lograd, numero, complemento, 
                    bairro, cidade, estado, cep, fone, email, dataFG,
                    f1n, f1d, f1v, f2n, f2d, f2v, f3n, f3d, f3v, f4n, f4d, f4v, f5n, f5d, f5v,
                    f6n, f6d, f6v, item1, item2, item3, aliq1, aliq2, aliq3, val1, val2, val3,
                    loc, ret, txt, val, valtrib, iss, issret, desci, desco, binss, birrf, bcsll, bpis, bcofins,
                    ainss, airrf, acsll, apis, acofins, inss, irrf, csll, pis, cofins,
                    item4, item5, item6, item7, item8, aliq4, aliq5, aliq6, aliq7, aliq8,
                    val4, val5, val6, val7, val8,
                    iteser1, iteser2, iteser3, iteser4, iteser5, iteser6, iteser7, iteser8,
                    alqser1, alqser2, alqser3, alqser4, alqser5, alqser6, alqser7, alqser8,
                    valser1, valser2, valser3, valser4, valser5, valser6, valser7, valser8;

            // MontaXML fills every value from docto. Because they are out parameters, each one is
            // definitely assigned before it is logged or sent.
            MontaXMLFGMAISS GMInfo = new MontaXMLFGMAISS(docto);
            GMInfo.MontaXML(out prefeitura, out usuario, out pass, out cnpj, out cnpjPrestador, out inscricaoEstadual, out inscricaoMun, out lograd, out numero, out complemento, out bairro,
                            out cidade, out estado, out cep, out fone, out email, out dataFG,
                            out f1n, out f1d, out f1v, out f2n, out f2d, out f2v, out f3n, out f3d, out f3v, out f4n, out f4d, out f4v, out f5n, out f5d, out f5v,
                            out f6n, out f6d, out f6v, out item1, out item2, out item3, out aliq1, out aliq2, out aliq3, out val1, out val2, out val3,
                            out loc, out ret, out txt, out val, out valtrib, out iss, out issret, out desci, out desco, out binss, out birrf, out bcsll, out bpis, out bcofins,
                            out ainss, out airrf, out acsll, out apis, out acofins, out inss, out irrf, out csll, out pis, out cofins,
                            out item4, out item5, out item6, out item7, out item8, out aliq4, out aliq5, out aliq6, out aliq7, out aliq8,
                            out val4, out val5, out val6, out val7, out val8,
                            out iteser1, out iteser2, out iteser3, out iteser4, out iteser5, out iteser6, out iteser7, out iteser8,
                            out alqser1, out alqser2, out alqser3, out alqser4, out alqser5, out alqser6, out alqser7, out alqser8,
                            out valser1, out valser2, out valser3, out valser4, out valser5, out valser6, out valser7, out valser8);

            // Writes each value as key=value on its own line. The pass value is never written; the
            // fixed mask **** is logged in its place.
            LogApp.WriteMsg("prf=" + prefeitura + Environment.NewLine +
                            "usr=" + usuario + Environment.NewLine +
                            "ctr=" + "****" + Environment.NewLine +
                            "cnpj=" + cnpj + Environment.NewLine +
                            "cnpjn=" + cnpjPrestador + Environment.NewLine +
                            "ie=" + inscricaoEstadual + Environment.NewLine +
                            "im=" + inscricaoMun + Environment.NewLine +
                            "lgr=" + lograd + Environment.NewLine +
                            "num=" + numero + Environment.NewLine +
                            "cpl=" + complemento + Environment.NewLine +
                            "bai=" + bairro + Environment.NewLine +
                            "cid=" + cidade + Environment.NewLine +
                            "est=" + estado + Environment.NewLine +
                            "cep=" + cep + Environment.NewLine +
                            "fon=" + fone + Environment.NewLine +
                            "mail=" + email + Environment.NewLine +
                            "dat=" + dataFG + Environment.NewLine +
                            "f1n=" + f1n + Environment.NewLine +
                            "f1d=" + f1d + Environment.NewLine +
                            "f1v=" + f1v + Environment.NewLine +
                            "f2n=" + f2n + Environment.NewLine +
                            "f2d=" + f2d + Environment.NewLine +
                            "f2v=" + f2v + Environment.NewLine +
                            "f3n=" + f3n + Environment.NewLine +
                            "f3d=" + f3d + Environment.NewLine +
                            "f3v=" + f3v + Environment.NewLine +
                            "f4n=" + f4n + Environment.NewLine +
                            "f4d=" + f4d + Environment.NewLine +
                            "f4v=" + f4v + Environment.NewLine +
                            "f5n=" + f5n + Environment.NewLine +
                            "f5d=" + f5d + Environment.NewLine +
                            "f5v=" + f5v + Environment.NewLine +
                            "f6n=" + f6n + Environment.NewLine +
                            "f6d=" + f6d + Environment.NewLine +
                            "f6v=" + f6v + Environment.NewLine +
                            "item1=" + item1 + Environment.NewLine +
                            "item2=" + item2 + Environment.NewLine +
                            "item3=" + item3 + Environment.NewLine +
                            "aliq1=" + aliq1 + Environment.NewLine +
                            "aliq2=" + aliq2 + Environment.NewLine +
                            "aliq3=" + aliq3 + Environment.NewLine +
                            "val1=" + val1 + Environment.NewLine +
                            "val2=" + val2 + Environment.NewLine +
                            "val3=" + val3 + Environment.NewLine +
                            "loc=" + loc + Environment.NewLine +
                            "ret=" + ret + Environment.NewLine +
                            "txt=" + txt + Environment.NewLine +
                            "val=" + val + Environment.NewLine +
                            "valtrib=" + valtrib + Environment.NewLine +
                            "iss=" + iss + Environment.NewLine +
                            "issret=" + issret + Environment.NewLine +
                            "desci=" + desci + Environment.NewLine +
                            "desco=" + desco + Environment.NewLine +
                            "binss=" + binss + Environment.NewLine +
                            "birrf=" + birrf + Environment.NewLine +
                            "bcsll=" + bcsll + Environment.NewLine +
                            "bpis=" + bpis + Environment.NewLine +
                            "bcofins=" + bcofins + Environment.NewLine +
                            "ainss=" + ainss + Environment.NewLine +
                            "airrf=" + airrf + Environment.NewLine +
                            "acsll=" + acsll + Environment.NewLine +
                            "apis=" + apis + Environment.NewLine +
                            "acofins=" + acofins + Environment.NewLine +
                            "inss=" + inss + Environment.NewLine +
                            "irrf=" + irrf + Environment.NewLine +
                            "csll=" + csll + Environment.NewLine +
                            "pis=" + pis + Environment.NewLine +
                            "cofins=" + cofins + Environment.NewLine +
                            "item4=" + item4 + Environment.NewLine +
                            "item5=" + item5 + Environment.NewLine +
                            "item6=" + item6 + Environment.NewLine +
                            "item7=" + item7 + Environment.NewLine +
                            "item8=" + item8 + Environment.NewLine +
                            "aliq4=" + aliq4 + Environment.NewLine +
                            "aliq5=" + aliq5 + Environment.NewLine +
                            "aliq6=" + aliq6 + Environment.NewLine +
                            "aliq7=" + aliq7 + Environment.NewLine +
                            "aliq8=" + aliq8 + Environment.NewLine +
                            "val4=" + val4 + Environment.NewLine +
                            "val5=" + val5 + Environment.NewLine +
                            "val6=" + val6 + Environment.NewLine +
                            "val7=" + val7 + Environment.NewLine +
                            "val8=" + val8 + Environment.NewLine +
                            "iteser1=" + iteser1 + Environment.NewLine +
                            "iteser2=" + iteser2 + Environment.NewLine +
                            "iteser3=" + iteser3 + Environment.NewLine +
                            "iteser4=" + iteser4 + Environment.NewLine +
                            "iteser5=" + iteser5 + Environment.NewLine +
                            "iteser6=" + iteser6 + Environment.NewLine +
                            "iteser7=" + iteser7 + Environment.NewLine +
                            "iteser8=" + iteser8 + Environment.NewLine +
                            "alqser1=" + alqser1 + Environment.NewLine +
                            "alqser2=" + alqser2 + Environment.NewLine +
                            "alqser3=" + alqser3 + Environment.NewLine +
                            "alqser4=" + alqser4 + Environment.NewLine +
                            "alqser5=" + alqser5 + Environment.NewLine +
                            "alqser6=" + alqser6 + Environment.NewLine +
                            "alqser7=" + alqser7 + Environment.NewLine +
                            "alqser8=" + alqser8 + Environment.NewLine +
                            "valser1=" + valser1 + Environment.NewLine +
                            "valser2=" + valser2 + Environment.NewLine +
                            "valser3=" + valser3 + Environment.NewLine +
                            "valser4=" + valser4 + Environment.NewLine +
                            "valser5=" + valser5 + Environment.NewLine +
                            "valser6=" + valser6 + Environment.NewLine +
                            "valser7=" + valser7 + Environment.NewLine +
                            "valser8=" + valser8);
            // The factory fills both objects by ref. If objProxy is still null afterwards, GetType
            // throws a NullReferenceException before any retry logic runs, and nothing is recorded
            // as pending.
            object objProxy = null;
            object objReturn = null;

            OperacoesWSNFSeFact WSFact = new OperacoesWSNFSeFact();
            WSFact.RecepcaoLote(ref objProxy, ref objReturn);
            // t is the proxy's runtime type, and tipoServicoNFe is the caller's object type. Each
            // later InvokeMember call binds against these types by name.
            Type t = objProxy.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            // String.Equals is ordinal and case-sensitive, so only the exact text SIM turns on the
            // proxy. For example, sim or Sim leaves the proxy unset.
            bool bRetUsaProxy = ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM");
            if (bRetUsaProxy)
            {
                t.InvokeMember("Proxy", BindingFlags.SetProperty, null, objProxy, new Object[] { Proxy.DefinirProxy() });
            }
            // aguarda resposta do webserver
            int AguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            // AguardaConexao is read as seconds and converted to milliseconds, so a value of 30
            // gives 30000. Convert.ToInt32 throws on non-numeric text. The timeout is set once,
            // before the loop, so every attempt uses the same value.
            t.InvokeMember("Timeout", BindingFlags.SetProperty, null, objProxy, new Object[] { AguardaConexao });

            // Tentativas is converted again on every pass. With a value of 3, attempts 1 and 2
            // sleep after a failure, and a failure on attempt 3 throws.
            for (int tentativaEnv = 1; tentativaEnv <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativaEnv++)
            {
                try
                {
                    // The catch block later matches this exact message text to choose
                    // XmlPendenciaInternetNFSe over XmlPendenciaEnvioNFSe. If the wording changes
                    // here, offline failures are recorded as ordinary send failures.
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML pra prefeitura tentativa: " + tentativaEnv);

                    object objParams = null;
                    // Only the exact text Homologação, with its accent, selects this branch. In
                    // this branch EnvNfe gets the field values alone. The other branch puts
                    // CodPrefeitura and SenhaPrefeitura in front, so the proxy has to accept both
                    // argument counts.
                    if (ConfiguracaoEmpresa.Ambiente == "Homologação")
                    {
                        objParams = t.InvokeMember("EnvNfe", BindingFlags.InvokeMethod, null, objProxy, new Object[]
                         {
                            prefeitura, usuario, pass, cnpj, cnpjPrestador, inscricaoEstadual, inscricaoMun, lograd, numero, complemento, bairro, 
                            cidade, estado, cep, fone, email, dataFG,
                            f1n, f1d, f1v, f2n, f2d, f2v, f3n, f3d, f3v, f4n, f4d, f4v, f5n, f5d, f5v, 
                            f6n, f6d, f6v, item1, item2, item3, aliq1, aliq2, aliq3, val1, val2, val3,
                            loc, ret, txt, val, valtrib, iss, issret, desci, desco, binss, birrf, bcsll, bpis, bcofins,
                            ainss, airrf, acsll, apis, acofins, inss, irrf, csll, pis, cofins,
                            item4, item5, item6, item7, item8, aliq4, aliq5, aliq6, aliq7, aliq8,
                            val4, val5, val6, val7, val8,
                            iteser1, iteser2, iteser3, iteser4, iteser5, iteser6, iteser7, iteser8,
                            alqser1, alqser2, alqser3, alqser4, alqser5, alqser6, alqser7, alqser8,
                            valser1, valser2, valser3, valser4, valser5, valser6, valser7, valser8
                         });
                    }
                    else
                    {
                        objParams = t.InvokeMember("EnvNfe", BindingFlags.InvokeMethod, null, objProxy, new Object[]
                         {
                            ConfiguracaoEmpresa.CodPrefeitura, ConfiguracaoEmpresa.SenhaPrefeitura,
                            prefeitura, usuario, pass, cnpj, cnpjPrestador, inscricaoEstadual, inscricaoMun, lograd, numero, complemento, bairro, 
                            cidade, estado, cep, fone, email, dataFG,
                            f1n, f1d, f1v, f2n, f2d, f2v, f3n, f3d, f3v, f4n, f4d, f4v, f5n, f5d, f5v, 
                            f6n, f6d, f6v, item1, item2, item3, aliq1, aliq2, aliq3, val1, val2, val3,
                            loc, ret, txt, val, valtrib, iss, issret, desci, desco, binss, birrf, bcsll, bpis, bcofins,
                            ainss, airrf, acsll, apis, acofins, inss, irrf, csll, pis, cofins,
                            item4, item5, item6, item7, item8, aliq4, aliq5, aliq6, aliq7, aliq8,
                            val4, val5, val6, val7, val8,
                            iteser1, iteser2, iteser3, iteser4, iteser5, iteser6, iteser7, iteser8,
                            alqser1, alqser2, alqser3, alqser4, alqser5, alqser6, alqser7, alqser8,
                            valser1, valser2, valser3, valser4, valser5, valser6, valser7, valser8
                         });
                    }

                    // xmlData stays empty when the proxy returns null. Because each element is
                    // assigned and not appended, only the last element's okk value remains. For
                    // example, elements whose okk values are A and B give |B^, and a null okk
                    // gives |^.
                    string xmlData = string.Empty;
                    if (objParams != null)
                    {
                        // If the reply is not an object array, this cast throws
                        // InvalidCastException. The catch below treats that the same as a failed
                        // attempt and retries it.
                        object[] parambase = (object[])objParams;
                        foreach (object param in parambase)
                        {
                            Type parConfig = param.GetType();
                            xmlData = "|" + parConfig.InvokeMember("okk", BindingFlags.GetProperty, null, param, new Object[] {  }) + "^";
                        }
                    }

                    // Success is delivered to servicoNFe through the property. The return then
                    // leaves the loop at once.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { xmlData });
                    return true;
                }
                catch (Exception erroWebS)
                {
                    // On any attempt except the last, the exception is swallowed and the loop
                    // waits and tries again. Only the final attempt logs the error, records the
                    // pending file and rethrows.
                    retRecep = false;
                    if (tentativaEnv == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erroWebS.Message);

                        // Upper-casing the message before the search also lets a connectivity
                        // message in different case match. The pending-file names are the given
                        // bases with .XML added, so a base of X-env becomes X-env.XML.
                        if (erroWebS.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        // The new Exception carries only message text. It prefers the inner
                        // exception's message, which reflection and web-call failures usually
                        // hold, and the original type and stack trace are not kept.
                        if (erroWebS.InnerException == null)
                            throw new Exception(erroWebS.Message);
                        else
                            throw new Exception(erroWebS.InnerException.Message);
                    }

                    // Intervalo is read in seconds, so 5 waits 5000 ms. The calling thread is
                    // blocked during the wait.
                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (retRecep)
                    break;
            }
            return retRecep;
        }

        /// <summary>
        /// Delegates to ConsultaLote with an empty arqRetorno. It returns true whenever
        /// ConsultaLote returns normally; a failure on the final attempt reaches the caller as an
        /// exception.
        /// </summary>
        public bool ConsultaNFSe_RPS(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            ConsultaLote(servicoNFe, "",docto, finalArqEnvio, finalArqRetorno);
            return true;
        }

        /// <summary>
        /// Follows the same proxy, timeout, retry and pending-file flow as RecepcaoLote, but calls
        /// ConsultaNfe with the same six values in either environment. Nothing is returned, and the
        /// outcome reaches the caller only through XMLNFeRetorno or an exception.
        /// </summary>
        public void ConsultaLote(object servicoNFe, string arqRetorno, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            string prefeitura, usuario, senha, cnpjPres, opr, inscMuni;
            bool sucesso = false;

            MontaXMLFGMAISS GMInfo = new MontaXMLFGMAISS(docto);
            // The out order here must match the argument order passed to ConsultaNfe below.
            GMInfo.MontaXMLConsulta(out prefeitura, out usuario, out senha, out cnpjPres, out opr, out inscMuni);

            object objProxy = null;
            object objReturn = null;

            OperacoesWSNFSeFact WSFact = new OperacoesWSNFSeFact();
            WSFact.ConsultaNFSe(ref objProxy, ref objReturn);
            Type t = objProxy.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            bool bRetUsaProxy = ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM");
            if (bRetUsaProxy)
            {
                t.InvokeMember("Proxy", BindingFlags.SetProperty, null, objProxy, new Object[] { Proxy.DefinirProxy() });
            }
            // aguarda resposta do webserver
            int AguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            t.InvokeMember("Timeout", BindingFlags.SetProperty, null, objProxy, new Object[] { AguardaConexao });

            for (int tentativaEnv = 1; tentativaEnv <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativaEnv++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML pra prefeitura tentativa: " + tentativaEnv);

                    object objParams = t.InvokeMember("ConsultaNfe", BindingFlags.InvokeMethod, null, objProxy, new Object[]
                         {
                            prefeitura, usuario, senha, cnpjPres, opr, inscMuni
                         });

                    // For each element the code reads nfenumero, nfecontrole and nfeautenticacao
                    // and appends one entry. For example, number 123, authentication ABC and
                    // control 9 give 123|ABC|9. With no authentication the entry is 123| and the
                    // control value is left out.
                    string XmlData = string.Empty;
                    if (objParams != null)
                    {
                        object[] parambase = (object[])objParams;
                        foreach (object param in parambase)
                        {
                            Type parConfig = param.GetType();
                            object nfeNumeroCons = parConfig.InvokeMember("nfenumero", BindingFlags.GetProperty, null, param, new Object[] { });
                            object nfeContrConCons = parConfig.InvokeMember("nfecontrole", BindingFlags.GetProperty, null, param, new Object[] { });
                            // A null nfenumero makes ToString throw below. That counts as a failed
                            // attempt and is retried.
                            object nfeAutenticaCons = parConfig.InvokeMember("nfeautenticacao", BindingFlags.GetProperty, null, param, new Object[] { });

                            if (nfeAutenticaCons == null)
                                nfeAutenticaCons = "";
                            else
                                nfeAutenticaCons = nfeAutenticaCons + "|" + nfeContrConCons;

                            XmlData += nfeNumeroCons.ToString() + "|" + nfeAutenticaCons.ToString();
                        }
                    }
                    else
                    {
                        // objParams is null on this branch, so the array is empty and the loop
                        // adds nothing. XmlData then becomes |ERRO NÃO CATALOGADO^.
                        object[] parambase = (object[])objParams ?? new object[0];
                        string descErro = string.Empty;
                        foreach (object param in parambase)
                        {
                            Type parConfig = param.GetType();
                            descErro += (string)parConfig.InvokeMember("DescricaoErro", BindingFlags.GetProperty, null, param, new Object[] { }) + "|";
                        }

                        if (descErro.Trim() != "")
                            XmlData = "|" + descErro + "^";
                        else
                            XmlData = "|ERRO NÃO CATALOGADO^";
                    }                    

                    // The text is set on servicoNFe even when it is the error marker, so callers
                    // must inspect the property to tell success from a rejected query.
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlData });
                    return;
                }
                catch (Exception erroWebS)
                {
                    // Follows the same final-attempt rules as RecepcaoLote: it logs, records the
                    // pending file according to the connectivity message, rethrows with message
                    // text only, and otherwise sleeps for Intervalo seconds.
                    sucesso = false;
                    if (tentativaEnv == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erroWebS.Message);

                        if (erroWebS.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (erroWebS.InnerException == null)
                            throw new Exception(erroWebS.Message);
                        else
                            throw new Exception(erroWebS.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (sucesso)
                    break;
            }
        }

        /// <summary>
        /// Builds the cancellation values, including xmlCanc, and calls CancelaNfe through the same
        /// proxy and retry flow. It returns true after the first call that completes. It returns
        /// false only when Tentativas leaves the loop with no passes, and a failure on the last
        /// attempt throws.
        /// </summary>
        public bool CancelaNFSe(object servicoNFe, MDoctoNFSe docto, string finalArqEnvio, string finalArqRetorno)
        {
            string prefeitura, usuario, senha, cnpjPres, opr, inscMuni, xmlCanc;
            bool bRetorno = false;

            MontaXMLFGMAISS GMInfo = new MontaXMLFGMAISS(docto);
            // The seven out values are passed to CancelaNfe in this same order.
            GMInfo.MontaXmlCanc(out prefeitura, out usuario, out senha, out cnpjPres, out opr, out inscMuni, out xmlCanc);

            object objProxy = null;
            object objReturn = null;

            OperacoesWSNFSeFact WSFact = new OperacoesWSNFSeFact();
            WSFact.CancelaNFSe(ref objProxy, ref objReturn);
            Type t = objProxy.GetType();
            Type tipoServicoNFe = servicoNFe.GetType();

            bool bRetUsaProxy = ConfiguracaoEmpresa.UtilizaProxy.Equals("SIM");
            if (bRetUsaProxy)
            {
                t.InvokeMember("Proxy", BindingFlags.SetProperty, null, objProxy, new Object[] { Proxy.DefinirProxy() });
            }
            // aguarda resposta do webserver
            int AguardaConexao = Convert.ToInt32(ConfiguracaoEmpresa.AguardaConexao) * 1000;
            t.InvokeMember("Timeout", BindingFlags.SetProperty, null, objProxy, new Object[] { AguardaConexao });

            for (int tentativaEnv = 1; tentativaEnv <= Convert.ToInt32(ConfiguracaoEmpresa.Tentativas); tentativaEnv++)
            {
                try
                {
                    if (!InternetCs.IsConnectedToInternet())
                        throw new Exception("FALHA DA CONEXÃO COM A INTERNET" + Environment.NewLine + "Nota: " + docto.Numero);

                    LogApp.WriteMsg("Enviando XML pra prefeitura tentativa: " + tentativaEnv);

                    object objParams = t.InvokeMember("CancelaNfe", BindingFlags.InvokeMethod, null, objProxy, new Object[]
                         {
                            prefeitura, usuario, senha, cnpjPres, opr, inscMuni, xmlCanc
                         });

                    // If the proxy returns null, XmlData stays empty, and an empty string is set
                    // on servicoNFe.
                    string XmlData = string.Empty;
                    if (objParams != null)
                    {
                        object[] parambase = (object[])objParams;
                        foreach (object param in parambase)
                        {
                            Type parConfig = param.GetType();
                            // Splitting on the fixed host text yields more than one piece only
                            // when okk contains that text; in that case no ^ terminator is added.
                            // Otherwise the value is wrapped as |value^, so abc gives |abc^. okk
                            // is read once for the test and once more for the value. A null okk
                            // makes ToString throw, which counts as a failed attempt.
                            if (parConfig.InvokeMember("okk", BindingFlags.GetProperty, null, param, new Object[] { }).ToString().Split(new String[] { "mgmtributacao.com.br" }, StringSplitOptions.None).Length > 1)
                            {
                                XmlData = "|" + parConfig.InvokeMember("okk", BindingFlags.GetProperty, null, param, new Object[] { });
                            }
                            else
                            {
                                XmlData = "|" + parConfig.InvokeMember("okk", BindingFlags.GetProperty, null, param, new Object[] { }) + "^";
                            }
                        }
                    }                    

                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlData });
                    return true;
                }
                catch (Exception erroWebS)
                {
                    // Uses the same retry and pending-file rules as the other sending methods;
                    // only the final attempt rethrows.
                    bRetorno = false;
                    if (tentativaEnv == Convert.ToInt32(ConfiguracaoEmpresa.Tentativas))
                    {
                        LogApp.WriteMsg("Erro ao enviar solicitação para Web-Service: " + erroWebS.Message);

                        if (erroWebS.Message.ToUpper().Contains("FALHA DA CONEXÃO COM A INTERNET"))
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaInternetNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }
                        else
                        {
                            tipoServicoNFe.InvokeMember("XmlPendenciaEnvioNFSe", BindingFlags.InvokeMethod, null, servicoNFe, new Object[] { finalArqEnvio + ".XML", finalArqRetorno + ".XML" });
                        }

                        if (erroWebS.InnerException == null)
                            throw new Exception(erroWebS.Message);
                        else
                            throw new Exception(erroWebS.InnerException.Message);
                    }

                    Thread.Sleep(Convert.ToInt32(ConfiguracaoEmpresa.Intervalo) * 1000);
                }

                if (bRetorno)
                    break;
            }
            return bRetorno;
        }

        /// <summary>
        /// Parses a submission reply through EnviarLoteRpsResposta and returns that text unchanged.
        /// Neither servicoNFe nor XmlRetorno is touched.
        /// </summary>
        public string LeReciboEnvio(string retorno)
        {
            RetornoXMLFGMAISS retRecepcao = new RetornoXMLFGMAISS();
            return retRecepcao.EnviarLoteRpsResposta(retorno);
        }

        /// <summary>
        /// Sets XMLNFeRetorno on servicoNFe and returns XmlRetorno. The return value is always the
        /// parsed text, even when the property receives strXmlSuccess instead. If servicoNFe is
        /// null, GetType throws before the try and nothing is caught.
        /// </summary>
        public string LeReciboConsultaLote(object servicoNFe, string retorno)
        {
            Type tipoServicoNFe = servicoNFe.GetType();

            try
            {
                string strXmlSuccess = string.Empty;
                RetornoXMLFGMAISS retConsultaLote = new RetornoXMLFGMAISS();
                // strXmlSuccess starts empty, so if ConsultaReciboResposta leaves the ref
                // unchanged, the else branch runs and the caller receives the parsed text.
                XmlRetorno = retConsultaLote.ConsultaReciboResposta(retorno, ref strXmlSuccess);

                if (!string.IsNullOrEmpty(strXmlSuccess))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strXmlSuccess });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
                                
                // The log records XmlRetorno, not the text that was set on servicoNFe.
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno) " + XmlRetorno);
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                // Any parse or reflection error is replaced by this fixed error body, which is
                // both set on servicoNFe and returned. If the InvokeMember call in this catch
                // fails, that exception reaches the caller.
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Works like LeReciboConsultaLote but parses through LeReciboCancelamento and writes no
        /// success log. Its catch uses the same log prefix and the same fallback body.
        /// </summary>
        public string LeRetornoCancelamento(object servicoNFe, string retorno)
        {
            Type tipoServicoNFe = servicoNFe.GetType();

            try
            {
                string strXmlSuccess = string.Empty;
                RetornoXMLFGMAISS retConsultaLote = new RetornoXMLFGMAISS();
                // As in the consultation reader, a non-empty strXmlSuccess is sent to servicoNFe,
                // while the method still returns the parsed text.
                XmlRetorno = retConsultaLote.LeReciboCancelamento(retorno, ref strXmlSuccess);

                if (!string.IsNullOrEmpty(strXmlSuccess))
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { strXmlSuccess });
                }
                else
                {
                    tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
                }
            }
            catch (Exception ex)
            {
                LogApp.WriteMsg("LeReciboConsultaLote(object servicoNFe, string retorno). Erro: " + ex.Message);
                XmlRetorno = "<Erro>200</Erro><DescErro>ERRO AO CONSULTAR LOTE, NFS-E PODE NÃO ESTAR EFETIVADA.</DescErro>";
                tipoServicoNFe.InvokeMember("XMLNFeRetorno", BindingFlags.SetProperty, null, servicoNFe, new Object[] { XmlRetorno });
            }

            return XmlRetorno;
        }

        /// <summary>
        /// Upper-cases the reply with the current culture and looks for the fixed
        /// already-registered phrase, which is itself upper case with an accented Á. A null retorno
        /// throws a NullReferenceException.
        /// </summary>
        public bool VerificaRPSJaInformado(string retorno)
        {
            return retorno.ToUpper().Contains("JÁ CADASTRADO NESTE CONTRIBUINTE!");
        }

        /// <summary>
        /// Writes the request text to a file in PastaEnviadoProcessamento, hands it to GravaBackup
        /// and then deletes it, so the file exists only long enough to be backed up. The name is
        /// ExtraiNomeArq's result for nomeArquivoEnvio and EXT_NFCE_ENV plus .XML, followed by
        /// -NFCE-ENV-TRANSF.XML.
        /// </summary>
        public void GeraXmlPrefeitura(object xml, string nomeArquivoEnvio)
        {
            // xml is converted with ToString, so a null argument throws before any file is
            // written.
            string xmlPrefeitura = xml.ToString();

            string arq = ConfiguracaoEmpresa.PastaEnviadoProcessamento + "\\" + OperacoesArquivo.ExtraiNomeArq(nomeArquivoEnvio, ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML") + "-NFCE-ENV-TRANSF.XML";
            OperacoesArquivo.CriaArquivo(arq, xmlPrefeitura);
            // The backup must run before Deleta. If the two calls are swapped, GravaBackup would
            // run after the file has been deleted.
            OperacoesArquivo.GravaBackup(arq, "");
            OperacoesArquivo.Deleta(arq);

            // Logs the full request text after the file steps finish; nothing is logged if any of
            // those steps throws.
            LogApp.WriteMsg("Enviando XML: " + xml);
        }
    }
}
