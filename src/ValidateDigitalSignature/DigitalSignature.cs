/*
 * Checks whether a file carries an embedded signature that Windows finds intact and whose signer
 * certificate was issued by a root certificate embedded in this assembly, and then checks that
 * certificate against the CRLs it names. IsFileSignedByTelteRa drives the whole flow. It uses
 * WinTrust for the integrity check and BouncyCastle to parse the signer certificate. It tries each
 * embedded root in turn, then fetches each CRL through GetCrl(url). GetCrl(url) reads a per-user
 * registry cache first and falls back to an HTTP download, which it stores back into that cache.
 */
using Microsoft.Win32;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Security.WinTrust;

namespace ValidateDigitalSignature
{
    static class DigitalSignature
    {
        public enum ValidateDigitalSignatureReturnCodes
        {
            Valid = 0,
            NotSigned = 1,
            CertificateRevoked = 2,
            TrustedRootNotFound = 3
        }

        /// <summary>
        /// The first embedded root whose public key verifies the signer certificate decides the
        /// outcome, and later roots are not tried. If no root verifies it, the result is NotSigned.
        /// A CRL that cannot be fetched or is not signed by that root is skipped, so with no
        /// network or no cached CRL a correctly chained certificate comes back Valid.
        /// </summary>
        public static ValidateDigitalSignatureReturnCodes IsFileSignedByTelteRa(string filename)
        {
            X509CertificateParser parser = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate cert = null;
            try
            {
                // The signature must match the file's contents; whether its signer is trusted is
                // decided below against the embedded root, which Windows need not know.
                var trust = WinTrust.VerifyEmbeddedSignature(filename);
                // ErrorUntrustedRoot and ErrorChaining are let through because only the embedded
                // roots below decide trust; any other WinTrust result, such as a tampered file,
                // counts as unsigned.
                if (WinVerifyTrustResult.Success != trust && WinVerifyTrustResult.ErrorUntrustedRoot != trust && WinVerifyTrustResult.ErrorChaining != trust)
                    return ValidateDigitalSignatureReturnCodes.NotSigned;
                // For a signed file, the X509Certificate2 file constructor loads the signer
                // certificate from the embedded signature.
                byte[] bytes = new System.Security.Cryptography.X509Certificates.X509Certificate2(filename).RawData;
                cert = parser.ReadCertificate(bytes);
            }
            catch (Exception)
            {
                // Any failure here maps to NotSigned, including a missing signature and a
                // certificate BouncyCastle cannot parse.
                return ValidateDigitalSignatureReturnCodes.NotSigned;
            }
            var roots = GetEmbeddedRootCertificates();
            if (roots.Count == 0)
                return ValidateDigitalSignatureReturnCodes.TrustedRootNotFound;
            foreach (var root in roots)
            {
                var root_cert = parser.ReadCertificate(root.RawData);
                // A root resource that parses to null stops the search with TrustedRootNotFound
                // instead of moving on to the next root.
                if (root_cert == null)
                    return ValidateDigitalSignatureReturnCodes.TrustedRootNotFound;
                try
                {
                    // Verify throws when the certificate's signature was not made with this root's
                    // key, and the catch then moves on to the next root.
                    cert.Verify(root_cert.GetPublicKey());
                }
                catch
                {
                    continue;
                }
                foreach (var distribution_point in GetDistributionPoints(cert))
                {
                    var crl = GetCrl(distribution_point);
                    if( null!=crl )
                    {
                        try
                        {
                            // The CRL must be signed by the same root that issued the certificate,
                            // otherwise this distribution point is ignored.
                            crl.Verify(root_cert.GetPublicKey());
                        }
                        catch
                        {
                            continue;
                        }
                        if( crl.IsRevoked(cert))
                        {
                            return ValidateDigitalSignatureReturnCodes.CertificateRevoked;
                        }
                    }
                }
                return ValidateDigitalSignatureReturnCodes.Valid;
            }
            return ValidateDigitalSignatureReturnCodes.NotSigned;
        }

        static DistributionPoint[] GetDistributionPoints(Org.BouncyCastle.X509.X509Certificate cert)
        {
            // The extension value is an OCTET STRING wrapping the DER-encoded distribution point
            // sequence, so GetOctets unwraps it before parsing.
            byte[] bytes = cert.GetExtensionValue(X509Extensions.CrlDistributionPoints).GetOctets();
            var x509 = Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(bytes);
            var crl_distribution_points = CrlDistPoint.GetInstance(x509);
            return crl_distribution_points.GetDistributionPoints();
        }

