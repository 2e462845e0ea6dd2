/*
 * Chooses the web service client object and the matching message-header object for an NFC-e status
 * query or event submission, and hands both back to the caller through ref object parameters. Both
 * methods make the same three-step decision. ConfiguracaoEmpresa.Ambiente picks the homologation
 * set of classes, or the production set for any other value. A TipoEmissao containing "(SCAN)" or
 * "(DPEC)" then sets both outputs to null and returns. Otherwise ConfiguracaoEmpresa.Estado is
 * matched against two-letter codes, where a null pair marks a combination with no client and an
 * unmatched code leaves the caller's values untouched.
 */
using System.Linq;
using System.Xml.Serialization;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        /// <summary>
        /// Fills servico with a status-service client and cabecMsg with the header type from the
        /// same namespace, or sets both to null. The results arrive typed as object, so the caller
        /// has to test for null and cast to the concrete client before calling it. Example:
        /// Ambiente "Homologação", TipoEmissao "Normal" and Estado "MT" give the MT homologation
        /// NfeStatusServico2 and its nfeCabecMsg.
        /// </summary>
        public void NFC_NfeStatusServico(ref object servico, ref object cabecMsg)
        {
            // ToUpper makes the test ignore case, so "Homologação" and "HOMOLOGAÇÃO" both select
            // homologation, but the accents must be present. Any other text, including one written
            // without accents, falls through to the production branch. A null Ambiente throws
            // NullReferenceException at ToUpper.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // The emission-type check runs before the state switch, so "(SCAN)" anywhere in
                // TipoEmissao clears both outputs whatever Estado holds. Contains is a substring
                // test on the uppercased text, so "Contingência (scan)" matches too, and the early
                // return skips the switch.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // The "(DPEC)" marker is handled like "(SCAN)": both outputs become null and
                    // the method returns before Estado is read. If a text held both markers, the
                    // "(SCAN)" branch above would take it, with the same result.
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    // Matching is exact and case-sensitive on uppercase codes, and there is no
                    // default case. An Estado such as "ac", null, or "MS" (absent from this
                    // homologation switch) matches nothing, so servico and cabecMsg keep whatever
                    // the caller passed in instead of becoming null.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE all share the SVRS homologation client and header, so
                        // a change to that namespace affects four states at once.
                        case "AC":
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;

                        // An explicit null pair tells the caller this state has no homologation
                        // status client here. An unmatched code behaves differently and leaves the
                        // ref values as they were.
                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // AM uses its own NFC-e homologation client with the address built into
                        // that class. The RS case below creates the same class but replaces its
                        // Url.
                        case "AM":
                            servico = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.nfeCabecMsg();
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
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;

                        // RS reuses the AM homologation client and header classes, and only the
                        // endpoint differs. The header also comes from the AM namespace, so its
                        // type matches the client's.
                        case "RS":
                            HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2 servicoRS = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2();
                            // Assigning Url on this instance overrides the address built into the
                            // AM class for this object only. Other instances of the class keep
                            // their own address.
                            servicoRS.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                            servico = servicoRS;
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.nfeCabecMsg();
                            break;

                        // MT has its own NFC-e homologation namespace, separate from the SVRS
                        // classes used by AC, MA, RN and SE.
                        case "MT":
                            servico = new HomologaWebServices.MT_310_H_NFC_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.MT_310_H_NFC_NfeStatusServico.nfeCabecMsg();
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
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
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
                            servico = new HomologaWebServices.SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new HomologaWebServices.SVRS_310_H_NfeStatusServico.nfeCabecMsg();
                            break;

                        // TO is the last case. Codes not listed here, such as MS, reach the end of
                        // the switch with neither parameter assigned.
                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;

                    }
                }
            }
            else
            {
                // The production branch makes the same SCAN check first, so a contingency emission
                // type yields null exactly as in homologation. Example: Ambiente "Produção" with
                // TipoEmissao "Contingência (SCAN)" gives null, null and returns immediately.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    // Unlike the homologation switch, this one lists MS (as null) and adds a BA
                    // client, so the states that get a real client differ between the two
                    // environments.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE take the SVRS production client from the WebServices
                        // namespace, in place of the HomologaWebServices classes used above.
                        case "AC":
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;

                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // In production, AM builds the class from the HomologaWebServices
                        // namespace and overrides its Url with the AM production address. The
                        // class name alone therefore does not show which environment an instance
                        // targets; the Url value does.
                        case "AM":
                            HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2 servicoAM = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2();
                            servicoAM.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/NfeStatusServico2?wsdl";
                            servico = servicoAM;
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.nfeCabecMsg();
                            break;

                        // BA gets a client only in production, through the NfceWebServices
                        // namespace, and its client type is NfeStatusServico rather than
                        // NfeStatusServico2. A caller that casts the result must allow for this
                        // different type.
                        case "BA":
                            servico = new NfceWebServices.BA_310_NfceStatusServico.NfeStatusServico();
                            cabecMsg = new NfceWebServices.BA_310_NfceStatusServico.nfeCabecMsg();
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
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;

                        // MS appears only in the production switch, where it is explicitly null.
                        // In homologation it goes unmatched and leaves the parameters unchanged.
                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // MT uses its production NFC-e client paired with the header type from the
                        // same namespace.
                        case "MT":
                            servico = new WebServices.MT_310_P_NFC_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.MT_310_P_NFC_NfeStatusServico.nfeCabecMsg();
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
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;

                        // RS again reuses the AM homologation client and header classes, with Url
                        // set to the RS production address. The homologation RS case differs only
                        // in the address string.
                        case "RS":
                            HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2 servicoRS = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.NfeStatusServico2();
                            servicoRS.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                            servico = servicoRS;
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_NfeStatusServico.nfeCabecMsg();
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
                            servico = new WebServices.SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                            cabecMsg = new WebServices.SVRS_310_P_NfeStatusServico.nfeCabecMsg();
                            break;

                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the client and header for event submission, using the same Ambiente, TipoEmissao
        /// and Estado decision as NFC_NfeStatusServico but with different per-state results. RS has
        /// no event client in either environment. The homologation SVRS classes carry 200 in their
        /// namespace name where the production ones carry 310. As before, an unmatched Estado
        /// leaves both ref parameters as passed.
        /// </summary>
        public void NFC_RecepcaoEvento(ref object servico, ref object cabecMsg)
        {
            // Uses the same case-insensitive, accent-sensitive test as the status method, and a
            // null Ambiente throws here as well.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // An emission type containing "(SCAN)" returns null for both outputs before Estado
                // is examined.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    // A "(DPEC)" marker gives the same null pair and early return.
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    // Unlike the homologation status switch, this one includes MS (as null), so
                    // every listed code either yields a client or an explicit null. Only codes
                    // absent from the list leave the parameters untouched.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE share the SVRS homologation event client from the
                        // namespace named with 200, not 310, and its header.
                        case "AC":
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // AM uses its NFC-e homologation event client with the address built into
                        // the class.
                        case "AM":
                            servico = new HomologaWebServices.AM_310_H_NFC_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_RecepcaoEvento.nfeCabecMsg();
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
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // MT has its own homologation NFC-e event client and matching header.
                        case "MT":
                            servico = new HomologaWebServices.MT_310_H_NFC_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.MT_310_H_NFC_RecepcaoEvento.nfeCabecMsg();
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
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        // RS gets null here, although the status method gives RS a client through
                        // the AM classes. A caller that can query RS status still receives no
                        // event client.
                        case "RS":
                            servico = null;
                            cabecMsg = null;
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
                            servico = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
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
                // In the production branch the SCAN and DPEC checks again take priority over the
                // state.
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                    return;
                }
                else
                {
                    // This switch also lists all 27 codes. Only AC, AM, BA, MA, MT, RN and SE get
                    // a client; every other listed code yields an explicit null pair.
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        // AC, MA, RN and SE use the SVRS production event client, whose namespace
                        // name carries 310 rather than the 200 of its homologation counterpart.
                        case "AC":
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "AL":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "AP":
                            servico = null;
                            cabecMsg = null;
                            break;

                        // As with status, production AM creates the homologation event class and
                        // overrides Url with the AM production event address. The header stays in
                        // the same namespace, so the pair matches.
                        case "AM":
                            HomologaWebServices.AM_310_H_NFC_RecepcaoEvento.RecepcaoEvento servicoAM = new HomologaWebServices.AM_310_H_NFC_RecepcaoEvento.RecepcaoEvento();
                            servicoAM.Url = "https://nfce.sefaz.am.gov.br/nfce-services/services/RecepcaoEvento?wsdl";
                            servico = servicoAM;
                            cabecMsg = new HomologaWebServices.AM_310_H_NFC_RecepcaoEvento.nfeCabecMsg();
                            break;

                        // BA's production event client comes from an NfceWebServices namespace
                        // named with 100, unlike the 310 namespace its status client uses.
                        case "BA":
                            servico = new NfceWebServices.BA_100_NfceRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new NfceWebServices.BA_100_NfceRecepcaoEvento.nfeCabecMsg();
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
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "MS":
                            servico = null;
                            cabecMsg = null;
                            break;

                        case "MT":
                            servico = new WebServices.MT_310_P_NFC_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.MT_310_P_NFC_RecepcaoEvento.nfeCabecMsg();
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
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        // RS is null in production too, so event submission has no RS client in
                        // either environment.
                        case "RS":
                            servico = null;
                            cabecMsg = null;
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
                            servico = new WebServices.SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new WebServices.SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "TO":
                            servico = null;
                            cabecMsg = null;
                            break;
                    }
                }
            }
        }
    }
}
