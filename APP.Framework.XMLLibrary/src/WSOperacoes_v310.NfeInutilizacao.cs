/*
 * Picks the client proxy and the matching header object for the invalidation web service, based on
 * the company settings in ConfiguracaoEmpresa. Ambiente chooses between the homologation and
 * production proxy families. TipoEmissao can route all states to a single SCAN proxy. Otherwise
 * the two-letter Estado code chooses a proxy class, sometimes with an explicit endpoint address.
 * Both results go back through ref parameters for the caller to cast and use. The method throws
 * when no service object results.
 */
using System;
using System.Linq;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Writes its results into the two ref parameters instead of returning them, so callers
        /// pass variables and must cast afterward. A value is only overwritten when a branch
        /// matches. If Ambiente matches neither environment, or Estado matches no case, both
        /// variables keep what the caller passed in. The final null check then judges that leftover
        /// servico value. For example, a non-null servico passed in with Estado "XX" comes back
        /// unchanged and no exception is thrown.
        /// </summary>
        public void NfeInutilizacao(ref object servico, ref object cabecMsg)
        {
            // Ambiente is upper-cased before an exact comparison, so any casing of the accented
            // word matches. The accents must be present, since "HOMOLOGACAO" would not match. A
            // null Ambiente throws NullReferenceException here before anything is assigned.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // The SCAN check comes before the state switch, so a TipoEmissao containing
                // "(SCAN)" in any casing takes this branch whatever Estado holds. A null
                // TipoEmissao throws at this call.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // SCAN homologation is the only SCAN path that also creates a header object;
                    // the production SCAN branch leaves cabecMsg null.
                    servico = new HomologaWebServices.SCAN_310_H_NfeInutilizacao.NfeInutilizacao2();
                    cabecMsg = new HomologaWebServices.SCAN_310_H_NfeInutilizacao.nfeCabecMsg();
                }
                else
                {
                    // The switch compares Estado exactly and is case-sensitive. A lowercase code
                    // such as "sp" falls to default and leaves the ref values untouched.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // AC, AL, AP, DF, PB, RJ, RO, RR, SC, SE and TO all share the SVRS 310
                        // homologation classes. They use the address built into the proxy because
                        // no Url is set.
                        case "AC":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AM":
                            // Setting Url in the initializer replaces the proxy's built-in
                            // endpoint. The SVRS classes are reused here to call this state's own
                            // server, and the header type stays the SVRS one.
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeInutilizacao2" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "BA":
                            // BA uses a class named NfeInutilizacao with no numeric suffix, unlike
                            // the "2" classes of most other states.
                            servico = new HomologaWebServices.BA_310_H_NfeInutilizacao.NfeInutilizacao();
                            cabecMsg = new HomologaWebServices.BA_310_H_NfeInutilizacao.nfeCabecMsg();
                            // This writes to the shared configuration object, not to a local
                            // value, so it outlives this call. Code that reads MetodoInutilizacao
                            // later sees this value for BA in homologation. The production BA
                            // branch never assigns it, so whatever value was last stored is kept.
                            ConfiguracaoEmpresa.MetodoInutilizacao = "nfeInutilizacaoNF";
                            break;
                        case "CE":
                            // CE, GO, MS, MT and PE take classes from namespaces marked 200 even
                            // in this homologation branch. The header must come from the same
                            // namespace as the service, because each proxy family defines its own
                            // nfeCabecMsg type.
                            servico = new HomologaWebServices.CE_200_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.CE_200_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "ES":
                            // ES keeps the SVRS classes but points them at an explicit address
                            // instead of the built-in one.
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "GO":
                            servico = new HomologaWebServices.GO_200_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.GO_200_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MA":
                            // MA uses the SVAN 310 homologation classes with an explicit Url. PA,
                            // PI and RN below use SVRS classes with that same address string.
                            servico = new HomologaWebServices.SVAN_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVAN_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new HomologaWebServices.MS_200_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.MS_200_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new HomologaWebServices.MT_200_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.MT_200_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MG":
                            // Assigning null on purpose makes the check after the switch throw, so
                            // MG homologation always ends in the "not implemented" exception. This
                            // happens even if the caller passed in non-null objects.
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "PA":
                            // The service class and header come from the SVRS namespace while the
                            // Url names a different host. The address, not the class, decides
                            // where the request goes.
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PR":
                            // PR is served by a class ending in 3, in both this branch and the
                            // production one. A caller that checks the runtime type must expect
                            // NfeInutilizacao3 here.
                            servico = new HomologaWebServices.PR_310_H_NfeInutilizacao.NfeInutilizacao3();
                            cabecMsg = new HomologaWebServices.PR_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new HomologaWebServices.PE_200_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.PE_200_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://hom.sefazvirtual.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // RS sets its own address explicitly on the SVRS class.
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2 { Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx" };
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SP":
                            // SP has its own proxy family in both environments, and GO production
                            // reuses it with a different Url.
                            servico = new HomologaWebServices.SP_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SP_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
                            break;
                        // Unlisted codes assign nothing. Only the null check after the outer if
                        // decides whether this becomes an error.
                        default:
                            break;
                    }
                }
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                // Same SCAN test as in homologation. Here it selects a proxy from a namespace
                // marked 200 rather than 310.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = new WebServices.SCAN_200_P_NfeInutilizacao.NfeInutilizacao2();
                    // cabecMsg is set to null while servico is not, so the check below passes. A
                    // caller on this path gets a null header and must handle it before using it.
                    cabecMsg = null;
                }
                else
                {
                    // Production routing, with the same case-sensitive exact match as the
                    // homologation switch.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        case "AC":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "AM":
                            // AM production is deliberately left without a service, so it always
                            // reaches the exception below. In the other environment AM does get an
                            // SVRS proxy with an explicit address.
                            servico = null;
                            cabecMsg = null;
                            break;
                        case "BA":
                            // Unlike homologation, this BA case leaves
                            // ConfiguracaoEmpresa.MetodoInutilizacao untouched.
                            servico = new WebServices.BA_310_P_NfeInutilizacao.NfeInutilizacao();
                            cabecMsg = new WebServices.BA_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new WebServices.CE_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.CE_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "GO":
                            // GO borrows the SP 310 classes, and the explicit Url sends the
                            // request to GO's own server. The header is the SP header type to
                            // match.
                            servico = new WebServices.SP_310_P_NfeInutilizacao.NfeInutilizacao2 { Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeInutilizacao2?wsdl" };
                            cabecMsg = new WebServices.SP_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MA":
                            // MA, PA, PI and RN in production share the SVAN 200 classes and use
                            // their built-in address, with no override.
                            servico = new WebServices.SVAN_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new WebServices.MS_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.MS_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new WebServices.MT_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.MT_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "MG":
                            // MG production reuses the RS 200 classes with its own address. This
                            // is the only MG path that produces a usable service.
                            servico = new WebServices.RS_200_P_NfeInutilizacao.NfeInutilizacao2 { Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeInutilizacao2" };
                            cabecMsg = new WebServices.RS_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new WebServices.SVAN_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new WebServices.PR_310_P_NfeInutilizacao.NfeInutilizacao3();
                            cabecMsg = new WebServices.PR_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new WebServices.PE_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.PE_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new WebServices.SVAN_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new WebServices.SVAN_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVAN_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RS":
                            // RS production uses the RS 200 classes with their built-in address,
                            // the same family that MG borrows above.
                            servico = new WebServices.RS_200_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.RS_200_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new WebServices.SP_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SP_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new WebServices.SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
                            break;
                        // As in homologation, an unknown state code changes nothing here.
                        default:
                            break;
                    }
                }
            }
            // This runs for every environment, including an unrecognised Ambiente that skipped
            // both branches. It only tests servico, so a null cabecMsg alone, as on the production
            // SCAN path, never triggers it.
            if (servico == null)
            {
                // The message includes the raw Estado value. An empty or mistyped code is visible
                // there exactly as it was configured, which helps when reading logs.
                throw new Exception("Método NfeInutilizacao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
    }
}
