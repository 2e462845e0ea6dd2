/*
 * Picks the web service client used for batch reception (RecepcaoLote) and returns it through the
 * ref parameter servico, while setting cabecMsg to null. The state and city settings are joined
 * and upper-cased into one location key. The environment setting decides whether the homologation
 * switch or the production switch reads that key. Many locations share one client class and differ
 * only in the Url assigned after construction, and Belo Horizonte and Bauru get wrapper classes
 * instead. A Varitus setting of "SIM" replaces whatever the location switch chose. If nothing was
 * chosen and the caller passed servico as null, the method throws.
 */
using System;
using APP.Framework.WSProducaoNFSe;
using APP.Framework.WSHomologacaoNFSe;
using APP.Database.XMLDatabase;
using APP.Framework.ModeloNFSe;
using MG_P_Ituiutaba = APP.Framework.WSProducaoNFSe.MG_P_Ituiutaba;
using PE_P_Recife = APP.Framework.WSProducaoNFSe.PE_P_Recife;
using ES_P_DomingosMartins01 = APP.Framework.WSProducaoNFSe.ES_P_DomingosMartins01;
using ES_P_VendaNovaImigrante = APP.Framework.WSProducaoNFSe.ES_P_VendaNovaImigrante;
using GO_P_Jatai = APP.Framework.WSProducaoNFSe.GO_P_Jatai;
using GO_P_SaoSimao = APP.Framework.WSProducaoNFSe.GO_P_SaoSimao;
using MG_P_Contagem = APP.Framework.WSProducaoNFSe.MG_P_Contagem;
using MT_P_Cuiaba = APP.Framework.WSProducaoNFSe.MT_P_Cuiaba;
using MG_P_Extrema = APP.Framework.WSProducaoNFSe.MG_P_Extrema;
using MG_P_Ganhaes = APP.Framework.WSProducaoNFSe.MG_P_Ganhaes;
using MG_P_MontesClaros = APP.Framework.WSProducaoNFSe.MG_P_MontesClaros;
using MG_P_Paracatu = APP.Framework.WSProducaoNFSe.MG_P_Paracatu;
using MG_P_Passos = APP.Framework.WSProducaoNFSe.MG_P_Passos;
using MG_P_PatosDeMinas = APP.Framework.WSProducaoNFSe.MG_P_PatosDeMinas;
using MG_P_Uberaba = APP.Framework.WSProducaoNFSe.MG_P_Uberaba;
using PR_P_Apucarana = APP.Framework.WSProducaoNFSe.PR_P_Apucarana;
using PR_P_Cascavel = APP.Framework.WSProducaoNFSe.PR_P_Cascavel;
using PR_P_FozIguacu = APP.Framework.WSProducaoNFSe.PR_P_FozIguacu;
using PR_P_Londrina103 = APP.Framework.WSProducaoNFSe.PR_P_Londrina103;
using PR_P_SaoJoseDosPinhais = APP.Framework.WSProducaoNFSe.PR_P_SaoJoseDosPinhais;
using RJ_P_AngradosReis = APP.Framework.WSProducaoNFSe.RJ_P_AngradosReis;
using RJ_P_Niteroi = APP.Framework.WSProducaoNFSe.RJ_P_Niteroi;
using MA_P_SaoLuis = APP.Framework.WSProducaoNFSe.MA_P_SaoLuis;
using MG_P_BeloHorizonte = APP.Framework.WSProducaoNFSe.MG_P_BeloHorizonte;
using MG_P_Varginha = APP.Framework.WSProducaoNFSe.MG_P_Varginha;
using MS_P_TresLagoas = APP.Framework.WSProducaoNFSe.MS_P_TresLagoas;
using MT_P_PrimaveraDoLeste = APP.Framework.WSProducaoNFSe.MT_P_PrimaveraDoLeste;
using APP.Framework.WSHomologacaoNFSe.CE_H_Fortaleza;
using APP.Framework.WSHomologacaoNFSe.ES_H_DomingosMartins;
using APP.Framework.WSHomologacaoNFSe.ES_H_Vitoria;
using APP.Framework.WSHomologacaoNFSe.GO_H_Jatai;
using APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto;
using APP.Framework.WSHomologacaoNFSe.MA_H_SaoLuis;
using MS_P_Aquidauana = APP.Framework.WSProducaoNFSe.MS_P_Aquidauana;
using APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel;
using APP.Framework.WSHomologacaoNFSe.MT_H_PrimaveraDoLeste;
using MG_P_Alfenas = APP.Framework.WSProducaoNFSe.MG_P_Alfenas;
using MG_H_BeloHorizonte = APP.Framework.WSHomologacaoNFSe.MG_H_BeloHorizonte;
using MG_H_Contagem = APP.Framework.WSHomologacaoNFSe.MG_H_Contagem;
using MG_H_ConselheiroLafaiete = APP.Framework.WSHomologacaoNFSe.MG_H_ConselheiroLafaiete;
using MG_H_Extrema = APP.Framework.WSHomologacaoNFSe.MG_H_Extrema;
using MG_H_Guanhaes = APP.Framework.WSHomologacaoNFSe.MG_H_Guanhaes;
using MG_H_Ituiutaba = APP.Framework.WSHomologacaoNFSe.MG_H_Ituiutaba;
using MG_H_MontesClaros = APP.Framework.WSHomologacaoNFSe.MG_H_MontesClaros;
using MG_H_Paracatu = APP.Framework.WSHomologacaoNFSe.MG_H_Paracatu;
using MG_H_Passos = APP.Framework.WSHomologacaoNFSe.MG_H_Passos;
using MG_H_PatosDeMinas = APP.Framework.WSHomologacaoNFSe.MG_H_PatosDeMinas;
using MG_H_Uberaba = APP.Framework.WSHomologacaoNFSe.MG_H_Uberaba;
using SP_P_PresidentePrudente = APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente;
using SP_P_SaoJoseRioPreto = APP.Framework.WSProducaoNFSe.SP_P_SaoJoseRioPreto;
using System.Web.Services.Protocols;
using SP_H_Assis = APP.Framework.WSHomologacaoNFSe.SP_H_Assis;
using SP_H_Andradina = APP.Framework.WSHomologacaoNFSe.SP_H_Andradina;
using SP_H_Aracatuba = APP.Framework.WSHomologacaoNFSe.SP_H_Aracatuba;
using SP_H_AguasSaoPedro = APP.Framework.WSHomologacaoNFSe.SP_H_AguasSaoPedro;
using SP_H_Campinas = APP.Framework.WSHomologacaoNFSe.SP_H_Campinas;
using SP_P_Campinas = APP.Framework.WSProducaoNFSe.SP_P_Campinas;
using SP_H_Guararapes = APP.Framework.WSHomologacaoNFSe.SP_H_Guararapes;
using SP_H_ItanhaemRece = APP.Framework.WSHomologacaoNFSe.SP_H_ItanhaemRece;
using SP_H_MataoEntrada = APP.Framework.WSHomologacaoNFSe.SP_H_MataoEntrada;
using SP_H_Mirassol = APP.Framework.WSHomologacaoNFSe.SP_H_Mirassol;
using SP_P_Osasco = APP.Framework.WSProducaoNFSe.SP_P_Osasco;
using SP_H_OurinhosEntrada = APP.Framework.WSHomologacaoNFSe.SP_H_OurinhosEntrada;
using SP_H_SaoPedro = APP.Framework.WSHomologacaoNFSe.SP_H_SaoPedro;
using SP_H_ValentimGentil1 = APP.Framework.WSHomologacaoNFSe.SP_H_ValentimGentil1;
using SP_P_Andradina = APP.Framework.WSProducaoNFSe.SP_P_Andradina;
using SP_P_Aracatuba = APP.Framework.WSProducaoNFSe.SP_P_Aracatuba;
using SP_P_Assis = APP.Framework.WSProducaoNFSe.SP_P_Assis;
using SP_P_Barretos = APP.Framework.WSProducaoNFSe.SP_P_Barretos;
using SP_P_Guararapes = APP.Framework.WSProducaoNFSe.SP_P_Guararapes;
using SP_P_ItanhaemRece = APP.Framework.WSProducaoNFSe.SP_P_ItanhaemRece;
using SP_P_MataoEntrada = APP.Framework.WSProducaoNFSe.SP_P_MataoEntrada;
using SP_P_Mirassol = APP.Framework.WSProducaoNFSe.SP_P_Mirassol;
using SP_P_BiriguiEntrada = APP.Framework.WSProducaoNFSe.SP_P_BiriguiEntrada;
using SP_P_OurinhosEntrada = APP.Framework.WSProducaoNFSe.SP_P_OurinhosEntrada;
using SP_P_SaoPedro = APP.Framework.WSProducaoNFSe.SP_P_SaoPedro;
using SP_P_ValentimGentil = APP.Framework.WSProducaoNFSe.SP_P_ValentimGentil;
using System.Web.Services.Description;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace APP.Framework.XMLLibrary
{
    public partial class OperacoesWSNFSeFact
    {
        /// <summary>
        /// Only the two ref parameters are written; nothing is returned and no web call is made
        /// here. When no case matches, servico keeps the value the caller passed, and the final
        /// null check depends on that. Example: Ambiente "Produção", Estado "SP", Cidade "Bauru"
        /// makes the key "SPBAURU", and the result is a NfseWSServiceCustomizadaBAURU whose Url is
        /// the production address.
        /// </summary>
        public void RecepcaoLote(ref object servico, ref object cabecMsg)
        {

            // The key has no separator between state and city: "PR" plus "Foz do Iguacu" becomes
            // "PRFOZ DO IGUACU". The case labels have no accents, so a city stored as "Foz do
            // Iguaçu" gives "PRFOZ DO IGUAÇU" and matches nothing. String concatenation treats a
            // null part as empty, so a null Estado with Cidade "Recife" yields "RECIFE", which
            // also matches nothing.
            string localizacao = ((ConfiguracaoEmpresa.Estado + ConfiguracaoEmpresa.Cidade).ToUpper());
            // This value is compared against "SIM" with plain case-sensitive equality and is never
            // upper-cased, unlike the other two settings. So "sim" or "Sim" does not trigger the
            // override, and a null value simply compares false.
            string Varitus = ConfiguracaoEmpresa.Varitus;
            // The value is upper-cased so that "Homologação" or "produção" reach their cases. The
            // accented Ç and Ã in the labels must also appear in the setting, since "PRODUCAO"
            // matches neither branch. A null Ambiente throws NullReferenceException here, before
            // any client is chosen.
            string amb = ConfiguracaoEmpresa.Ambiente.ToUpper();

            // Only the two environment labels are handled. Any other value skips both switches and
            // the Varitus override, leaving servico and cabecMsg exactly as passed, and the
            // outcome then rests on the final check.
            switch (amb)
            {
                // This is the test-environment branch. Most cases build WSHomologacaoNFSe clients
                // with their built-in addresses, but several construct a WSProducaoNFSe client
                // class and point it at a test address through Url.
                case "HOMOLOGAÇÃO":
                    // A key missing from this switch, such as "PERECIFE", "SPBARRETOS" or
                    // "MGUBERLANDIA", falls through without assigning anything. Those locations
                    // exist only in the production switch.
                    switch (localizacao)
                    {
                        case "CEFORTALEZA":
                            // The client is constructed with no Url override, so it uses whatever
                            // default address its class defines. The same holds for every case
                            // below that only constructs the client.
                            servico = new WSHomologacaoNFSe.CE_H_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        // The label keeps the space inside the city name. A Cidade stored as
                        // "DomingosMartins" would give "ESDOMINGOSMARTINS" and miss this case.
                        case "ESDOMINGOS MARTINS":
                            servico = new WSHomologacaoNFSe.ES_H_DomingosMartins.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            servico = new WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new WSHomologacaoNFSe.GO_H_Jatai.nfseWS();
                            cabecMsg = null;
                            break;

                        // In homologation, São Simão uses the MG_H_Ituiutaba eSiat client with the
                        // same test address as the MGITUIUTABA case below. The two cases set that
                        // string separately, so changing one does not change the other.
                        case "GOSAO SIMAO":
                            MG_H_Ituiutaba.eSiat servico3 = new MG_H_Ituiutaba.eSiat();
                            servico = servico3;
                            // Url is assigned after the object is stored in servico. Both names
                            // refer to the same instance, so the caller still receives the changed
                            // address.
                            servico3.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null;
                            break;


                        // GOMINEIROS is one of many keys served by the SP_H_SaoJoseRioPreto
                        // ServiceGinfesImplService client at its default address. The production
                        // switch mirrors this group with SP_P_SaoJoseRioPreto.
                        case "GOMINEIROS":
                            servico = new WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        // São Luís in homologation keeps the MA_H_SaoLuis client's default
                        // address. The production case builds the MA_P_SaoLuis class and sets its
                        // Url explicitly.
                        case "MASAO LUIS":
                            servico = new WSHomologacaoNFSe.MA_H_SaoLuis.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            // Aquidauana is handled in homologation by the production-namespace
                            // MS_P_Aquidauana class with no Url change, so it uses that class's
                            // default address. This is the same class and address the production
                            // case produces.
                            MS_P_Aquidauana.IWSPortalIntegservice _Servico = new MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = _Servico;
                            cabecMsg = null;
                            break;

                        case "MSTRES LAGOAS":
                            // Três Lagoas uses the production-namespace MS_P_TresLagoas class in
                            // both environments. Only the Url assigned after construction tells
                            // the homologation path from the production one.
                            MS_P_TresLagoas.NfseWSService servico1 = new MS_P_TresLagoas.NfseWSService();
                            servico = servico1;
                            servico1.Url = "http://nfse.treslagoas.ms.gov.br:11580/pmtlsnfseletronica_homolog/ServicoWeb?wsdl";
                            cabecMsg = null;
                            break;

                        // Cuiabá in homologation is served by the PR_H_Cascavel Servicos client at
                        // its default address, the same class the PRCASCAVEL case builds. In
                        // production, Cuiabá gets its own MT_P_Cuiaba class instead.
                        case "MTCUIABA":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            // Primavera do Leste uses the homologation RecepcionarLoteRPS class
                            // with a test Url. The production case builds the
                            // MT_P_PrimaveraDoLeste class with another address.
                            WSHomologacaoNFSe.MT_H_PrimaveraDoLeste.RecepcionarLoteRPS servico4 = new WSHomologacaoNFSe.MT_H_PrimaveraDoLeste.RecepcionarLoteRPS();
                            servico = servico4;
                            servico4.Url = "http://homologa.e-nfs.com.br/primavera/servlet/arecepcionarloterps?wsdl";
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            // Alfenas uses the production-namespace MG_P_Alfenas NfseWSService
                            // class in both environments. The homologation and production paths
                            // differ only in the Url set here and in the production case.
                            MG_P_Alfenas.NfseWSService servico5 = new WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            servico = servico5;
                            servico5.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-test-ws/nfseWS?wsdl";
                            cabecMsg = null;
                            break;
                        case "MGARAXA":
                            // Araxá shares the SP_H_SaoJoseRioPreto client and default address
                            // with the other keys in that group.
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGARAGUARI":
                            // The SP_P_PresidentePrudente NfseService class also serves Araguari,
                            // Patrocínio and Araras, each with its own Url. SPPRESIDENTE PRUDENTE
                            // itself keeps the class default.
                            SP_P_PresidentePrudente.NfseService servico6 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico6.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc ";
                            servico = servico6;
                            cabecMsg = null;
                            break;

                        case "MGBELO HORIZONTE":
                            // This standard client is built only to read its default Url.
                            MG_H_BeloHorizonte.NfseWSService servico5b = new MG_H_BeloHorizonte.NfseWSService();
                            string endIntegracao = servico5b.Url;
                            // That address is passed to NfseWSServiceCustomizadaBH, and the
                            // wrapper, not the standard client, becomes servico. The production
                            // case does the same with MG_P_BeloHorizonte, so the wrapper's address
                            // follows whichever class the environment selects.
                            servico = new NfseWSServiceCustomizadaBH(endIntegracao);
                            cabecMsg = null;
                            break;



                        // Contagem uses the MG_H_Contagem basic_INFSEGeracao client. The Mirassol
                        // and Assis homologation cases use classes of the same name from their own
                        // namespaces.
                        case "MGCONTAGEM":
                            servico = new MG_H_Contagem.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        // Conselheiro Lafaiete appears only in this switch. With Ambiente
                        // "Produção" this key matches no case.
                        case "MGCONSELHEIRO LAFAIETE":
                            servico = new MG_H_ConselheiroLafaiete.loterpswsdl();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new MG_H_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        // The label uses the spelling "GUANHAES". The production case builds the
                        // class from the alias MG_P_Ganhaes.
                        case "MGGUANHAES":
                            servico = new MG_H_Guanhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            // Ituiutaba uses the same eSiat class and test address as the GOSAO
                            // SIMAO case above. The production case keeps this address but builds
                            // the MG_P_Ituiutaba class.
                            MG_H_Ituiutaba.eSiat servico7 = new MG_H_Ituiutaba.eSiat();
                            servico = servico7;
                            servico7.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            // The client is stored in a typed local, but no Url is set, so it
                            // keeps the class default address.
                            MG_H_MontesClaros.NfseWebService servico8 = new MG_H_MontesClaros.NfseWebService();
                            servico = servico8;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            servico = new MG_H_Paracatu.NfseServiceImplPctuService();
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new MG_H_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Patos de Minas uses the eISSWService class in homologation, while
                            // the production case builds an MG_P_Ituiutaba eSiat. The type of
                            // servico for this city therefore depends on the environment.
                            servico = new MG_H_PatosDeMinas.eISSWService();
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            // Patrocínio reuses the Presidente Prudente client and sets the same
                            // test address as the Araguari case above.
                            SP_P_PresidentePrudente.NfseService servico9 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico9.Url = "http://187.45.245.217/ws_nfse/nfseservice.svc";
                            servico = servico9;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new MG_H_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // The production-namespace MG_P_Varginha ws_nfe class is pointed at a
                            // test address for Varginha. SPTAUBATE builds the same class with a
                            // different Url.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe servico11 = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            servico11.Url = "https://nfehomologacao.etransparencia.com.br/mg.varginha/webservice/aws_nfe.aspx?wsdl";
                            servico = servico11;
                            cabecMsg = null;
                            break;

                        case "PRAPUCARANA":
                            // Apucarana in homologation is referenced by its full namespace path
                            // because no alias for PR_H_Apucarana exists. The same applies to Foz
                            // do Iguaçu, São José dos Pinhais and Niterói.
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            // Londrina uses the production-namespace PR_P_Londrina103 class in
                            // both environments, with separate test and production Urls.
                            PR_P_Londrina103.ModuloEmissorNFSe servico12 = new PR_P_Londrina103.ModuloEmissorNFSe();
                            servico12.Url = "http://testeiss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = servico12;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new APP.Framework.WSHomologacaoNFSe.PR_H_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            // Angra dos Reis in homologation builds the production-namespace class
                            // at its default address, the same result as the production case.
                            servico = new WSProducaoNFSe.RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new APP.Framework.WSHomologacaoNFSe.RJ_H_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            servico = new SP_H_AguasSaoPedro.IssWebWS();
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            servico = new SP_H_Andradina.hRecepcionarLoteRpsSincrono();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new SP_H_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            SP_P_PresidentePrudente.NfseService servico13 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico13.Url = "http://200.144.16.82:8080/ws_homologacao/nfseservice.svc";
                            servico = servico13;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPBAURU":
                            // The Bauru wrapper's constructor argument is left empty. Its address
                            // comes from the Url assignment that follows, and the production case
                            // does the same with another address.
                            NfseWSServiceCustomizadaBAURU servico13b = new NfseWSServiceCustomizadaBAURU("");
                            servico13b.Url = "https://testebauru.sigiss.com.br/testebauru/ws/sigiss_ws.php";
                            servico = servico13b;
                            cabecMsg = null;
                            break;
                        // Campinas uses the homologation LoteRpsService at its default address.
                        // The production class of the same name also serves Uberlândia.
                        case "SPCAMPINAS":
                            servico = new SP_H_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            // Guararapes gets an IssWebWS client with an explicit test Url. The
                            // Águas de São Pedro case above uses the same class name from its own
                            // namespace at its default address.
                            SP_H_Guararapes.IssWebWS servico14 = new SP_H_Guararapes.IssWebWS();
                            servico14.Url = "http://fi1.fiorilli.com.br:5663/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = servico14;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            servico = new SP_H_ItanhaemRece.hRecepcionarLoteRpsSincrono();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new SP_H_MataoEntrada.WSEntradaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new SP_H_Mirassol.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            // Osasco uses the production-namespace NotaFiscalEletronicaServico
                            // class, and this Url string is identical to the one set in the
                            // production case.
                            SP_P_Osasco.NotaFiscalEletronicaServico servico15 = new SP_P_Osasco.NotaFiscalEletronicaServico();
                            servico15.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = servico15;
                            cabecMsg = null;
                            break;

                        case "SPOURINHOS":
                            // Ourinhos keeps the homologation class default address here. The
                            // production case assigns an explicit Url.
                            servico = new SP_H_OurinhosEntrada.WSEntradaService();
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            // Presidente Prudente builds the shared NfseService class without a
                            // Url change, so it uses the class default in both environments.
                            SP_P_PresidentePrudente.NfseService servico17 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = servico17;
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            // São Pedro uses the homologation webservice class. The production
                            // case uses the same class name under SP_P_SaoPedro.
                            servico = new SP_H_SaoPedro.webservice();
                            cabecMsg = null;
                            break;

                        case "SPTAUBATE":
                            // Taubaté reuses the Varginha ws_nfe class and differs from Varginha
                            // only by the Url set here.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe servico24 = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            servico24.Url = "https://nfehomologacao.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = servico24;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new SP_H_ValentimGentil1.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPASSIS":
                            // Assis uses basic_INFSEGeracao in homologation but IssWebWS in
                            // production, so its client type depends on the environment.
                            servico = new SP_H_Assis.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new APP.Framework.WSHomologacaoNFSe.SP_H_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "XXVARITUS":
                            // This case is reached when the state and city are configured as "XX"
                            // and "Varitus". The override below produces the same client whatever
                            // the location is.
                            servico = new WSHomologacaoNFSe.XX_H_Varitus.varitus();
                            cabecMsg = null;
                            break;
                    }
                    // This check runs after the location switch. With Varitus "SIM", every
                    // homologation location, matched or not, ends with an XX_H_Varitus client and
                    // a null cabecMsg, and any city client already built is discarded. An unknown
                    // location therefore never reaches the exception in this branch while the flag
                    // is set.
                    if (Varitus == "SIM")
                    {
                        servico = new WSHomologacaoNFSe.XX_H_Varitus.varitus();
                        cabecMsg = null;
                    }
                    break;

                // This is the production branch. Most cases use WSProducaoNFSe classes, but the
                // Vitória and Águas de São Pedro cases construct homologation-namespace classes
                // and assign production addresses to them.
                case "PRODUÇÃO":
                    switch (localizacao)
                    {
                        case "CEFORTALEZA":
                            servico = new WSProducaoNFSe.CE_P_Fortaleza.ServiceGinfesImplServiceService();
                            cabecMsg = null;
                            break;
                        case "ESDOMINGOS MARTINS":
                            // The alias ES_P_DomingosMartins01 supplies the class; the
                            // homologation case uses ES_H_DomingosMartins instead.
                            servico = new ES_P_DomingosMartins01.RpsServiceService();
                            cabecMsg = null;
                            break;
                        // Venda Nova do Imigrante exists only in this switch. With Ambiente
                        // "Homologação" this key matches nothing.
                        case "ESVENDA NOVA IMIGRANTE":
                            servico = new WSProducaoNFSe.ES_P_VendaNovaImigrante.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "ESVITORIA":
                            // Vitória builds the homologation NotaFiscalService class and points
                            // it at the production address through Url. The homologation case uses
                            // the same class at its default address.
                            WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService servico27 = new WSHomologacaoNFSe.ES_H_Vitoria.NotaFiscalService();
                            servico27.Url = "https://wsnfse.vitoria.es.gov.br/producao/";
                            servico = servico27;
                            cabecMsg = null;
                            break;
                        case "GOJATAI":
                            servico = new GO_P_Jatai.nfseWS();
                            cabecMsg = null;
                            break;
                        case "GOSAO SIMAO":
                            // São Simão has its own eSiat class here, unlike homologation, which
                            // borrows the Ituiutaba class.
                            GO_P_SaoSimao.eSiat servico28 = new GO_P_SaoSimao.eSiat();
                            servico = servico28;
                            servico28.Url = "http://200.146.202.60/wsgoverna/esiat.asmx";
                            cabecMsg = null;
                            break;
                        case "GOMINEIROS":
                            // This is the first of the keys served by the SP_P_SaoJoseRioPreto
                            // client at its default address. The same keys are grouped in the
                            // homologation switch.
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MASAO LUIS":
                            // São Luís gets an explicit production Url, while the homologation
                            // case keeps its class default.
                            WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService servico29 = new WSProducaoNFSe.MA_P_SaoLuis.LoteRpsService();
                            servico29.Url = "https://stm.semfaz.saoluis.ma.gov.br/WsNFe2/LoteRps?wsdl";
                            servico = servico29;
                            cabecMsg = null;
                            break;
                        case "MGALFENAS":
                            WSProducaoNFSe.MG_P_Alfenas.NfseWSService servico30 = new WSProducaoNFSe.MG_P_Alfenas.NfseWSService();
                            servico30.Url = "http://e-gov.betha.com.br/e-nota-contribuinte-ws/nfseWS?wsdl";
                            servico = servico30;
                            cabecMsg = null;
                            break;

                        case "MGARAXA":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "MGARAGUARI":
                            SP_P_PresidentePrudente.NfseService servico31 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico31.Url = "http://187.45.245.217/ws_araguari/nfseservice.svc";
                            servico = servico31;
                            cabecMsg = null;
                            break;

                        case "MGBELO HORIZONTE":
                            // The standard client is created only for its default Url.
                            MG_P_BeloHorizonte.NfseWSService servico6b = new MG_P_BeloHorizonte.NfseWSService();
                            string endIntegracao = servico6b.Url;
                            // The wrapper built from that address replaces the standard client as
                            // the object returned to the caller.
                            servico = new NfseWSServiceCustomizadaBH(endIntegracao);
                            cabecMsg = null;
                            break;

                        case "MGCONTAGEM":
                            servico = new MG_P_Contagem.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "MGEXTREMA":
                            servico = new MG_P_Extrema.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGGUANHAES":
                            servico = new MG_P_Ganhaes.RpsServiceService();
                            cabecMsg = null;
                            break;
                        case "MGITUIUTABA":
                            MG_P_Ituiutaba.eSiat servico34 = new MG_P_Ituiutaba.eSiat();
                            servico = servico34;
                            servico34.Url = "http://201.48.3.165:8080/wsgoverna/esiat.asmx";
                            cabecMsg = null;
                            break;
                        case "MGMONTES CLAROS":
                            MG_P_MontesClaros.NfseWebService servico35 = new MG_P_MontesClaros.NfseWebService();
                            servico = servico35;
                            cabecMsg = null;
                            break;
                        case "MGPARACATU":
                            MG_P_Paracatu.NfseServiceImplPctuService servico36 = new MG_P_Paracatu.NfseServiceImplPctuService();
                            servico = servico36;
                            servico36.Url = "https://ws.govdigital.com.br/ws/pctu?wsdl";
                            cabecMsg = null;
                            break;
                        case "MGPASSOS":
                            servico = new MG_P_Passos.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGPATOS DE MINAS":
                            // Patos de Minas in production builds the Ituiutaba eSiat class with
                            // its own address, a different type from the eISSWService used in
                            // homologation.
                            MG_P_Ituiutaba.eSiat servico38 = new MG_P_Ituiutaba.eSiat();
                            servico = servico38;
                            servico38.Url = "http://187.72.229.145:8089/webservice/";
                            cabecMsg = null;
                            break;
                        case "MGPATROCINIO":
                            // Patrocínio in production reuses the Presidente Prudente NfseService
                            // class with its own address, unlike homologation, where it shares
                            // Araguari's.
                            SP_P_PresidentePrudente.NfseService servico37 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico37.Url = "http://wspatrocinio.simplissweb.com.br/nfseservice.svc";
                            servico = servico37;
                            cabecMsg = null;
                            break;
                        case "MGPOUSO ALEGRE":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "MGUBERABA":
                            servico = new MG_P_Uberaba.NfseServices();
                            cabecMsg = null;
                            break;
                        case "MGUBERLANDIA":
                            // Uberlândia exists only in production. It is served by the Campinas
                            // LoteRpsService class with its own Url.
                            SP_P_Campinas.LoteRpsService servico39 = new WSProducaoNFSe.SP_P_Campinas.LoteRpsService();
                            servico39.Url = "http://udigital.uberlandia.mg.gov.br/WsNFe2/LoteRps.jws?wsdl";
                            servico = servico39;
                            cabecMsg = null;
                            break;
                        case "MGVARGINHA":
                            // Varginha in production keeps the ws_nfe class default address.
                            // Taubaté builds the same class and overrides the Url.
                            servico = new MG_P_Varginha.ws_nfe();
                            cabecMsg = null;
                            break;
                        case "MSAQUIDAUANA":
                            MS_P_Aquidauana.IWSPortalIntegservice servico40 = new MS_P_Aquidauana.IWSPortalIntegservice();
                            servico = servico40;
                            cabecMsg = null;
                            break;
                        case "MSTRES LAGOAS":
                            // The same MS_P_TresLagoas class as in homologation, with the
                            // production path assigned.
                            MS_P_TresLagoas.NfseWSService servico41 = new WSProducaoNFSe.MS_P_TresLagoas.NfseWSService();
                            servico41.Url = "http://nfse.treslagoas.ms.gov.br:11680/pmtlsnfseletronica/ServicoWeb?wsdl";
                            servico = servico41;
                            cabecMsg = null;
                            break;
                        case "MTCUIABA":
                            servico = new WSProducaoNFSe.MT_P_Cuiaba.Servicos();
                            cabecMsg = null;
                            break;
                        case "MTPRIMAVERA DO LESTE":
                            // Primavera do Leste assigns the production address after storing the
                            // client in servico; it is the same instance, so the order does not
                            // matter.
                            MT_P_PrimaveraDoLeste.RecepcionarLoteRPS servico42 = new MT_P_PrimaveraDoLeste.RecepcionarLoteRPS();
                            servico = servico42;
                            servico42.Url = "https://www.e-nfs.com.br/e-nfs_primavera/servlet/arecepcionarloterps";
                            cabecMsg = null;
                            break;
                        case "PRAPUCARANA":
                            servico = new PR_P_Apucarana.Nfse();
                            cabecMsg = null;
                            break;
                        case "PRCASCAVEL":
                            servico = new PR_P_Cascavel.Servicos();
                            cabecMsg = null;
                            break;
                        case "PRFOZ DO IGUACU":
                            servico = new PR_P_FozIguacu.NFSEWS();
                            cabecMsg = null;
                            break;
                        case "PRLONDRINA":
                            PR_P_Londrina103.ModuloEmissorNFSe servico43 = new PR_P_Londrina103.ModuloEmissorNFSe();
                            servico43.Url = "https://iss.londrina.pr.gov.br/ws/v1_03/sigiss_ws.php?wsdl";
                            servico = servico43;
                            cabecMsg = null;
                            break;
                        case "PRSAO JOSE DOS PINHAIS":
                            servico = new PR_P_SaoJoseDosPinhais.nfse();
                            cabecMsg = null;
                            break;
                        case "PERECIFE":
                            // Recife appears only in this switch.
                            servico = new PE_P_Recife.Nfse_v01();
                            cabecMsg = null;
                            break;
                        case "RJANGRA DOS REIS":
                            servico = new RJ_P_AngradosReis.Nfse();
                            cabecMsg = null;
                            break;
                        case "RJNITEROI":
                            servico = new RJ_P_Niteroi.NfseServices();
                            cabecMsg = null;
                            break;
                        case "SPAGUAS DE SAO PEDRO":
                            // Águas de São Pedro in production builds the homologation-namespace
                            // IssWebWS class and sets a production Url. The homologation case
                            // leaves that class at its default address.
                            WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS servico44 = new WSHomologacaoNFSe.SP_H_AguasSaoPedro.IssWebWS();
                            servico = servico44;
                            servico44.Url = "http://189.19.16.230:8080/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            cabecMsg = null;
                            break;
                        case "SPANDRADINA":
                            servico = new SP_P_Andradina.RecepcionarLoteRpsSincrono();
                            cabecMsg = null;
                            break;
                        case "SPARACATUBA":
                            servico = new SP_P_Aracatuba.Nfse();
                            cabecMsg = null;
                            break;
                        case "SPARARAS":
                            SP_P_PresidentePrudente.NfseService servico45 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico45.Url = "http://200.144.16.82:8080/ws_araras/nfseservice.svc";
                            servico = servico45;
                            cabecMsg = null;
                            break;
                        case "SPARARAQUARA":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;

                        case "SPASSIS":
                            // Assis in production uses IssWebWS with an explicit Url, not the
                            // basic_INFSEGeracao class chosen in homologation.
                            WSProducaoNFSe.SP_P_Assis.IssWebWS servico46 = new WSProducaoNFSe.SP_P_Assis.IssWebWS();
                            servico46.Url = "http://pmassis.dyndns-server.com/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = servico46;
                            cabecMsg = null;
                            break;
                        case "SPBARRETOS":
                            // Barretos appears only in production, and its client keeps the class
                            // default address.
                            WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS servico46b = new WSProducaoNFSe.SP_P_Barretos.WebServiceSigISS();
                            servico = servico46b;
                            cabecMsg = null;
                            break;
                        case "SPBAURU":
                            // As in homologation, the Bauru wrapper gets an empty constructor
                            // argument and its address through Url.
                            NfseWSServiceCustomizadaBAURU servico47 = new NfseWSServiceCustomizadaBAURU("");
                            servico47.Url = "https://bauru.sigiss.com.br/bauru/ws/sigiss_ws.php";
                            servico = servico47;
                            cabecMsg = null;
                            break;
                        case "SPBIRIGUI":
                            // Birigui appears only in production.
                            servico = new WSProducaoNFSe.SP_P_BiriguiEntrada.WSEntradaService();
                            cabecMsg = null;
                            break;
                        case "SPCAMPINAS":
                            servico = new SP_P_Campinas.LoteRpsService();
                            cabecMsg = null;
                            break;
                        case "SPGUARARAPES":
                            WSProducaoNFSe.SP_P_Guararapes.IssWebWS servico48 = new WSProducaoNFSe.SP_P_Guararapes.IssWebWS();
                            servico48.Url = "http://177.154.46.80:5657/IssWeb-ejb/IssWebWS/IssWebWS?wsdl";
                            servico = servico48;
                            cabecMsg = null;
                            break;
                        case "SPGUARULHOS":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPHORTOLANDIA":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPITANHAEM":
                            // Itanhaém uses the production RecepcionarLoteRpsSincrono class. The
                            // homologation namespace names its counterpart
                            // hRecepcionarLoteRpsSincrono.
                            servico = new WSProducaoNFSe.SP_P_ItanhaemRece.RecepcionarLoteRpsSincrono();
                            cabecMsg = null;
                            break;
                        case "SPOLIMPIA":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPMATAO":
                            servico = new SP_P_MataoEntrada.WSEntradaService();
                            cabecMsg = null;
                            break;
                        case "SPMIRASSOL":
                            servico = new SP_P_Mirassol.basic_INFSEGeracao();
                            cabecMsg = null;
                            break;
                        case "SPOSASCO":
                            SP_P_Osasco.NotaFiscalEletronicaServico servico50 = new SP_P_Osasco.NotaFiscalEletronicaServico();
                            servico50.Url = "https://nfe.osasco.sp.gov.br/EISSNFEWebServices/NotaFiscalEletronica.svc?wsdl";
                            servico = servico50;
                            cabecMsg = null;
                            break;
                        case "SPOURINHOS":
                            // Ourinhos in production sets an explicit Url, whereas homologation
                            // keeps the class default.
                            SP_P_OurinhosEntrada.WSEntradaService servico49 = new WSProducaoNFSe.SP_P_OurinhosEntrada.WSEntradaService();
                            servico49.Url = "http://200.152.64.29:8080/tbw/services/WSEntrada?wsdl";
                            servico = servico49;
                            cabecMsg = null;
                            break;
                        case "SPPRESIDENTE PRUDENTE":
                            // Presidente Prudente in production builds the same class with the
                            // same default address as its homologation case.
                            SP_P_PresidentePrudente.NfseService servico52 = new APP.Framework.WSProducaoNFSe.SP_P_PresidentePrudente.NfseService();
                            servico = servico52;
                            cabecMsg = null;
                            break;
                        case "SPRIBEIRAO PRETO":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPRIO CLARO":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO BERNARDO DO CAMPO":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO CARLOS":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DO RIO PRETO":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO JOSE DOS CAMPOS":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO SEBASTIAO":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "SPSAO PEDRO":
                            servico = new SP_P_SaoPedro.webservice();
                            cabecMsg = null;
                            break;
                        case "SPTAUBATE":
                            // Taubaté uses the Varginha ws_nfe class with its own production
                            // address.
                            WSProducaoNFSe.MG_P_Varginha.ws_nfe servico51 = new WSProducaoNFSe.MG_P_Varginha.ws_nfe();
                            servico51.Url = "https://nfe.etransparencia.com.br/sp.taubate/webservice/aws_nfe.aspx?wsdl";
                            servico = servico51;
                            cabecMsg = null;
                            break;
                        case "SPVALENTIM GENTIL":
                            servico = new WSProducaoNFSe.SP_P_ValentimGentil.WebservicePrefeitura();
                            cabecMsg = null;
                            break;
                        case "SPVOTUPORANGA":
                            servico = new SP_P_SaoJoseRioPreto.ServiceGinfesImplService();
                            cabecMsg = null;
                            break;
                        case "XXVARITUS":
                            // This case is reached for the configured location "XX" plus
                            // "Varitus". The override below yields the same client for every
                            // location.
                            servico = new WSProducaoNFSe.XX_P_Varitus.varitus();
                            cabecMsg = null;
                            break;
                    }
                    // Production counterpart of the earlier override. With Varitus "SIM", every
                    // production location ends with an XX_P_Varitus client, and an unmatched
                    // location avoids the exception.
                    if (Varitus == "SIM")
                    {
                        servico = new WSProducaoNFSe.XX_P_Varitus.varitus();
                        cabecMsg = null;
                    }
                    break;
            }
            // Both branches and any unrecognised environment reach this check. It fires only when
            // servico is still null, meaning no case matched and the caller passed null. A caller
            // that passes a non-null object for an unknown location gets that object and its
            // original cabecMsg back unchanged.
            if (servico == null) throw new Exception("Webservice não informado.");
        }
    }
}
