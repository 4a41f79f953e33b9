/*
 * Answers the five role checks from the IUS persona service when IUS-only or both mode is on. Each
 * check starts from false, times the service call into m_iusTime and writes its result to
 * m_iusStatus on every path. A null wrapper, a missing persona or any exception therefore yields
 * false rather than propagating. The master-admin and admin checks fetch the realm's whole persona
 * list and match on m_authID. The other three fetch a single persona using an auth ID they derive
 * again from the current IAM user ID. Roles are matched as case-insensitive substrings of qbnRole.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IUSWrapper;

namespace IUSIntegrator
{
    internal class IUSProcessor : AuthZBaseProcessor
    {
        private IUSWrapper m_iusWrapper;

        public IUSProcessor(ref ResponseData responseData, ref IUSWrapper iusWrapper)
        {
            m_responseData = responseData;
            m_iusWrapper = iusWrapper;
        }

        /// <summary>
        /// The flags are read at call time, so they only need to be set before the first check
        /// runs.
        /// </summary>
        protected override bool CanProcess()
        {
            if (m_responseData.m_iusProcessorEnabled || m_responseData.m_bothProcessorEnabled)
            {
                return true;
            }

            return false;
        }

        protected override void CheckUserMasterAdminOfRealm(string realmID)
        {
            bool finalStatus = false;

            Stopwatch watch = new Stopwatch();

            try
            {
                if (m_iusWrapper != null)
                {
                    // Only the service call is timed; if it throws, Stop is skipped and m_iusTime
                    // keeps its earlier value.
                    watch.Start();
                    PersonaList personaList = m_iusWrapper.GetPersonas(realmID, m_responseData.m_intuit_tid_ius);
                    watch.Stop();

                    m_responseData.m_iusTime = watch.Elapsed.TotalMilliseconds;

                    if (personaList != null && personaList.persona != null)
                    {
                        // Matches by exact, case-sensitive comparison of userId with the auth ID.
                        // Several personas may match, and the scan goes on past one whose role
                        // lacks the master-admin mark.
                        foreach (Persona employee in new List<Persona>(personaList.persona))
                        {
                            if (!string.IsNullOrEmpty(employee.userId) && employee.userId.Equals(m_responseData.m_authID))
                            {
                                if (string.IsNullOrEmpty(employee.qbnRole))
                                {
                                    AuthZUtil.LogMessage(string.Format("IUSProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZDataErrorLog - qbnrole is null or empty of realmID={0}, authID={1}, intuit_tid={2}",
                                        realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius), AuthZUtil.TraceLogLevel.Error);
                                    // An empty role on a matching persona ends the scan with
                                    // false, even if a later persona would match.
                                    break;
                                }

                                // Example: qbnRole "CAa,MMa" lowercases to "caa,mma", which
                                // contains "mma", so the result is true.
                                if (employee.qbnRole.ToLower().Contains("MMa".ToLower()))
                                {
                                    finalStatus = true;
                                    ManagedCommon.Utils.Tracing.TraceMessage.Info(string.Format("IUSProcessor::CheckUserMasterAdminOfRealm: User found to be the Master Admin of realmID={0}, authID={1}, intuit_tid={2}",
                                        realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (IUSWrapperException ex)
            {
                AuthZUtil.LogMessage(string.Format("IUSProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZExceptionLog - IUSWrapperException - Unable to fetch personas for the given realmID={0}, authID={1}, intuit_tid={2}, errorMessage={3}",
                    realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, ex.StatusDescription), AuthZUtil.TraceLogLevel.Error);
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage(string.Format("IUSProcessor::CheckUserMasterAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occurred while fetching the user status for realmID={0}, authID={1}, intuit_tid={2}, errorMessage={3} ",
                    realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, ex.Message), AuthZUtil.TraceLogLevel.Error);
            }

            // Reached after success and after either catch, so a failed lookup reads as not master
            // admin.
            m_responseData.m_iusStatus = finalStatus;
        }

        /// <summary>
        /// Same scan as the master-admin check, but either the master-admin or the company-admin
        /// mark is accepted.
        /// </summary>
        protected override void CheckUserAdminOfRealm(string realmID)
        {
            bool finalStatus = false;

            Stopwatch watch = new Stopwatch();

            try
            {
                if (m_iusWrapper != null)
                {
                    watch.Start();
                    PersonaList personaList = m_iusWrapper.GetPersonas(realmID, m_responseData.m_intuit_tid_ius);
                    watch.Stop();

                    m_responseData.m_iusTime = watch.Elapsed.TotalMilliseconds;

                    if (personaList != null && personaList.persona != null)
                    {
                        foreach (Persona employee in new List<Persona>(personaList.persona))
                        {
                            if (!string.IsNullOrEmpty(employee.userId) && employee.userId.Equals(m_responseData.m_authID))
                            {
                                if (string.IsNullOrEmpty(employee.qbnRole))
                                {
                                    AuthZUtil.LogMessage(string.Format("IUSProcessor::IsUserAdminOfRealm: QBDTAuthZDataErrorLog - qbnrole is null or empty for user of realmID={0}, authID={1}, intuit_tid={2}",
                                        realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius), AuthZUtil.TraceLogLevel.Error);
                                    break;
                                }

                                string qbnroles = employee.qbnRole.ToLower();

                                // Example: "CAa" lowercases to "caa" and passes the second test; a
                                // role such as "xyz" passes neither.
                                if (qbnroles.Contains("MMa".ToLower()) || qbnroles.Contains("CAa".ToLower()))
                                {
                                    finalStatus = true;
                                    ManagedCommon.Utils.Tracing.TraceMessage.Info(string.Format("IUSProcessor::CheckUserAdminOfRealm: User found to be the Admin of realmID={0}, authID={1}, intuit_tid={2}",
                                        realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (IUSWrapperException ex)
            {
                AuthZUtil.LogMessage(string.Format("IUSProcessor::CheckUserAdminOfRealm: QBDTAuthZExceptionLog - IUSWrapperException - Unable to fetch personas for the given realmID={0}, authID={1}, intuit_tid={2}, errorMessage={3}",
                    realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, ex.StatusDescription), AuthZUtil.TraceLogLevel.Error);
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage(string.Format("IUSProcessor::CheckUserAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occured while fetching the user status for realmID={0}, authID={1}, intuit_tid={2}, errorMessage={3}",
                    realmID, m_responseData.m_authID, m_responseData.m_intuit_tid_ius, ex.Message), AuthZUtil.TraceLogLevel.Error);
            }

            m_responseData.m_iusStatus = finalStatus;
        }

        protected override void CheckUserCompanyAdminOfRealm(string realmID)
        {
            bool finalStatus = false;
            Stopwatch watch = new Stopwatch();

            try
            {
                if (m_iusWrapper != null)
                {
                    // The user ID is read again here and the auth ID derived from it, instead of
                    // using m_authID from ResponseData; the log lines still report m_authID.
                    string userID = ROAHelper.Utils.ProxyToQb.GetIAMUserId();
                    if (string.IsNullOrEmpty(userID))
                    {
                        AuthZUtil.LogMessage("IUSIntegrator::CheckUserCompanyAdminOfRealm: QBDTAuthZDataErrorLog - User Id is null or empty for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                            + ", intuit_tid=" + m_responseData.m_intuit_tid_ius, AuthZUtil.TraceLogLevel.Error);
                        // Writes false before the early return, because the write at the end of
                        // the method is skipped.
                        m_responseData.m_iusStatus = finalStatus;
                        return;
                    }

                    string authID = ROAHelper.Utils.IUSHelper.GetAuthID(userID);

                    watch.Start();
                    Persona employee = m_iusWrapper.GetPersona(realmID, authID, m_responseData.m_intuit_tid_ius);
                    watch.Stop();

                    m_responseData.m_iusTime = watch.Elapsed.TotalMilliseconds;

                    // A null role gives false, and an empty role also gives false since ""
                    // contains no "caa".
                    if (employee != null && employee.qbnRole != null)
                    {
                        if (employee.qbnRole.ToLower().Contains("CAa".ToLower()))
                        {
                            finalStatus = true;
                            ManagedCommon.Utils.Tracing.TraceMessage.Info("IUSProcessor::CheckUserCompanyAdminOfRealm - User found to be the Company Admin for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                                + ", intuit_tid=" + m_responseData.m_intuit_tid_ius);
                        }
                    }
                }
            }
            catch (IUSWrapperException ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserCompanyAdminOfRealm: QBDTAuthZExceptionLog - IUSWrapperException - Unable to fetch personas for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.StatusDescription, AuthZUtil.TraceLogLevel.Error);
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserCompanyAdminOfRealm: QBDTAuthZExceptionLog - Generic Error occured while fetching the user status for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.Message, AuthZUtil.TraceLogLevel.Error);
            }

            m_responseData.m_iusStatus = finalStatus;
        }

        protected override void CheckUserEmployeeOfRealm(string realmID)
        {
            bool finalStatus = false;
            Stopwatch watch = new Stopwatch();

            try
            {
                if (m_iusWrapper != null)
                {
                    string userID = ROAHelper.Utils.ProxyToQb.GetIAMUserId();
                    if (string.IsNullOrEmpty(userID))
                    {
                        AuthZUtil.LogMessage("IUSIntegrator::CheckUserEmployeeOfRealm: QBDTAuthZDataErrorLog - User Id is null or empty for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                            + ", intuit_tid=" + m_responseData.m_intuit_tid_ius, AuthZUtil.TraceLogLevel.Error);
                        // Writes false before the early return, because the write at the end of
                        // the method is skipped.
                        m_responseData.m_iusStatus = finalStatus;
                        return;
                    }

                    string authID = ROAHelper.Utils.IUSHelper.GetAuthID(userID);

                    watch.Start();
                    Persona employee = m_iusWrapper.GetPersona(realmID, authID, m_responseData.m_intuit_tid_ius);
                    watch.Stop();

                    m_responseData.m_iusTime = watch.Elapsed.TotalMilliseconds;

                    // True only when a persona exists and has no role, so a user with any role,
                    // even "MMa", is not counted as an employee.
                    if (employee != null && string.IsNullOrEmpty(employee.qbnRole))
                    {
                        finalStatus = true;
                        ManagedCommon.Utils.Tracing.TraceMessage.Info("IUSProcessor::CheckUserEmployeeOfRealm - User found to be the Employee for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                            + ", intuit_tid=" + m_responseData.m_intuit_tid_ius);
                    }
                }
            }
            catch (IUSWrapperException ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserEmployeeOfRealm: QBDTAuthZExceptionLog - IUSWrapperException - Unable to fetch personas for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.StatusDescription, AuthZUtil.TraceLogLevel.Error);
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserEmployeeOfRealm: QBDTAuthZExceptionLog - Generic Error occured while fetching the user status for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.Message, AuthZUtil.TraceLogLevel.Error);
            }

            m_responseData.m_iusStatus = finalStatus;
        }

        protected override void CheckUserPartOfRealm(string realmID)
        {
            bool finalStatus = false;
            Stopwatch watch = new Stopwatch();

            try
            {
                if (m_iusWrapper != null)
                {
                    string userID = ROAHelper.Utils.ProxyToQb.GetIAMUserId();
                    if (string.IsNullOrEmpty(userID))
                    {
                        AuthZUtil.LogMessage("IUSIntegrator::CheckUserPartOfRealm: QBDTAuthZDataErrorLog - User Id is null or empty for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                            + ", intuit_tid=" + m_responseData.m_intuit_tid_ius, AuthZUtil.TraceLogLevel.Error);
                        m_responseData.m_iusStatus = finalStatus;
                        return;
                    }

                    string authID = ROAHelper.Utils.IUSHelper.GetAuthID(userID);

                    watch.Start();
                    Persona employee = m_iusWrapper.GetPersona(realmID, authID, m_responseData.m_intuit_tid_ius);
                    watch.Stop();

                    m_responseData.m_iusTime = watch.Elapsed.TotalMilliseconds;

                    // Any persona found counts, whatever its role; a null persona leaves the
                    // result false.
                    if (employee != null)
                    {
                        finalStatus = true;
                        ManagedCommon.Utils.Tracing.TraceMessage.Info("IUSProcessor::CheckUserPartOfRealm - User found to be the Part of Realm for realmID=" + realmID + ", authID=" + m_responseData.m_authID
                            + ", intuit_tid=" + m_responseData.m_intuit_tid_ius);
                    }
                }
            }
            catch (IUSWrapperException ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserPartOfRealm: QBDTAuthZExceptionLog - IUSWrapperException - Unable to fetch personas for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.StatusDescription, AuthZUtil.TraceLogLevel.Error);
            }
            catch (Exception ex)
            {
                AuthZUtil.LogMessage("IUSProcessor::CheckUserPartOfRealm: QBDTAuthZExceptionLog - Generic Error occured while fetching the user status for realmID=" + realmID + ", authID="
                    + m_responseData.m_authID + ", intuit_tid=" + m_responseData.m_intuit_tid_ius + ", errorMessage=" + ex.Message, AuthZUtil.TraceLogLevel.Error);
            }

            m_responseData.m_iusStatus = finalStatus;
        }
    }
}
