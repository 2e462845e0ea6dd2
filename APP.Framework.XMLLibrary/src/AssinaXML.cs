/*
 * Signs an XML file with an enveloped XML-DSig signature and writes the result to a file. It reads
 * the text whole and may insert an autXML block after the first </dest>. It looks up a certificate
 * in the current user's personal store by the subject of the one passed in. It then loads the text
 * into an XmlDocument, finds each listed tag using the shared prefixo, and appends a Signature
 * element beside it. The four-argument Assinar either returns true or throws; the three-argument
 * form signs the file in place.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using APP.Database.XMLDatabase;

namespace APP.Framework.XMLLibrary
{
    public class AssinaXML
    {
        /// <summary>
        /// Serialized document text: it holds the unsigned XML until the first signature, then the
        /// latest signed text, and it is what gets written out.
        /// </summary>
        private String XMLStringAssinado;
        /// <summary>
        /// Static, so one value applies to every instance; it is prepended to each tag name in
        /// lookups, and a null value concatenates as empty, leaving the bare tag name.
        /// </summary>
        public static String prefixo { get; set; }

        /// <summary>
        /// Inner XML of the most recently computed Signature element; Assinatura reads it after the
        /// call.
        /// </summary>
        public String sDigitalSignature;

        private XmlDocument XMLDoc;

        public bool Assinar(String strArqXMLAssinar, string[] strUri, X509Certificate2 x509Certificado, String strArqXMLAssinado)
        {
            // Every failure sets retorno to false and then throws, so a normal return is always
            // true.
            bool retorno = true;

            StreamReader leitor = null;
            try
            {
                leitor = File.OpenText(strArqXMLAssinar);
                string strXml = leitor.ReadToEnd();

                if (Empresa.CpfCnpjEscritorioContabil != "" && strXml.IndexOf("<autXML>") == -1 &&
                    strArqXMLAssinar.IndexOf("_EMISSAO") >= 0 && strXml.IndexOf("</dest>") >= 0)
                {
                    System.Text.StringBuilder buffer = new System.Text.StringBuilder();
                    var novoXml = new System.Text.StringBuilder();

                    try
                    {
                        // The +7 is the length of "</dest>", so the cut falls just after the first
                        // closing tag. For example, an 11-character value becomes
                        // <autXML><CPF>…</CPF></autXML> and a 14-character one uses CNPJ. Any
                        // other length inserts nothing, and the text is rebuilt unchanged.
                        novoXml.Append(strXml.Substring(0, strXml.IndexOf("</dest>") + 7));

                        if (Empresa.CpfCnpjEscritorioContabil.Length == 11)
                            novoXml.Append("<autXML><CPF>" + Empresa.CpfCnpjEscritorioContabil + "</CPF></autXML>");
                        else if (Empresa.CpfCnpjEscritorioContabil.Length == 14)
                            novoXml.Append("<autXML><CNPJ>" + Empresa.CpfCnpjEscritorioContabil + "</CNPJ></autXML>");

                        novoXml.Append(strXml.Substring(strXml.IndexOf("</dest>") + 7,
                            strXml.Length - (strXml.IndexOf("</dest>") + 7)));
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    strXml = novoXml.ToString();
                }

                // Closed before signing because the output path may be this same file, and
                // File.CreateText further down overwrites it.
                leitor.Close();

                try
                {
                    var x509SN = string.Empty;

                    if (x509Certificado != null)
                    {
                        // Only the subject is taken from the passed certificate; the certificate
                        // actually used for signing comes from the store search below.
                        x509SN = x509Certificado.Subject;
                    }

                    X509Certificate2 certificado = new X509Certificate2();
                    X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                    store.Open(OpenFlags.OpenExistingOnly);
                    // With validOnly false, matches are returned regardless of chain validity, and
                    // the first match is the one used.
                    X509Certificate2Collection colecao = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, x509SN, false);
                    if (colecao.Count == 0)
                    {
                        retorno = false;
                        throw new Exception("Problemas com o certificado digital.");
                    }
                    else
                    {
                        // The expiry tested is that of Empresa.X509Certificado, compared with
                        // local time; Assinatura matches this exact message text.
                        if (Empresa.X509Certificado.NotAfter < DateTime.Now)
                        {
                            retorno = false;
                            throw new Exception("Certificado digital vencido.");
                        }

                        certificado = colecao[0];
                    }

                    String x509Alg = certificado.GetKeyAlgorithm();

                    XmlDocument doc = new XmlDocument();
                    // With PreserveWhitespace false, whitespace-only nodes are dropped on load, so
                    // the signature and the written file both use the compacted form.
                    doc.PreserveWhitespace = false;
                    try
                    {
                        doc.LoadXml(strXml);

                        int confirmaContem = 0;

                        if (strUri == null)
                        {
                            // A null list falls back to a single infNFe tag, which then drives
                            // both the uniqueness checks and the signing loop.
                            strUri = new string[1] {"infNFe"};
                        }

                        // Stops at the first tag that occurs, and confirmaContem then holds that
                        // tag's occurrence count. For example, tags {A, B} with A absent and B
                        // present once gives 1.
                        foreach (string uriEach in strUri)
                        {
                            confirmaContem = doc.GetElementsByTagName(prefixo + uriEach).Count;

                            if (confirmaContem > 0)
                            {
                                break;
                            }
                        }

                        if (confirmaContem == 0)
                        {
                            retorno = false;
                            throw new Exception("A tag de assinatura " + strUri[0].Trim() + " não existe no XML.");
                        }
                        // Exactly one occurrence of the matched tag is required before any signing
                        // happens.
                        if (confirmaContem > 1)
                        {
                            retorno = false;
                            throw new Exception("A tag de assinatura " + strUri[0].Trim() + " não é unica.");
                        }
                        else
                        {
                            // An existing Signature element anywhere in the document skips signing
                            // entirely: nothing is written and the method still returns true.
                            if (doc.GetElementsByTagName("Signature").Count == 0)
                            {
                                try
                                {
                                    // Seeded with the unsigned text so the write below has content
                                    // even if no listed tag is found during the loop.
                                    XMLStringAssinado = doc.OuterXml;

                                    // Each listed tag that is present gets its own SignedXml and
                                    // its own signature; absent tags are skipped without error.
                                    foreach (var tagAssinatura in strUri)
                                    {
                                        SignedXml signedXml = new SignedXml(doc); // Cria um objeto SignedXml a partir do arquivo xml.
                                        // The certificate must carry an accessible private key for
                                        // ComputeSignature to succeed.
                                        signedXml.SigningKey = certificado.PrivateKey; // Adiciona a chave privada ao processo de assinatura

                                        Reference reference = new Reference();
                                        // An empty Uri references the whole document. It is
                                        // replaced by #value when the element has an attribute
                                        // named ID in any letter case; for example, Id="NFe1"
                                        // gives #NFe1.
                                        reference.Uri = "";
                                        XmlNode noRaiz = null;

                                        // Pega o uri que deve ser assinada.
                                        XmlNodeList elemento = doc.GetElementsByTagName(prefixo + tagAssinatura);
                                        if (elemento.Count != 0)
                                        {

                                            // The signature is appended to the parent, so it lands
                                            // as the last child after the signed element rather
                                            // than inside it.
                                            noRaiz = ((XmlElement)elemento[0]).ParentNode;

                                            foreach (System.Xml.XmlAttribute att in doc.GetElementsByTagName(prefixo + tagAssinatura).Item(0).Attributes)
                                            {
                                                if (att.Name.ToUpper() == "ID")
                                                {
                                                    reference.Uri = "#" + att.InnerText;
                                                }
                                            }

                                            XmlDsigEnvelopedSignatureTransform env2;

                                            // For the city SAO JOSE DOS PINHAIS, compared in upper
                                            // case, the enveloped transform is left out and only
                                            // canonicalization is applied.
                                            if (ConfiguracaoEmpresa.Cidade.ToUpper() !=
                                                "SAO JOSE DOS PINHAIS")
                                            {
                                                env2 = new XmlDsigEnvelopedSignatureTransform();
                                                reference.AddTransform(env2);
                                            }

                                            XmlDsigC14NTransform c14 = new XmlDsigC14NTransform();
                                            reference.AddTransform(c14);

                                            // Adiciona o objeto reference ao arquivo assinado
                                            signedXml.AddReference(reference);

                                            // Cria um objeto KeyInfor, adiciona uma cláusula X509Data a ele e, em seguida, fornece a informação como KeyInfo para o objeto signedXml.
                                            KeyInfo keyInfo = new KeyInfo();
                                            keyInfo.AddClause(new KeyInfoX509Data(certificado));

                                            signedXml.KeyInfo = keyInfo;

                                            // Computa a assinatura.
                                            signedXml.ComputeSignature();

                                            // Recupera a representação XML de assinatura e armazena ela em um objeto xmlDocument.
                                            XmlElement xmlDigitalSignature = signedXml.GetXml();
                                            sDigitalSignature = xmlDigitalSignature.InnerXml;

                                            noRaiz.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

                                            // XMLDoc ends up as the same object as doc, and the
                                            // XmlDocument created just before is discarded.
                                            XMLDoc = new XmlDocument();
                                            XMLDoc.PreserveWhitespace = false;
                                            XMLDoc = doc;

                                            XMLStringAssinado = XMLDoc.OuterXml;
                                            // Reloading from the serialized text means the next
                                            // tag's signing works on a document that already
                                            // includes this signature.
                                            doc.LoadXml(XMLStringAssinado);
                                        }
                                    }

                                    // CreateText creates or overwrites the target, which in the
                                    // three-argument overload is the source file itself.
                                    using (StreamWriter sw = File.CreateText(strArqXMLAssinado))
                                    {
                                        sw.Write(XMLStringAssinado);
                                    }
                                }
                                catch (Exception e)
                                {
                                    retorno = false;
                                    throw e;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        retorno = false;
                        throw e;
                    }
                }
                catch (Exception e)
                {
                    retorno = false;
                    throw e;
                }
            }
            catch (Exception e)
            {
                retorno = false;
                throw e;
            }
            finally
            {
                // Releases the reader when an exception is thrown before the earlier Close.
                if (leitor != null)
                {
                    leitor.Close();
                    leitor.Dispose();
                }
                leitor = null;
            }
            return retorno;
        }

        /// <summary>
        /// Signs in place by passing the input path as the output path; exceptions propagate and
        /// the boolean result is dropped.
        /// </summary>
        public void Assinar(String strArqXMLAssinar, string[] strUri, X509Certificate2 x509Certificado)
        {
            try
            {
                Assinar(strArqXMLAssinar, strUri, x509Certificado, strArqXMLAssinar);
            }
            catch (Exception erro)
            {
                throw erro;
            }
        }
    }
}
