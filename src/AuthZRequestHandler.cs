/*
 * Answers role questions about the signed-in user for a realm (master admin, admin, company admin,
 * employee, member) by running a two-link processor chain and reading the result back from a
 * ResponseData object. Initialize must run first. It keeps the wrapper, creates the ResponseData,
 * links the native processor ahead of the IUS processor, and then reads a configuration value that
 * turns on one of three modes: native, IUS or both. Every public check follows the same order:
 * load the user ID, auth ID and fresh transaction IDs, validate the realm and auth ID, run the
 * chain, log the outcome and return ResponseData.GetResponse(). Any failure before the chain runs
 * returns false without consulting either processor.
 */
using System;
using System.Linq;


namespace IUSIntegrator
{
    internal class AuthZRequestHandler
    {
        /// <summary>
        /// Holds the per-call flags, IDs, timings and decisions. The processors are built with it,
        /// and the handler reads their results from it after each check.
        /// </summary>
        private ResponseData m_responseData;
        /// <summary>
        /// Head of the chain; it stays null until Initialize runs, which ValidationChecks guards
        /// against.
        /// </summary>
        private AuthZBaseProcessor m_authZProcessor;
        /// <summary>
        /// Passed only to the IUS processor, which skips its service calls when it is null.
        /// </summary>
        private IUSWrapper m_iusWrapper;

        /// <summary>
        /// Sets one of the three mode flags to true from the configured value. A value that matches
        /// none of the known ones is logged as a warning and falls back to native-only mode, so
        /// after this runs at least one flag is set.
        /// </summary>
        private void ReadDCEValues()
        {
            string enableProcessor = AuthZUtil.GetDCEValue(AuthZConstants.Identity_2_0_DCE_SECTION, AuthZConstants.ENABLE_AUTHZ_FEATURE_DCE_KEY, AuthZConstants.AUTHZ_NATIVE_PROCESSOR_ENABLED);

            if (enableProcessor.CompareTo(AuthZConstants.BOTH_PROCESSOR_ENABLED) == 0)
            {
                m_responseData.m_bothProcessorEnabled = true;
            }
            else if (enableProcessor.CompareTo(AuthZConstants.AUTHZ_NATIVE_PROCESSOR_ENABLED) == 0)
            {
                m_responseData.m_authZNativeProcessorEnabled = true;
            }
            else if (enableProcessor.CompareTo(AuthZConstants.IUS_PROCESSOR_ENABLED) == 0)
            {
                m_responseData.m_iusProcessorEnabled = true;
            }
            else
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Warning("AuthZRequestHandler::ReadDCEValues: Incorrect DCE value entered. Permitted values 0/1/2. Enabling default option.");
                m_responseData.m_authZNativeProcessorEnabled = true;
            }
        }

        /// <summary>
        /// Runs after ReadDCEValues because it depends on the mode flag; in IUS-only mode no
        /// environment value is read.
        /// </summary>
        private void ReadAuthZConfigValues()
        {
            if (m_responseData.m_iusProcessorEnabled)
            {
                return;
            }

            AuthZUtil.ReadAuthZEnvValue();
        }

        /// <summary>
        /// The native processor is the head and the IUS processor its successor. Both get the
        /// handler's ResponseData, and the IUS one also gets the wrapper. Whether a link does work
        /// is decided at check time by its CanProcess against the mode flags, so the chain can be
        /// built before those flags are read.
        /// </summary>
        private void CreateProcessorChain()
        {
            m_authZProcessor = new AuthZNativeProcessor(ref m_responseData);
            AuthZBaseProcessor iusProcessor = new IUSProcessor(ref m_responseData, ref m_iusWrapper);

            m_authZProcessor.SetNextProcessor(ref iusProcessor);
        }

        /// <summary>
        /// Checks these rules in order and stops at the first failure: the chain exists, the realm
        /// ID is non-empty, the realm ID is all digits, the auth ID is non-empty, and the auth ID
        /// is all digits. The failure is logged once and false is returned. For example, realm ""
        /// fails the emptiness rule and the message carries the company GUID, while "12a4" fails
        /// the digit rule. char.IsDigit accepts any Unicode decimal digit, not only 0 to 9. It
        /// reads m_authID, so field initialization must come first.
        /// </summary>
        private bool ValidationChecks(string realmId, string methodName)
        {
            if (m_authZProcessor == null)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("AuthZRequestHandler::" + methodName + ": AuthZProcessor chain reference is null");
                return false;
            }

            string errorMessage = string.Empty;
            bool validationStatus = true;

