/*
 * These tests run the five role checks through IUSWrapper, where two processors can answer. One
 * reads the authz entries, which the tests call native. The other reads the realm's personas,
 * which the tests call IUS. EnableAuthZFeature picks the processor, and qbw.ini outranks the
 * config engine's dce part. A value of 0 runs both, answers with IUS and logs Match or Mismatch. A
 * value of 2 runs only IUS. An empty or unknown value runs native. Each test also reads
 * TrackLoginSync.log from its data folder.
 */
using Identity.AuthZ.SDK.Client;
using Xunit;

namespace IUSIntegrator.Tests
{
    public class RoleCheckTests
    {
        private readonly IUSWrapper m_iusWrapper = new IUSWrapper();

        /// <summary>
        /// Realm 1001: master admin and admin; 1002: employee; 1003: company admin. In realm 2001
        /// the AuthZ service says master admin and the identity service company admin, so the two
        /// processors disagree. Realms "abc" and "" hold entries that only validation turns away.
        /// </summary>
        private static void UseData(string qbwIni = "", string dceSetting = "", string token = "abc", string authZEnv = "")
        {
            // The token defaults to abc, the user's own token, so native requests are authorized.
            // In realm 1001 another user's persona comes first, so the persona lookup must match
            // on authId 9001.
            DataFolder.Use($$"""
                {
                  "user": { "iamUserId": "501", "authId": "9001", "token": "{{token}}" },
                  "dce": { "Identity2.0": { "EnableAuthZFeature": "{{dceSetting}}" } },
                  "environment": { "AUTHZ_ENV": "{{authZEnv}}" },
                  "personas": {
                    "1001": [ { "userId": "9002", "qbnRole": "CAa" }, { "userId": "9001", "qbnRole": "MMa" } ],
                    "1002": [ { "userId": "9001" } ], "1003": [ { "userId": "9001", "qbnRole": "CAa" } ],
                    "2001": [ { "userId": "9001", "qbnRole": "CAa" } ]
                  },
                  "authz": [
                    { "realmId": "1001", "authId": "9001", "roles": [ "MasterAdmin", "Admin" ] },
                    { "realmId": "1002", "authId": "9001", "roles": [ "Employee" ] },
                    { "realmId": "1003", "authId": "9001", "roles": [ "CompanyAdmin" ] },
                    { "realmId": "2001", "authId": "9001", "roles": [ "MasterAdmin" ] },
                    { "realmId": "abc", "authId": "9001", "roles": [ "MasterAdmin" ] },
                    { "realmId": "", "authId": "9001", "roles": [ "MasterAdmin" ] }
                  ]
                }
                """, qbwIni);
        }

        // The five role checks run both processors, which must agree.
        [Fact]
        public void MasterAdminCheck_AnswersAndLogsTheAnswer()
        {
            // With 0, both processors answer, and the result is the IUS one.
            UseData(dceSetting: "0");

            Assert.True(m_iusWrapper.IsUserMasterAdminOfRealm("1001"));
            Assert.False(m_iusWrapper.IsUserMasterAdminOfRealm("1002"));
            // The log line names the check, the realm and the auth id, which comes from the user
            // part.
            Assert.Contains("AuthZRequestHandler::IsUserMasterAdminOfRealm, realmID=1001, authID=9001", DataFolder.Log());
            Assert.Contains("IUSResponse=True", DataFolder.Log());
            Assert.DoesNotContain("Mismatch", DataFolder.Log());
        }

        [Fact]
        public void AdminCheck()
        {
            UseData(dceSetting: "0");

            Assert.True(m_iusWrapper.IsUserAdminOfRealm("1001"));
            Assert.False(m_iusWrapper.IsUserAdminOfRealm("1002"));
            Assert.DoesNotContain("Mismatch", DataFolder.Log());
        }

        [Fact]
        public void CompanyAdminCheck()
        {
            UseData(dceSetting: "0");

            Assert.True(m_iusWrapper.IsUserCompanyAdminOfRealm("1003"));
            Assert.False(m_iusWrapper.IsUserCompanyAdminOfRealm("1001"));
            Assert.DoesNotContain("Mismatch", DataFolder.Log());
        }

