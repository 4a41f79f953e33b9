// Stand-in for the identity client library IUSWrapper: its plain data shapes, its exception and
// the interface that IDLMHandler implements (nothing is called through it).
using System;

namespace IUSWrapper
{
    public class Phone
    {
        public string id;
        public string phoneNumber;
    }

    public class Email
    {
        public string address;
    }

    public class Address
    {
        public string id;
        public string address1;
        public string address2;
        public string address3;
        public string cityOrLocality;
        public string stateOrProvince;
        public string country;
        public string postalCode;
    }

    public class Realm
    {
        public string realmId;
        public string realmName;
        public string realmType;
        public string[] displayName;
        public Email email;
        public Phone[] phone;
        public Address[] address;
    }

    public class RealmList
    {
        public Realm[] realm;
    }

    public class Persona
    {
        public string userId;
        public string qbnRole;
    }

    public class PersonaList
    {
        public Persona[] persona;
    }

    public class IUSWrapperException : Exception
    {
        public string StatusDescription;

        public IUSWrapperException(string statusDescription) : base(statusDescription)
        {
            StatusDescription = statusDescription;
        }
    }

    public interface IIdentityLifeCycleManagement
    {
    }
}
