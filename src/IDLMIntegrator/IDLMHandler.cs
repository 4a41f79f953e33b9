/*
 * Implements the identity life-cycle interface by wrapping account, profile and grant calls. Every
 * method catches any exception, logs it with TraceMessage, and returns null or false, so callers
 * see a failure only as a missing result. The two synchronous persona methods block on the async
 * wrapper through Task.Run(...).Result, while ReadCompanyAccountInfo awaits it.
 */
using System;
using System.Collections.Generic;
using ManagedCommon.Utils.Tracing;
using IUSWrapper;
using IUSIntegrator;
using System.Threading.Tasks;
using Identity.AuthZ.SDK.Client;
using System.Collections.Concurrent;

namespace IDLMIntegrator
{
    public class IDLMHandler : IIdentityLifeCycleManagement
    {
        /// <summary>
        /// CheckForOfferingIdInRealms splits longer realm lists into batches of this size.
        /// </summary>
        const int MAX_NO_OF_REALMS_IN_REQUEST = 250; // max no of realmIds passed in grants API request
        const string QBO_OFFERING_ID = "Intuit.sbe.salsa.default"; //offering id for grants API request.

        /// <summary>
        /// Returns the created account converted to a dictionary, or null when creation or
        /// conversion throws.
        /// </summary>
        public IDictionary<string, string> CreateCompanyAccount(IRealm iRealm)
        {

            try
            {
                IDLMWrapper.Account.Account acct = new IDLMWrapper.Account.Account() { email = iRealm.email, companyName = iRealm.companyDisplayName };
                var result = acct.CreateCompanyAccount();
                
                return IDLMUtils.ConvertRealmToDictionary(result);
            }
            catch (System.Exception e)
            {               
                TraceMessage.Error(String.Format("Create Account encountered issue for accountId={0},Exception={1}", iRealm.email, e.Message));
            }
            return null;
        }

        /// <summary>
        /// The call is awaited, so wrapper exceptions are caught here directly and turned into a
        /// null result.
        /// </summary>
        public async Task<IRealm> ReadCompanyAccountInfo(string accountId)
        {
            try
            {
                IDLMWrapper.Account.Account acct = new IDLMWrapper.Account.Account();
                Realm result = await acct.GetCompanyAccountInfo(accountId);
                return new IRealm(result);
            }
            catch (System.Exception e)
            {
                TraceMessage.Error(String.Format("Read Account info encountered issue for AccountId={0},Exception={1}",
                    accountId, e.Message));
            }

            return null;
        }

        /// <summary>
        /// Returns true as soon as any batch of the user's realm IDs has at least one grant for the
        /// offering. Returns false when there is no account list, no realm IDs or no grants, or
        /// when any exception occurs.
        /// </summary>
        public bool CheckForOfferingIdInRealms(string authId)
        {
            try
            {
                var profile = new IDLMWrapper.Profile.Profile();
                RealmList realmList = profile.GetCompanyAccountList();
                if (realmList == null)
                {
                    return false;
                }

                IDLMWrapper.Grant.IGrant grant = new IDLMWrapper.Grant.Grant();
                List<string> listOfRealmIds = new List<string>();
                // Realms with a null ID are dropped before batching and are not included in any
                // request.
                foreach (var realm in realmList.realm)
                {
                    if (realm.realmId != null)
                    {
                        listOfRealmIds.Add(realm.realmId);
                    }
                }

                // For example, 600 IDs give ceil(600/250) = 3 requests: startIndex runs 0, 250,
                // 500 and count is 250, 250, then min(100, 250) = 100. With 0 IDs, no request is
                // made.
                int noOfRequestsNeeded = (int)Math.Ceiling((double)listOfRealmIds.Count / MAX_NO_OF_REALMS_IN_REQUEST);
                for (int i = 0, startIndex = 0, count = MAX_NO_OF_REALMS_IN_REQUEST; i < noOfRequestsNeeded; ++i, startIndex += MAX_NO_OF_REALMS_IN_REQUEST)
                {
                    count = Math.Min(listOfRealmIds.Count - startIndex, MAX_NO_OF_REALMS_IN_REQUEST);
                    string[] realmIdsInCurrentRequest = listOfRealmIds.GetRange(startIndex, count).ToArray();
                    var grantListForGrant = grant.GetGrantList(realmIdsInCurrentRequest, QBO_OFFERING_ID); // every request contains realmIds count <= max no of realmIds
                    // Stops at the first batch that has grants, so later batches are never
                    // requested.
                    if (grantListForGrant != null && grantListForGrant.grant.Length > 0)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                TraceMessage.Error(String.Format("CheckForOfferingIdInRealms encountered issue for Exception={0}",
                    e.Message));
            }

            return false;
        }

        public PersonaList ReadUserProfileInfo(System.Net.WebHeaderCollection webHeaders)
        {
            PersonaList result = null;
            try
            {
                var prf = new IDLMWrapper.Profile.Profile();
                // Result blocks until the task finishes. A failure arrives wrapped in
                // AggregateException, and that exception's message is what the catch logs.
                result = Task.Run(() => prf.GetPersonaList(new IDLMWrapper.Account.ProfilesClaimedBy(), webHeaders)).Result;
            }
            catch (System.Exception ex1)
            {
                TraceMessage.Error(String.Format("ReadUserProfileInfo Call for IDLM is failed due to Exception={0}",
                    ex1.Message));
            }

            return result;
        }

        public IDictionary<string, string> UpdateCompanyAccountInfo(IRealm irm)
        {           
            try
            {
                // Builds the realm to send from the caller's data; the updated account comes back
                // as a dictionary, or null on any exception.
                var rlm = IDLMUtils.GetRealmFromIRealm(irm, false);              
                var acct = new IDLMWrapper.Account.Account { email = irm.email, companyName = irm.companyDisplayName };                
                var result = acct.UpdateCompanyAccount(rlm);                
                return IDLMUtils.ConvertRealmToDictionary(result);
            }
            catch (System.Exception e)
            {
                TraceMessage.Error(String.Format("Update Account info encountered issue for AccountId={0},Exception={1}",
                    irm.email, e.Message));
            }
            return null;
        }

        public PersonaList GetPersonas(string realmId, string intuit_tid = null)
        {
            PersonaList result = null;
            try
            {
                var prf = new IDLMWrapper.Profile.Profile();
                // Same blocking pattern as ReadUserProfileInfo, but it queries personas by their
                // relationship to realmId.
                result = Task.Run(() => prf.GetPersonaList(new IDLMWrapper.Account.ProfilesRelationShip(), realmId)).Result;
            }
            catch (System.Exception e)
            {
                TraceMessage.Error($"GetPersonas Call for IDLM is failed due to {e.Message} for realmid:{realmId}");
            }

            return result;
        }
    }
}
