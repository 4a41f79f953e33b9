using System.Collections.Generic;
using System.Reflection;
using IUSIntegrator;
using IUSWrapper;

namespace IDLMIntegrator
{
    internal static class IDLMUtils
    {
        /// <summary>
        /// Flattens a realm into the names of IRealm's string fields that hold a value. It goes
        /// through the IRealm(Realm) constructor, so one mapping serves both.
        /// </summary>
        public static IDictionary<string, string> ConvertRealmToDictionary(Realm realm)
        {
            IRealm iRealm = new IRealm(realm);
            IDictionary<string, string> result = new Dictionary<string, string>();
            foreach (FieldInfo field in typeof(IRealm).GetFields())
            {
                if (field.FieldType == typeof(string) && field.GetValue(iRealm) is string value)
                {
                    result[field.Name] = value;
                }
            }

            return result;
        }

        /// <summary>
        /// The reverse of the IRealm(Realm) constructor: phone 0 is the phone and phone 1 the fax,
        /// address 0 the legal address and address 1 the company address. The ids are carried so
        /// that an update matches the same entries; a new record leaves them out.
        /// </summary>
        public static Realm GetRealmFromIRealm(IRealm iRealm, bool isNewRealm)
        {
            IRLegalAddress legalAddress = iRealm.LegalAddress ?? new IRLegalAddress();
            IRCompanyAddress companyAddress = iRealm.CompanyAddress ?? new IRCompanyAddress();

            Realm realm = new Realm();
            realm.displayName = new string[] { iRealm.companyDisplayName };
            realm.realmName = iRealm.companyRealmName;
            realm.realmId = iRealm.realmId;
            realm.realmType = iRealm.realmType;
            realm.phone = new Phone[]
            {
                new Phone { phoneNumber = iRealm.phoneNumber, id = isNewRealm ? null : iRealm.PhoneID },
                new Phone { phoneNumber = iRealm.faxNumber, id = isNewRealm ? null : iRealm.FaxID }
            };
            realm.email = new Email { address = iRealm.email };
            realm.address = new Address[]
            {
                new Address { address1 = legalAddress.address1, address2 = legalAddress.address2, cityOrLocality = legalAddress.city,
                    stateOrProvince = legalAddress.state, country = legalAddress.country, postalCode = legalAddress.Zip, id = isNewRealm ? null : iRealm.LegalAddressID },
                new Address { address1 = companyAddress.AddressLine1, address2 = companyAddress.AddressLine2, address3 = companyAddress.AddressLine3,
                    country = companyAddress.Country, id = isNewRealm ? null : iRealm.CompanyAddressID }
            };

            return realm;
        }
    }
}
