/*
 * Selects the SOAP client object and matching header object for an NFC inutilização request from
 * the company settings in ConfiguracaoEmpresa. The environment string splits the work into a
 * homologação branch and a production branch. Each branch first rejects SCAN and DPEC emission
 * types and then switches on the two-letter state code. Both results leave through ref parameters,
 * and a null pair means no service is set up for that combination. Several states share one proxy
 * class, and some cases reuse a class from another namespace with only its Url pointed at a
 * different endpoint.
 */
using System;


using System.Linq;


using APP.Framework.XMLLibrary;

using APP.Database.XMLDatabase;

using APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao;

using APP.Framework.WebServices.MT_310_P_NFC_NfeInutilizacao;

using APP.Framework.HomologaWebServices.SVRS_310_H_NfeInutilizacao;

using APP.Framework.HomologaWebServices.MT_310_H_NFC_NfeInutilizacao;

using APP.Framework.NfceWebServices.BA_310_NFceInutilizacao;

using APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao;





namespace APP.Framework.XMLLibrary

{
    public partial class WSOperacoes_v310 : WSOperacoes

    {
        /// <summary>
        /// Both parameters work in and out: every matched path overwrites them, but a state code
        /// absent from both switches leaves whatever the caller passed in. The results are typed as
        /// object, so using them beyond object members needs the concrete proxy and header types
        /// chosen below, which differ per state and must be used as a pair.
        /// </summary>
        public void NFC_NfeInutilizacao(ref  object servico, ref object cabecMsg)
        {
            // Only an exact match after uppercasing selects homologação. For example,
            // "Homologação" becomes "HOMOLOGAÇÃO" and matches, while an unaccented "Homologacao"
            // becomes "HOMOLOGACAO" and falls through to production. ToUpper uses the current
            // culture, and a null Ambiente throws before either branch runs.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                #region Homologação NFC

                // Contains makes this a substring test on the uppercased value, so any TipoEmissao
                // text holding "(scan)" in any letter case, such as "Normal (scan)", ends here.
                // Returning early skips the state switch, so the null pair is final whatever the
                // state.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }

                // Same early exit for DPEC. The SCAN check runs first, but both give the same null
                // result, so their order does not change the outcome.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }

                // The match is exact and case-sensitive, and there is no default case. A lowercase
                // "rs", or any code not listed, keeps the caller's incoming servico and cabecMsg
                // instead of setting them to null.
                switch (ConfiguracaoEmpresa.Estado)
                {
                    // AC, MA, RN and SE all get the shared SVRS homologação proxy with the Url its
                    // class provides, paired with the header type from the same namespace.
                    case "AC":
                        servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                        break;

                    // Listed states with no homologação service clear both outputs explicitly,
                    // unlike an unlisted code, which leaves them untouched.
                    case "AL":
                        servico = null;
                        cabecMsg = null;
                        break;

                    case "AP":
                        servico = null;
                        cabecMsg = null;
                        break;

                    // AM uses its own homologação proxy with the class's own Url, while production
                    // reuses this same class with a replaced Url.
                    case "AM":
                        servico = new HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.nfeCabecMsg();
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
                        servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "MS":
                        servico = null;
                        cabecMsg = null;
                        break;

                    case "MT":
                        servico = new HomologaWebServices.MT_310_H_NFC_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.MT_310_H_NFC_NfeInutilizacao.nfeCabecMsg();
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
                        servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "RS":
                        // RS has no proxy class of its own here; it borrows the AM homologação
                        // class, and the next line redirects it. The instance is built in a typed
                        // local because Url cannot be set through the object-typed servico.
                        APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2 H_NFC_NfeInutilizacao310Amazonas = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2();
                        H_NFC_NfeInutilizacao310Amazonas.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
                        servico = H_NFC_NfeInutilizacao310Amazonas;
                        // The header comes from the AM namespace to match the borrowed proxy
                        // class, not from an RS or SVRS namespace.
                        cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.nfeCabecMsg();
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
                        servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "TO":
                        servico = null;
                        cabecMsg = null;
                        break;
                }

                #endregion
            }
            else
            {
                #region Produção NFC

                // Production repeats the homologação rule: any TipoEmissao containing "(SCAN)"
                // after uppercasing returns a null pair before the state is looked at.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }

                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }

                // This switch uses the same exact, case-sensitive match with no default as in
                // homologação. The states that get a service differ, and here AM, BA and RS
                // receive endpoints set in code.
                switch (ConfiguracaoEmpresa.Estado)
                {
                    // AC, MA, RN and SE share the SVRS production proxy, using the Url defined by
                    // that class.
                    case "AC":
                        servico = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                        break;

                    // As in homologação, listed states without a production service get an
                    // explicit null pair.
                    case "AL":
                        servico = null;
                        cabecMsg = null;
                        break;

                    case "AP":
                        servico = null;
                        cabecMsg = null;
                        break;

                    case "AM":

                        // Production AM reuses the homologação AM proxy class, and only the Url
                        // assigned next separates it from the homologação case. Any change to that
                        // class therefore affects both environments and both RS cases.
                        HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2 NFC_NfeInutilizacao = new HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2();
                        NFC_NfeInutilizacao.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeInutilizacao2?wsdl";
                        servico = NFC_NfeInutilizacao;
                        cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "BA":
                        // BA is the one case built from the NfceWebServices namespace, and it uses
                        // the NfeInutilizacao class rather than NfeInutilizacao2. Code that casts
                        // servico must allow for this different type.
                        APP.Framework.NfceWebServices.BA_310_NFceInutilizacao.NfeInutilizacao NFC_NfeInutilizacaoBahia = new APP.Framework.NfceWebServices.BA_310_NFceInutilizacao.NfeInutilizacao();
                        NFC_NfeInutilizacaoBahia.Url = "https://nfe.sefaz.ba.gov.br/webservices/NfeInutilizacao/NfeInutilizacao.asmx?wsdl";
                        servico = NFC_NfeInutilizacaoBahia;
                        cabecMsg = new APP.Framework.NfceWebServices.BA_310_NFceInutilizacao.nfeCabecMsg();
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
                        servico = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "MS":
                        servico = null;
                        cabecMsg = null;
                        break;

                    // MT uses its own production proxy and header from the MT production namespace
                    // with the class's default Url, mirroring the shape of the homologação MT
                    // case.
                    case "MT":
                        servico = new APP.Framework.WebServices.MT_310_P_NFC_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new APP.Framework.WebServices.MT_310_P_NFC_NfeInutilizacao.nfeCabecMsg();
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
                        servico = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                        break;

                    case "RS":
                        // RS production borrows the same AM homologação class as RS homologação
                        // and differs only in the Url set next. The typed local is needed for the
                        // same reason, since servico is object.
                        APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2 servicoRS = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.NfeInutilizacao2();
                        servicoRS.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx";
                        servico = servicoRS;
                        cabecMsg = new APP.Framework.HomologaWebServices.AM_310_H_NFC_NfeInutilizacao.nfeCabecMsg();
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
                        servico = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                        cabecMsg = new APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                        break;

                    // This is the last listed state. The method returns right after the switch, so
                    // the pair assigned by the matched case, null or not, is the result.
                    case "TO":
                        servico = null;
                        cabecMsg = null;
                        break;
                }

                #endregion
            }
        }
    }
}
