/*
 * Runs role checks for a user against a realm through a chain of processors that all read and
 * write one shared ResponseData object. AuthZBaseProcessor holds the chain. Each public Process
 * method runs the matching check on the current processor when CanProcess allows it, then passes
 * the same realm ID to the next processor whatever the outcome, so every linked processor is
 * visited. AuthZNativeProcessor acts when the native or both flag is set. For each check it builds
 * a new authorization client, calls it, and stores the decision and elapsed time on the shared
 * object. Its errors are logged and swallowed, so they do not stop the chain.
 */
using System;
using System.Diagnostics;
using Identity.AuthZ.SDK.Model.RequestHeader;
using Identity.AuthZ.SDK.Client;
using Identity.AuthZ.SDK.exception;
using ROAHelper.Model;
using ROAHelper.Utils;
using ManagedCommon.Utils.Tracing;

namespace IUSIntegrator
{
    /// <summary>
    /// Base link of the chain. Subclasses decide through CanProcess whether they act and supply the
    /// five checks, while the Process methods here handle the forwarding.
    /// </summary>
    internal abstract class AuthZBaseProcessor
    {
        /// <summary>
        /// Shared result object, assigned by subclasses (AuthZNativeProcessor does it in its
        /// constructor). Each link writes its outcome here, so a later link can overwrite values
        /// set by an earlier one.
        /// </summary>
        protected ResponseData m_responseData;
        /// <summary>
        /// Next link in the chain; null marks the end and stops forwarding.
        /// </summary>
        protected AuthZBaseProcessor m_nextProcessor;

        protected abstract void CheckUserMasterAdminOfRealm(string realmID);
        protected abstract void CheckUserAdminOfRealm(string realmID);
        protected abstract void CheckUserCompanyAdminOfRealm(string realmID);
        protected abstract void CheckUserEmployeeOfRealm(string realmID);
        protected abstract void CheckUserPartOfRealm(string realmID);
        /// <summary>
        /// Gate read by every Process method before its check. Returning false skips only this
        /// processor's check; forwarding still happens.
        /// </summary>
        protected abstract bool CanProcess();

        /// <summary>
        /// The chain is built by calling this on each link in order. The ref parameter is only
        /// read, so the caller's variable is left unchanged.
        /// </summary>
        public void SetNextProcessor(ref AuthZBaseProcessor nextProcessor)
        {
            m_nextProcessor = nextProcessor;
        }
        /// <summary>
        /// The check runs first, then forwarding. With A linked to B, A's check runs if enabled,
        /// then B's, so B's writes to the shared result land last. The other four Process methods
        /// follow the same order.
        /// </summary>
        public void ProcessIsUserMasterAdminOfRealm(string realmID)
        {
            if (CanProcess())
            {
                CheckUserMasterAdminOfRealm(realmID);
            }

            if (m_nextProcessor != null)
            {
                m_nextProcessor.ProcessIsUserMasterAdminOfRealm(realmID);
            }
        }
        public void ProcessIsUserAdminOfRealm(string realmID)
        {
            if (CanProcess())
            {
                CheckUserAdminOfRealm(realmID);
            }

            if (m_nextProcessor != null)
            {
                m_nextProcessor.ProcessIsUserAdminOfRealm(realmID);
            }
        }
        public void ProcessIsUserCompanyAdminOfRealm(string realmID)
        {
            if (CanProcess())
            {
                CheckUserCompanyAdminOfRealm(realmID);
            }

            if (m_nextProcessor != null)
            {
                m_nextProcessor.ProcessIsUserCompanyAdminOfRealm(realmID);
            }
        }
        public void ProcessIsUserEmployeeOfRealm(string realmID)
        {
            if (CanProcess())
            {
                CheckUserEmployeeOfRealm(realmID);
            }

            if (m_nextProcessor != null)
            {
                m_nextProcessor.ProcessIsUserEmployeeOfRealm(realmID);
            }
        }
        public void ProcessIsUserPartOfRealm(string realmID)
        {
            if (CanProcess())
            {
                CheckUserPartOfRealm(realmID);
            }

            if (m_nextProcessor != null)
            {
                m_nextProcessor.ProcessIsUserPartOfRealm(realmID);
            }
        }
    }

