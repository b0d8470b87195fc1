/*
 * Checks that a control created without hosting its ActiveX object throws
 * InvalidActiveXStateException on both property reads and method calls.
 */
using System.Windows.Forms;
using AxCryp_Ctl;
using Xunit;

namespace AxCryp_Ctl.Tests
{
    public class UnattachedTests
    {
        [Fact]
        public void MembersThrowWithoutTheControl()
        {
            using (AxCryptCtl ctl = new AxCryptCtl())
            {
                Assert.Throws<AxHost.InvalidActiveXStateException>(() => ctl.strResult);
                Assert.Throws<AxHost.InvalidActiveXStateException>(() => ctl.OpenDevice());
            }
        }
    }
}
