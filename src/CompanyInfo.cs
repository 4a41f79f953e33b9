/*
 * Plain data holders for a company's profile (names, tax IDs, addresses, phone, fax, contact) and
 * for install details. Each constructor sets its string fields to empty strings and creates its
 * nested objects, so none of these fields starts out null.
 */
using System;

namespace IUSIntegrator
{
    internal class CompanyPhone
    {
        public string FullNumber;
        public string CountryCode;
        public string AreaCode;
        public string Number;
        public string Extension;

        public CompanyPhone()
        {
            FullNumber = string.Empty;
            CountryCode = string.Empty;
            AreaCode = string.Empty;
            Number = string.Empty;
            Extension = string.Empty;
        }
    }
    /// <summary>
    /// Same shape as CompanyPhone but without an extension field.
    /// </summary>
    internal class companyFax
    {
        public string FullNumber;
        public string CountryCode;
        public string AreaCode;
        public string Number;

        public companyFax()
        {
            FullNumber = string.Empty;
            CountryCode = string.Empty;
            AreaCode = string.Empty;
            Number = string.Empty;
        }
    }

    internal class CompanyInfo
    {
        public String RealmId;
        public String DisplayName;
        public String LegalName;
        public String CompanyType;
        public String Industry;
        public String TaxId;
        public String SSN;

        public IRLegalAddress Address;
        public IRCompanyAddress CompanyAddress;
	public CompanyPhone Phone;
        public companyFax Fax;
        public String Email;
        public String Website;

        /// <summary>
        /// The two address objects come from classes with no constructor, so their own string
        /// fields still start null even though the objects exist.
        /// </summary>
        public CompanyInfo()
        {
            RealmId = string.Empty;
            DisplayName = string.Empty;
            LegalName = string.Empty;
            CompanyType = string.Empty;
            Industry = string.Empty;
            TaxId = string.Empty;
            SSN = string.Empty;
            Email = string.Empty;
            Website = string.Empty;
            Address = new IRLegalAddress();
            CompanyAddress = new IRCompanyAddress();
            Phone = new CompanyPhone();
            Fax = new companyFax();
        }

    }

    /// <summary>
    /// Install details, including the year and user count, are kept as strings, and no parsing or
    /// format check happens here.
    /// </summary>
    internal class InstallInfo
    {
        public String VersionYear;
        public String Release;
	public String EOC;
        public String LicenseNumber;
        public String NoOfUsers;
        public String ProductName;

        public InstallInfo()
        {
            VersionYear = string.Empty;
            Release = string.Empty;
            EOC = string.Empty;
            LicenseNumber = string.Empty;
            NoOfUsers = string.Empty;
            ProductName = string.Empty;
        }
    }
}
