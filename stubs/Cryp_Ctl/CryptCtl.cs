// Stand-in for the control's type library Cryp_Ctl: the ActiveX
// control is not on this machine, so its interfaces are declared here with exactly the members
// that AxCryp_Ctl.AxCryptCtl calls, in the form it calls them.
namespace Cryp_Ctl
{
    public interface _CryptCtl
    {
        string strResult { get; set; }

        int lenResult { get; set; }

        int ErrCode { get; set; }

        string ErrMsg { get; set; }

        int GetReaderList(int cDivided, int bPresent);

        int GetUserList();

        void GetUserInfo();

        void OpenDeviceGetInfo(string strProvider, string strContainer, int nProvType, string passwd);

        void OpenDevice(string strProvider, string strContainer, int nProvType, string passwd);

        void CloseDevice();

        int IsDeviceOpened();

        int GetDeviceStatus();

        object GetProvType();

        void SetPin(string strPwd);

        void GetPin();

        void ClearPin();

        void SetPwd(string strPwd);

        void GetPwd();

        void ClearPwd();

        void SetData(string strData);

        void GetData();

        void ClearData();

        void ReadCert(int certNo);

        object GetUserInfoFromCert(string strCert, int nCertInfoNo);

        void VerifyPin(string passwd);

        void VerifyPinEx();

        void ChangePin(string passwd, string newPasswd);

        void ChangePinEx();

        void DigestData(string strData, int lenData, string strAlgid);

        void SignData(string strData, int lenData, string strSignAlgId, string strTime, ref int flags);

        void SignFile(string strFileName, string strSignAlgId, string strTime, ref int flags);

        void VerifySign(string strSignedData, string strSrcData, int lenSrcData, string strCert);

        void VerifySignFile(string strSignedData, object strFileName, string strCert);

        void SignedDataAttach(string strSrcData, int lenSrcData, string strSignedData);

        void SignedDataDetach(string strSignedData, int dwFlags);

        void GetSrcData(string strSignedData);

        void EnvelopData(string strData, int lenData, string strEncAlgid, string strRecipientCert, string strSignAlgId, string strTime, int flags);

        void UnenvelopData(string strEnvelopedData, int lenEnvelopedData, string strSignerCert);

        void ClientHello(int dwFlags);

        void ClientAuth(string strServerHello);

        void PublicEncrypt(string strData, int lenData, string strEncAlgid, int dwKeySpec, string strKeyInfo);

        void PrivateDecrypt(string strEncedData, string strEncAlgid, int dwKeySpec);
    }

    public interface __CryptCtl
    {
    }
}