            if (string.IsNullOrEmpty(realmId))
            {
                string companyGUID = AuthZUtil.GetCompanyGUID();
                errorMessage = string.Format("AuthZNativeProcessor::ValidationChecks: RealmId is null with companyGUID={0} in methodName={1}", companyGUID, methodName);
                validationStatus = false;
            }
            else if (!realmId.All(char.IsDigit))
            {
                errorMessage = string.Format("AuthZNativeProcessor::ValidationChecks: RealmId={0} is invalid with AuthId={1} in methodName={2}", realmId, m_responseData.m_authID, methodName);
                validationStatus = false;
            }
            else if (string.IsNullOrEmpty(m_responseData.m_authID))
            {
                errorMessage = string.Format("AuthZNativeProcessor::ValidationChecks: AuthId is null or empty with RealmId={0} in methodName={1}", realmId, methodName);
                validationStatus = false;
            }
            else if (!m_responseData.m_authID.All(char.IsDigit))
            {
                errorMessage = string.Format("AuthZNativeProcessor::ValidationChecks: AuthId={0} is invalid with RealmId={1} in methodName={2}", m_responseData.m_authID, realmId, methodName);
                validationStatus = false;
            }

            if (!validationStatus)
            {
                AuthZUtil.LogMessage(errorMessage, AuthZUtil.TraceLogLevel.Error);
            }

