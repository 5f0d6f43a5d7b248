/*
 * Sends text messages through the native U8SMSClient library's SMSCall, and reads an SMS server
 * setting from a HKEY_LOCAL_MACHINE registry value. SendMessage reports its outcome as a status
 * string instead of throwing.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
	public class U8MSMClientAdapter
	{
        [DllImport("U8SMSClient.DLL", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true, CallingConvention=CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.U8)]
        internal static extern long SMSCall([In, MarshalAs(UnmanagedType.LPStr)] string strServer, [Out, MarshalAs(UnmanagedType.LPArray)] char[] strOut, [In, MarshalAs(UnmanagedType.LPStr)] string strIn);

        public U8MSMClientAdapter()
        {

        }

        public static string GetServer(string cSubKey, string cItem)
        {
            // A missing key gives an empty string. A missing value under an existing key gives
            // null from GetValue.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(cSubKey); string cSN = String.Empty;
            if (rk != null) { cSN = (string)rk.GetValue(cItem); rk.Close(); }
            return cSN;
        }

        public static string SendMessage(string strServer, string strIn)
        {
            // SMSCall receives a 255-character output buffer, but its contents are not read
            // afterwards.
            char[] strOut = new char[255];

            if (strServer == null || strServer == string.Empty) return "请正确配置短信服务器！";

            long lngRtn = SMSCall(strServer, strOut, strIn);
            // Only a return of 0 counts as failure; any other value is reported as success.
            if (lngRtn == 0) return "短信发送失败!";

            return "短信发送成功!";
        }
	}
}
