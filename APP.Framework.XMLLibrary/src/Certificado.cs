/*
 * Attaches the company's X509 certificate to a web service proxy so the connection can
 * authenticate with it.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class Certificado
    {
        /// <summary>Entrega o certificado digital da empresa ao serviço web (proxy) para a conexão.</summary>
        public static void RelacionarCertObj(object servicoWS)
        {
            if (Empresa.X509Certificado == null)
                throw new Exception("Certificado digital da empresa não encontrado: " + Empresa.Certificado);

            // ClientCertificates is read by reflection, so any object with that property works; an
            // object without it makes InvokeMember throw.
            X509CertificateCollection certificados = (X509CertificateCollection)servicoWS.GetType().InvokeMember("ClientCertificates", BindingFlags.GetProperty, null, servicoWS, null);
            certificados.Add(Empresa.X509Certificado);
        }
    }
}
