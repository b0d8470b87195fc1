// Stand-in for the crypto ActiveX control and its USB key:
// a key is NAME.pfx with NAME.pin (and NAME.dat) in the devices folder, and the crypto is done
// with BouncyCastle. Every member reports a failure in ErrCode/ErrMsg instead of throwing.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using CmsAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using X509Name = Org.BouncyCastle.Asn1.X509.X509Name;

namespace Cryp_Ctl
{
    public class CryptCtlClass : _CryptCtl
    {
        private string pin = "";
        private string pwd = "";
        private string device;
        private bool pinVerified;
        private int provType;
        private string hello;

        public string strResult { get; set; }

        public int lenResult { get; set; }

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }

        public int GetReaderList(int cDivided, int bPresent)
        {
            return this.Run(() =>
            {
                string[] readers = CryptCtlClass.Readers();
                this.Result(string.Join(((char)cDivided).ToString(), readers));
                return readers.Length;
            }, 0);
        }

        public int GetUserList()
        {
            return this.Run(() =>
            {
                string[] users = CryptCtlClass.Readers().Select(reader => CryptCtlClass.CommonName(CryptCtlClass.CertOf(reader))).ToArray();
                this.Result(string.Join("#", users));
                return users.Length;
            }, 0);
        }

        public void GetUserInfo()
        {
            this.Run(() => this.Result(CryptCtlClass.CommonName(CryptCtlClass.CertOf(this.Opened()))));
        }

        public void OpenDeviceGetInfo(string strProvider, string strContainer, int nProvType, string passwd)
        {
            this.OpenDevice(strProvider, strContainer, nProvType, passwd);
            if (this.ErrCode == 0)
            {
                this.GetUserInfo();
            }
        }

        public void OpenDevice(string strProvider, string strContainer, int nProvType, string passwd)
        {
            this.Run(() =>
            {
                this.device = null;
                this.pinVerified = false;
                string name = string.IsNullOrEmpty(strProvider) ? CryptCtlClass.Readers().FirstOrDefault() : strProvider;
                if (name == null || !File.Exists(CryptCtlClass.KeyFile(name, ".pfx")))
                {
                    throw CryptCtlClass.Fail("no reader named '" + strProvider + "'");
                }
                if (!string.IsNullOrEmpty(strContainer) && strContainer != name)
                {
                    throw CryptCtlClass.Fail("reader " + name + " holds no container '" + strContainer + "'");
                }
                if (!string.IsNullOrEmpty(passwd))
                {
                    this.Login(name, passwd);
                }
                this.device = name;
                this.provType = nProvType;
            });
        }

        public void CloseDevice()
        {
            this.Run(() =>
            {
                this.device = null;
                this.pinVerified = false;
            });
        }

        public int IsDeviceOpened()
        {
            return this.Run(() => this.device != null ? 1 : 0, 0);
        }

        public int GetDeviceStatus()
        {
            return this.Run(() => this.device != null && File.Exists(CryptCtlClass.KeyFile(this.device, ".pfx")) ? 1 : 0, 0);
        }

        public object GetProvType()
        {
            return this.Run<object>(() => this.provType, 0);
        }

        public void SetPin(string strPwd)
        {
            this.Run(() => this.pin = strPwd);
        }

        public void GetPin()
        {
            this.Run(() => this.Result(this.pin));
        }

        public void ClearPin()
        {
            this.Run(() => this.pin = "");
        }

        public void SetPwd(string strPwd)
        {
            this.Run(() => this.pwd = strPwd);
        }

        public void GetPwd()
        {
            this.Run(() => this.Result(this.pwd));
        }

        public void ClearPwd()
        {
            this.Run(() => this.pwd = "");
        }

        public void SetData(string strData)
        {
            this.Run(() => File.WriteAllText(CryptCtlClass.KeyFile(this.Opened(), ".dat"), strData));
        }

        public void GetData()
        {
            this.Run(() =>
            {
                string file = CryptCtlClass.KeyFile(this.Opened(), ".dat");
                this.Result(File.Exists(file) ? File.ReadAllText(file) : "");
            });
        }

        public void ClearData()
        {
            this.Run(() => File.Delete(CryptCtlClass.KeyFile(this.Opened(), ".dat")));
        }

