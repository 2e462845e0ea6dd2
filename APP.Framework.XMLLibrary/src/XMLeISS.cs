/*
 * Maps an MDoctoNFSe onto the single RPS record sent to the eISS web service and turns that
 * service's reply objects into short result strings. ProcessaRPS builds the eISSWService_RPSInfo
 * array. The Trata* methods read reply properties such as retorno, mensagem and primeiraNota by
 * reflection and treat a retorno of 0 as success. They format failures as Erro/DescErro pairs
 * through the shared RetornoXMLeISS, while success strings are pipe-delimited, such as "100|..."
 * for cancellation.
 */
using APP.Database;
using XMLDatabase = APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas;
using System;
using System.Linq;
using System.Text;
using System.Reflection;

namespace APP.Framework.XMLLibrary
{
    public class XMLeISS
    {
        private MDoctoNFSe doctoNFe;
        private RetornoXMLeISS retornoIss = new RetornoXMLeISS();

        public XMLeISS(MDoctoNFSe doctoNFe)
        {
            this.doctoNFe = doctoNFe;
        }

        public eISSWService_RPSInfo[] ProcessaRPS()
        {
            // The service takes an array, but exactly one RPS is placed in it.
            eISSWService_RPSInfo[] dados = new eISSWService_RPSInfo[1];

            eISSWService_RPSInfo eiss = new eISSWService_RPSInfo();

            eiss.tipoRPS = 1;
            // Each XxxSpecified flag tells XmlSerializer whether to write the matching optional
            // value, so a value set without its flag set to true is left out of the request.
            eiss.tipoRPSSpecified = true;
            eiss.serieRPS = doctoNFe.Serie;
            eiss.numRPS = (Int64)doctoNFe.NumeroLote;
            eiss.numRPSSpecified = true;
            // Dates go out as integers: emission as eight digits of year, month and day, and
            // competencia further down as six digits of year and month.
            eiss.dtEmissaoRPS = Convert.ToInt32(doctoNFe.DataEmissao.ToString("yyyyMMdd"));
            eiss.dtEmissaoRPSSpecified = true;
            eiss.sitRPS = 1;
            eiss.sitRPSSpecified = true;
            eiss.vlServicos = Convert.ToDouble(doctoNFe.ValorServicos);
            eiss.vlServicosSpecified = true;
            String listServ = doctoNFe.Item.ElementAt(0).ListServ;
            // The activity code is the first item's ListServ with dots removed, e.g. "14.01" gives
            // 1401. An empty item list makes ElementAt(0) throw, and any other non-digit makes the
            // conversion fail.
            eiss.codAtiv = Convert.ToInt32(listServ.Replace(".", ""));
            eiss.codAtivSpecified = true;
            eiss.aliq = Convert.ToDouble(doctoNFe.Aliquota);
            eiss.aliqSpecified = true;
            eiss.vlImposto = Convert.ToDouble(doctoNFe.ValorIss);
            eiss.vlImpostoSpecified = true;
            LogApp.WriteMsg("Simple Nacional: " + XMLDatabase.Empresa.SimplesNacional);
            // tipoRecol starts from the Simples Nacional setting: "SIM" gives 3 and anything else
            // gives 2. When RegimeEspTrib is set, retained ISS forces 1 and the two exact labels
            // below override the starting value, while any other label keeps it.
            if (XMLDatabase.Empresa.SimplesNacional == "SIM")
            {
                eiss.tipoRecol = 3; //SIMPLES NACIONAL
            }
            else
            {
                eiss.tipoRecol = 2; //OUTROS REGIMES
            }

            if (!string.IsNullOrEmpty(XMLDatabase.Empresa.RegimeEspTrib))
            {
                string regimeEspTributario = XMLDatabase.Empresa.RegimeEspTrib;

                if (doctoNFe.ValorIssRetido > 0) // notas com iss retido estão sendo enviadas como outros regimes
                {
                    eiss.tipoRecol = 1;
                }
                else if (regimeEspTributario == "0 - Tributação Normal")
                {
                    eiss.tipoRecol = 2;
                }
                else if (regimeEspTributario == "5 - Microempresário Individual (MEI)")
                {
                    eiss.tipoRecol = 3;
                }
            }
            eiss.tipoRecolSpecified = true;

            if (!string.IsNullOrEmpty(doctoNFe.Tomador.Cpf))
            {
                eiss.identTomador = Convert.ToDouble(doctoNFe.Tomador.Cpf);
                eiss.tipoIdent = 1; //CPF;
            }
            else
            {
                eiss.identTomador = Convert.ToDouble(doctoNFe.Tomador.Cnpj);
                eiss.tipoIdent = 0; // CNPJ;
            }
            eiss.identTomadorSpecified = true;
            eiss.tipoIdentSpecified = true;
            eiss.rzSocial = doctoNFe.Tomador.RazaoSocial;
            eiss.endereco = doctoNFe.Tomador.Endereco;
            eiss.bairro = doctoNFe.Tomador.Bairro;
            eiss.cep = doctoNFe.Tomador.Cep;
            eiss.cidade = doctoNFe.Tomador.NomeMunicipio;
            eiss.uf = doctoNFe.Tomador.Uf;
            eiss.email = doctoNFe.Tomador.Email;
            eiss.local = "3";
            // Unlike tipoRecol, which tests for "SIM", this flag is "N" only for exactly "NÃO"; an
            // empty or any other value gives "S".
            if (XMLDatabase.Empresa.SimplesNacional == "NÃO")
            {
                eiss.simples = "N";
            }
            else
            {
                eiss.simples = "S";
            }

            // Retention and deduction values are written only when greater than zero; zero or
            // negative amounts are left out.
            eiss.vlPIS = Convert.ToDouble(doctoNFe.ValorPis);
            eiss.vlPISSpecified = (doctoNFe.ValorPis > 0);
            eiss.vlCOFINS = Convert.ToDouble(doctoNFe.ValorCofins);
            eiss.vlCOFINSSpecified = (doctoNFe.ValorCofins > 0);
            eiss.vlIR = Convert.ToDouble(doctoNFe.ValorIRRetido);
            eiss.vlIRSpecified = (doctoNFe.ValorIRRetido > 0);
            eiss.vlINSS = Convert.ToDouble(doctoNFe.ValorInss);
            eiss.vlINSSSpecified = (doctoNFe.ValorInss > 0);
            eiss.vlCSLL = Convert.ToDouble(doctoNFe.ValorCsll);
            eiss.vlCSLLSpecified = (doctoNFe.ValorCsll > 0);
            eiss.vlDeducoes = Convert.ToDouble(doctoNFe.ValorDeducoes);
            eiss.vlDeducoesSpecified = (doctoNFe.ValorDeducoes > 0);
            
            eiss.competencia = Convert.ToInt32(doctoNFe.DataEmissao.ToString("yyyyMM"));
            eiss.competenciaSpecified = true;

            eiss.municipioServ = XMLDatabase.ConfiguracaoEmpresa.Cidade;
            eiss.ufServ = XMLDatabase.ConfiguracaoEmpresa.Estado;

            string strItensNota = string.Empty;
            // All items are joined into one description string, with quantity shown to two
            // decimals, e.g. a quantity of 2 gives "2.00"; the array holds that single string.
            foreach (var item in doctoNFe.Item)
            {
                strItensNota += " Produto: " + item.Discriminacao + " / Quantidade: " + string.Format("{0:0.00}", item.Quantidade) + " / Valor: " + item.ValorUnit;
            }
            eiss.descServicos = new string[] { strItensNota };

            LogApp.WriteMsg("RPS: " + AuxiliarNFSe.SerializeXml<eISSWService_RPSInfo>(eiss).OuterXml);

            dados[0] = eiss;
            return dados;
        }

