/*
 * Runs four control calls in order (listing readers, opening the key with the PIN, signing the
 * text and verifying that signature) and stops at the first call whose ErrCode is not zero. The
 * exit code is 2 for wrong arguments, 1 for a failed step and 0 otherwise.
 */
using System;
using AxCryp_Ctl;
using Cryp_Ctl;

namespace Example
{
    // Hosts the control as a form would (attached, not shown) and signs a text with the first key.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example.exe PIN TEXT");
                return 2;
            }
            using (AxCryptCtl ctl = new AxCryptCtl())
            {
                OcxSite.Attach(ctl, new CryptCtlClass());
                ctl.GetReaderList();
                if (!Program.Step(ctl, "readers"))
                {
                    return 1;
                }
                ctl.OpenDeviceGetInfo("", "", 1, args[0]);
                if (!Program.Step(ctl, "open"))
                {
                    return 1;
                }
                ctl.SignData(args[1], -1, "SHA1");
                if (!Program.Step(ctl, "signature"))
                {
                    return 1;
                }
                ctl.VerifySign(ctl.strResult, args[1], -1);
                if (!Program.Step(ctl, "verified, signer's certificate"))
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the ErrCode, ErrMsg and strResult left by the call just made, so it must run
        /// before the next call replaces them.
        /// </summary>
        private static bool Step(AxCryptCtl ctl, string step)
        {
            Console.WriteLine(ctl.ErrCode == 0 ? step + ": " + ctl.strResult : step + " failed: ErrCode " + ctl.ErrCode + ", ErrMsg " + ctl.ErrMsg);
            return ctl.ErrCode == 0;
        }
    }
}
