// Stand-in for the host's ROAHelper: the signed-in user and its OAuth header, from the "user" part
// of identity.json.
using System.Net;
using ROAHelper.Model;
using Stubs;

namespace ROAHelper.Model
{
    public enum OfferingID
    {
        QBOR
    }

    public class IUSOptions
    {
        internal readonly string m_userId;
        public OfferingID OfferingId;

        // The flag is not used by the stand-in.
        public IUSOptions(string userId, bool flag)
        {
            m_userId = userId;
        }
    }
}

namespace ROAHelper.Utils
{
    public static class ProxyToQb
    {
        public static string GetIAMUserId()
        {
            return IdentityData.Part<IdentityUser>("user").iamUserId;
        }
    }

    public static class IUSHelper
    {
        public static string GetAuthID(string userId)
        {
            IdentityUser user = IdentityData.Part<IdentityUser>("user");
            return user.Is(userId) ? user.authId : null;
        }

        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            IdentityUser user = IdentityData.Part<IdentityUser>("user");
            WebHeaderCollection headers = new WebHeaderCollection();
            if (user.Is(options.m_userId) && !string.IsNullOrEmpty(user.token))
            {
                headers.Add("Authorization", "Bearer " + user.token);
            }
            return headers;
        }
    }
}
