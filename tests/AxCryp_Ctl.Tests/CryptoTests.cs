/*
 * Drives the attached control's crypto calls end to end against the sample key, and checks ErrCode
 * and strResult right after each call because every call overwrites both. Most tests first open
 * KEY1 with its PIN through Open. Base64 results from one call, such as a signature or a
 * certificate, feed the next call, so the order of calls inside a test matters.
 */
using System.IO;
using Xunit;

namespace AxCryp_Ctl.Tests
{
    public class CryptoTests : AttachedTest
    {
        /// <summary>
        /// Signs with SHA256 and a fixed signing time, and requires success. Bit 1 of flags keeps
        /// the text inside the signature, while 0 leaves the text out.
        /// </summary>
        private string Signed(string text, int flags)
        {
            this.ctl.SignData(text, -1, "SHA256", "20260101120000", ref flags);
            Assert.Equal(0, this.ctl.ErrCode);
            return this.ctl.strResult;
        }

        /// <summary>
        /// Returns the open key's certificate in base64. Tests compare it with the signer
        /// certificate that VerifySign returns, or pass it as the recipient or the expected signer.
        /// </summary>
        private string Cert()
        {
            this.ctl.ReadCert(1);
            return this.ctl.strResult;
        }

        [Fact]
        public void DigestsByName()
        {
            // Length 3 hashes only the first three bytes of the text, not all six.
            this.ctl.DigestData("abcdef", 3, "SHA1");
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", this.ctl.strResult);
            Assert.Equal(0, this.ctl.ErrCode);
            // An unknown digest name sets ErrCode, and ErrMsg names the call that failed.
            this.ctl.DigestData("abc", -1, "NOSUCH");
            Assert.NotEqual(0, this.ctl.ErrCode);
            Assert.Contains("DigestData", this.ctl.ErrMsg);
        }

        [Fact]
        public void SignsOnlyAfterThePinIsVerified()
        {
            // An empty PIN opens the key without logging in, so this first signing fails.
            // VerifyPin then logs in on the same open device.
            this.ctl.OpenDevice("KEY1", "", 1, "");
            this.ctl.SignData("text", -1, "SHA1");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.VerifyPin("123456");
            this.ctl.SignData("text", -1, "SHA1");
            Assert.Equal(0, this.ctl.ErrCode);
        }

        [Fact]
        public void SignsAndVerifiesData()
        {
            this.Open();
            // An empty digest name signs with SHA1. The signature made here holds no text, which
            // is why verifying it with empty text fails below.
            this.ctl.SignData("text", -1, "");
            string detached = this.ctl.strResult;
            // With no certificate given, the signer's certificate is taken from the signature
            // itself and returned in strResult. It must equal the key's own certificate.
            this.ctl.VerifySign(detached, "text", -1);
            Assert.Equal(0, this.ctl.ErrCode);
            Assert.Equal(this.Cert(), this.ctl.strResult);
            // Changing one letter changes the digest, so verification fails.
            this.ctl.VerifySign(detached, "texT", -1);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.VerifySign(detached, "", 0);
            Assert.NotEqual(0, this.ctl.ErrCode);

            // Flags 1 keeps the text inside, so the signature verifies with no text given and
            // GetSrcData gets the text back.
            string inside = this.Signed("text", 1);
            this.ctl.VerifySign(inside, "", 0, this.Cert());
            Assert.Equal(0, this.ctl.ErrCode);
            this.ctl.GetSrcData(inside);
            Assert.Equal("text", this.ctl.strResult);
        }

        [Fact]
        public void SignsAndVerifiesAFile()
        {
            this.Open();
            string file = Path.Combine(this.devices, "signed.txt");
            File.WriteAllText(file, "file text");
            // The signature is kept so it can be checked again after the file changes.
            this.ctl.SignFile(file, "SHA1");
            string signature = this.ctl.strResult;
            this.ctl.VerifySignFile(signature, file);
            Assert.Equal(0, this.ctl.ErrCode);
            int flags = 0;
            // With a certificate given, VerifySignFile checks that this certificate is the signer.
            this.ctl.SignFile(file, "SHA256", "", ref flags);
            this.ctl.VerifySignFile(this.ctl.strResult, file, this.Cert());
            Assert.Equal(0, this.ctl.ErrCode);
            // Appending one byte after signing makes the saved signature fail on the changed file.
            File.AppendAllText(file, "!");
            this.ctl.VerifySignFile(signature, file);
            Assert.NotEqual(0, this.ctl.ErrCode);
        }