    /// <summary>
    /// Chain link that asks an authorization client for the role decision. It is active when
    /// ResponseData has the native-processor flag or the both-processors flag set.
    /// </summary>
    internal class AuthZNativeProcessor : AuthZBaseProcessor
    {
        /// <summary>
        /// Created once in the constructor and reused; PrepareData adds its entries to it on every
        /// check.
        /// </summary>
        private AuthZRequestHeader m_requestHeader;
        private AuthZClient m_authZClient;
        /// <summary>
        /// Reason set when PrepareData fails; it is read only by the else branches that log the
        /// failure.
        /// </summary>
        private string m_dataPrepareErrorMessage;

        /// <summary>
        /// Keeps the caller's ResponseData, so the flags and IDs it reads, and the results it
        /// writes, are the ones the caller later inspects through GetResponse.
        /// </summary>
        public AuthZNativeProcessor(ref ResponseData responseData)
        {
            m_responseData = responseData;            
            m_requestHeader = new AuthZRequestHeader();
        }
        /// <summary>
        /// Gets an OAuth2 header for m_userID, adds it and m_intuit_tid to the request header, and
        /// builds a new client from that header. If the header is null or empty, it returns false
        /// with m_dataPrepareErrorMessage set and leaves m_authZClient as it was.
        /// </summary>
        private bool PrepareData()
        {
            IUSOptions iussOptions = new IUSOptions(m_responseData.m_userID, false) { OfferingId = OfferingID.QBOR };           
            string authorizationHeader = IUSHelper.GetOAuth2Header(iussOptions).Get("Authorization");
            if (string.IsNullOrEmpty(authorizationHeader))
            {
                m_dataPrepareErrorMessage = "Unable to fetch authorizationHeader";
                return false;
            }
            m_requestHeader.Add("Authorization", authorizationHeader);
            m_requestHeader.Add("intuit_tid", m_responseData.m_intuit_tid);
            m_authZClient = new OAuthAuthZClientImpl(m_requestHeader);

            return true;
        }

