using IDLMIntegrator;
using IUSWrapper;

namespace IUSIntegrator
{
    /// <summary>
    /// The host's entry to the role checks. Every check runs on a fresh AuthZRequestHandler, so no
    /// answer of one check leaks into the next. The IUS processor reads the personas through it.
    /// </summary>
    public class IUSWrapper
    {
        public PersonaList GetPersonas(string realmID, string intuit_tid)
        {
            return new IDLMHandler().GetPersonas(realmID, intuit_tid);
        }

        /// <summary>
        /// The realm's persona whose userId is authID, or null.
        /// </summary>
        public Persona GetPersona(string realmID, string authID, string intuit_tid)
        {
            PersonaList personaList = GetPersonas(realmID, intuit_tid);
            if (personaList == null || personaList.persona == null)
            {
                return null;
            }

            foreach (Persona persona in personaList.persona)
            {
                if (persona.userId == authID)
                {
                    return persona;
                }
            }

            return null;
        }

        public bool IsUserMasterAdminOfRealm(string realmID)
        {
            return CreateRequestHandler().IsUserMasterAdminOfRealm(realmID);
        }

        public bool IsUserAdminOfRealm(string realmID)
        {
            return CreateRequestHandler().IsUserAdminOfRealm(realmID);
        }

        public bool IsUserCompanyAdminOfRealm(string realmID)
        {
            return CreateRequestHandler().IsUserCompanyAdminOfRealm(realmID);
        }

        public bool IsUserEmployeeOfRealm(string realmID)
        {
            return CreateRequestHandler().IsUserEmployeeOfRealm(realmID);
        }

        public bool IsUserPartOfRealm(string realmID)
        {
            return CreateRequestHandler().IsUserPartOfRealm(realmID);
        }

        private AuthZRequestHandler CreateRequestHandler()
        {
            AuthZRequestHandler requestHandler = new AuthZRequestHandler();
            IUSWrapper iusWrapper = this;
            requestHandler.Initialize(ref iusWrapper);
            return requestHandler;
        }
    }
}
