/*
 * Declares native entry points: logging, the data folder, the company GUID and string release come
 * from a bridge library, and ini reading comes from the Win32 kernel32 API.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace IUSIntegrator
{
    internal class ProxyToQB
    {
        [DllImport("FeaturesBridge.DLL", EntryPoint = "TrackLoginSync")]
        public static extern void TrackLoginSync(string code);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetQBDataFolder")]
        public static extern string GetQBDataFolder();

        /// <summary>
        /// Fills retVal with up to size characters and returns the number copied, or 0 when nothing
        /// was found.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCompanyGuid")]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DeleteString")]
        public static extern bool DeleteString(IntPtr ptrString);
    }
}
