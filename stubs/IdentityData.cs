// Stand-in helper: loads and saves identity.json in the current folder, the data of the services
// behind the managed stand-ins. It is read afresh on every call; a missing part means "none".
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs
{
    internal class IdentityUser
    {
        public string iamUserId;
        public string authId;
        public string token;

        public bool Is(string userId)
        {
            return userId != null && userId == iamUserId;
        }

        // Whether an Authorization header carries this user's bearer token.
        public bool Authorizes(string authorization)
        {
            return !string.IsNullOrEmpty(token) && authorization == "Bearer " + token;
        }
    }

    internal class AuthZEntry
    {
        public string realmId;
        public string authId;
        public List<string> roles;
    }

    internal static class IdentityData
    {
        private const string FILE_NAME = "identity.json";
        private static readonly JsonSerializerOptions m_options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static JsonObject Load()
        {
            return File.Exists(FILE_NAME) ? JsonNode.Parse(File.ReadAllText(FILE_NAME)).AsObject() : new JsonObject();
        }

        public static T Part<T>(JsonObject data, string part) where T : new()
        {
            return data[part] == null ? new T() : data[part].Deserialize<T>(m_options);
        }

        public static T Part<T>(string part) where T : new()
        {
            return Part<T>(Load(), part);
        }

        public static void Save(JsonObject data, string part, object value)
        {
            data[part] = JsonSerializer.SerializeToNode(value, m_options);
            File.WriteAllText(FILE_NAME, data.ToJsonString(m_options));
        }
    }
}
