/*
 * Wraps AssinaXML for the application's signing step. Each overload logs, validates the file with
 * ValidaXML, signs it in place with Empresa.X509Certificado, and copies the signature text into a
 * static field. When asked, it then moves the file to PastaAssinados. The first overload picks
 * tags through TrataArquivo.VerificaTagAssinada and rethrows every error; the second uses one
 * fixed tag and only logs errors other than an expired certificate.
 */
using APP.Database.XMLDatabase;
using System;

namespace APP.Framework.XMLLibrary
{
    public class Assinatura
    {
        /// <summary>
        /// Static, so shared by all callers; it holds the inner XML of the last signature produced
        /// by either overload.
        /// </summary>
        public static String sDigitalSignature;
        public static void AssinaXml(string ArquivoAssinar, bool MoveAssinados)
        {

            LogApp.WriteMsg("Assinando XML: " + ArquivoAssinar);

            ValidaXML validar = new ValidaXML();

            validar.Validar(ArquivoAssinar);

            if (validar.Retorno != 0)
            {
                // Validation failure stops here, so a file that fails ValidaXML is never signed or
                // moved by this method.
                throw new Exception("Arquivo não validado: " + validar.RetornoString);
            }

            var assinar = new AssinaXML();

            try
            {
                assinar.Assinar(ArquivoAssinar, TrataArquivo.VerificaTagAssinada(ArquivoAssinar), Empresa.X509Certificado);
                sDigitalSignature = assinar.sDigitalSignature;

                if (MoveAssinados)
                {
                    // The move runs only after a successful signing; a false result from Move is
                    // turned into an exception.
                    if (!OperacoesArquivo.Move(ArquivoAssinar, ConfiguracaoEmpresa.PastaAssinados + "\\"))
                    {
                        throw new Exception("Falha ao mover o arquivo para pasta Assinados");
                    }
                }
            }
            catch (Exception erroAssinatura)
            {
                // Matches the exact message AssinaXML throws for an expired certificate; other
                // errors are rethrown as a new Exception carrying only their message.
                if (erroAssinatura.Message == "Certificado digital vencido.")
                {
                    throw new Exception("Certificado Digital Vencido: " + validar.Retorno);
                }
                else
                {
                    throw new Exception(erroAssinatura.Message);
                }
            }
        }

        public static void AssinaXml(string ArquivoAssinar, string _tagFixa, bool MoveAssinados)
        {
            LogApp.WriteMsg("Assinando XML: " + ArquivoAssinar);

            ValidaXML validar = new ValidaXML();

            validar.Validar(ArquivoAssinar);

            if (validar.Retorno != 0)
            {
                throw new Exception("Arquivo não validado: " + validar.RetornoString);
            }

            var assinar = new AssinaXML();

            try
            {
                assinar.Assinar(ArquivoAssinar, new string[] { _tagFixa }, Empresa.X509Certificado);
                sDigitalSignature = assinar.sDigitalSignature;

                if (MoveAssinados)
                {
                    if (!OperacoesArquivo.Move(ArquivoAssinar, ConfiguracaoEmpresa.PastaAssinados + "\\"))
                    {
                        throw new Exception("Falha ao mover o arquivo para pasta Assinados");
                    }
                }
            }
            catch (Exception erroAssinatura)
            {
                if (erroAssinatura.Message == "Certificado digital vencido.")
                {
                    throw new Exception("Certificado Digital Vencido: " + validar.Retorno);
                }
                else
                {
                    // This overload logs and does not rethrow, so the caller gets no exception and
                    // the file is not moved.
                    LogApp.WriteMsg("Erro ao assinar o arquivo : " + ArquivoAssinar + " - " + erroAssinatura.Message);
                }
            }
        }
    }
}
