/*
 * Holds a realm's profile as public fields and can fill it from a service Realm object. The
 * converting constructor maps entries by position and keeps each source id in the matching ID
 * field. The first display name is used, the first phone becomes the phone, the second phone
 * becomes the fax, the first address is the legal address and the second is the company address.
 * Fields with no source, and every field when rm is null or the parameterless constructor is used,
 * stay null.
 */
namespace IUSIntegrator
{
    public class IRCompanyAddress
    {
        public string AddressLine1;

        public string AddressLine2;

        public string AddressLine3;

        public string AddressLine4;

        public string Country;
    }

    /// <summary>
    /// Filled from the first address of a Realm, where city, state and Zip come from
    /// cityOrLocality, stateOrProvince and postalCode.
    /// </summary>
    public class IRLegalAddress
    {
        public string address1;

        public string address2;

        public string city;

        public string country;

        public string state;

        public string Zip;
    }

    public class IRealm
    {
        public string companyDisplayName;

        public string companyRealmName;

        public string realmId;

        public string realmType;

        public string phoneNumber;

        public string faxNumber;

        public string email;

        public string VersionYear;

        public string Release;

        public string LicenseNumber;

        public string Ein;

        public string SSN;

        public string website;

        public string EOC;

        public string NoOfUsers;

        public string ProductName;


        public IRLegalAddress LegalAddress;

        public IRCompanyAddress CompanyAddress;

        public BankAccountList bankList;
        public _taxIdentifier[] taxIdentifier;
        public IRealm()
        {
        }
        /// <summary>
        /// rm.displayName, phone, address and email are read with no null check, so a non-null rm
        /// must carry all four. The length tests let missing entries leave fields null: with one
        /// phone, only phoneNumber and PhoneID are set and the fax stays null.
        /// </summary>
        public IRealm(global::IUSWrapper.Realm rm)
        {
            if (rm == null)
                return;
            if (rm.displayName.Length >= 1)
                companyDisplayName = rm.displayName[0];
            companyRealmName = rm.realmName;
            realmId = rm.realmId;
            realmType = rm.realmType;
            if (rm.phone.Length >= 1)
            {
                phoneNumber = rm.phone[0].phoneNumber;
                PhoneID = rm.phone[0].id;
            }
            if (rm.phone.Length >= 2)
            {
                faxNumber = rm.phone[1].phoneNumber;
                FaxID = rm.phone[1].id;
            }
            email = rm.email.address;
            if (rm.address.Length >= 1)
            {
                if (LegalAddress == null)
                    LegalAddress = new IRLegalAddress();
                LegalAddress.address1 = rm.address[0].address1;
                LegalAddress.address2 = rm.address[0].address2;
                LegalAddress.city = rm.address[0].cityOrLocality;
                LegalAddress.state = rm.address[0].stateOrProvince;
                LegalAddress.country = rm.address[0].country;
                LegalAddress.Zip = rm.address[0].postalCode;
                LegalAddressID = rm.address[0].id;
            }
            if (rm.address.Length >= 2)
            {
                if (CompanyAddress == null)
                    CompanyAddress = new IRCompanyAddress();
                CompanyAddress.AddressLine1 = rm.address[1].address1;
                CompanyAddress.AddressLine2 = rm.address[1].address2;
                CompanyAddress.AddressLine3 = rm.address[1].address3;
                CompanyAddress.Country = rm.address[1].country;
                CompanyAddressID = rm.address[1].id;
            }
        }
	    /// <summary>
	    /// Hold the source ids of the mapped phone, fax and addresses; only the converting
	    /// constructor sets them.
	    /// </summary>
	    public string PhoneID;
	    public string FaxID;
	    public string LegalAddressID;
	    public string CompanyAddressID;
        /// <summary>
        /// Not set anywhere in this class.
        /// </summary>
        public string QBFlavor;
        public string QBDTGrantId;
        public string PayrollGrantId;

        /// <summary>
        /// Row type for the taxIdentifier array; no code here fills it.
        /// </summary>
        public class _taxIdentifier
        {
            public string taxIdentifierId;
            public string taxRegion;
            public string taxIdentifierType;
            public string taxIdentifierValue;
        }
    }
}
