using APP.Database.XMLDatabase;
using System;
using System.Linq;
using System.Windows.Forms;
using Te = APP.Framework.HomologaWebServices.AN_200_H_NFeConsultaDest;
using Ti = APP.Framework.WebServices.AN_200_P_NFeConsultaDest;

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
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // ** Ambiente de Homologação ** //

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
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        case "AC":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "GO":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "MA":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new Te.NFeConsultaDest();
                            cabecMsg = new Te.nfeCabecMsg();
                            break;
                    } /* switch */
                }
            }
            else
            {
                // ** Ambiente de Produção ** //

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
                    switch (ConfiguracaoEmpresa.Estado)
                    {
                        case "AC":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "AL":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "AP":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "AM":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "BA":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "CE":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "DF":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "ES":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "GO":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "MA":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "MS":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "MT":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "MG":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "PA":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "PB":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "PR":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "PE":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "PI":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "RJ":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "RN":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "RS":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "RO":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "RR":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "SC":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "SP":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "SE":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                        case "TO":
                            servico = new Ti.NFeConsultaDest();
                            cabecMsg = new Ti.nfeCabecMsg();
                            break;
                    } /* switch */
                }
            }
        }
    }           
}
