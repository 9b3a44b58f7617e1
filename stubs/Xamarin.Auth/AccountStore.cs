// Stand-in for Xamarin.Auth.AccountStore: accounts per service kept in a JSON file in the app's
// folder (Android.StandIn.Phone.AppFolder), read and written on each call.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class AccountStore
    {
        private static readonly object Gate = new object();

        protected AccountStore()
        {
        }

        public static AccountStore Create() => new AccountStore();

        private static string FilePath => Path.Combine(Phone.AppFolder, "Xamarin.Auth.Accounts.json");

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (Gate)
            {
                return Load().TryGetValue(serviceId, out var accounts) ? accounts : new List<Account>();
            }
        }

        /// <summary>Stores the account, replacing one of the same user name for the service.</summary>
        public void Save(Account account, string serviceId)
        {
            lock (Gate)
            {
                var all = Load();
                if (!all.TryGetValue(serviceId, out var accounts))
                {
                    all[serviceId] = accounts = new List<Account>();
                }
                accounts.RemoveAll(a => a.Username == account.Username);
                accounts.Add(new Account(account.Username, account.Properties));
                Store(all);
            }
        }

        public void Delete(Account account, string serviceId)
        {
            lock (Gate)
            {
                var all = Load();
                if (all.TryGetValue(serviceId, out var accounts) && accounts.RemoveAll(a => a.Username == account.Username) > 0)
                {
                    Store(all);
                }
            }
        }

        private static Dictionary<string, List<Account>> Load()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, List<Account>>();
            var stored = JsonConvert.DeserializeObject<Dictionary<string, List<StoredAccount>>>(File.ReadAllText(FilePath));
            return stored.ToDictionary(pair => pair.Key, pair => pair.Value.Select(a => new Account(a.Username, a.Properties)).ToList());
        }

        private static void Store(Dictionary<string, List<Account>> all)
        {
            var stored = all.ToDictionary(pair => pair.Key,
                pair => pair.Value.Select(a => new StoredAccount { Username = a.Username, Properties = a.Properties }).ToList());
            // Writes plain indented JSON, whereas Xamarin.Auth's Android AccountStore keeps
            // accounts encrypted in a Java KeyStore file.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
        }

        private class StoredAccount
        {
            public string Username { get; set; }

            public Dictionary<string, string> Properties { get; set; }
        }
    }
}
