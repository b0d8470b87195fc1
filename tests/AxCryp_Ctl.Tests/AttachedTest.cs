using System;
using System.IO;
using Cryp_Ctl;
using Xunit;

// The tests point the stand-in's key folder (a process-wide setting) at a copy of their own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AxCryp_Ctl.Tests
{
    // The control as a caller's form holds it: the stand-in attached, over a copy of the sample key as KEY1 and KEY2.
    public abstract class AttachedTest : IDisposable
    {
        protected readonly AxCryptCtl ctl = new AxCryptCtl();
        protected readonly string devices = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        protected AttachedTest()
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");
            Directory.CreateDirectory(this.devices);
            foreach (string name in new[] { "KEY1", "KEY2" })
            {
                File.Copy(Path.Combine(sample, "KEY1.pfx"), Path.Combine(this.devices, name + ".pfx"));
                File.Copy(Path.Combine(sample, "KEY1.pin"), Path.Combine(this.devices, name + ".pin"));
            }
            Environment.SetEnvironmentVariable("CRYPTCTL_DEVICES", this.devices);
            OcxSite.Attach(this.ctl, new CryptCtlClass());
        }

        protected void Open()
        {
            this.ctl.OpenDevice("KEY1", "", 1, "123456");
            Assert.Equal(0, this.ctl.ErrCode);
        }

        public void Dispose()
        {
            this.ctl.Dispose();
            Environment.SetEnvironmentVariable("CRYPTCTL_DEVICES", null);
            Directory.Delete(this.devices, true);
        }
    }
}