        /// <summary>
        /// Returns true when m_authZNativeProcessorEnabled or m_bothProcessorEnabled is set. With
        /// only the IUS flag set, this link skips its check and just forwards.
        /// </summary>
        protected override bool CanProcess()
        {
            if (m_responseData.m_authZNativeProcessorEnabled || m_responseData.m_bothProcessorEnabled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On success, m_authZDecision holds the answer and m_authZNativeTime holds the call time
        /// in milliseconds. On any failure both keep their previous values (false and 0 after
        /// ResponseData.Initialize) and the failure is only logged. The other four checks differ
        /// only in the client method they call.
        /// </summary>
        protected override void CheckUserMasterAdminOfRealm(string realmID)
        {
            // Started after PrepareData, so the recorded time covers only the client call and not
            // the header fetch.
            Stopwatch watch = new Stopwatch();
            try
            {
                if (PrepareData())
                {                    
                    watch.Start();
                    // The returned bool is the decision that GetResponse reports when neither the
                    // both flag nor the IUS flag is set.
                    m_responseData.m_authZDecision = m_authZClient.HasMasterAdminRole(realmID, m_responseData.m_authID, m_responseData.m_intuit_tid);
                    watch.Stop();
                    m_responseData.m_authZNativeTime = watch.Elapsed.TotalMilliseconds;
                }
                else
                {
                    // Preparation failed, so no client call is made and no decision or time is
                    // written.
                    AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZDataErrorLog - Unable to prepare Data for realmID="
                        + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + m_dataPrepareErrorMessage, AuthZUtil.TraceLogLevel.Error);
                }
            }
            catch (AuthZException authZException)
            {
                // AuthZException is caught before the general handler so client errors get their
                // own log text. Neither handler rethrows, so the Process method still forwards to
                // the next link.
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZExceptionLog - AuthZException - Unable to check role for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + authZException.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
            catch (System.Exception exp)
            {
                // Any other exception lands here, including one thrown while fetching the header
                // inside PrepareData.
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occured while role check for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + exp.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
        }

        protected override void CheckUserAdminOfRealm(string realmID)
        {
            Stopwatch watch = new Stopwatch();
            try
            {
                if (PrepareData())
                {
                    watch.Start();
                    // Admin-role variant; results and failures are handled as in the master-admin
                    // check.
                    m_responseData.m_authZDecision = m_authZClient.HasAdminRole(realmID, m_responseData.m_authID, m_responseData.m_intuit_tid);
                    watch.Stop();
                    m_responseData.m_authZNativeTime = watch.Elapsed.TotalMilliseconds;
                }
                else
                {
                    AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserAdminOfRealm: QBDTAuthZDataErrorLog - Unable to prepare Data for realmID="
                        + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + m_dataPrepareErrorMessage, AuthZUtil.TraceLogLevel.Error);
                }
            }
            catch (AuthZException authZException)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserAdminOfRealm: QBDTAuthZExceptionLog - AuthZException - Unable to check role for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + authZException.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
            catch (System.Exception exp)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occurred while role check for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ",  errorMessage=" + exp.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
        }

        protected override void CheckUserCompanyAdminOfRealm(string realmID)
        {
            Stopwatch watch = new Stopwatch();
            try
            {
                if (PrepareData())
                {
                    watch.Start();
                    // Company-admin variant of the same flow.
                    m_responseData.m_authZDecision = m_authZClient.HasCompanyAdminRole(realmID, m_responseData.m_authID, m_responseData.m_intuit_tid);
                    watch.Stop();
                    m_responseData.m_authZNativeTime = watch.Elapsed.TotalMilliseconds;
                }
                else
                {
                    AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserCompanyAdminOfRealm: QBDTAuthZDataErrorLog - Unable to prepare Data for realmID="
                        + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + m_dataPrepareErrorMessage, AuthZUtil.TraceLogLevel.Error);
                }
            }
            catch (AuthZException authZException)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserCompanyAdminOfRealm: QBDTAuthZExceptionLog - AuthZException - Unable to check role for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + authZException.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
            catch (System.Exception exp)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserCompanyAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occurred while role check for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ",  errorMessage=" + exp.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
        }

        protected override void CheckUserEmployeeOfRealm(string realmID)
        {
            Stopwatch watch = new Stopwatch();
            try
            {
                if (PrepareData())
                {
                    watch.Start();
                    // Employee-role variant of the same flow.
                    m_responseData.m_authZDecision = m_authZClient.HasEmployeeRole(realmID, m_responseData.m_authID, m_responseData.m_intuit_tid);
                    watch.Stop();
                    m_responseData.m_authZNativeTime = watch.Elapsed.TotalMilliseconds;
                }
                else
                {
                    AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserEmployeeOfRealm: QBDTAuthZDataErrorLog - Unable to prepare Data for realmID="
                        + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + m_dataPrepareErrorMessage, AuthZUtil.TraceLogLevel.Error);
                }
            }
            catch (AuthZException authZException)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserEmployeeOfRealm: QBDTAuthZExceptionLog - AuthZException - Unable to check role for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + authZException.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
            catch (System.Exception exp)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserEmployeeOfRealm: QBDTAuthZExceptionLog - Generic Error occurred while role check for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ",  errorMessage=" + exp.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
        }

        protected override void CheckUserPartOfRealm(string realmID)
        {
            Stopwatch watch = new Stopwatch();
            try
            {
                if (PrepareData())
                {
                    watch.Start();
                    // A membership check rather than a role check, but it writes the same
                    // m_authZDecision field, so the caller must know which Process method it ran.
                    m_responseData.m_authZDecision = m_authZClient.IsUserPartOfRealm(realmID, m_responseData.m_authID, m_responseData.m_intuit_tid);
                    watch.Stop();
                    m_responseData.m_authZNativeTime = watch.Elapsed.TotalMilliseconds;
                }
                else
                {
                    AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserPartOfRealm: QBDTAuthZDataErrorLog - Unable to prepare Data for realmID="
                        + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + m_dataPrepareErrorMessage, AuthZUtil.TraceLogLevel.Error);
                }
            }
            catch (AuthZException authZException)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserPartOfRealm: QBDTAuthZExceptionLog - AuthZException - Unable to check role for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ", errorMessage=" + authZException.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
            catch (System.Exception exp)
            {
                AuthZUtil.LogMessage("AuthZNativeProcessor::CheckUserPartOfRealm: QBDTAuthZExceptionLog - Generic Error occurred while role check for given realmID="
                    + realmID + ", authID=" + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid + ",  errorMessage=" + exp.ToString(), AuthZUtil.TraceLogLevel.Error);
            }
        }
    }
}
