/*
 * Chooses which web service client and message-header objects the NFe download operation will use,
 * based on the company configuration's environment, emission type and state. The result comes back
 * through the two ref parameters, so the caller reads them after the call and treats null as no
 * service for the current emission type.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.Win32;


namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        #region NFe

        /// <summary>
        /// Ambiente, TipoEmissao and Estado are read from the shared configuration on each check,
        /// so they must be non-null before calling. If Estado matches no case, servico and cabecMsg
        /// keep whatever values the caller passed in.
        /// </summary>
        public void NfeDownloadNF(ref Object servico, ref object cabecMsg)
        {
            // The comparison is exact after upper-casing, so any other environment text, including
            // an unaccented spelling of the homologation value, falls into the production branch.
            if (Database.XMLDatabase.ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // Emission types containing (SCAN) or (DPEC) anywhere in the text clear both
                // outputs and return early, so no client is created for them.
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    // In homologation every listed state, CE included, gets the same homologation
                    // client pair.
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        case "SP":
                        case "AC":
                        case "AL":
                        case "AP":
                        case "AM":
                        case "BA":
                        case "CE":
                        case "DF":
                        case "ES":
                        case "GO":
                        case "MA":
                        case "MT":
                        case "MS":
                        case "MG":
                        case "PA":
                        case "PB":
                        case "PR":
                        case "PE":
                        case "PI":
                        case "RJ":
                        case "RN":
                        case "RS":
                        case "RO":
                        case "RR":
                        case "SC":
                        case "SE":
                        case "TO":
                            // The client and its header come from the same namespace and are
                            // assigned together, so the pair always matches.
                            servico = new HomologaWebServices.AN_200_H_NfeDownloadNF.NfeDownloadNF();
                            cabecMsg = new HomologaWebServices.AN_200_H_NfeDownloadNF.nfeCabecMsg();
                            break;
                    }
                }
            }
            else
            {
                // The production branch repeats the same (SCAN) and (DPEC) early return before
                // choosing by state.
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                if (Database.XMLDatabase.ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    switch (Database.XMLDatabase.ConfiguracaoEmpresa.Estado)
                    {
                        // In production CE is the only state routed to its own client pair; the
                        // other listed states share the AN pair below.
                        case "CE":
                            servico = new WebServices.CE_310_P_NfeDownloadNF.NfeDownloadNF();
                            cabecMsg = new WebServices.CE_310_P_NfeDownloadNF.nfeCabecMsg();
                            break;
                        case "SP":
                        case "AC":
                        case "AL":
                        case "AP":
                        case "AM":
                        case "BA":
                        case "DF":
                        case "ES":
                        case "GO":
                        case "MA":
                        case "MT":
                        case "MS":
                        case "MG":
                        case "PA":
                        case "PB":
                        case "PR":
                        case "PE":
                        case "PI":
                        case "RJ":
                        case "RN":
                        case "RS":
                        case "RO":
                        case "RR":
                        case "SC":
                        case "SE":
                        case "TO":
                            servico = new WebServices.AN_200_P_NfeDownloadNF.NfeDownloadNF();
                            cabecMsg = new WebServices.AN_200_P_NfeDownloadNF.nfeCabecMsg();
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