            return validationStatus;
        }

        /// <summary>
        /// Fills the identity and tracing fields for one check and returns false if the IAM user ID
        /// is empty or anything throws. The auth ID is derived from that user ID and is then used
        /// for validation, matching and logging.
        /// </summary>
        private bool IntializeFieldsForRoleCheckProcessing(string realmID, string methodName)
        {
            try
            {
                m_responseData.m_userID = ROAHelper.Utils.ProxyToQb.GetIAMUserId();
                if (string.IsNullOrEmpty(m_responseData.m_userID))
                {
                    AuthZUtil.LogMessage(string.Format("AuthZRequestHandler::" + methodName + ": QBDTAuthZDataErrorLog - UserID is null for realmID={0}", realmID), AuthZUtil.TraceLogLevel.Error);
                    return false;
                }

                /*
                 * AuthId has been used inplace of IUST-UserID as some role-change operations use AuthId
                 * instead of IUST-UserID. Going forward AuthId should be used in author check calls.
                */
                m_responseData.m_authID = ROAHelper.Utils.IUSHelper.GetAuthID(m_responseData.m_userID);

                // A new transaction ID is made on every call so each check can be traced on its
                // own. The IUS side uses the same ID with "ius" appended, and the logs show that
                // variant in IUS and both modes.
                m_responseData.m_intuit_tid = Guid.NewGuid().ToString();
                m_responseData.m_intuit_tid_ius = m_responseData.m_intuit_tid + "ius";
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage(string.Format("AuthZRequestHandler::" + methodName + ": QBDTAuthZExceptionLog - Generic Error occured while intialization " +
                    "of fields for given realmID={0}, errorMessage={1}", realmID, ex.Message), AuthZUtil.TraceLogLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one info line whose content follows the mode, tested in the order both, IUS-only,
        /// native-only. In both mode the line is tagged Match when the IUS status equals the native
        /// decision and Mismatch otherwise, and it carries both results and both timings, rounded
        /// with Math.Round to ROUND_THREE_PRECISION digits.
        /// </summary>
        private void LogMessageToSplunk(string realmID, string className, string methodName)
        {
            string logMessage = "";

            if (m_responseData.m_bothProcessorEnabled)
            {
                string status = "Mismatch";

                if (m_responseData.m_iusStatus == m_responseData.m_authZDecision)
                {
                    status = "Match";
                }

                logMessage = string.Format("QBDTAuthZLog - Response " + status + " for {0}::{1}, realmID={2}, authID={3}, intuit_tid={4}, IUSResponse={5}, IUSTime={6}, AuthZNativeResponse={7}, AuthZNativeTime={8}",
                    className, methodName, realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, m_responseData.m_iusStatus, Math.Round(m_responseData.m_iusTime, AuthZConstants.ROUND_THREE_PRECISION), m_responseData.m_authZDecision, Math.Round(m_responseData.m_authZNativeTime, AuthZConstants.ROUND_THREE_PRECISION));
            }
            else if (m_responseData.m_iusProcessorEnabled)
            {
                logMessage = string.Format("QBDTAuthZLog - Response for {0}::{1}, realmID={2}, authID={3}, intuit_tid={4}, IUSResponse={5}, IUSTime={6}",
                   className, methodName, realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, m_responseData.m_iusStatus, Math.Round(m_responseData.m_iusTime, AuthZConstants.ROUND_THREE_PRECISION));
            }
            else if (m_responseData.m_authZNativeProcessorEnabled)
            {
                logMessage = string.Format("QBDTAuthZLog - Response for {0}::{1}, realmID={2}, authID={3}, intuit_tid={4}, AuthZNativeResponse={5} , AuthZNativeTime={6}",
                   className, methodName, realmID, m_responseData.m_authID, m_responseData.m_intuit_tid, m_responseData.m_authZDecision, Math.Round(m_responseData.m_authZNativeTime, AuthZConstants.ROUND_THREE_PRECISION));
            }

            AuthZUtil.LogMessage(logMessage, AuthZUtil.TraceLogLevel.Info);
        }

        /// <summary>
        /// Must be called before any check, and calling it again replaces the ResponseData and the
        /// chain. Building the chain before reading the flags works because IUSProcessor reads the
        /// flags in CanProcess at check time, not in its constructor.
        /// </summary>
        public void Initialize(ref IUSWrapper iusWrapper)
        {
            m_iusWrapper = iusWrapper;

            m_responseData = new ResponseData();
            m_responseData.Initialize();

            CreateProcessorChain();
            ReadDCEValues();
            ReadAuthZConfigValues();
        }

        /// <summary>
        /// Master-admin check; in IUS or both mode the IUS side looks for "mma" in the role of the
        /// persona whose user ID equals the auth ID. How GetResponse combines the two processors'
        /// results is decided inside ResponseData.
        /// </summary>
        public bool IsUserMasterAdminOfRealm(string realmID)
        {
            if(!IntializeFieldsForRoleCheckProcessing(realmID, "IsUserMasterAdminOfRealm"))
            {
                return false;
            }

            if (!ValidationChecks(realmID, "IsUserMasterAdminOfRealm"))
            {
                return false;
            }

            // Fills the status, decision and timing fields that LogMessageToSplunk reads next, so
            // the logging call must follow this one.
            m_authZProcessor.ProcessIsUserMasterAdminOfRealm(realmID);
            LogMessageToSplunk(realmID, "AuthZRequestHandler", "IsUserMasterAdminOfRealm");

            return m_responseData.GetResponse();
        }

        /// <summary>
        /// Admin check; the IUS side accepts a role containing either "mma" or "caa", so a master
        /// admin also counts as an admin.
        /// </summary>
        public bool IsUserAdminOfRealm(string realmID)
        {
            if (!IntializeFieldsForRoleCheckProcessing(realmID, "IsUserAdminOfRealm"))
            {
                return false;
            }

            if (!ValidationChecks(realmID, "IsUserAdminOfRealm"))
            {
                return false;
            }

            m_authZProcessor.ProcessIsUserAdminOfRealm(realmID);
            LogMessageToSplunk(realmID, "AuthZRequestHandler", "IsUserAdminOfRealm");

            return m_responseData.GetResponse();
        }

        /// <summary>
        /// Company-admin check; the IUS side accepts only a role containing "caa", so a role of
        /// just "MMa" gives false there.
        /// </summary>
        public bool IsUserCompanyAdminOfRealm(string realmID)
        {
            if (!IntializeFieldsForRoleCheckProcessing(realmID, "IsUserCompanyAdminOfRealm"))
            {
                return false;
            }

            if (!ValidationChecks(realmID, "IsUserCompanyAdminOfRealm"))
            {
                return false;
            }

            m_authZProcessor.ProcessIsUserCompanyAdminOfRealm(realmID);
            LogMessageToSplunk(realmID, "AuthZRequestHandler", "IsUserCompanyAdminOfRealm");

            return m_responseData.GetResponse();
        }

        /// <summary>
        /// Employee check; the IUS side returns true only for a persona with no role at all, so
        /// admins are not counted.
        /// </summary>
        public bool IsUserEmployeeOfRealm(string realmID)
        {
            if (!IntializeFieldsForRoleCheckProcessing(realmID, "IsUserEmployeeOfRealm"))
            {
                return false;
            }

            if (!ValidationChecks(realmID, "IsUserEmployeeOfRealm"))
            {
                return false;
            }

            m_authZProcessor.ProcessIsUserEmployeeOfRealm(realmID);
            LogMessageToSplunk(realmID, "AuthZRequestHandler", "IsUserEmployeeOfRealm");

            return m_responseData.GetResponse();
        }

        /// <summary>
        /// Membership check; the IUS side returns true for any persona found for the user, whatever
        /// its role.
        /// </summary>
        public bool IsUserPartOfRealm(string realmID)
        {
            if (!IntializeFieldsForRoleCheckProcessing(realmID, "IsUserPartOfRealm"))
            {
                return false;
            }

            if (!ValidationChecks(realmID, "IsUserPartOfRealm"))
            {
                return false;
            }

            m_authZProcessor.ProcessIsUserPartOfRealm(realmID);
            LogMessageToSplunk(realmID, "AuthZRequestHandler", "IsUserPartOfRealm");

            return m_responseData.GetResponse();
        }
    }
}
