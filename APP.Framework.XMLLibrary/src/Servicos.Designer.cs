using System;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    /// <summary>
    /// Classe com os métodos dos serviços que irá rodar
    /// </summary>
    public class Servicos
    {       
			
        /// <summary>
        /// Método que irá rodar em loop para a operação selecionada
        /// </summary>
        /// <param name="operacoes"></param>
        public void BuscaXML(object operacoes)
        {
            OperacoesNFe nfe = new OperacoesNFe();

            while (true)
            {
                if (UpdateAux.IsUpdate)
                {
                    //Aborta a thread atual
                    System.Threading.Thread.CurrentThread.Abort();
                }

                //Efetua o envio somente quando as pastas de assinados e de envio estiverem preenchidas
                if (ConfiguracaoEmpresa.PastaAssinados != null &&
                    ConfiguracaoEmpresa.PastaEnvio != null)
                    Processa(nfe, (OperacoesBraneToEnum) operacoes);

                OperacoesBraneToEnum opr = (OperacoesBraneToEnum) operacoes;

                //Tempo para próximo execução Armazena Xml
                if(opr == OperacoesBraneToEnum.ArmazenaXml)
                    System.Threading.Thread.Sleep((ConfiguracaoEmpresa.Arm_IntervaloWS != "" ?
                                                    Convert.ToInt32(ConfiguracaoEmpresa.Arm_IntervaloWS) : 120)*1000);
                
                //Tempo para próximo execução envio de email
                if (opr == OperacoesBraneToEnum.EnvioEmail)
                    System.Threading.Thread.Sleep((ConfiguracaoEmpresa.Email_Intervalo != "" ? 
                                                    Convert.ToInt32(ConfiguracaoEmpresa.Email_Intervalo ) : 120 ) * 1000);
                else
                    System.Threading.Thread.Sleep(1000);
            }
        }
				
        /// <summary>
        /// Método que verifica a operação a ser realizada e processa os arquivos
        /// encontrados nas pastas correspondentes
        /// </summary>
        /// <param name="nfe"></param>
        /// <param name="operacoes"></param>
        protected void Processa(Object nfe, OperacoesBraneToEnum operacoes)
        {
            System.Collections.Generic.List<string> listaArquivos = new System.Collections.Generic.List<string>();

            listaArquivos.Clear();

            string metodo = string.Empty;

            switch (operacoes)
            {
                case OperacoesBraneToEnum.EnvioNFe:
                    metodo = OperacoesBraneToEnum.EnvioNFe.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_EMISSAO + "*.XML");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_SVCAN + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_SVCRS + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_CONSNFE + ".XML"));

                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_DPEC + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_PEDINU + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_PEDCAN + ".XML"));

                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_ENVEVENT + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_ENVEVENTMAN + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_ENVEPEC + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_ENVEVENTMAN + ".XML"));

                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_STATUS + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_CONSDEST + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_EVENTPEDDOW + ".XML"));
                    break;
                case OperacoesBraneToEnum.ConsultarProtocoloNFSe:
                    metodo = OperacoesBraneToEnum.ConsultarProtocoloNFSe.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_CONSPROTNFSE + ".XML");
                    break;

                case OperacoesBraneToEnum.EnvioNFSe:
                    metodo = OperacoesBraneToEnum.EnvioNFSe.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_ENVNFSE + "*.xml");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFSECAN + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_CONSNFSE + ".XML"));
                    break;

                case OperacoesBraneToEnum.LeRetornoEnvio:
                    metodo = OperacoesBraneToEnum.LeRetornoEnvio.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_EMISSAO + ".XML");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_NFCE_ENV + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_SVCAN + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_SVCRS + ".XML"));
                    break;

                case OperacoesBraneToEnum.LeRetornoDPEC:
                    metodo = OperacoesBraneToEnum.LeRetornoDPEC.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_DPEC + ".XML");
                    break;

                case OperacoesBraneToEnum.LeRetornoNFSe:
                    metodo = OperacoesBraneToEnum.LeRetornoNFSe.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_ENVNFSE + ".XML");
                    break;

                case OperacoesBraneToEnum.AssinaXml:
                    metodo = OperacoesBraneToEnum.AssinaXml.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnvio, "*.xml");
                    break;

                case OperacoesBraneToEnum.ArmazenaXml:
                    metodo = OperacoesBraneToEnum.ArmazenaXml.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "*-proc*.xml");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoAutorizado, "*" + ConfiguracaoEmpresa.EXT_RETDPEC + ".XML"));
                    break;

                case OperacoesBraneToEnum.EnvioEmail:
                    metodo = OperacoesBraneToEnum.EnvioEmail.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoAutorizadoEmail, "*.conf");
                    break;
                case OperacoesBraneToEnum.Sat:
                    nfe = new OperacoesSAT();
                    metodo = OperacoesBraneToEnum.Sat.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_SAT_ENV + ".XML");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaEnviadoProcessamento, "*" + ConfiguracaoEmpresa.EXT_SAT_EVENT + ".XML"));
                    break;

                case OperacoesBraneToEnum.EnvioNFCe:
                    metodo = OperacoesBraneToEnum.EnvioNFCe.ToString();
                    listaArquivos = OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_ENV + "*.xml");
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_RETENV + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_CONSRECIBO + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_CONS + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_RETCONS + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_EVENT + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_RETEVENT + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_INU + ".XML"));
                    listaArquivos.AddRange(OperacoesArquivo.BuscaArquivosXml(ConfiguracaoEmpresa.PastaAssinados, "*" + ConfiguracaoEmpresa.EXT_NFCE_RETINU + ".XML"));
                    break;
            }

            for (int x = 0; x < listaArquivos.Count; x++)
            {
                //Processa no máximo 10 arquivos por vez
                if (x == 10) break;

                //Só o abre (um arquivo da lista que outra passagem já levou não é recriado vazio)
                try
                {
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(listaArquivos[x], System.IO.FileMode.Open))
                    {
                        fileStream.Close();
                    }
                }
                catch
                {
                    continue;
                }

                string messageErro = "";

                try
                {
                    OperacoesArquivo.GravaBackup(listaArquivos[x], "");
                    EnviarXML(listaArquivos[x], nfe, metodo);
                }
                catch (System.IO.IOException ex)
                { messageErro = (ex.InnerException != null ? ex.InnerException.Message : ex.Message); }
                catch (Exception ex)
                { messageErro = (ex.InnerException != null ? ex.InnerException.Message : ex.Message); }

                if (!string.IsNullOrEmpty(messageErro))
                    LogApp.WriteMsg("Erro na função Processa -> EnviarXML() : " + messageErro);
            }
        }

        /// <summary>
        /// Método que repassa o XML ao método de processamento da operação, esse método não tem retorno.
        /// </summary>
        /// <param name="arquivo"></param>
        /// <param name="nfe"></param>
        /// <param name="metodo"></param>
        private void EnviarXML(string arquivo, object nfe, string metodo)
        {
            Type t = nfe.GetType();

            t.InvokeMember("XMLNFeDados",
                System.Reflection.BindingFlags.SetProperty, null, nfe, new object[] { arquivo });

            //Invoca o método de Processamento do XML
            try
            {
                t.InvokeMember(metodo, System.Reflection.BindingFlags.InvokeMethod, null, nfe, null);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
    }
}
