// Stand-in for the authorization client (Identity.AuthZ.SDK): answers role checks from the "authz"
// part of identity.json, and refuses a request whose bearer token is not the user's.
using System;
using System.Collections.Generic;
using Identity.AuthZ.SDK.exception;
using Identity.AuthZ.SDK.Model.RequestHeader;
using Stubs;

namespace Identity.AuthZ.SDK.Model.RequestHeader
{
    public class AuthZRequestHeader
    {
        internal readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

        public void Add(string name, string value)
        {
            m_headers[name] = value;
        }
    }
}

namespace Identity.AuthZ.SDK.exception
{
    public class AuthZException : Exception
    {
        public AuthZException(string message) : base(message)
        {
        }
    }
}

namespace Identity.AuthZ.SDK.Client
{
    public class AuthZConstants
    {
        public enum AuthZEnv
        {
            PROD,
            E2E
        }
    }

    public class AuthZOptions
    {
        private static readonly AuthZOptions m_instance = new AuthZOptions();
        public AuthZConstants.AuthZEnv m_env;

        public static AuthZOptions GetInstance()
        {
            return m_instance;
        }
    }

    public interface AuthZClient
    {
        bool HasMasterAdminRole(string realmId, string authId, string intuit_tid);
        bool HasAdminRole(string realmId, string authId, string intuit_tid);
        bool HasCompanyAdminRole(string realmId, string authId, string intuit_tid);
        bool HasEmployeeRole(string realmId, string authId, string intuit_tid);
        bool IsUserPartOfRealm(string realmId, string authId, string intuit_tid);
    }

    public class OAuthAuthZClientImpl : AuthZClient
    {
        private readonly AuthZRequestHeader m_requestHeader;

        public OAuthAuthZClientImpl(AuthZRequestHeader requestHeader)
        {
            m_requestHeader = requestHeader;
        }

        public bool HasMasterAdminRole(string realmId, string authId, string intuit_tid)
        {
            return HasRole(realmId, authId, "MasterAdmin");
        }

        public bool HasAdminRole(string realmId, string authId, string intuit_tid)
        {
            return HasRole(realmId, authId, "Admin");
        }

        public bool HasCompanyAdminRole(string realmId, string authId, string intuit_tid)
        {
            return HasRole(realmId, authId, "CompanyAdmin");
        }

        public bool HasEmployeeRole(string realmId, string authId, string intuit_tid)
        {
            return HasRole(realmId, authId, "Employee");
        }

        public bool IsUserPartOfRealm(string realmId, string authId, string intuit_tid)
        {
            return HasRole(realmId, authId, null);
        }

        // A null role asks only whether the user has an entry in the realm.
        private bool HasRole(string realmId, string authId, string role)
        {
            if (!IdentityData.Part<IdentityUser>("user").Authorizes(m_requestHeader.m_headers.GetValueOrDefault("Authorization")))
            {
                throw new AuthZException("unauthorized");
            }

            AuthZEntry entry = IdentityData.Part<List<AuthZEntry>>("authz").Find(e => e.realmId == realmId && e.authId == authId);
            return entry != null && (role == null || (entry.roles != null && entry.roles.Contains(role)));
        }
    }
}
