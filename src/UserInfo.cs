/*
 * Holds a user's login name, email and names, each starting as an empty string rather than null.
 */
using System;

namespace IUSIntegrator
{
    internal class UserInfo
    {
        public String userName;
        public String Email;
        public String FirstName;
        public String LastName;

        public UserInfo()
        {
            userName = string.Empty;
            Email = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
        }
    }
}