        public void ReadCert(int certNo)
        {
            this.Run(() => this.Result(Convert.ToBase64String(this.OwnCert(certNo).GetEncoded())));
        }

        public object GetUserInfoFromCert(string strCert, int nCertInfoNo)
        {
            return this.Run<object>(() =>
            {
                X509Certificate cert = this.CertOrOwn(strCert);
                string[] info =
                {
                    CryptCtlClass.CommonName(cert),
                    cert.SubjectDN.ToString(),
                    cert.IssuerDN.ToString(),
                    cert.SerialNumber.ToString(16),
                    cert.NotBefore.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                    cert.NotAfter.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                };
                if (nCertInfoNo < 1 || nCertInfoNo > info.Length)
                {
                    throw CryptCtlClass.Fail("no certificate information number " + nCertInfoNo);
                }
                this.Result(info[nCertInfoNo - 1]);
                return info[nCertInfoNo - 1];
            }, "");
        }

        public void VerifyPin(string passwd)
        {
            this.Run(() => this.Login(this.Opened(), passwd));
        }

        public void VerifyPinEx()
        {
            this.VerifyPin(this.pin);
        }

        public void ChangePin(string passwd, string newPasswd)
        {
            this.Run(() =>
            {
                string name = this.Opened();
                this.Login(name, passwd);
                File.WriteAllText(CryptCtlClass.KeyFile(name, ".pin"), CryptCtlClass.PinHash(newPasswd));
            });
        }

        public void ChangePinEx()
        {
            this.ChangePin(this.pin, this.pwd);
        }

        public void DigestData(string strData, int lenData, string strAlgid)
        {
            this.Run(() => this.Result(Convert.ToBase64String(DigestUtilities.CalculateDigest(strAlgid, CryptCtlClass.Bytes(strData, lenData)))));
        }

        public void SignData(string strData, int lenData, string strSignAlgId, string strTime, ref int flags)
        {
            bool inside = (flags & 1) != 0;
            this.Run(() => this.Result(Convert.ToBase64String(this.Sign(CryptCtlClass.Bytes(strData, lenData), strSignAlgId, strTime, inside).GetEncoded())));
        }

        public void SignFile(string strFileName, string strSignAlgId, string strTime, ref int flags)
        {
            bool inside = (flags & 1) != 0;
            this.Run(() => this.Result(Convert.ToBase64String(this.Sign(File.ReadAllBytes(strFileName), strSignAlgId, strTime, inside).GetEncoded())));
        }

        public void VerifySign(string strSignedData, string strSrcData, int lenSrcData, string strCert)
        {
            this.Run(() =>
            {
                byte[] signed = Convert.FromBase64String(strSignedData);
                CmsSignedData signedData = string.IsNullOrEmpty(strSrcData) ? new CmsSignedData(signed) : new CmsSignedData(new CmsProcessableByteArray(CryptCtlClass.Bytes(strSrcData, lenSrcData)), signed);
                this.Result(Convert.ToBase64String(CryptCtlClass.Verify(signedData, strCert).GetEncoded()));
            });
        }

        public void VerifySignFile(string strSignedData, object strFileName, string strCert)
        {
            this.Run(() =>
            {
                CmsSignedData signedData = new CmsSignedData(new CmsProcessableByteArray(File.ReadAllBytes(Convert.ToString(strFileName))), Convert.FromBase64String(strSignedData));
                this.Result(Convert.ToBase64String(CryptCtlClass.Verify(signedData, strCert).GetEncoded()));
            });
        }

        public void SignedDataAttach(string strSrcData, int lenSrcData, string strSignedData)
        {
            this.Run(() => this.Result(CryptCtlClass.Repack(strSignedData, CryptCtlClass.Bytes(strSrcData, lenSrcData), true, true)));
        }

        public void SignedDataDetach(string strSignedData, int dwFlags)
        {
            this.Run(() => this.Result(CryptCtlClass.Repack(strSignedData, null, (dwFlags & 1) != 0, (dwFlags & 2) != 0)));
        }

        public void GetSrcData(string strSignedData)
        {
            this.Run(() => this.Result(Encoding.UTF8.GetString(CryptCtlClass.Inside(new CmsSignedData(Convert.FromBase64String(strSignedData))))));
        }

