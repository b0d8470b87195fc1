/*
 * Exposes a COM ActiveX control to Windows Forms code as a hosted component whose properties and
 * methods mirror the control's interface. AxCryptCtl derives from AxHost, and AttachInterfaces
 * stores the created control's interface in ocx. Each public property and method checks that ocx
 * is set, throws InvalidActiveXStateException if it is not, and otherwise forwards to the control.
 * Several shorter overloads fill the trailing arguments with fixed defaults and call the control
 * through reflection rather than directly. CreateSink connects an AxCryptCtlEventMulticaster to
 * the control's event connection point, and DetachSink disconnects it.
 */
namespace AxCryp_Ctl
{
    /// <summary>
    /// Represents the Windows ActiveX control CryptCtl.
    /// </summary>
    [System.Windows.Forms.AxHost.ClsidAttribute("{3c474273-7f8b-4690-8c34-855c4528658d}")]
    [System.ComponentModel.DesignTimeVisible(true)]
    public class AxCryptCtl : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// The control's COM interface, null until AttachInterfaces succeeds. Because that method
        /// swallows a failed cast, ocx can stay null after the control is created, and the first
        /// member access then throws InvalidActiveXStateException instead of a cast error.
        /// </summary>
        private Cryp_Ctl._CryptCtl ocx;
    
        /// <summary>
        /// Event sink created in CreateSink and handed to the connection point, so the control's
        /// events are delivered to this object.
        /// </summary>
        private AxCryptCtlEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection handle returned when the sink is attached; DetachSink calls Disconnect on it.
        /// If CreateSink failed, this stays null, and the resulting exception in DetachSink is
        /// caught and ignored.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Passes the class id to AxHost, which uses it to create the COM object. It must match the
        /// id in ClsidAttribute on this class.
        /// </summary>
        public AxCryptCtl() : 
                base("3c474273-7f8b-4690-8c34-855c4528658d")
        {
        }
        
