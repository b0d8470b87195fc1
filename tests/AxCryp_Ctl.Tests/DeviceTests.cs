/*
 * Tests the crypto control through a base fixture that supplies an attached control, a devices
 * directory and an Open helper. Each test makes a series of calls and then reads the outcome from
 * ErrCode, strResult and lenResult, not only from return values. Later calls depend on earlier
 * state: data and certificate calls need an open device, and the Ex methods use the PIN and
 * password stored by SetPin and SetPwd.
 */
using System.IO;
using Xunit;

namespace AxCryp_Ctl.Tests
{
    public class DeviceTests : AttachedTest
    {
        [Fact]
        public void ListsReadersAndUsers()
        {
            // With no arguments the names are joined by '#'. The two-argument form changes the
            // separator, and lenResult is 9, the length of "KEY1,KEY2".
            Assert.Equal(2, this.ctl.GetReaderList());
            Assert.Equal("KEY1#KEY2", this.ctl.strResult);
            Assert.Equal(2, this.ctl.GetReaderList(',', 0));
            Assert.Equal("KEY1,KEY2", this.ctl.strResult);
            Assert.Equal(9, this.ctl.lenResult);
            Assert.Equal(2, this.ctl.GetUserList());
            Assert.Equal("Test User#Test User", this.ctl.strResult);
        }

        [Fact]
        public void OpensWithTheRightPinOnlyAndCloses()
        {
            // All three opens must fail: a wrong PIN, a second argument of OTHER, and an unknown
            // reader name.
            this.ctl.OpenDevice("KEY1", "", 1, "000000");
            Assert.NotEqual(0, this.ctl.ErrCode);
            Assert.Equal(0, this.ctl.IsDeviceOpened());
            this.ctl.OpenDevice("KEY1", "OTHER", 1, "");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.OpenDevice("NOKEY", "", 1, "");
            Assert.NotEqual(0, this.ctl.ErrCode);

            // The test expects the parameterless overload to succeed where the explicit calls
            // above failed.
            this.ctl.OpenDevice();
            Assert.Equal(0, this.ctl.ErrCode);
            Assert.Equal(1, this.ctl.IsDeviceOpened());
            Assert.Equal(1, this.ctl.GetDeviceStatus());
            Assert.Equal(1, this.ctl.GetProvType());
            // Deleting the reader's pfx file makes GetDeviceStatus return 0 while the device is
            // still open, so the status is checked on each call.
            File.Delete(Path.Combine(this.devices, "KEY1.pfx"));
            Assert.Equal(0, this.ctl.GetDeviceStatus());
            this.ctl.CloseDevice();
            Assert.Equal(0, this.ctl.IsDeviceOpened());
        }

        [Fact]
        public void ChecksAndChangesThePin()
        {
            this.ctl.OpenDevice("KEY2", "KEY2", 1, "");
            // The PIN 000000 is rejected, and ChangePin fails when given it as the old PIN. The
            // change succeeds only from 123456, after which 123456 no longer verifies.
            this.ctl.VerifyPin("000000");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.ChangePin("000000", "654321");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.ChangePin("123456", "654321");
            Assert.Equal(0, this.ctl.ErrCode);
            this.ctl.VerifyPin("123456");
            Assert.NotEqual(0, this.ctl.ErrCode);

            // ChangePinEx takes the stored PIN 654321 as the old value and the stored password
            // 111111 as the new one. Afterwards VerifyPinEx fails with the stored 654321 until the
            // stored PIN is set to 111111.
            this.ctl.SetPin("654321");
            this.ctl.SetPwd("111111");
            this.ctl.ChangePinEx();
            Assert.Equal(0, this.ctl.ErrCode);
            this.ctl.VerifyPinEx();
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.SetPin("111111");
            this.ctl.VerifyPinEx();
            Assert.Equal(0, this.ctl.ErrCode);
            this.ctl.VerifyPin("111111");
            Assert.Equal(0, this.ctl.ErrCode);
        }

        [Fact]
        public void HoldsValuesAndTheKeysData()
        {
            this.ctl.SetPin("1234");
            this.ctl.SetPwd("abcd");
            this.ctl.GetPin();
            Assert.Equal("1234", this.ctl.strResult);
            this.ctl.GetPwd();
            Assert.Equal("abcd", this.ctl.strResult);
            this.ctl.ClearPin();
            this.ctl.GetPin();
            Assert.Equal("", this.ctl.strResult);
            this.ctl.ClearPwd();
            this.ctl.GetPwd();
            Assert.Equal("", this.ctl.strResult);

            // SetData fails while no device is open. After opening, the value survives a close and
            // reopen.
            this.ctl.SetData("kept");
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.Open();
            this.ctl.SetData("kept \u00e9");
            this.ctl.CloseDevice();
            this.Open();
            this.ctl.GetData();
            Assert.Equal("kept \u00e9", this.ctl.strResult);
            // lenResult counts bytes, not characters: "kept é" has 6 characters, and é takes two
            // bytes in UTF-8, giving 7.
            Assert.Equal(7, this.ctl.lenResult);
            this.ctl.ClearData();
            this.ctl.GetData();
            Assert.Equal("", this.ctl.strResult);
        }

        [Fact]
        public void ReadsTheCertificateAndItsUserInfo()
        {
            // ReadCert fails before a device is opened, and slot 3 is rejected. Slots 1 and 2
            // return the same certificate for this key.
            this.ctl.ReadCert(1);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.OpenDeviceGetInfo("KEY1", "", 1, "");
            Assert.Equal("Test User", this.ctl.strResult);
            this.ctl.ReadCert(3);
            Assert.NotEqual(0, this.ctl.ErrCode);
            this.ctl.ReadCert(1);
            Assert.Equal(0, this.ctl.ErrCode);
            string cert = this.ctl.strResult;
            this.ctl.ReadCert(2);
            Assert.Equal(cert, this.ctl.strResult);
            this.ctl.GetUserInfo();
            Assert.Equal("Test User", this.ctl.strResult);

            Assert.Equal("Test User", this.ctl.GetUserInfoFromCert(cert, 1));
            // Type 2 returns the subject even when given an empty certificate string.
            Assert.Equal("CN=Test User", this.ctl.GetUserInfoFromCert("", 2));
            Assert.Equal("CN=Test User", this.ctl.GetUserInfoFromCert(cert, 3));
            // Types 5 and 6 return 14-character dates whose first four digits differ by 20. The
            // type 6 result is also put in strResult, and type 7 is rejected.
            string from = (string)this.ctl.GetUserInfoFromCert(cert, 5);
            string to = (string)this.ctl.GetUserInfoFromCert(cert, 6);
            Assert.Equal(to, this.ctl.strResult);
            Assert.Equal(14, from.Length);
            Assert.Equal(int.Parse(from.Substring(0, 4)) + 20, int.Parse(to.Substring(0, 4)));
            this.ctl.GetUserInfoFromCert(cert, 7);
            Assert.NotEqual(0, this.ctl.ErrCode);
        }
    }
}
