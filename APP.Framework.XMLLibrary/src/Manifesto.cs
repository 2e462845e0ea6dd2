/*
 * Runs manifest generation as a long-lived loop: while Manifesto_Utiliza is SIM, it attempts a
 * run, logs any error and sleeps 24 hours. A run calls Auxiliar.GeraXMLManifesto only when today
 * is later than the stored sync date, and then refreshes that date.
 */
using APP.Database.XMLDatabase;
using System;
using System.Threading;

namespace APP.Framework.XMLLibrary
{
    public class Manifesto
    {
        public void geraXML(object operacoes)
        {
            while (ConfiguracaoEmpresa.Manifesto_Utiliza == "SIM")
            {
                try
                {
                    GeraManifesto();
                }
                catch (Exception e)
                {
                    LogApp.WriteMsg("Problemas com o manifesto: " + e.Message);
                }
                Thread.Sleep(86400000);
            }
        }

        private void GeraManifesto()
        {
            if (ConfiguracaoEmpresa.Manifesto_DataSinc == "")
            {
                ConfiguracaoEmpresa.GeraDataSincManifesto();
            }

            // The sync date is stored as text and parsed with Convert.ToDateTime, so it must be in
            // a format the current culture can read.
            if (DateTime.Now.Date > Convert.ToDateTime(ConfiguracaoEmpresa.Manifesto_DataSinc).Date)
            {

                Auxiliar auxiliar = new Auxiliar();
                auxiliar.GeraXMLManifesto();
                ConfiguracaoEmpresa.GeraDataSincManifesto();
            }
        }
    }
}