        /// <summary>
        /// DispId ties the property to the control's dispatch member. Hidden serialization keeps
        /// the designer from writing the value into generated form code, so it is only set and read
        /// at run time.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938516)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual string strResult
        {
            get
            {
                // The same null guard opens every public member, so no call ever reaches a null
                // ocx.
                if ((this.ocx == null))
                {
                    // The ActiveXInvokeKind records that a property read, not a write or method
                    // call, failed.
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("strResult", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returns the control's value unchanged; no conversion or caching happens in the
                // wrapper.
                return this.ocx.strResult;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("strResult", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.strResult = value;
            }
        }
    
        /// <summary>
        /// Integer property forwarded the same way; the wrapper does not check it against the
        /// length of strResult.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938517)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual int lenResult
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("lenResult", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.lenResult;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("lenResult", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.lenResult = value;
            }
        }
    
        /// <summary>
        /// Read and write both go straight to the control, so setting this only changes what the
        /// control stores.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938518)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual int ErrCode
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ErrCode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ErrCode;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ErrCode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ErrCode = value;
            }
        }
    
        /// <summary>
        /// String property forwarded like ErrCode, with the same null guard for both get and set.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938519)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual string ErrMsg
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ErrMsg", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ErrMsg;
            }
            set
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ErrMsg", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ErrMsg = value;
            }
        }

        /// <summary>
        /// Calls the control with the fixed defaults 35 for cDivided and 1 for bPresent. Callers
        /// that need other values use the two-argument overload. The control's return value is
        /// passed back unchanged.
        /// </summary>
        public virtual int GetReaderList()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetReaderList", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetReaderList(35,1);
        }

        /// <summary>
        /// Passes both arguments through without validation, so any range rules are enforced only
        /// by the control.
        /// </summary>
        public virtual int GetReaderList(int cDivided,int bPresent)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetReaderList", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetReaderList(cDivided,bPresent);
        }

        public virtual void GetUserInfo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetUserInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetUserInfo();
        }

        public virtual void OpenDeviceGetInfo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenDeviceGetInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Builds the argument array in the interface's parameter order: provider, container,
            // provider type, password. Provider, container and password default to empty strings
            // and the provider type to 1.
            object[] paramsArray = new object[4];
            paramsArray[0] = "";
            paramsArray[1] = "";
            paramsArray[2] = 1;
            paramsArray[3] = "";
            // Looks the method up on the interop interface type, not on ocx.GetType(), so the
            // lookup sees the interface's own signature.
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            // GetMethod by name alone throws AmbiguousMatchException if the interface declares
            // more than one method of this name. It returns null if it declares none, which would
            // fail on the next line.
            System.Reflection.MethodInfo methodInfo = type.GetMethod("OpenDeviceGetInfo");
            // Unlike the direct overload, an exception raised by the control arrives wrapped in
            // TargetInvocationException, so callers catching errors must handle both paths.
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        /// <summary>
        /// Direct call with caller-supplied values; the parameterless overload sends the same four
        /// arguments with defaults.
        /// </summary>
        public virtual void OpenDeviceGetInfo(string strProvider,string strContainer,int nProvType,string passwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenDeviceGetInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.OpenDeviceGetInfo(strProvider,strContainer,nProvType,passwd);
        }

        public virtual void OpenDevice()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Same four defaults as OpenDeviceGetInfo: empty provider, container and password, and
            // provider type 1.
            object[] paramsArray = new object[4];
            paramsArray[0] = "";
            paramsArray[1] = "";
            paramsArray[2] = 1;
            paramsArray[3] = "";
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            // Reflection lookup by name; see OpenDeviceGetInfo for the ambiguity and null cases
            // and the wrapped exceptions.
            System.Reflection.MethodInfo methodInfo = type.GetMethod("OpenDevice");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void OpenDevice(string strProvider,string strContainer,int nProvType,string passwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.OpenDevice(strProvider,strContainer,nProvType,passwd);
        }

        public virtual void CloseDevice()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CloseDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // No result is returned; the wrapper does not track whether a device was open before
            // this call.
            this.ocx.CloseDevice();
        }

        public virtual int IsDeviceOpened()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsDeviceOpened", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The control's integer is passed back unchanged; the wrapper does not interpret its
            // meaning.
            return this.ocx.IsDeviceOpened();
        }

        public virtual int GetDeviceStatus()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDeviceStatus", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Status integer from the control, forwarded without interpretation.
            return this.ocx.GetDeviceStatus();
        }

        public virtual void SetPin(string strPwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The string goes to the control as given; a null or empty value is not rejected here.
            this.ocx.SetPin(strPwd);
        }

        public virtual void GetPin()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns nothing to the caller; any output stays inside the control.
            this.ocx.GetPin();
        }

        public virtual void ClearPin()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearPin();
        }

        public virtual void SetPwd(string strPwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPwd", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Same forwarding pattern as SetPin, with no validation of the string.
            this.ocx.SetPwd(strPwd);
        }

        public virtual void GetPwd()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPwd", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetPwd();
        }

        public virtual void ClearPwd()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearPwd", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearPwd();
        }

        public virtual void SetData(string strData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Passes the data string through unchanged.
            this.ocx.SetData(strData);
        }

        public virtual void GetData()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetData();
        }

        public virtual void ClearData()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearData();
        }

        public virtual void ReadCert(int certNo)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ReadCert", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The certificate number is forwarded without a range check.
            this.ocx.ReadCert(certNo);
        }

        public virtual void DigestData(string strData,int lenData,string strAlgid)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DigestData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The length is passed separately from the string, and the wrapper does not check that
            // the two agree.
            this.ocx.DigestData(strData,lenData,strAlgid);
        }

        public virtual void SignData(string strData,int lenData,string strSignAlgId)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Fills the two trailing arguments with defaults: an empty time string and flags 0.
            object[] paramsArray = new object[5];
            paramsArray[0] = strData;
            paramsArray[1] = lenData;
            paramsArray[2] = strSignAlgId;
            paramsArray[3] = "";
            // The interface's flags parameter is by reference; Invoke writes any value the control
            // returns back into paramsArray[4], which this overload then discards.
            paramsArray[4] = 0;
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("SignData");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        /// <summary>
        /// The control may change flags; because it is passed by ref, the caller sees the updated
        /// value after the call.
        /// </summary>
        public virtual void SignData(string strData,int lenData,string strSignAlgId,string strTime,ref int flags)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SignData(strData,lenData,strSignAlgId,strTime, ref flags);
        }

        public virtual void SignFile(string strFileName,string strSignAlgId)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Defaults an empty time string and flags 0. As with SignData, any flags value the
            // control writes back is left in the discarded array.
            object[] paramsArray = new object[4];
            paramsArray[0] = strFileName;
            paramsArray[1] = strSignAlgId;
            paramsArray[2] = "";
            paramsArray[3] = 0;
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("SignFile");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void SignFile(string strFileName,string strSignAlgId,string strTime,ref int flags)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Forwards with flags by ref, so the control's written value reaches the caller.
            this.ocx.SignFile(strFileName,strSignAlgId,strTime, ref flags);
        }

        public virtual void VerifySign(string strSignedData,string strSrcData,int lenSrcData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifySign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Defaults the certificate argument to an empty string and invokes the control through
            // reflection.
            object[] paramsArray = new object[4];
            paramsArray[0] = strSignedData;
            paramsArray[1] = strSrcData;
            paramsArray[2] = lenSrcData;
            paramsArray[3] = "";
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("VerifySign");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void VerifySign(string strSignedData,string strSrcData,int lenSrcData,string strCert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifySign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Direct call with an explicit certificate string.
            this.ocx.VerifySign(strSignedData,strSrcData,lenSrcData,strCert);
        }

        /// <summary>
        /// The file name is typed object and is passed on unchanged, so the caller decides what
        /// value the control receives.
        /// </summary>
        public virtual void VerifySignFile(string strSignedData,object strFileName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifySignFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Supplies an empty string for the certificate, the only trailing argument.
            object[] paramsArray = new object[3];
            paramsArray[0] = strSignedData;
            paramsArray[1] = strFileName;
            paramsArray[2] = "";
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("VerifySignFile");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void VerifySignFile(string strSignedData,object strFileName,string strCert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifySignFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Direct call forwarding all three arguments, including the object-typed file name.
            this.ocx.VerifySignFile(strSignedData,strFileName,strCert);
        }

        public virtual void SignedDataAttach(string strSrcData,int lenSrcData,string strSignedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignedDataAttach", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Forwards the source data, its length and the signed data; the wrapper does not check
            // the length.
            this.ocx.SignedDataAttach(strSrcData,lenSrcData,strSignedData);
        }

        public virtual void SignedDataDetach(string strSignedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignedDataDetach", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Uses 3 as the default dwFlags; the two-argument overload lets the caller choose
            // another value.
            this.ocx.SignedDataDetach(strSignedData,3);
        }

        public virtual void SignedDataDetach(string strSignedData,int dwFlags)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SignedDataDetach", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SignedDataDetach(strSignedData,dwFlags);
        }

        public virtual void GetSrcData(string strSignedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSrcData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Passes the signed data string through; nothing is returned to the caller.
            this.ocx.GetSrcData(strSignedData);
        }

        public virtual void EnvelopData(string strData,int lenData,string strEncAlgid,string strRecipientCert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnvelopData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Seven arguments in interface order. The signing algorithm and time default to empty
            // strings and flags to 0, so only the first four come from the caller.
            object[] paramsArray = new object[7];
            paramsArray[0] = strData;
            paramsArray[1] = lenData;
            paramsArray[2] = strEncAlgid;
            paramsArray[3] = strRecipientCert;
            paramsArray[4] = "";
            paramsArray[5] = "";
            paramsArray[6] = 0;
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("EnvelopData");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void EnvelopData(string strData,int lenData,string strEncAlgid,string strRecipientCert,string strSignAlgId,string strTime,int flags)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EnvelopData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Unlike SignData, flags is passed by value here, so nothing is written back.
            this.ocx.EnvelopData(strData,lenData,strEncAlgid,strRecipientCert,strSignAlgId,strTime,flags);
        }

        public virtual void UnenvelopData(string strEnvelopedData,int lenEnvelopedData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UnenvelopData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Defaults the signer certificate to an empty string.
            object[] paramsArray = new object[3];
            paramsArray[0] = strEnvelopedData;
            paramsArray[1] = lenEnvelopedData;
            paramsArray[2] = "";
            System.Type type = typeof(Cryp_Ctl._CryptCtl);
            System.Reflection.MethodInfo methodInfo = type.GetMethod("UnenvelopData");
            methodInfo.Invoke(this.ocx, paramsArray);
        }

        public virtual void UnenvelopData(string strEnvelopedData,int lenEnvelopedData,string strSignerCert)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UnenvelopData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Direct call with a caller-supplied signer certificate.
            this.ocx.UnenvelopData(strEnvelopedData,lenEnvelopedData,strSignerCert);
        }

        public virtual void ClientHello(int dwFlags)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClientHello", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The flag value is forwarded unchanged; no defaults are applied in this wrapper.
            this.ocx.ClientHello(dwFlags);
        }

        public virtual void ClientAuth(string strServerHello)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClientAuth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The string argument is passed to the control as given.
            this.ocx.ClientAuth(strServerHello);
        }

        public virtual void PublicEncrypt(string strData,int lenData,string strEncAlgid,int dwKeySpec,string strKeyInfo)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PublicEncrypt", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // All five arguments, including the key spec, go through without checks.
            this.ocx.PublicEncrypt(strData,lenData,strEncAlgid,dwKeySpec,strKeyInfo);
        }

        public virtual void PrivateDecrypt(string strEncedData,string strEncAlgid,int dwKeySpec)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrivateDecrypt", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Forwards the encrypted string, algorithm id and key spec unchanged.
            this.ocx.PrivateDecrypt(strEncedData,strEncAlgid,dwKeySpec);
        }

        public virtual void VerifyPin(string passwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifyPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The password string is passed to the control as given.
            this.ocx.VerifyPin(passwd);
        }

        public virtual void VerifyPinEx()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifyPinEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Takes no arguments; any input happens inside the control.
            this.ocx.VerifyPinEx();
        }

        public virtual void ChangePin(string passwd,string newPasswd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ChangePin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Both the current and new values are passed as given, with no comparison or
            // validation here.
            this.ocx.ChangePin(passwd,newPasswd);
        }

        public virtual object GetProvType()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetProvType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns the control's result as object; callers must cast it to the type they
            // expect.
            return this.ocx.GetProvType();
        }

        public virtual void ChangePinEx()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ChangePinEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ChangePinEx();
        }

        /// <summary>
        /// Returns an untyped object chosen by the control for the given certificate and info
        /// number.
        /// </summary>
        public virtual object GetUserInfoFromCert(string strCert,int nCertInfoNo)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetUserInfoFromCert", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetUserInfoFromCert(strCert,nCertInfoNo);
        }

        public virtual int GetUserList()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetUserList", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The control's integer return value is passed back unchanged.
            return this.ocx.GetUserList();
        }

        /// <summary>
        /// Called by AxHost to hook up events. It creates the sink and registers it with the
        /// control's connection point for the __CryptCtl event interface.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxCryptCtlEventMulticaster(this);
                // Any exception is swallowed, so a failed connection leaves the control usable
                // without events and cookie null.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(Cryp_Ctl.__CryptCtl));
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Called by AxHost to undo CreateSink. Exceptions, including a null cookie after a failed
        /// CreateSink, are ignored.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Called by AxHost after the COM object is created. It casts the object from GetOcx to the
        /// interface, and on failure ocx stays null.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((Cryp_Ctl._CryptCtl)(this.GetOcx()));
            }
            catch (System.Exception)
            {
            }
        }
    }
    
    /// <summary>
    /// ClassInterfaceType.None stops a class interface from being generated, so COM sees this
    /// object only through the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxCryptCtlEventMulticaster : Cryp_Ctl.__CryptCtl
    {
        /// <summary>
        /// Host control this sink was created for, stored by the constructor.
        /// </summary>
        private AxCryptCtl parent;
        
        public AxCryptCtlEventMulticaster(AxCryptCtl parent)
        {
            this.parent = parent;
        }
    }
}