        [Fact]
        public void DetachesAndAttachesTheData()
        {
            this.Open();
            string inside = this.Signed("text", 1);
            // Detaching drops the text, so GetSrcData fails. The certificates stay, so verifying
            // with the text and no certificate still works.
            this.ctl.SignedDataDetach(inside);
            string detached = this.ctl.strResult;
            this.ctl.GetSrcData(detached);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.VerifySign(detached, "text", -1);
            Assert.Equal(0, this.ctl.ErrCode);

            // Attaching puts the text back, so the result verifies alone and yields the text.
            this.ctl.SignedDataAttach("text", -1, detached);
            string attached = this.ctl.strResult;
            this.ctl.VerifySign(attached, "", 0);
            Assert.Equal(0, this.ctl.ErrCode);
            this.ctl.GetSrcData(attached);
            Assert.Equal("text", this.ctl.strResult);

            // Flags 0 also drops the certificates, so verifying fails unless the signer's
            // certificate is passed in.
            this.ctl.SignedDataDetach(inside, 0);
            string bare = this.ctl.strResult;
            this.ctl.VerifySign(bare, "text", -1);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.VerifySign(bare, "text", -1, this.Cert());
            Assert.Equal(0, this.ctl.ErrCode);
        }

        [Fact]
        public void EnvelopesAndOpensData()
        {
            this.Open();
            // Length 6 envelops only "secret" out of "secret text", addressed to the key's own
            // certificate with AES128. Opening the envelope gives back those six bytes.
            this.ctl.EnvelopData("secret text", 6, "AES128", this.Cert());
            string plain = this.ctl.strResult;
            this.ctl.UnenvelopData(plain, -1);
            Assert.Equal("secret", this.ctl.strResult);

            // An empty recipient uses the open key's certificate. A digest name makes the envelope
            // carry a signed copy, which UnenvelopData verifies against the given certificate
            // before returning the text.
            this.ctl.EnvelopData("secret", -1, "", "", "SHA1", "", 0);
            this.ctl.UnenvelopData(this.ctl.strResult, -1, this.Cert());
            Assert.Equal(0, this.ctl.ErrCode);
            Assert.Equal("secret", this.ctl.strResult);

            // An unknown cipher name fails.
            this.ctl.EnvelopData("secret", -1, "RC4", "");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.CloseDevice();
            // Reopening without a PIN leaves no verified login, so the private key cannot open the
            // earlier envelope.
            this.ctl.OpenDevice("KEY1", "", 1, "");
            this.ctl.UnenvelopData(plain, -1);
            Assert.NotEqual(0, this.ctl.ErrCode);
        }

        [Fact]
        public void AuthenticatesTheClient()
        {
            // ClientHello needs an open device, so it fails before Open.
            this.ctl.ClientHello(0);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.Open();
            this.ctl.ClientHello(0);
            string hello = this.ctl.strResult;
            this.ctl.ClientAuth("server hello");
            Assert.Equal(0, this.ctl.ErrCode);
            // ClientAuth signs the hello followed by the server's text, so its result must verify
            // against that joined string.
            this.ctl.VerifySign(this.ctl.strResult, hello + "server hello", -1);
            Assert.Equal(0, this.ctl.ErrCode);
        }

        [Fact]
        public void EncryptsToThePublicKeyAndDecrypts()
        {
            this.Open();
            // Key numbers 1 and 2 both name the key's single key pair, so data encrypted with
            // number 1 decrypts with number 2. An empty algorithm name means RSA.
            this.ctl.PublicEncrypt("secret", -1, "RSA", 1, "");
            string encrypted = this.ctl.strResult;
            this.ctl.PrivateDecrypt(encrypted, "", 2);
            Assert.Equal("secret", this.ctl.strResult);
            // When a certificate is given, key number 0 is not checked.
            this.ctl.PublicEncrypt("secret", -1, "", 0, this.Cert());
            this.ctl.PrivateDecrypt(this.ctl.strResult, "RSA", 1);
            Assert.Equal("secret", this.ctl.strResult);
            // SM2 is refused as an unknown algorithm.
            this.ctl.PublicEncrypt("secret", -1, "SM2", 1, "");
            Assert.NotEqual(0, this.ctl.ErrCode);
            // Key number 3 is refused before any decryption.
            this.ctl.PrivateDecrypt(encrypted, "RSA", 3);
            Assert.NotEqual(0, this.ctl.ErrCode);
        }
    }
}
