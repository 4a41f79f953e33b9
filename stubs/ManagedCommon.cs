// Stand-in for the host's managed helpers ManagedCommon and ManagedConfigEngine: tracing goes to
// standard error; the environment and config engine values come from identity.json.
using System;
using System.Collections.Generic;
using Stubs;

namespace ManagedCommon.Utils.Tracing
{
    public static class TraceMessage
    {
        public static void Info(string message)
        {
            Console.Error.WriteLine("Info: " + message);
        }

        public static void Warning(string message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void Error(string message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}

namespace ManagedCommon.QBEnvironment
{
    public class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        public string ReadBaseURLForKey(string key)
        {
            return IdentityData.Part<Dictionary<string, string>>("environment").GetValueOrDefault(key);
        }
    }
}

namespace ManagedConfigEngine
{
    public class ConfigEngine
    {
        public static ConfigEngine Instance { get; } = new ConfigEngine();

        public string GetValue(string section, string key)
        {
            return IdentityData.Part<Dictionary<string, Dictionary<string, string>>>("dce").GetValueOrDefault(section)?.GetValueOrDefault(key);
        }
    }
}
