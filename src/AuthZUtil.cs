/*
 * Helpers for the authorization code: reading configuration values, with an ini file taking
 * precedence over the config engine, setting the authorization environment, fetching the company
 * GUID from native code, and logging. Each helper except LogMessage catches its own exceptions,
 * logs them, and falls back to an empty, default or unchanged value instead of throwing.
 */
using System;
using ManagedConfigEngine;
using ManagedCommon.Utils.Tracing;
using Identity.AuthZ.SDK.Client;
using System.Text;
using System.Runtime.InteropServices;
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils;

namespace IUSIntegrator
{
    /// <summary>
    /// These are static readonly fields rather than const, so their values are read at run time
    /// instead of being inlined into callers.
    /// </summary>
    internal class AuthZConstants
    {
        public static readonly string Identity_2_0_DCE_SECTION = "Identity2.0";
        public static readonly string ENABLE_AUTHZ_FEATURE_DCE_KEY = "EnableAuthZFeature";
        public static readonly string BOTH_PROCESSOR_ENABLED = "0";
        public static readonly string AUTHZ_NATIVE_PROCESSOR_ENABLED = "1";
        public static readonly string IUS_PROCESSOR_ENABLED = "2";
        public static readonly int ROUND_THREE_PRECISION = 3;
    }

    internal class AuthZUtil
    {
        public enum TraceLogLevel
        {
            Info = 0,
            Warning,
            Error
        }

        /// <summary>
        /// Reads the key through the Win32 GetPrivateProfileString call with a 255-character
        /// buffer, so longer values come back truncated. A return of 0 (key missing or empty) or
        /// any exception gives an empty string.
        /// </summary>
        private static string GetValueFromINI(string section, string key)
        {
            string strValue = string.Empty;
            StringBuilder temp = new StringBuilder(255);
            string defaultValue = "";
            string filePath = ProxyToQB.GetQBDataFolder();
            // The file name is appended directly, so the folder string must already end with a
            // path separator.
            filePath += "qbw.ini";
            try
            {
                int iRet = ProxyToQB.GetPrivateProfileString(section, key, defaultValue, temp, 255, filePath);
                if (iRet > 0)
                {
                    strValue = temp.ToString();
                }
            }
            catch (System.Exception exp)
            {
                TraceMessage.Error("AuthZUtil::GetValueFromINI: Generic error occurred, errorMessage = " + exp.ToString());
            }

            return strValue;
        }

        // Get DCE value, if it does not exist return defaultValue
        public static string GetDCEValue(string section, string key, string defaultValue)
        {
            string value = null;
            try
            {
                value = GetValueFromINI(section, key);
                // The ini value wins; the config engine is asked only when the ini lookup gave
                // null or empty. For example, if the ini is empty and the engine returns "1", the
                // result is "1"; if both are empty, the result is defaultValue.
                if (string.IsNullOrEmpty(value))
                {
                    // Read value from DCE
                    value = ConfigEngine.Instance.GetValue(section, key);
                }

                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            catch (System.Exception exp)
            {
                // Exceptions from the engine end up here and also yield defaultValue.
                TraceMessage.Error("AuthZUtil::GetDCEValue: Unable to read value from DCE for section= " + section + " key=" + key + " message=" + exp.Message);
            }

            return defaultValue;
        }

        // This method reads the AuthZ env value from the QB environment settings.
        public static void ReadAuthZEnvValue()
        {
            try
            {
                ManagedCommon.QBEnvironment.QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
                AuthZOptions authZOptions = AuthZOptions.GetInstance();

                if (qbEnv == null || authZOptions == null)
                {
                    return;
                }
                
                string env = qbEnv.ReadBaseURLForKey("AUTHZ_ENV");

                if (!string.IsNullOrEmpty(env))
                {
                    // The value is upper-cased and compared with the enum name, so "e2e" and "E2E"
                    // both match. Any other value leaves m_env as it was.
                    if (env.ToUpper() == Identity.AuthZ.SDK.Client.AuthZConstants.AuthZEnv.E2E.ToString())
                    {
                        authZOptions.m_env = Identity.AuthZ.SDK.Client.AuthZConstants.AuthZEnv.E2E;
                    }
                }
            }
            catch (System.Exception exp)
            {
                TraceMessage.Error("AuthZUtil::ReadAuthZEnvValue: Unable to read env value, error message=" + exp.Message);
            }
        }

        // Fetches company GUID from QBW.
        // Method returns QBW company GUID as string if successful; otherwise empty string.
        public static string GetCompanyGUID()
        {
            string companyGuid = string.Empty;
            try
            {
                IntPtr pTier2CompanyGuid = IntPtr.Zero;
                // The native side returns a pointer to an ANSI string. It is copied into a managed
                // string and then released with DeleteString; a zero pointer leaves the result
                // empty.
                ProxyToQB.GetCompanyGuid(ref pTier2CompanyGuid);
                if (pTier2CompanyGuid != IntPtr.Zero)
                {
                    companyGuid = Marshal.PtrToStringAnsi(pTier2CompanyGuid);
                    ProxyToQB.DeleteString(pTier2CompanyGuid);
                }
            }
            catch (System.Exception exp)
            {
                TraceMessage.Error("AuthZUtil::GetCompanyGUID: Error in fetching CompanyGUID with exception:" + exp.Message);
            }

            return companyGuid;
        }

        /// <summary>
        /// Every message goes to TrackLoginSync first and then to the trace at the given level. The
        /// default arm handles integer values outside the enum.
        /// </summary>
        public static void LogMessage(string message, AuthZUtil.TraceLogLevel level = AuthZUtil.TraceLogLevel.Info)
        {
            ProxyToQB.TrackLoginSync(message);
            switch (level)
            {
                case TraceLogLevel.Info:
                    TraceMessage.Info(message);
                    break;
                case TraceLogLevel.Warning:
                    TraceMessage.Warning(message);
                    break;
                case TraceLogLevel.Error:
                    TraceMessage.Error(message);
                    break;
                default:
                    TraceMessage.Info(message);
                    break;
            }
        }
    }
}