        public void EnvelopData(string strData, int lenData, string strEncAlgid, string strRecipientCert, string strSignAlgId, string strTime, int flags)
        {
            this.Run(() =>
            {
                X509Certificate recipient = this.CertOrOwn(strRecipientCert);
                byte[] content = CryptCtlClass.Bytes(strData, lenData);
                DerObjectIdentifier contentType = CmsObjectIdentifiers.Data;
                if (!string.IsNullOrEmpty(strSignAlgId))
                {
                    content = this.Sign(content, strSignAlgId, strTime, true).ContentInfo.Content.GetEncoded();
                    contentType = CmsObjectIdentifiers.SignedData;
                }
                CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
                generator.AddKeyTransRecipient(recipient);
                // The generator always names its content Data: name what it encrypted.
                EnvelopedData enveloped = EnvelopedData.GetInstance(generator.Generate(new CmsProcessableByteArray(content), CryptCtlClass.Cipher(strEncAlgid)).ContentInfo.Content);
                EncryptedContentInfo encrypted = enveloped.EncryptedContentInfo;
                enveloped = new EnvelopedData(enveloped.OriginatorInfo, enveloped.RecipientInfos, new EncryptedContentInfo(contentType, encrypted.ContentEncryptionAlgorithm, encrypted.EncryptedContent), enveloped.UnprotectedAttrs);
                this.Result(Convert.ToBase64String(new ContentInfo(CmsObjectIdentifiers.EnvelopedData, enveloped).GetEncoded(Asn1Encodable.Der)));
            });
        }

        public void UnenvelopData(string strEnvelopedData, int lenEnvelopedData, string strSignerCert)
        {
            this.Run(() =>
            {
                X509Certificate own;
                AsymmetricKeyParameter key = this.PrivateKey(out own);
                CmsEnvelopedData enveloped = new CmsEnvelopedData(Convert.FromBase64String(Encoding.UTF8.GetString(CryptCtlClass.Bytes(strEnvelopedData, lenEnvelopedData))));
                RecipientInformation mine = enveloped.GetRecipientInfos().GetFirstRecipient(new RecipientID { Issuer = own.IssuerDN, SerialNumber = own.SerialNumber });
                if (mine == null)
                {
                    throw CryptCtlClass.Fail("the envelope is not for this key");
                }
                byte[] content = mine.GetContent(key);
                if (CmsObjectIdentifiers.SignedData.Equals(EnvelopedData.GetInstance(enveloped.ContentInfo.Content).EncryptedContentInfo.ContentType))
                {
                    CmsSignedData signedData = new CmsSignedData(new ContentInfo(CmsObjectIdentifiers.SignedData, Asn1Object.FromByteArray(content)));
                    CryptCtlClass.Verify(signedData, strSignerCert);
                    content = CryptCtlClass.Inside(signedData);
                }
                this.Result(Encoding.UTF8.GetString(content));
            });
        }

        public void ClientHello(int dwFlags)
        {
            this.Run(() =>
            {
                this.Opened();
                byte[] random = new byte[16];
                new SecureRandom().NextBytes(random);
                this.hello = Convert.ToBase64String(random);
                this.Result(this.hello);
            });
        }

        public void ClientAuth(string strServerHello)
        {
            this.Run(() =>
            {
                if (this.hello == null)
                {
                    throw CryptCtlClass.Fail("no client hello was made");
                }
                this.Result(Convert.ToBase64String(this.Sign(Encoding.UTF8.GetBytes(this.hello + strServerHello), "", "", false).GetEncoded()));
            });
        }

        public void PublicEncrypt(string strData, int lenData, string strEncAlgid, int dwKeySpec, string strKeyInfo)
        {
            this.Run(() =>
            {
                X509Certificate cert = string.IsNullOrEmpty(strKeyInfo) ? this.OwnCert(dwKeySpec) : CryptCtlClass.ParseCert(strKeyInfo);
                this.Result(Convert.ToBase64String(CryptCtlClass.Rsa(strEncAlgid, true, cert.GetPublicKey(), CryptCtlClass.Bytes(strData, lenData))));
            });
        }

        public void PrivateDecrypt(string strEncedData, string strEncAlgid, int dwKeySpec)
        {
            this.Run(() =>
            {
                CryptCtlClass.KeyNumber(dwKeySpec);
                this.Result(Encoding.UTF8.GetString(CryptCtlClass.Rsa(strEncAlgid, false, this.PrivateKey(out _), Convert.FromBase64String(strEncedData))));
            });
        }

