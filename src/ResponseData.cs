namespace IUSIntegrator
{
    /// <summary>
    /// Shared state for one role check: the processors write their decisions and timings into it,
    /// and GetResponse picks the result to use.
    /// </summary>
    internal class ResponseData
    {
        // Will be populated by IUS processor
        public bool m_iusStatus;
        // Will be populated by AuthZ Native processor
        public bool m_authZDecision;
        public double m_iusTime;
        public double m_authZNativeTime;
        // Processors enabled and must be set when Intialize is called by AuthZProcessor
        public bool m_bothProcessorEnabled;
        public bool m_authZNativeProcessorEnabled;
        public bool m_iusProcessorEnabled;
        // Data for IUS
        public string m_userID;
        public string m_authID;
        public string m_intuit_tid_ius;
        // Data for AuthZ Native
        public string m_intuit_tid;

        public bool GetResponse()
        {
            // When both processors run, the IUS result is the one returned, so the AuthZ native
            // decision is recorded but does not decide the outcome.
            if (m_bothProcessorEnabled || m_iusProcessorEnabled)
            {
                return m_iusStatus;
            }

            return m_authZDecision;
        }

        /// <summary>
        /// Resets every field to its default so that no result from an earlier check leaks into the
        /// next one. The enabled flags must be set again after this call.
        /// </summary>
        public void Initialize()
        {
            m_iusStatus = false;
            m_authZDecision = false;
            m_iusTime = 0;
            m_authZNativeTime = 0;
            m_bothProcessorEnabled = false;
            m_authZNativeProcessorEnabled = false;
            m_iusProcessorEnabled = false;
            m_userID = null;
            m_authID = null;
            m_intuit_tid_ius = null;
            m_intuit_tid = null;
        }
    }
}
