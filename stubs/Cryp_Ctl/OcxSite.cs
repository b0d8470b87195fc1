// Stand-in for the ActiveX container's part: Mono's AxHost creates
// no ActiveX control, so this hands a control object to an AxHost the way the container does on
// Windows when the control's window is made.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Cryp_Ctl
{
    public static class OcxSite
    {
        public static void Attach(AxHost control, object ocx)
        {
            FieldInfo instance = typeof(AxHost).GetField("instance", BindingFlags.Instance | BindingFlags.NonPublic);
            instance.SetValue(control, ocx);
            try
            {
                OcxSite.Call(control, "AttachInterfaces");
                OcxSite.Call(control, "CreateSink");
            }
            finally
            {
                // Mono's AxHost.Dispose hands this field to Marshal.ReleaseComObject, which refuses a managed object.
                instance.SetValue(control, null);
            }
        }

        private static void Call(AxHost control, string name)
        {
            typeof(AxHost).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(control, null);
        }
    }
}