        private T Run<T>(Func<T> work, T failed, [CallerMemberName] string member = "")
        {
            this.ErrCode = 0;
            this.ErrMsg = "";
            try
            {
                return work();
            }
            catch (Exception e)
            {
                this.ErrCode = -1;
                this.ErrMsg = member + " failed: " + e.Message;
                return failed;
            }
        }

        private void Run(Action work, [CallerMemberName] string member = "")
        {
            this.Run(() =>
            {
                work();
                return 0;
            }, 0, member);
        }

        private void Result(string value)
        {
            this.strResult = value;
            this.lenResult = Encoding.UTF8.GetByteCount(value);
        }

        private static Exception Fail(string message)
        {
            return new InvalidOperationException(message);
        }

        private static string Devices()
        {
            string devices = Environment.GetEnvironmentVariable("CRYPTCTL_DEVICES");
            return string.IsNullOrEmpty(devices) ? Path.Combine(Path.GetDirectoryName(new Uri(typeof(CryptCtlClass).Assembly.CodeBase).LocalPath), "devices") : devices;
        }

        private static string KeyFile(string name, string extension)
        {
            return Path.Combine(CryptCtlClass.Devices(), name + extension);
        }

        private static string[] Readers()
        {
            string[] readers = Directory.GetFiles(CryptCtlClass.Devices(), "*.pfx").Select(Path.GetFileNameWithoutExtension).ToArray();
            Array.Sort(readers, StringComparer.Ordinal);
            return readers;
        }

