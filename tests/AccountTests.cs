/*
 * These tests drive IDLMHandler's account, offering and persona calls against a seeded
 * identity.json. xUnit builds a new instance for each test, so each test starts from the fixture
 * the constructor writes into a fresh current folder, and edits made by one test never reach the
 * next. The data has one user with auth id 9001 and two realms. Realm 1001 has ids on both of its
 * phones and both of its addresses, and realm 1002 has none. The user has a persona in both
 * realms, and only realm 1002 holds the offering grant.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IDLMIntegrator;
using Xunit;

namespace IUSIntegrator.Tests
{
    public class AccountTests
    {
        private const string OFFERING_ID = "Intuit.sbe.salsa.default";
        /// <summary>
        /// Raw JSON fragment spliced into each fixture. Its token abc is what the profile test must
        /// send as Bearer abc, and its authId 9001 is the userId that marks the user's personas.
        /// </summary>
        private const string USER = """ "user": { "iamUserId": "501", "authId": "9001", "token": "abc" } """;
        private readonly IDLMHandler m_handler = new IDLMHandler();

        public AccountTests()
        {
            // With $$ the single braces stay literal JSON and only {{...}} interpolates. Realm
            // 1002 has another user, 9002, listed ahead of 9001, so lookups have to match by
            // userId.
            DataFolder.Use($$"""
                {
                  {{USER}},
                  "realms": [
                    { "realmId": "1001", "realmName": "acme", "realmType": "company", "displayName": [ "Acme" ],
                      "email": { "address": "office@acme.test" },
                      "phone": [ { "id": "p1", "phoneNumber": "555-0101" }, { "id": "p2", "phoneNumber": "555-0102" } ],
                      "address": [ { "id": "a1", "address1": "1 Main St", "cityOrLocality": "Springfield", "postalCode": "12345" },
                                   { "id": "a2", "address1": "2 Side St", "country": "US" } ] },
                    { "realmId": "1002", "displayName": [ "Globex" ], "email": { "address": "office@globex.test" }, "phone": [], "address": [] }
                  ],
                  "personas": {
                    "1001": [ { "userId": "9001", "qbnRole": "MMa" } ],
                    "1002": [ { "userId": "9002", "qbnRole": "MMa" }, { "userId": "9001" } ]
                  },
                  "grants": { "1002": [ "{{OFFERING_ID}}" ] }
                }
                """);
        }

        [Fact]
        public async Task CreateCompanyAccount()
        {
            // The result is the dictionary of the new account's fields. It is read back by its
            // realmId to check that the creation reached the stored data.
            var created = m_handler.CreateCompanyAccount(new IRealm { companyDisplayName = "Initech", email = "office@initech.test" });

            Assert.Equal("Initech", created["companyDisplayName"]);
            Assert.Equal("office@initech.test", created["email"]);
            Assert.Equal("office@initech.test", (await m_handler.ReadCompanyAccountInfo(created["realmId"])).email);
        }

        [Fact]
        public async Task ReadCompanyAccountInfo()
        {
            IRealm realm = await m_handler.ReadCompanyAccountInfo("1001");

            // The order follows the index mapping: phone 0 gives 555-0101 and p1, and phone 1
            // gives the fax, 555-0102 and p2.
            Assert.Equal(new[] { "Acme", "555-0101", "p1", "555-0102", "p2" }, new[] { realm.companyDisplayName, realm.phoneNumber, realm.PhoneID, realm.faxNumber, realm.FaxID });
            Assert.Equal("Springfield", realm.LegalAddress.city);
            Assert.Equal("2 Side St", realm.CompanyAddress.AddressLine1);
            // Realm 1009 is not in the fixture, and the read is expected to give null, not an
            // exception.
            Assert.Null(await m_handler.ReadCompanyAccountInfo("1009"));
        }

        [Fact]
        public async Task UpdateCompanyAccountInfo_ChangesTheFieldsAndKeepsTheIds()
        {
            IRealm realm = await m_handler.ReadCompanyAccountInfo("1001");
            realm.companyDisplayName = "Acme Ltd";
            realm.faxNumber = "555-0199";
            realm.LegalAddress.city = "Shelbyville";

            var updated = m_handler.UpdateCompanyAccountInfo(realm);

            // Only the fax was edited, so the phone number stays 555-0101 and the fax keeps its id
            // p2.
            Assert.Equal(new[] { "Acme Ltd", "555-0101", "555-0199", "p2" }, new[] { updated["companyDisplayName"], updated["phoneNumber"], updated["faxNumber"], updated["FaxID"] });
            IRealm reread = await m_handler.ReadCompanyAccountInfo("1001");
            // Rereading checks the stored record. The legal address keeps a1 with its new city,
            // and the untouched company address keeps a2 and its line.
            Assert.Equal(new[] { "555-0199", "p2", "Shelbyville", "a1", "2 Side St", "a2" },
                new[] { reread.faxNumber, reread.FaxID, reread.LegalAddress.city, reread.LegalAddressID, reread.CompanyAddress.AddressLine1, reread.CompanyAddressID });
        }

        [Fact]
        public void CheckForOfferingIdInRealms()
        {
            // User 9001 has personas in 1001 and 1002, and only 1002 is granted the offering, so
            // the answer is true.
            Assert.True(m_handler.CheckForOfferingIdInRealms("9001"));
        }

        // The user has a persona in 300 realms; only realm 280, in the second batch, may hold the grant.
        [Theory]
        [InlineData(OFFERING_ID, true)]
        [InlineData("Other.offering", false)]
        public void CheckForOfferingIdInRealms_LooksInEveryBatch(string offeringInRealm280, bool expected)
        {
            // Builds 300 realms, each with a persona for 9001. Inside the $ string, {{ gives a
            // literal brace, so id 1 yields {"realmId": "1"}.
            var ids = Enumerable.Range(1, 300);
            DataFolder.Use($$"""
                {
                  {{USER}},
                  "realms": [ {{string.Join(",", ids.Select(id => $"{{\"realmId\": \"{id}\"}}"))}} ],
                  "personas": { {{string.Join(",", ids.Select(id => $"\"{id}\": [ {{ \"userId\": \"9001\" }} ]"))}} },
                  "grants": { "280": [ "{{offeringInRealm280}}" ] }
                }
                """);

            // The grant in realm 280 alone decides the answer. With the other offering nothing
            // matches and the answer is false.
            Assert.Equal(expected, m_handler.CheckForOfferingIdInRealms("9001"));
        }

        [Fact]
        public void ReadUserProfileInfo_GivesTheUsersPersonas_OrNullForAWrongToken()
        {
            // The token matches, so the call gives 9001's personas from every realm in stored
            // order: MMa from 1001, then the role-less one from 1002.
            var personas = m_handler.ReadUserProfileInfo(new WebHeaderCollection { { "Authorization", "Bearer abc" } });
            Assert.Equal(new[] { "MMa", null }, personas.persona.Select(p => p.qbnRole));

            // A bearer token that is not the user's yields null, not an empty list.
            Assert.Null(m_handler.ReadUserProfileInfo(new WebHeaderCollection { { "Authorization", "Bearer wrong" } }));
        }

        [Fact]
        public void GetPersonas()
        {
            // Gives every persona of the realm, other users included, in stored order, so 9002
            // comes first.
            Assert.Equal(new[] { "9002", "9001" }, m_handler.GetPersonas("1002").persona.Select(p => p.userId));
        }
    }
}
