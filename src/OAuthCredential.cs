/*
 * Groups the access and consumer key pairs used for OAuth requests, each starting as an empty
 * string rather than null.
 */
using System;

namespace IUSIntegrator
{
    public class OAuthCredential
    {
        public String AccessKey;
        public String AccessKeySecret;
        public String ConsumerKey;
        public String ConsumerKeySecret;

        public OAuthCredential()
        {
            AccessKey = string.Empty;
            AccessKeySecret = string.Empty;
            ConsumerKey = string.Empty;
            ConsumerKeySecret = string.Empty;
        }
    }
}