        private static Pkcs12Store Load(string name, out string alias)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            using (FileStream file = File.OpenRead(CryptCtlClass.KeyFile(name, ".pfx")))
            {
                store.Load(file, new char[0]);
            }
            alias = store.Aliases.First(store.IsKeyEntry);
            return store;
        }

        private static X509Certificate CertOf(string name)
        {
            string alias;
            return CryptCtlClass.Load(name, out alias).GetCertificate(alias).Certificate;
        }

        private static X509Certificate ParseCert(string cert)
        {
            return new X509Certificate(Convert.FromBase64String(cert));
        }

        private static string CommonName(X509Certificate cert)
        {
            return cert.SubjectDN.GetValueList(X509Name.CN).FirstOrDefault() ?? "";
        }

        private static void KeyNumber(int number)
        {
            if (number != 1 && number != 2)
            {
                throw CryptCtlClass.Fail("the key holds no key or certificate number " + number);
            }
        }

        private static string PinHash(string pin)
        {
            return Hex.ToHexString(DigestUtilities.CalculateDigest("SHA256", Encoding.UTF8.GetBytes(pin ?? "")));
        }

        private static byte[] Bytes(string value, int length)
        {
            byte[] all = Encoding.UTF8.GetBytes(value ?? "");
            return length < 0 || length >= all.Length ? all : all.Take(length).ToArray();
        }

        private string Opened()
        {
            if (this.device == null)
            {
                throw CryptCtlClass.Fail("the device is not opened");
            }
            return this.device;
        }

        private void Login(string name, string passwd)
        {
            if (CryptCtlClass.PinHash(passwd) != File.ReadAllText(CryptCtlClass.KeyFile(name, ".pin")).Trim())
            {
                throw CryptCtlClass.Fail("wrong PIN");
            }
            this.pinVerified = true;
        }

        private AsymmetricKeyParameter PrivateKey(out X509Certificate cert)
        {
            string name = this.Opened();
            if (!this.pinVerified)
            {
                throw CryptCtlClass.Fail("the PIN is not verified");
            }
            string alias;
            Pkcs12Store store = CryptCtlClass.Load(name, out alias);
            cert = store.GetCertificate(alias).Certificate;
            return store.GetKey(alias).Key;
        }

        private X509Certificate CertOrOwn(string cert)
        {
            return string.IsNullOrEmpty(cert) ? CryptCtlClass.CertOf(this.Opened()) : CryptCtlClass.ParseCert(cert);
        }

        private X509Certificate OwnCert(int keySpec)
        {
            CryptCtlClass.KeyNumber(keySpec);
            return CryptCtlClass.CertOf(this.Opened());
        }

        private CmsSignedData Sign(byte[] data, string digest, string time, bool inside)
        {
            X509Certificate cert;
            AsymmetricKeyParameter key = this.PrivateKey(out cert);
            DerObjectIdentifier digestId = DigestUtilities.GetObjectIdentifier(string.IsNullOrEmpty(digest) ? "SHA1" : digest);
            if (digestId == null)
            {
                throw CryptCtlClass.Fail("unknown digest '" + digest + "'");
            }
            AttributeTable signedAttributes = null;
            if (!string.IsNullOrEmpty(time))
            {
                DateTime at = DateTime.ParseExact(time, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                signedAttributes = new AttributeTable(new Asn1EncodableVector(new CmsAttribute(CmsAttributes.SigningTime, new DerSet(new Time(at)))));
            }
            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            generator.AddSigner(key, cert, digestId.Id, signedAttributes, null);
            generator.AddCertificate(cert);
            return generator.Generate(new CmsProcessableByteArray(data), inside);
        }

        private static X509Certificate Verify(CmsSignedData signedData, string strCert)
        {
            if (signedData.SignedContent == null)
            {
                throw CryptCtlClass.Fail("the signature holds no data and none was given");
            }
            X509Certificate wanted = string.IsNullOrEmpty(strCert) ? null : CryptCtlClass.ParseCert(strCert);
            X509Certificate signer = null;
            foreach (SignerInformation info in signedData.GetSignerInfos().GetSigners())
            {
                signer = wanted ?? signedData.GetCertificates().EnumerateMatches(info.SignerID).FirstOrDefault();
                if (signer == null || !info.SignerID.Match(signer))
                {
                    throw CryptCtlClass.Fail(wanted == null ? "the signer's certificate is not in the signature" : "the signer is not that certificate");
                }
                if (!info.Verify(signer.GetPublicKey()))
                {
                    throw CryptCtlClass.Fail("the signature does not verify");
                }
            }
            if (signer == null)
            {
                throw CryptCtlClass.Fail("the signature has no signer");
            }
            return signer;
        }

        private static byte[] Inside(CmsSignedData signedData)
        {
            if (signedData.SignedContent == null)
            {
                throw CryptCtlClass.Fail("the signature holds no data");
            }
            using (MemoryStream content = new MemoryStream())
            {
                signedData.SignedContent.Write(content);
                return content.ToArray();
            }
        }

        private static string Repack(string strSignedData, byte[] content, bool certificates, bool crls)
        {
            SignedData signed = SignedData.GetInstance(new CmsSignedData(Convert.FromBase64String(strSignedData)).ContentInfo.Content);
            ContentInfo encapsulated = new ContentInfo(signed.EncapContentInfo.ContentType, content == null ? null : new DerOctetString(content));
            SignedData repacked = new SignedData(signed.DigestAlgorithms, encapsulated, certificates ? signed.Certificates : null, crls ? signed.CRLs : null, signed.SignerInfos);
            return Convert.ToBase64String(new ContentInfo(CmsObjectIdentifiers.SignedData, repacked).GetEncoded(Asn1Encodable.Der));
        }

        private static string Cipher(string name)
        {
            switch ((name ?? "").ToUpperInvariant())
            {
                case "":
                case "3DES":
                    return CmsEnvelopedGenerator.DesEde3Cbc;
                case "DES":
                    return OiwObjectIdentifiers.DesCbc.Id;
                case "AES128":
                    return CmsEnvelopedGenerator.Aes128Cbc;
                case "AES192":
                    return CmsEnvelopedGenerator.Aes192Cbc;
                case "AES256":
                    return CmsEnvelopedGenerator.Aes256Cbc;
                default:
                    throw CryptCtlClass.Fail("unknown cipher '" + name + "'");
            }
        }

        private static byte[] Rsa(string algorithm, bool encrypt, ICipherParameters key, byte[] data)
        {
            if (!string.IsNullOrEmpty(algorithm) && !string.Equals(algorithm, "RSA", StringComparison.OrdinalIgnoreCase))
            {
                throw CryptCtlClass.Fail("unknown algorithm '" + algorithm + "'");
            }
            IBufferedCipher cipher = CipherUtilities.GetCipher("RSA/NONE/PKCS1Padding");
            cipher.Init(encrypt, key);
            return cipher.DoFinal(data);
        }
    }
}
