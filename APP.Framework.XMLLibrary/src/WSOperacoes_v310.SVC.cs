/*
 * Chooses the generated web-service proxy and its matching nfeCabecMsg header class for each
 * operation on the SVRS and SVC-AN endpoints. The choice between homologation and production types
 * depends on ConfiguracaoEmpresa.Ambiente. Results go out through the two ref parameters as plain
 * objects. The methods compare the upper-cased Ambiente with "HOMOLOGAÇÃO" and "PRODUÇÃO", and any
 * other value leaves the parameters as they came in. A servico still null after that raises an
 * exception that names ConfiguracaoEmpresa.Estado.
 */
using System;
using APP.Database.XMLDatabase;
using SVRS_310_H_NfeAutorizacao = APP.Framework.HomologaWebServices.SVRS_310_H_NfeAutorizacao;
using SVRS_310_H_NfeConsultaNF = APP.Framework.HomologaWebServices.SVRS_310_H_NfeConsultaNF;
using SVRS_310_H_NfeInutilizacao = APP.Framework.HomologaWebServices.SVRS_310_H_NfeInutilizacao;
using SVRS_310_H_NfeRetAutorizacao = APP.Framework.HomologaWebServices.SVRS_310_H_NfeRetAutorizacao;
using SVRS_310_H_NfeStatusServico = APP.Framework.HomologaWebServices.SVRS_310_H_NfeStatusServico;
using SVRS_310_P_NfeAutorizacao = APP.Framework.WebServices.SVRS_310_P_NfeAutorizacao;
using SVRS_310_P_NfeConsultaNF = APP.Framework.WebServices.SVRS_310_P_NfeConsultaNF;
using SVRS_310_P_NfeInutilizacao = APP.Framework.WebServices.SVRS_310_P_NfeInutilizacao;
using SVRS_310_P_NfeRetAutorizacao = APP.Framework.WebServices.SVRS_310_P_NfeRetAutorizacao;
using SVRS_310_P_NfeStatusServico = APP.Framework.WebServices.SVRS_310_P_NfeStatusServico;

namespace APP.Framework.XMLLibrary
{
    public partial class WSOperacoes_v310 : WSOperacoes
    {
        // SVRS
        #region "SVRS"

        #region "RECEPCAO"
        public void SVC_RS_NFEAutorizacao(ref object servico, ref object cabecMsg)
        {
            // ToUpper lets a stored "Homologação" or "produção" match. Beyond case the comparison
            // is exact, so a value with surrounding spaces matches neither branch.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                // Each call creates new proxy and header instances; nothing is cached or shared
                // between calls.
                servico = new SVRS_310_H_NfeAutorizacao.NfeAutorizacao();
                cabecMsg = new SVRS_310_H_NfeAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeAutorizacao.NfeAutorizacao();
                cabecMsg = new SVRS_310_P_NfeAutorizacao.nfeCabecMsg();
            }

