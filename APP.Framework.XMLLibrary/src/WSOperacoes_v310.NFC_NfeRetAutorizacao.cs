/*
 * Picks the web service proxy and its matching message-header object for one call, based on the
 * company configuration in APP.Database.XMLDatabase.ConfiguracaoEmpresa, and hands both back
 * through two ref parameters typed as object. The choice runs in three steps: Ambiente selects the
 * homologation or the other set of proxies, TipoEmissao blanks both outputs for "(SCAN)" or
 * "(DPEC)", and Estado then picks the concrete pair. Where a state has no proxy, both outputs are
 * set to null, so callers must null-check before use. The method keeps no state; everything is
 * read fresh from the configuration on each call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Fills servico with a proxy instance and cabecMsg with the header class from the same
        /// generated namespace. Both are ref so the caller's variables are overwritten. When Estado
        /// matches no case label, neither is assigned and both keep whatever the caller passed in,
        /// so callers that reuse variables should reset them first. Null Ambiente or TipoEmissao
        /// throws NullReferenceException at the ToUpper calls.
        /// </summary>
        public void NFC_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
        {

            // ToUpper is culture-sensitive, so "homologação" in any letter case becomes
            // "HOMOLOGAÇÃO" and matches. Any other value, including empty or a misspelling, falls
            // through to the else branch and gets the non-homologation proxies.
            if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // Substring test on the upper-cased value, so any emission type whose text
                // includes "(SCAN)" in any case lands here. Both outputs become null for every
                // state.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {

                        case "AC":
                            // AC, MA, RN and SE all get the same SVRS_310_H proxy and header pair,
                            // so changing that namespace affects all four states at once.
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "AL":
                            // A null pair here means the caller has no service for this state.
                            // Every such case sets both outputs so the pair stays consistent.
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AM":
                            // AM uses its own NFC-specific homologation proxy with the URL
                            // generated into that class.
                            servico = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "CE":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "DF":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "ES":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "GO":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MA":
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MT":
                            // MT pairs its own NFC homologation proxy with the nfeCabecMsg from
                            // the same namespace. Mixing header and proxy from different
                            // namespaces would give the caller mismatched types.
                            servico = new APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PA":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PB":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PR":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PE":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PI":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RJ":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RN":
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // RS has no proxy namespace of its own here. It reuses the AM
                            // homologation proxy class and only replaces Url, so requests go to
                            // the RS endpoint. The header comes from the same AM namespace to
                            // match the proxy type.
                            APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao wsNFeRetAutorizacao = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            // Assigning Url after construction overrides the address baked into
                            // the proxy. Without this line the RS configuration would call the AM
                            // service.
                            wsNFeRetAutorizacao.Url = ("https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx");
                            servico = wsNFeRetAutorizacao;
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RR":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SC":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SP":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SE":
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;

                    }
            }
            else
            {
                // Mirrors the homologation branch: "(SCAN)" anywhere in the upper-cased emission
                // type blanks both outputs.
                if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (APP.Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else switch (APP.Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {

                        case "AC":
                            // AC, MA, RN and SE share the SVRS_310_P proxy pair in this branch.
                            // Changes to that namespace apply to all four.
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AM":
                            // AM here builds an instance of the homologation proxy class and
                            // points it at its own URL by setting Url. The header is taken from
                            // the same homologation namespace so the pair matches.
                            APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao wsNFeRetAutorizacao = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            wsNFeRetAutorizacao.Url = ("https://nfce.sefaz.am.gov.br/nfce-services/services/NfeRetAutorizacao?wsdl");
                            servico = wsNFeRetAutorizacao;
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "BA":
                            // BA uses a proxy from the NfceWebServices namespace rather than
                            // WebServices. It is the only state that gets a proxy in this branch
                            // but a null pair in the homologation branch.
                            servico = new APP.Framework.NfceWebServices.BA_310_NfceRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.NfceWebServices.BA_310_NfceRetAutorizacao.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "DF":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "ES":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "GO":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MA":
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MT":
                            // MT gets its own NFC proxy pair. The same proxy type is reused for RS
                            // below with a different Url.
                            servico = new APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PA":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PB":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PR":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PE":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PI":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RJ":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RN":
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // The _rs suffix is needed because a local declared in one case
                            // section is scoped to the whole switch block in C#. Reusing the name
                            // wsNFeRetAutorizacao, already declared under AM above, would not
                            // compile.
                            APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao.NfeRetAutorizacao wsNFeRetAutorizacao_rs = new APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao.NfeRetAutorizacao();
                            // Overrides the MT proxy's built-in address so this instance calls the
                            // RS service instead. Removing it would send RS requests to MT.
                            wsNFeRetAutorizacao_rs.Url = ("https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx");
                            servico = wsNFeRetAutorizacao_rs;
                            // Header taken from the MT namespace to match the proxy type chosen
                            // for RS, not from a separate RS namespace.
                            cabecMsg = new APP.Framework.WebServices.MT_310_P_NFC_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "RR":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SC":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SP":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "SE":
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
                            break;
                        case "TO":
                            // TO gets a null pair in both branches, like most states. Only AC, AM,
                            // MA, MT, RN, RS and SE, plus BA in the non-homologation branch,
                            // receive a proxy.
                            servico = null;
                            cabecMsg = null;
                            break;

                    }
            }
        }
    }
}