        static X509Crl GetCrl(DistributionPoint distributionPoint)
        {
            var distribution_point_name = distributionPoint.DistributionPointName;
            var names = GeneralNames.GetInstance(distribution_point_name.Name).GetNames();
            // Exactly one general name per distribution point is accepted; any other count throws,
            // and the exception is not caught by IsFileSignedByTelteRa.
            if (names.Length != 1)
                throw new Exception("Unexpected DistributionPointName: " + distribution_point_name.Name);
            return GetCrl(names[0].Name.ToString());
        }

        #region CRL retrieval and cache code
        /// <summary>
        /// The cache is the HKCU key Software\TelteRa\CrlCache, with one binary value per CRL URL.
        /// A cached CRL is returned only while ThisUpdate &lt;= now &lt;= NextUpdate in UTC. For
        /// example, a CRL whose NextUpdate passed an hour ago yields null, which makes GetCrl
        /// download it again.
        /// </summary>
        static X509Crl GetCachedCrl(string url)
        {
            if (String.IsNullOrEmpty(url))
                return null;
            var reg = Registry.CurrentUser.OpenSubKey("Software\\TelteRa\\CrlCache");
            if (null == reg)
                return null;
            byte[] bytes = (byte[])reg.GetValue(url);
            reg.Close();
            if (null == bytes)
                return null;

            X509CrlParser p = new X509CrlParser();
            var crl = p.ReadCrl(bytes);
            if (crl.ThisUpdate > DateTime.Now.ToUniversalTime())
                return null;
            if (crl.NextUpdate.Value < DateTime.Now.ToUniversalTime())
                return null;
            // the CRL is valid for now
            return crl;
        }

        static void SetCachedCrl(string url, X509Crl crl)
        {
            // CreateSubKey creates the key if it does not exist, and SetValue overwrites any
            // earlier CRL stored under the same URL.
            var reg = Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\CrlCache");
            if (null == reg)
                return;
            reg.SetValue(url, crl.GetEncoded(), RegistryValueKind.Binary);
            reg.Close();
        }

        /// <summary>
        /// Returns null when Rhino disallows internet access, when the URL is empty, or when the
        /// download or parse fails. Callers treat null as "no CRL". The internet check comes before
        /// the cache lookup, so cached CRLs are not consulted while access is disallowed.
        /// </summary>
        static X509Crl GetCrl(string url)
        {
            if (!Rhino.RhinoApp.IsInternetAccessAllowed )
                return null;

            if (String.IsNullOrEmpty(url))
                return null;
            X509Crl crl = GetCachedCrl(url);
            if (null != crl)
                return crl;

            var tmp = Path.GetTempFileName();
            try
            {
                using( var client = new HttpClient())
                {
                    // The async download runs on a thread-pool thread so that blocking on its
                    // result does not wait on the caller's synchronization context.
                    byte[] bytes = Task.Run(() => client.GetByteArrayAsync(url)).GetAwaiter().GetResult();
                    File.WriteAllBytes(tmp, bytes);
                }
                var p = new X509CrlParser();
                using (var sr = new StreamReader(tmp))
                    crl = p.ReadCrl(sr.BaseStream);
                // The CRL is cached as soon as it parses, so later calls inside its validity
                // window read it from the registry.
                SetCachedCrl(url, crl);
                return crl;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The temporary file is removed on both success and failure.
                File.Delete(tmp);
            }
        }
        #endregion

        /// <summary>
        /// Compares the arrays element by element and returns false at the first length or byte
        /// difference.
        /// </summary>
        static bool AreByteArraysIdentical(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            for( int i=0; i<a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Collects every manifest resource whose name ends with TelteRaCA.crt. Each one is read as
        /// text, re-encoded as UTF-16 bytes and loaded as a certificate. If no resource matches,
        /// the list is empty and IsFileSignedByTelteRa reports TrustedRootNotFound.
        /// </summary>
        static List< X509Certificate2 > GetEmbeddedRootCertificates()
        {
            var rc = new List<X509Certificate2>();
            Assembly dll = Assembly.GetExecutingAssembly();
            foreach (string name in dll.GetManifestResourceNames())
            {
                if (name.EndsWith("TelteRaCA.crt"))
                {
                    var stream = dll.GetManifestResourceStream(name);
                    var sr = new StreamReader(stream);
                    string cert_string = sr.ReadToEnd();
                    byte[] bytes = System.Text.Encoding.Unicode.GetBytes(cert_string);
                    sr.Close();
                    stream.Close();
                    rc.Add(new X509Certificate2(bytes));
                }
            }
            return rc;
        }

        static bool CheckCrl(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            var chain = new System.Security.Cryptography.X509Certificates.X509Chain();
            chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
            chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.ExcludeRoot;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1000);
            chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            chain.Build(certificate);

            foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus status in chain.ChainStatus)
            {

                Console.WriteLine("{0} = {1}", status.Status, status.StatusInformation);

            }
            return false;
        }
    }
}