            // This check catches an unmatched Ambiente only if the caller passed servico as null.
            // A non-null object passed in is kept, and no exception is raised.
            if (servico == null)
            {
                // The message names the configured state, while the choice above depends on
                // Ambiente alone.
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "CONSULTA NF"
        /// <summary>
        /// Picks the NfeConsulta2 proxy and its header from the SVRS homologation or production
        /// namespace, under the same environment rule and null check.
        /// </summary>
        public void SVC_RS_NfeConsultaNF(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new SVRS_310_H_NfeConsultaNF.NfeConsulta2();
                cabecMsg = new SVRS_310_H_NfeConsultaNF.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeConsultaNF.NfeConsulta2();
                cabecMsg = new SVRS_310_P_NfeConsultaNF.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "RETORNO RECEPCAO"
        /// <summary>
        /// Picks the SVRS NfeRetAutorizacao proxy and header. SVC_RS_NfeRetRecepcao below builds
        /// exactly the same two types.
        /// </summary>
        public void SVC_RS_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "INUTILIZACAO"
        /// <summary>
        /// Picks the SVRS NfeInutilizacao2 proxy and header. An Ambiente that matches neither
        /// branch with a null servico ends in the exception below.
        /// </summary>
        public void SVC_RS_NfeInutilizacao(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new SVRS_310_H_NfeInutilizacao.NfeInutilizacao2();
                cabecMsg = new SVRS_310_H_NfeInutilizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeInutilizacao.NfeInutilizacao2();
                cabecMsg = new SVRS_310_P_NfeInutilizacao.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "SATATUS SERVICO"
        /// <summary>
        /// Picks the SVRS NfeStatusServico2 proxy and header, with the same homologation/production
        /// split.
        /// </summary>
        public void SVC_RS_NfeStatusServico(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new SVRS_310_H_NfeStatusServico.NfeStatusServico2();
                cabecMsg = new SVRS_310_H_NfeStatusServico.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeStatusServico.NfeStatusServico2();
                cabecMsg = new SVRS_310_P_NfeStatusServico.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "NFEACONSULTARECIBO"
        /// <summary>
        /// Builds the same NfeRetAutorizacao objects as SVC_RS_NfeRetAutorizacao, so both method
        /// names lead to one SVRS endpoint per environment.
        /// </summary>
        public void SVC_RS_NfeRetRecepcao(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new SVRS_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new SVRS_310_H_NfeRetAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new SVRS_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new SVRS_310_P_NfeRetAutorizacao.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #endregion

        // SVC-AN
        #region "SVC_AN"

        #region "RECEPCAO SVC-AN"
        public void SVC_AN_NFEAutorizacao(ref object servico, ref object cabecMsg)
        {
            // SVC-AN counterpart of the SVRS reception method. Its types come from the SVCAN_310
            // namespaces, written out in full because the using aliases cover only SVRS.
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeAutorizacao.NfeAutorizacao();
                cabecMsg = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new APP.Framework.WebServices.SVCAN_310_P_NfeAutorizacao.NfeAutorizacao();
                cabecMsg = new APP.Framework.WebServices.SVCAN_310_P_NfeAutorizacao.nfeCabecMsg();
            }

            // As with SVRS, the exception fires only when servico entered as null and Ambiente
            // matched neither value.
            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "CONSULTA NF SVC-AN"
        /// <summary>
        /// Picks the SVC-AN NfeConsulta2 proxy and header, with homologation types from
        /// HomologaWebServices and production types from WebServices.
        /// </summary>
        public void SVC_AN_NfeConsultaNF(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeConsultaNF.NfeConsulta2();
                cabecMsg = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeConsultaNF.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new APP.Framework.WebServices.SVCAN_310_P_NfeConsultaNF.NfeConsulta2();
                cabecMsg = new APP.Framework.WebServices.SVCAN_310_P_NfeConsultaNF.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "RETORNO RECEPCAO SVC-AN"
        /// <summary>
        /// Picks the SVC-AN NfeRetAutorizacao proxy and header. SVC_AN_NfeRetRecepcao below returns
        /// the same types.
        /// </summary>
        public void SVC_AN_NfeRetAutorizacao(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeRetAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new APP.Framework.WebServices.SVCAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new APP.Framework.WebServices.SVCAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "INUTILIZACAO SVC-AN"
        public void SVC_AN_NfeInutilizacao(ref object servico, ref object cabecMsg)
        {
        }
        #endregion

        #region "SATATUS SERVICO SVC-AN"
        /// <summary>
        /// Picks the SVC-AN NfeStatusServico2 proxy and header under the same Ambiente comparison.
        /// </summary>
        public void SVC_AN_NfeStatusServico(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeStatusServico.NfeStatusServico2();
                cabecMsg = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeStatusServico.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new APP.Framework.WebServices.SVCAN_310_P_NfeStatusServico.NfeStatusServico2();
                cabecMsg = new APP.Framework.WebServices.SVCAN_310_P_NfeStatusServico.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }
        #endregion

        #region "NFEACONSULTARECIBO SVC-AN"
        /// <summary>
        /// Same objects as SVC_AN_NfeRetAutorizacao, so both names resolve to one SVC-AN result
        /// endpoint per environment.
        /// </summary>
        public void SVC_AN_NfeRetRecepcao(ref object servico, ref object cabecMsg)
        {
            if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("HOMOLOGAÇÃO"))
            {
                servico = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new APP.Framework.HomologaWebServices.SVCAN_310_H_NfeRetAutorizacao.nfeCabecMsg();
            }
            else if (ConfiguracaoEmpresa.Ambiente.ToUpper().Equals("PRODUÇÃO"))
            {
                servico = new APP.Framework.WebServices.SVCAN_310_P_NfeRetAutorizacao.NfeRetAutorizacao();
                cabecMsg = new APP.Framework.WebServices.SVCAN_310_P_NfeRetAutorizacao.nfeCabecMsg();
            }

            if (servico == null)
            {
                throw new Exception("Método NfeRecepcao não está implementado para o estado (" + ConfiguracaoEmpresa.Estado + ")");
            }
        }

        #endregion

        #endregion
    }
}
