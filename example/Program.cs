// The host's part, and no more: a copy of identity.json in a temporary folder becomes the host's
// data folder, then every job runs once through the library's public classes.
using System;
using System.IO;
using System.Linq;
using IDLMIntegrator;
using IUSIntegrator;
using ROAHelper.Model;
using ROAHelper.Utils;

// Runs each public operation once against a throwaway copy of identity.json. It starts with role
// checks for three realm ids through IUSWrapper. It then creates, reads and updates a company
// account, and asks for the offering check, the user's profile personas and one realm's personas
// through IDLMHandler.
string dataFolder = Directory.CreateTempSubdirectory("security-example-").FullName;
File.Copy(Path.Combine(AppContext.BaseDirectory, "identity.json"), Path.Combine(dataFolder, "identity.json"));
// The data layer opens identity.json by relative path, so the copy's folder must be current before
// any library call. Otherwise the calls read the start folder, and the account creation below
// writes into whatever file it finds there.
Directory.SetCurrentDirectory(dataFolder);
Console.WriteLine("Data folder: " + dataFolder);

IUSIntegrator.IUSWrapper iusWrapper = new IUSIntegrator.IUSWrapper();
// 10x2 is not all digits, so each check is expected to answer false for it, as the role tests
// require for such realm ids.
foreach (string realmId in new[] { "1001", "1002", "10x2" })
{
    Console.WriteLine($"Realm {realmId}: master admin={iusWrapper.IsUserMasterAdminOfRealm(realmId)}, admin={iusWrapper.IsUserAdminOfRealm(realmId)}, " +
        $"company admin={iusWrapper.IsUserCompanyAdminOfRealm(realmId)}, employee={iusWrapper.IsUserEmployeeOfRealm(realmId)}, part of realm={iusWrapper.IsUserPartOfRealm(realmId)}");
}

IDLMHandler handler = new IDLMHandler();
var created = handler.CreateCompanyAccount(new IRealm { companyDisplayName = "Initech", email = "office@initech.test" });
Console.WriteLine("Created: " + string.Join(", ", created));
// Creation returns a dictionary keyed by IRealm field names, so its realmId entry reads the new
// account back.
IRealm account = await handler.ReadCompanyAccountInfo(created["realmId"]);
Console.WriteLine($"Read: {account.companyDisplayName}, {account.email}");
account.phoneNumber = "555-0199";
// The read account still carries its entry ids, so this changes the existing phone entry in place.
Console.WriteLine("Updated: " + string.Join(", ", handler.UpdateCompanyAccountInfo(account)));

string userId = ProxyToQb.GetIAMUserId();
// GetAuthID turns the IAM user id into the auth id that personas and grants are keyed by, and
// gives null when the id is not the signed-in user's.
Console.WriteLine("Offering in the user's realms: " + handler.CheckForOfferingIdInRealms(IUSHelper.GetAuthID(userId)));
var profile = handler.ReadUserProfileInfo(IUSHelper.GetOAuth2Header(new IUSOptions(userId, false)));
Console.WriteLine("Profile personas: " + string.Join(", ", profile.persona.Select(p => p.qbnRole ?? "(no role)")));
var realmPersonas = handler.GetPersonas("1002");
Console.WriteLine("Realm 1002 personas: " + string.Join(", ", realmPersonas.persona.Select(p => p.userId + " " + (p.qbnRole ?? "(no role)"))));
Console.WriteLine("Log: " + Path.Combine(dataFolder, "TrackLoginSync.log"));
