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
        private String XMLStringAssinado;
        public static String prefixo { get; set; }

        public String sDigitalSignature;

        private XmlDocument XMLDoc;

        public bool Assinar(String strArqXMLAssinar, string[] strUri, X509Certificate2 x509Certificado, String strArqXMLAssinado)
        {
            bool retorno = true;

            StreamReader SW_2 = null;
            try
            {
                SW_2 = File.OpenText(strArqXMLAssinar);
                string strXml_2 = SW_2.ReadToEnd();

                if (Empresa.CpfCnpjEscritorioContabil != "" && strXml_2.IndexOf("<autXML>") == -1 &&
                    strArqXMLAssinar.IndexOf("_EMISSAO") >= 0 && strXml_2.IndexOf("</dest>") >= 0)
                {
                    System.Text.StringBuilder buffer_2 = new System.Text.StringBuilder();
                    var t_2 = new System.Text.StringBuilder();

                    try
                    {
                        t_2.Append(strXml_2.Substring(0, strXml_2.IndexOf("</dest>") + 7));

                        if (Empresa.CpfCnpjEscritorioContabil.Length == 11)
                            t_2.Append("<autXML><CPF>" + Empresa.CpfCnpjEscritorioContabil + "</CPF></autXML>");
                        else if (Empresa.CpfCnpjEscritorioContabil.Length == 14)
                            t_2.Append("<autXML><CNPJ>" + Empresa.CpfCnpjEscritorioContabil + "</CNPJ></autXML>");

                        t_2.Append(strXml_2.Substring(strXml_2.IndexOf("</dest>") + 7,
                            strXml_2.Length - (strXml_2.IndexOf("</dest>") + 7)));
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    strXml_2 = t_2.ToString();
                }

                SW_2.Close();

                try
                {
                    var x509SN_2 = string.Empty;

                    if (x509Certificado != null)
                    {
                        x509SN_2 = x509Certificado.Subject;
                    }

                    X509Certificate2 certificado_2 = new X509Certificate2();
                    X509Store st_2 = new X509Store("MY", StoreLocation.CurrentUser);
                    st_2.Open(OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection colecao_2 = st_2.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, x509SN_2, false);
                    if (colecao_2.Count == 0)
                    {
                        retorno = false;
                        throw new Exception("Problemas com o certificado digital.");
                    }
                    else
                    {
                        if (Empresa.X509Certificado.NotAfter < DateTime.Now)
                        {
                            retorno = false;
                            throw new Exception("Certificado digital vencido.");
                        }

                        certificado_2 = colecao_2[0];
                    }

                    String x509Alg_2 = certificado_2.GetKeyAlgorithm();

                    XmlDocument doc2_2 = new XmlDocument();
                    doc2_2.PreserveWhitespace = false;
                    try
                    {
                        doc2_2.LoadXml(strXml_2);

                        int confirmaContem_2 = 0;

                        if (strUri == null)
                        {
                            strUri = new string[1] {"infNFe"};
                        }

                        foreach (string uriEach_2 in strUri)
                        {
                            confirmaContem_2 = doc2_2.GetElementsByTagName(prefixo + uriEach_2).Count;

                            if (confirmaContem_2 > 0)
                            {
                                break;
                            }
                        }

                        if (confirmaContem_2 == 0)
                        {
                            retorno = false;
                            throw new Exception("A tag de assinatura " + strUri[0].Trim() + " não existe no XML.");
                        }
                        if (confirmaContem_2 > 1)
                        {
                            retorno = false;
                            throw new Exception("A tag de assinatura " + strUri[0].Trim() + " não é unica.");
                        }
                        else
                        {
                            if (doc2_2.GetElementsByTagName("Signature").Count == 0)
                            {
                                try
                                {
                                    XMLStringAssinado = doc2_2.OuterXml;

                                    foreach (var tagAssinatura in strUri)
                                    {
                                        SignedXml signedXml = new SignedXml(doc2_2); // Cria um objeto SignedXml a partir do arquivo xml.
                                        signedXml.SigningKey = certificado_2.PrivateKey; // Adiciona a chave privada ao processo de assinatura

                                        Reference reference = new Reference();
                                        reference.Uri = "";
                                        XmlNode noRaiz = null;

                                        // Pega o uri que deve ser assinada.
                                        XmlNodeList elemento = doc2_2.GetElementsByTagName(prefixo + tagAssinatura);
                                        if (elemento.Count != 0)
                                        {

                                            noRaiz = ((XmlElement)elemento[0]).ParentNode;

                                            foreach (System.Xml.XmlAttribute att in doc2_2.GetElementsByTagName(prefixo + tagAssinatura).Item(0).Attributes)
                                            {
                                                if (att.Name.ToUpper() == "ID")
                                                {
                                                    reference.Uri = "#" + att.InnerText;
                                                }
                                            }

                                            XmlDsigEnvelopedSignatureTransform env2;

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
                                            keyInfo.AddClause(new KeyInfoX509Data(certificado_2));

                                            signedXml.KeyInfo = keyInfo;

                                            // Computa a assinatura.
                                            signedXml.ComputeSignature();

                                            // Recupera a representação XML de assinatura e armazena ela em um objeto xmlDocument.
                                            XmlElement xmlDigitalSignature = signedXml.GetXml();
                                            sDigitalSignature = xmlDigitalSignature.InnerXml;

                                            noRaiz.AppendChild(doc2_2.ImportNode(xmlDigitalSignature, true));

                                            XMLDoc = new XmlDocument();
                                            XMLDoc.PreserveWhitespace = false;
                                            XMLDoc = doc2_2;

                                            XMLStringAssinado = XMLDoc.OuterXml;
                                            doc2_2.LoadXml(XMLStringAssinado);
                                        }
                                    }

                                    using (StreamWriter SW_ = File.CreateText(strArqXMLAssinado))
                                    {
                                        SW_.Write(XMLStringAssinado);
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
                if (SW_2 != null)
                {
                    SW_2.Close();
                    SW_2.Dispose();
                }
                SW_2 = null;
            }
            return retorno;
        }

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
