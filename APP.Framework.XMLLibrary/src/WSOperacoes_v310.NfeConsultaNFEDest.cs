/*
 * Chooses the service object and message header that a destined-NF-e query will use, from three
 * settings on ConfiguracaoEmpresa: Ambiente, TipoEmissao and Estado. NfeConsultaNFEDest returns
 * nothing and writes its result into its two ref parameters, so the caller reads servico and
 * cabecMsg after the call. Ambiente selects types from either the HomologaWebServices or the
 * WebServices namespace. A TipoEmissao containing "(SCAN)" or "(DPEC)" nulls both outputs.
 * Otherwise a switch on Estado creates the pair, with every case in a branch building the same two
 * types.
 */
using APP.Database.XMLDatabase;
using System;
using System.Linq;
using System.Windows.Forms;
using AN_200_H_NFeConsultaDest = APP.Framework.HomologaWebServices.AN_200_H_NFeConsultaDest;
using AN_200_P_NFeConsultaDest = APP.Framework.WebServices.AN_200_P_NFeConsultaDest;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Informa objetos que representam os elementos do serviço de Consulta Destinado abaixo:
        /// NFeConsultaDest - Consultar NF-e Destinadas.
        /// nfeCabecMsg     - Cabeçalho da mensagem.
        /// </summary>
        /// <param name="servico">Objeto que representa o serviço de Consulta Destinado</param>
        /// <param name="cabecMsg">Objeto que representa o cabeçalho da mensagem</param>
        public void NfeConsultaNFEDest(ref Object servico, ref Object cabecMsg)
        {
            // Ambiente is upper-cased before an exact comparison, so "homologação" and
            // "Homologação" both select the homologation types, with the case mapping following
            // the current culture. Any other value, including an empty string, goes to the
            // production branch. A null Ambiente throws here, and a null TipoEmissao throws at the
            // tests in either branch, before any output is assigned.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // ** Ambiente de Homologação ** //

                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // Both ref outputs are set to null together, so a caller can test either one
                    // to learn that this emission type gets no destined-NF-e service object in
                    // homologation.
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // This test runs only when "(SCAN)" is absent. Both branches produce the same
                    // null pair, so the order of the two Contains checks does not change the
                    // result, even if TipoEmissao held both markers.
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // Estado is compared case-sensitively and without trimming, so "sp", "SP " or
                    // an empty string match no case. With no default branch, an unmatched Estado
                    // leaves servico and cabecMsg holding whatever the caller passed in, which may
                    // be null or an object from an earlier call.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // All 27 cases in this switch assign the same two homologation types.
                        // Adding a state means adding a case with this pair. Sending one state to
                        // a different service means editing only that state's case.
                        case "AC":
                            // Each call that reaches a case creates a new service instance.
                            // Nothing here caches it or reuses the object passed in through the
                            // ref parameter, which is simply overwritten.
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            // The header is taken from the same alias as the service, which keeps
                            // the two objects from one generated namespace. The caller receives
                            // them as Object and must cast them to these types before use.
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "GO":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MA":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new AN_200_H_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_H_NFeConsultaDest.nfeCabecMsg();
                            // TO is the last case listed. Because there is no default branch, any
                            // code not listed above, such as a lowercase code, ends the method
                            // with the ref values untouched.
                            break;
                    } /* switch */
                }
            }
            else
            {
                // ** Ambiente de Produção ** //

                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    // In production, as in homologation, the emission-type tests run before Estado
                    // is examined. A SCAN or DPEC setting therefore nulls both outputs whatever
                    // state is configured.
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // As at the homologation DPEC test, this branch is reached only without
                    // "(SCAN)" and gives the same null pair, so the two checks could be swapped
                    // without changing behaviour.
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    // This switch mirrors the homologation one case for case, with the same 27
                    // codes, the same case sensitivity and no default. The two differ only in
                    // using the AN_200_P_NFeConsultaDest alias, so an unmatched Estado again
                    // leaves the caller's values in place.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // Every production case builds the same service and header pair. A state
                        // added to one environment's switch should normally be added to the other
                        // as well, or that state will get objects in only one Ambiente.
                        case "AC":
                            // The production alias points at the APP.Framework.WebServices
                            // namespace. Choosing between this alias and the homologation one is
                            // the only thing that separates the objects the two environments
                            // return.
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            // The header is paired with the service from the same alias, so a
                            // caller that casts cabecMsg to the homologation header type will fail
                            // when it receives this production object.
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "GO":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MA":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            break;
                        case "TO":
                            // For a configured "TO" in production, the trace is: Ambiente does not
                            // equal "HOMOLOGAÇÃO", TipoEmissao has neither marker, and this case
                            // assigns new production service and header objects.
                            servico = new AN_200_P_NFeConsultaDest.NFeConsultaDest();
                            cabecMsg = new AN_200_P_NFeConsultaDest.nfeCabecMsg();
                            // After any case the method ends, and both ref parameters hold objects
                            // of matching types. The only ways to end without new objects are the
                            // two null branches and an unmatched Estado.
                            break;
                    } /* switch */
                }
            }
        }
    }           
}
