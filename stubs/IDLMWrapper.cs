// Stand-in for the identity client library IDLMWrapper: company accounts, profiles and grants over
// the "realms", "personas" and "grants" parts of identity.json. Account creation and update write
// the file back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using IUSWrapper;
using Stubs;

namespace IDLMWrapper.Account
{
    public class ProfilesClaimedBy
    {
    }

    public class ProfilesRelationShip
    {
    }

    public class Account
    {
        public string email;
        public string companyName;

        public Realm CreateCompanyAccount()
        {
            JsonObject data = IdentityData.Load();
            List<Realm> realms = IdentityData.Part<List<Realm>>(data, "realms");
            long lastId = 0;
            foreach (Realm stored in realms)
            {
                if (long.TryParse(stored.realmId, out long id))
                {
                    lastId = Math.Max(lastId, id);
                }
            }

            Realm realm = new Realm
            {
                realmId = (lastId + 1).ToString(),
                displayName = new string[] { companyName },
                email = new Email { address = email },
                phone = new Phone[0],
                address = new Address[0]
            };
            realms.Add(realm);
            IdentityData.Save(data, "realms", realms);
            return realm;
        }

        public Task<Realm> GetCompanyAccountInfo(string accountId)
        {
            List<Realm> realms = IdentityData.Part<List<Realm>>("realms");
            return Task.FromResult(realms[IndexOf(realms, accountId)]);
        }

        public Realm UpdateCompanyAccount(Realm realm)
        {
            JsonObject data = IdentityData.Load();
            List<Realm> realms = IdentityData.Part<List<Realm>>(data, "realms");
            realms[IndexOf(realms, realm.realmId)] = realm;
            IdentityData.Save(data, "realms", realms);
            return realm;
        }

        private static int IndexOf(List<Realm> realms, string realmId)
        {
            int index = realms.FindIndex(r => r.realmId == realmId);
            if (index < 0)
            {
                throw new IUSWrapperException("not found");
            }
            return index;
        }
    }
}

namespace IDLMWrapper.Profile
{
    public class Profile
    {
        public RealmList GetCompanyAccountList()
        {
            JsonObject data = IdentityData.Load();
            string authId = IdentityData.Part<IdentityUser>(data, "user").authId;
            Dictionary<string, List<Persona>> personas = IdentityData.Part<Dictionary<string, List<Persona>>>(data, "personas");
            List<Realm> realms = IdentityData.Part<List<Realm>>(data, "realms");
            return new RealmList { realm = realms.FindAll(r => personas.GetValueOrDefault(r.realmId ?? "")?.Exists(p => p.userId == authId) == true).ToArray() };
        }

        public Task<PersonaList> GetPersonaList(Account.ProfilesRelationShip relationShip, string realmId)
        {
            List<Persona> personas = IdentityData.Part<Dictionary<string, List<Persona>>>("personas").GetValueOrDefault(realmId) ?? new List<Persona>();
            return Task.FromResult(new PersonaList { persona = personas.ToArray() });
        }

        public Task<PersonaList> GetPersonaList(Account.ProfilesClaimedBy claimedBy, WebHeaderCollection headers)
        {
            JsonObject data = IdentityData.Load();
            IdentityUser user = IdentityData.Part<IdentityUser>(data, "user");
            if (!user.Authorizes(headers?.Get("Authorization")))
            {
                throw new IUSWrapperException("unauthorized");
            }

            IEnumerable<Persona> personas = IdentityData.Part<Dictionary<string, List<Persona>>>(data, "personas").Values.SelectMany(p => p);
            return Task.FromResult(new PersonaList { persona = personas.Where(p => p.userId == user.authId).ToArray() });
        }
    }
}

namespace IDLMWrapper.Grant
{
    public class GrantList
    {
        public string[] grant;
    }

    public interface IGrant
    {
        GrantList GetGrantList(string[] realmIds, string offeringId);
    }

    public class Grant : IGrant
    {
        public GrantList GetGrantList(string[] realmIds, string offeringId)
        {
            Dictionary<string, List<string>> grants = IdentityData.Part<Dictionary<string, List<string>>>("grants");
            return new GrantList { grant = Array.FindAll(realmIds, id => grants.GetValueOrDefault(id)?.Contains(offeringId) == true) };
        }
    }
}