        /// <summary>
        /// A null reply throws. A non-zero retorno replaces strRetorno with the formatted message;
        /// zero appends primeiraNota twice separated by '|', e.g. an empty strRetorno and
        /// primeiraNota 57 give "57|57".
        /// </summary>
        public string TrataProcessoRps(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Envio abortado");
            }
            else
            {
                Type tipo = retorno.GetType();

                if (Convert.ToInt32(tipo.InvokeMember("retorno", BindingFlags.GetProperty, null, retorno, null)) != 0)
                {
                    strRetorno = ObterListaMensagem(retorno);
                }
                else
                {
                    // Sucesso, pegar numero da nota
                    object num = tipo.InvokeMember("primeiraNota", BindingFlags.GetProperty, null, retorno, null);
                    strRetorno += Convert.ToString(num) + "|" + Convert.ToString(num);
                    LogApp.WriteMsg("TrataProcessoRps 3:" + strRetorno);
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Same checks as TrataProcessoRps, but success appends the fixed "103|1000", and failures
        /// list the ocorrencia entries instead of mensagem.
        /// </summary>
        public string TrataProcessoRpsValidaRps(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Envio abortado");
            }
            else
            {
                Type tipo = retorno.GetType();

                if (Convert.ToInt32(tipo.InvokeMember("retorno", BindingFlags.GetProperty, null, retorno, null)) != 0)
                {
                    strRetorno = ObterListaMensagemValidaRps(retorno);
                }
                else
                {
                    strRetorno += "103|1000";
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Obter a lista de mensagens da prefeitura
        /// </summary>
        /// <param name="retorno"></param>
        /// <returns></returns>
        private string ObterListaMensagem(object retorno)
        {
            string strRetorno = "";
            Type tipo = retorno.GetType();
            StringBuilder sb = new StringBuilder();
            
            // Returns "" when mensagem is null. Otherwise retorno and mensagem become one pair,
            // e.g. 12 and "Serie invalida" give <Erro>12</Erro><DescErro>Serie
            // invalida</DescErro>. If retorno is not an int, the cast fails and a generic code 99
            // message is used.
            if(tipo.InvokeMember("mensagem", BindingFlags.GetProperty, null, retorno, null) != null)
            {
                try
                {

                    int codigo = (int)tipo.InvokeMember("retorno", BindingFlags.GetProperty, null, retorno, null);
                    string msg = (string)tipo.InvokeMember("mensagem", BindingFlags.GetProperty, null, retorno, null);

                    strRetorno += retornoIss.GeraErro(codigo + "|" + msg, sb);
                }
                catch
                {
                    strRetorno += retornoIss.GeraErro("99|Erro ao tentar obter a lista de mensagem.", sb);
                }
            }

            return strRetorno;
        }

        private string ObterListaMensagemValidaRps(object retorno)
        {
            string strRetorno = "";

            Type tipo = retorno.GetType();

            // A null ocorrencia gives "". Otherwise each entry is formatted with code 99 and its
            // ToString text, with the trailing " | " keeping a second field for GeraErro. The
            // first exception adds a generic message and stops the loop.
            object[] lista = (object[])tipo.InvokeMember("ocorrencia", BindingFlags.GetProperty, null, retorno, null);

            if (lista != null)
            {
                StringBuilder sb = new StringBuilder();

                foreach (object item in lista)
                {
                    Type obj1 = item.GetType();

                    try
                    {
                        strRetorno += retornoIss.GeraErro("99|" + item.ToString() + " | ", sb);
                    }
                    catch
                    {
                        strRetorno += retornoIss.GeraErro("99|Erro ao tentar obter a lista de mensagem.", sb);
                        break;
                    }
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// Success and a message saying the note is already cancelled both append "100|" plus the
        /// message; other non-zero codes replace strRetorno with the formatted message.
        /// </summary>
        public string TrataCancelamentoRps(object retorno, string strRetorno)
        {
            if (retorno == null)
            {
                throw new Exception("Cancelamento abortado");
            }
            else
            {
                Type tipo = retorno.GetType();

                object codigo = tipo.InvokeMember("retorno", BindingFlags.GetProperty, null, retorno, null);
                object msg = tipo.InvokeMember("mensagem", BindingFlags.GetProperty, null, retorno, null);

                if (Convert.ToInt32(codigo) != 0 && !msg.ToString().ToUpper().Contains("NOTA JÁ CANCELADA")) 
                {
                    strRetorno = ObterListaMensagem(retorno);
                }
                else
                {
                    strRetorno += "100|" + msg;
                }
            }

            return strRetorno;
        }

        /// <summary>
        /// A reply without mensagem counts as success and yields "100|", since a null concatenates
        /// as empty; any message is reported under code 99.
        /// </summary>
        public string TrataRetornoConsulta(object retorno)
        {
            string strRetorno = string.Empty;
            StringBuilder sb = new StringBuilder();

            if (retorno == null)
            {
                throw new Exception("Consulta abortado");
            }
            else
            {
                Type tipo = retorno.GetType();

                object nState = tipo.InvokeMember("numNota", BindingFlags.GetProperty, null, retorno, null);
                object msg = tipo.InvokeMember("mensagem", BindingFlags.GetProperty, null, retorno, null);

                if (msg == null)
                {
                    strRetorno += "100|" + msg;
                }
                else
                {
                    strRetorno += retornoIss.GeraErro("99|" + msg, sb);
                }
            }

            return strRetorno;
        }
    }
}
