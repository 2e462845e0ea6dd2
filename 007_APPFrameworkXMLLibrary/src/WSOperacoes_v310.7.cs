using System;
using System.Linq;
using APP.Framework.WebServices;
using APP.Framework.HomologaWebServices;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{ 
     public partial class WSOperacoes_v310:WSOperacoes
    {



        public void NfeRecepcaoEvento(ref object servico, ref object cabecMsg)
        {
            string estado;
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    estado = ConfiguracaoEmpresa.Estado;
                    switch (estado)
                    {
                        case "AC":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AM":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento AMhom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            AMhom_2_0_NfeRecepcaoEvento.Url = "https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento";
                            servico = AMhom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "BA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento BAhom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            BAhom_2_0_NfeRecepcaoEvento.Url = "https://nfe.sefaz.ba.gov.br/webservices/sre/recepcaoevento.asmx";
                            servico = BAhom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new CE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new CE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "DF":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento DFHom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            DFHom_2_0_NfeRecepcaoEvento.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = DFHom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "ES":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento ESHom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();

                            ESHom_2_0_NfeRecepcaoEvento.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                            servico = ESHom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        case "GO":
                            servico = new GO_200_H_NfeRecepcaoEvento.NfeRecepcaoEvento();
                            cabecMsg = new GO_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanMa = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanMa.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanMa;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new MS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new MS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new MT_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new MT_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new MG_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new MG_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PA":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanPa = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanPa.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanPa;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new PR_310_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new PR_310_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new PE_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new PE_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PI":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanPi = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanPi.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanPi;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RN":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento vanRn = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            vanRn.Url = "https://hom.sefazvirtual.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx";
                            servico = vanRn;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RS":
                            HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento RSHom_2_0_NfeRecepcaoEvento = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            RSHom_2_0_NfeRecepcaoEvento.Url = "https://homologacao.nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                            servico = RSHom_2_0_NfeRecepcaoEvento;
                            cabecMsg = new HomologaWebServices.SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new SP_310_H_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SP_310_H_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new SVRS_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                    }
                }
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    servico = new AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                    
                    estado = ConfiguracaoEmpresa.Estado;
                    switch (estado)
                    {
                        case "AC":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new AM_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new AM_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new BA_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new BA_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new CE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new CE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "GO":
                            SP_310_P_RecepcaoEvento.RecepcaoEvento goP_2_0_NfeRecepcaoEvento = new SP_310_P_RecepcaoEvento.RecepcaoEvento();
                            goP_2_0_NfeRecepcaoEvento.Url = "https://nfe.sefaz.go.gov.br/nfe/services/v2/RecepcaoEvento?wsdl";
                            servico = goP_2_0_NfeRecepcaoEvento;
                            cabecMsg = new SP_310_P_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MA":
                            servico = new SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new MS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new MS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new MT_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new MT_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "MG":
                            RS_200_P_NfeRecepcaoEvento.RecepcaoEvento mgP = new RS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            mgP.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento";
                            servico = mgP;
                            RS_200_P_NfeRecepcaoEvento.nfeCabecMsg cabecMgP = new RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            cabecMsg = cabecMgP;
                            break;
                        case "PA":
                            servico = new SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new PR_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new PR_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new PE_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new PE_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new SVAN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVAN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new RS_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new RS_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new SP_310_P_RecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SP_310_P_RecepcaoEvento.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new SVRS_310_P_NfeRecepcaoEvento.RecepcaoEvento();
                            cabecMsg = new SVRS_310_P_NfeRecepcaoEvento.nfeCabecMsg();
                            break;

                        default:
                            break;
                    }
                }
            }


            if (servico == null)
            {
                throw new Exception("Método NfeRecepcaoEvento não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }

        public void nfeRecepcaoEventoEPEC(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new AN_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                cabecMsg = new AN_200_H_NfeRecepcaoEvento.nfeCabecMsg();
            }
            else
            {
                servico = new AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                cabecMsg = new AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
            }
        }

        public void NfeRecepcaoEventoManifesto(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    servico = new AN_200_H_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new AN_200_H_NfeRecepcaoEvento.nfeCabecMsg();
                }
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(SCAN)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else if (ConfiguracaoEmpresa.TipoEmissao.ToUpper().Contains("(DPEC)"))
                {
                    servico = null;
                    cabecMsg = null;
                }
                else
                {
                    servico = new AN_200_P_NfeRecepcaoEvento.RecepcaoEvento();
                    cabecMsg = new AN_200_P_NfeRecepcaoEvento.nfeCabecMsg();
                }
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcaoEvento não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
    }
}
