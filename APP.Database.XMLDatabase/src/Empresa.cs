/*
 * Keeps one company's registration data in an XML file, named after the static company code and
 * stored in the application directory. CarregaDados reads that file into the static properties,
 * which hold the currently loaded values for the rest of the program, and looks up the named
 * certificate in the current user's personal store. GravaDadados writes the instance properties to
 * the same file and then reloads it, so the static values mirror what was just saved. AppDir must
 * be set before either method is used, and CodEmpresa must be set before an instance is created.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace APP.Database.XMLDatabase
{
    public class Empresa
    {
        /// <summary>
        /// Built once per instance from CodEmpresa when the object is constructed, so changing
        /// CodEmpresa later does not change this instance's file; with CodEmpresa "3" the name is
        /// \APPNF-e_emp3.xml.
        /// </summary>
        private string ArqConfName = string.Format(@"\APPNF-e_emp{0}.xml", Empresa.CodEmpresa);

        #region propriedades

        /// <summary>
        /// Static code set by the caller; in this class it only selects which configuration file
        /// instances read and write.
        /// </summary>
        public static string CodEmpresa
        {
            get;
            set;
        }

        public static string AppDir
        {
            get;
            set;
        }

        private string ArqConfig
        {
            get
            {
                // Plain concatenation, so with AppDir C:\APP the path is C:\APP\APPNF-e_emp3.xml,
                // and an AppDir ending in a backslash would give a doubled separator.
                return AppDir + ArqConfName;
            }
        }

        public static string CodigoEmpFil
        {
            get;
            set;
        }

        public static string RazaoSocial
        {
            get;
            set;
        }

        public static string NomeFantasia
        {
            get;
            set;
        }

        public static string Cnpj
        {
            get;
            set;
        }

        public static string CpfContribuinte
        {
            get;
            set;
        }

        public static string Certificado
        {
            get;
            set;
        }

        public static string RegimeEspTrib
        {
            get;
            set;
        }

        public static string SimplesNacional
        {
            get;
            set;
        }

        public static string AdesaoSimplesNacional
        {
            get;
            set;
        }

        public static string IncentivadorCultural
        {
            get;
            set;
        }

        public static string Cnae
        {
            get;
            set;
        }

        public static string Email
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by CarregaDados from the certificate store lookup and not read from the file; it
        /// is null when no matching certificate was found.
        /// </summary>
        public static X509Certificate2 X509Certificado
        {
            get;
            set;
        }

        public static string CpfCnpjEscritorioContabil
        {
            get;
            set;
        }

        /// <summary>
        /// The lowercase instance properties are what GravaDadados writes; CarregaDados does not
        /// fill them, only the static ones.
        /// </summary>
        public string codigoEmpFil
        {
            get;
            set;
        }

        public string razaoSocial
        {
            get;
            set;
        }

        public string nomeFantasia
        {
            get;
            set;
        }

        public string cnpj
        {
            get;
            set;
        }

        public string cpfContribuinte
        {
            get;
            set;
        }

        public string certificado
        {
            get;
            set;
        }

        public string regimeEspTrib
        {
            get;
            set;
        }

        public string simplesNacional
        {
            get;
            set;
        }

        public string adesaoSimplesNacional
        {
            get;
            set;
        }

        public string incentivadorCultural
        {
            get;
            set;
        }

        public string cnae
        {
            get;
            set;
        }

        public string email
        {
            get;
            set;
        }

        public X509Certificate2 x509Certificado
        {
            get;
            set;
        }

        public string cpfCnpjEscritorioContabil
        {
            get;
            set;
        }

        #endregion

        public void CarregaDados()
        {
            // Every static value is reset first, so a missing file or a missing element leaves an
            // empty string rather than data from a previously loaded company.
            CodigoEmpFil = "";
            RazaoSocial = "";
            NomeFantasia = "";
            Cnpj = "";
            CpfContribuinte = "";
            Certificado = "";
            CpfCnpjEscritorioContabil = "";
            RegimeEspTrib = "";
            SimplesNacional = "";
            AdesaoSimplesNacional = "";
            IncentivadorCultural = "";
            Cnae = "";
            Email = "";
            X509Certificado = null;

            FileStream cfgFile = null;
            // When the file does not exist, the method returns with everything empty and raises no
            // error.
            if (File.Exists(ArqConfig))
            {
                try
                {
                    cfgFile = new FileStream(ArqConfig, FileMode.Open, FileAccess.Read, FileShare.Read);

                    XmlDocument doc = new XmlDocument();
                    // Setting the resolver to null stops the loader from fetching external DTDs or
                    // entities referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(cfgFile);

                    // Each element is optional: the first match anywhere in the document is taken
                    // and trimmed, and a missing tag leaves the reset value.
                    if (doc.GetElementsByTagName("Cnpj")[0] != null)
                    {
                        Cnpj = doc.GetElementsByTagName("Cnpj")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("CpfCnpjEscritorioContabil")[0] != null)
                    {
                        CpfCnpjEscritorioContabil = doc.GetElementsByTagName("CpfCnpjEscritorioContabil")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("CodigoEmpFil")[0] != null)
                    {
                        CodigoEmpFil = doc.GetElementsByTagName("CodigoEmpFil")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("RazaoSocial")[0] != null)
                    {
                        RazaoSocial = doc.GetElementsByTagName("RazaoSocial")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("NomeFantasia")[0] != null)
                    {
                        NomeFantasia = doc.GetElementsByTagName("NomeFantasia")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("Cnpj")[0] != null)
                    {
                        Cnpj = doc.GetElementsByTagName("Cnpj")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("CpfContribuinte")[0] != null)
                    {
                        CpfContribuinte = doc.GetElementsByTagName("CpfContribuinte")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("Certificado")[0] != null)
                    {
                        Certificado = doc.GetElementsByTagName("Certificado")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("RegimeEspTrib")[0] != null)
                    {
                        RegimeEspTrib = doc.GetElementsByTagName("RegimeEspTrib")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("SimplesNacional")[0] != null)
                    {
                        SimplesNacional = doc.GetElementsByTagName("SimplesNacional")[0].InnerText.Trim();
                    }

                    // The file stores this value under DataAdesaoSN, not under the property's
                    // name.
                    if (doc.GetElementsByTagName("DataAdesaoSN")[0] != null)
                    {
                        AdesaoSimplesNacional = doc.GetElementsByTagName("DataAdesaoSN")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("IncentivadorCultural")[0] != null)
                    {
                        IncentivadorCultural = doc.GetElementsByTagName("IncentivadorCultural")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("Cnae")[0] != null)
                    {
                        Cnae = doc.GetElementsByTagName("Cnae")[0].InnerText.Trim();
                    }

                    if (doc.GetElementsByTagName("Email")[0] != null)
                    {
                        Email = doc.GetElementsByTagName("Email")[0].InnerText.Trim();
                    }

                    // Certificado holds a subject distinguished name, so the store is searched
                    // only when one was configured.
                    if (!String.IsNullOrEmpty(Certificado))
                    {
                        X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                        // OpenExistingOnly makes Open throw if the store is absent, and that error
                        // is rethrown by the catch below.
                        store.Open(OpenFlags.OpenExistingOnly);
                        // With validOnly false, expired or untrusted certificates are also
                        // returned; when several match, the first in the collection is used, and
                        // no match leaves X509Certificado null.
                        X509Certificate2Collection certificados = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Certificado, false);
                        if (certificados.Count != 0)
                            X509Certificado = certificados[0];
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including XML parse or store errors, is rethrown as a generic
                    // Exception carrying only the original message text; static values read before
                    // the failure keep what was assigned.
                    throw new Exception("Problema ao ler o cadastro da empresa." + Environment.NewLine + ex.Message);
                }
                finally
                {
                    // Closes the file whether or not reading succeeded, releasing the handle so
                    // the file can later be rewritten by GravaDadados.
                    if (cfgFile != null) cfgFile.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the whole file with the instance properties under the root element
        /// empfil_conf; the element names match those CarregaDados looks for, including
        /// DataAdesaoSN.
        /// </summary>
        public void GravaDadados()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            UTF8Encoding encoding = new UTF8Encoding(false);

            writerSettings.Encoding = encoding;
            writerSettings.Indent = true;
            // Indent with empty IndentChars puts each element on its own line without leading
            // spaces.
            writerSettings.IndentChars = "";
            writerSettings.NewLineOnAttributes = false;
            writerSettings.OmitXmlDeclaration = false;

            XmlWriter writer = null;
            try
            {
                // Creating the writer from a path creates or truncates the file, so the old
                // contents are gone once this call succeeds.
                writer = XmlWriter.Create(ArqConfig, writerSettings);

                writer.WriteStartDocument();
                writer.WriteStartElement("empfil_conf");

                writer.WriteElementString("CodigoEmpFil", codigoEmpFil);
                writer.WriteElementString("RazaoSocial", razaoSocial);
                writer.WriteElementString("NomeFantasia", nomeFantasia);
                writer.WriteElementString("Cnpj", cnpj);
                // Only this value has punctuation stripped, so 12.345.678/0001-90 becomes
                // 12345678000190; a null value throws here and is reported as a write failure.
                writer.WriteElementString("CpfCnpjEscritorioContabil", cpfCnpjEscritorioContabil.Replace(".", "").Replace("/", "").Replace("-", ""));                
                writer.WriteElementString("CpfContribuinte", cpfContribuinte);
                writer.WriteElementString("Certificado", certificado);
                writer.WriteElementString("RegimeEspTrib", regimeEspTrib);
                writer.WriteElementString("SimplesNacional", simplesNacional);
                writer.WriteElementString("DataAdesaoSN", adesaoSimplesNacional);
                writer.WriteElementString("IncentivadorCultural", incentivadorCultural);
                writer.WriteElementString("Cnae", cnae);
                writer.WriteElementString("Email", email);

                writer.WriteEndElement();
                writer.WriteEndDocument();

                writer.Flush();
            }
            catch (Exception ex)
            {
                throw new Exception("Problema ao gravar o cadastro da empresa." + Environment.NewLine + ex.Message);
            }
            finally
            {
                // Closing the writer before reloading releases the file so that CarregaDados can
                // open it.
                if (writer != null) writer.Close();
                // Runs in finally, so the static values are refreshed from disk even when writing
                // failed, reflecting whatever the file now holds.
                CarregaDados();
            }
        }
    }
}
