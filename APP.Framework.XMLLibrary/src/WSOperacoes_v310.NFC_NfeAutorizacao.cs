/*
 * Picks the SOAP client proxy and its matching message-header object for NFC-e authorization
 * calls, and returns both through ref parameters for the caller to cast and use. The shared
 * company configuration drives the whole choice. The Ambiente text picks the homologation or
 * production branch, the TipoEmissao text can rule out a client altogether, and the Estado code
 * picks the proxy within a branch. A null pair means no NFC-e authorization endpoint is set up for
 * that combination. Every call builds new instances, so nothing is cached and each result reflects
 * the configuration at the moment of the call.
 */
using System;
using System.Linq;
using APP.Framework.ModeloDistribuicao;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        #region NFC-e (2.0)

        /// <summary>
        /// Both arguments are ref, so their prior values survive when no branch assigns them. An
        /// Estado code that matches none of the case labels, such as a lowercase "rs" or an empty
        /// string, leaves servico and cabecMsg exactly as the caller passed them instead of nulling
        /// them. A caller that reads null as "unsupported" needs both set to null beforehand for
        /// that to hold.
        /// </summary>
        public void NFC_NfeAutorizacao(ref Object servico, ref Object cabecMsg)
        {
            // ToUpper makes the check case-insensitive, so "Homologação" and "HOMOLOGAÇÃO" both
            // select the test endpoints. Any other text, including an empty string, falls through
            // to the production branch below. A null Ambiente throws NullReferenceException here,
            // before anything is assigned.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // SCAN is tested before DPEC, so a TipoEmissao that contains both markers takes
                // this branch. Both branches return a null pair, so contingency modes get no NFC-e
                // client in homologation. A null TipoEmissao throws here.
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // This matches the exact two-letter code and is case-sensitive, unlike the
                    // Ambiente check above. All 27 labels are listed, but only AC, AM, MA, MT, RN,
                    // RS and SE receive a client.
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE all share the SVRS homologation proxy, and each call
                        // gets its own new instance. The header comes from the same generated
                        // namespace as the proxy, so the pair always belongs together.
                        case "AC":
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // AL, AP and the other unsupported codes null both outputs explicitly,
                        // which overwrites whatever the caller passed in.
                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;
                        // AM and MT each have their own homologation proxy, and its endpoint is
                        // left as the type provides it.
                        case "AM":
                            servico = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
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
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "MT":
                            servico = new APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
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
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // RS has no proxy of its own here. It reuses the AM proxy and header
                            // types, and only the endpoint differs.
                            APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao servicoRS = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            // Setting Url after construction points this instance at the RS
                            // homologation host. Without it, the call would go to whatever address
                            // the AM proxy type uses by default.
                            servicoRS.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                            // The typed local is needed to reach Url, because the ref parameter is
                            // declared as Object.
                            servico = servicoRS;
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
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
                            servico = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }
            else
            {
                // This applies the same contingency rule as the homologation branch. SCAN wins
                // over DPEC when both appear, and either one yields a null pair.
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // Production adds BA to the supported set, which gives AC, AM, BA, MA, MT, RN,
                    // RS and SE. The other nineteen codes return a null pair.
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE share the SVRS production proxy, which mirrors the
                        // homologation grouping.
                        case "AC":
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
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
                            // Production AM reuses the homologation AM proxy type instead of a
                            // production one. The Url assignment below is what sends this call to
                            // the AM production service, so removing it would send production
                            // traffic to the type's default address.
                            APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao servicoAM = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            servicoAM.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeAutorizacao?wsdl";
                            servico = servicoAM;
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "BA":
                            // BA is the only state whose proxy comes from the NfceWebServices
                            // namespace. The shorter Framework prefix resolves to APP.Framework
                            // because the lookup reaches the enclosing APP namespace.
                            servico = new Framework.NfceWebServices.BA_310_NfceAutorizacao.NfeAutorizacao();
                            cabecMsg = new Framework.NfceWebServices.BA_310_NfceAutorizacao.nfeCabecMsg();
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
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;
                        // MT has a dedicated production proxy, paired with the header type from
                        // its own namespace.
                        case "MT":
                            servico = new APP.Framework.WebServices.MT_310_P_NFC_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.MT_310_P_NFC_NfeAutorizacao.nfeCabecMsg();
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
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // As in homologation, RS borrows the AM homologation proxy and header
                            // types. The Url set next turns it into a production RS client.
                            APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao servicoRS = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.NfeAutorizacao();
                            // This address is the only thing that separates this case from the
                            // homologation RS case, so the environment for RS depends on it alone
                            // and not on the proxy type.
                            servicoRS.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                            servico = servicoRS; 
                            cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeAutorizacao.nfeCabecMsg();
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
                        // SE joins AC, MA and RN on the shared SVRS production proxy.
                        case "SE":
                            servico = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                            cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
                            break;
                        // TO ends the list. An Estado outside these labels leaves the switch with
                        // no assignment, as described on the method.
                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