        [Fact]
        public void EmployeeCheck()
        {
            UseData(dceSetting: "0");

            Assert.True(m_iusWrapper.IsUserEmployeeOfRealm("1002"));
            Assert.False(m_iusWrapper.IsUserEmployeeOfRealm("1001"));
            Assert.DoesNotContain("Mismatch", DataFolder.Log());
        }

        [Fact]
        public void PartOfRealmCheck()
        {
            UseData(dceSetting: "0");

            Assert.True(m_iusWrapper.IsUserPartOfRealm("1002"));
            // Realm 1004 has neither personas nor an authz entry, so both sides say false.
            Assert.False(m_iusWrapper.IsUserPartOfRealm("1004"));
            Assert.DoesNotContain("Mismatch", DataFolder.Log());
        }

        // In realm 2001 the native answer is true and the IUS answer false.
        [Theory]
        [InlineData("[Identity2.0]\nEnableAuthZFeature = 2", "1", false)]
        [InlineData("", "2", false)]
        [InlineData("[identity2.0]\nenableauthzfeature=7", "2", true)]
        [InlineData("", "", true)]
        public void ProcessorSetting_IniWinsOverConfigEngine_UnknownValueFallsBackToNative(string qbwIni, string dceSetting, bool expected)
        {
            // Realm 2001 tells which processor answered, since native says true and IUS says
            // false. In the first case the ini value 2 beats the config engine's 1, so IUS answers
            // false. In the third case the ini section and key match despite their case, and its
            // unknown 7 falls back to native, which answers true even though the config engine
            // says 2.
            UseData(qbwIni, dceSetting);

            Assert.Equal(expected, m_iusWrapper.IsUserMasterAdminOfRealm("2001"));
        }

        [Fact]
        public void BothProcessors_AnswerWithIusAndLogMatchOrMismatch()
        {
            UseData(dceSetting: "0");

            // The answer is the IUS false, and the disagreement with native is logged as a
            // mismatch. Realm 1001 then logs a match.
            Assert.False(m_iusWrapper.IsUserMasterAdminOfRealm("2001"));
            Assert.Contains("Response Mismatch for AuthZRequestHandler::IsUserMasterAdminOfRealm, realmID=2001", DataFolder.Log());
            Assert.True(m_iusWrapper.IsUserMasterAdminOfRealm("1001"));
            Assert.Contains("Response Match for AuthZRequestHandler::IsUserMasterAdminOfRealm, realmID=1001", DataFolder.Log());
        }

        [Theory]
        [InlineData("")]
        [InlineData("abc")]
        public void RealmIdEmptyOrNotAllDigits_AnswersFalse(string realmID)
        {
            // The defaults run native, and authz holds MasterAdmin entries for abc and the empty
            // id. The false therefore shows that these ids are turned away before any lookup.
            UseData();

            Assert.False(m_iusWrapper.IsUserMasterAdminOfRealm(realmID));
        }

        [Fact]
        public void UserWithoutToken_NativeAnswerStaysFalse()
        {
            // With an empty token, no Authorization header can be built. The native answer stays
            // false despite 1001's MasterAdmin entry, and the failure is logged.
            UseData(token: "");

            Assert.False(m_iusWrapper.IsUserMasterAdminOfRealm("1001"));
            Assert.Contains("errorMessage=Unable to fetch authorizationHeader", DataFolder.Log());
        }

        [Fact]
        public void AuthZEnvE2E_SwitchesTheOptions_UnlessOnlyIusRuns()
        {
            // AuthZOptions is one instance for the whole process, so the environment is reset
            // first, or an earlier test's E2E would pass the first check by accident.
            AuthZOptions authZOptions = AuthZOptions.GetInstance();
            authZOptions.m_env = default;

            // With 2 only IUS runs, so AUTHZ_ENV e2e leaves the environment alone.
            UseData(dceSetting: "2", authZEnv: "e2e");
            m_iusWrapper.IsUserMasterAdminOfRealm("1001");
            Assert.Equal(default, authZOptions.m_env);

            // With no setting, native runs, and the lowercase e2e switches the environment to E2E.
            UseData(authZEnv: "e2e");
            m_iusWrapper.IsUserMasterAdminOfRealm("1001");
            Assert.Equal(Identity.AuthZ.SDK.Client.AuthZConstants.AuthZEnv.E2E, authZOptions.m_env);
        }
    }
}
