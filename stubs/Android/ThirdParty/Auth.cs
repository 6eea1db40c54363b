// Stand-in for Xamarin.Auth's account store (Account, AccountStore): accounts are kept as JSON in
// DEVICE/accounts.json (AndroidRuntime.DeviceDir), so a relaunch of the app finds them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;

namespace Xamarin.Auth
{
    public class Account
    {
        public virtual string Username { get; set; }
        /// <summary>A missing key throws KeyNotFoundException.</summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public abstract class AccountStore
    {
        public static AccountStore Create() => new FileAccountStore();

        public abstract IEnumerable<Account> FindAccountsForService(string serviceId);
        public abstract void Save(Account account, string serviceId);
        public abstract void Delete(Account account, string serviceId);

        sealed class FileAccountStore : AccountStore
        {
            static readonly object gate = new object();
            static string FilePath => Path.Combine(AndroidRuntime.DeviceDir, "accounts.json");

            static Dictionary<string, List<Account>> Read() =>
                File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, List<Account>>>(File.ReadAllText(FilePath)) : new Dictionary<string, List<Account>>();

            static void Write(Dictionary<string, List<Account>> all)
            {
                Directory.CreateDirectory(AndroidRuntime.DeviceDir);
                // This stub writes every service's accounts to one file as plain JSON text, while
                // Xamarin.Auth on Android keeps each account in a password-protected keystore file
                // in the app's private storage.
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }

            public override IEnumerable<Account> FindAccountsForService(string serviceId)
            {
                lock (gate) return Read().TryGetValue(serviceId, out var list) ? list : new List<Account>();
            }

            /// <summary>Replaces a saved account with the same user name.</summary>
            public override void Save(Account account, string serviceId)
            {
                lock (gate)
                {
                    var all = Read();
                    if (!all.TryGetValue(serviceId, out var list)) all[serviceId] = list = new List<Account>();
                    list.RemoveAll(a => a.Username == account.Username);
                    list.Add(new Account { Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
                    Write(all);
                }
            }

            public override void Delete(Account account, string serviceId)
            {
                lock (gate)
                {
                    var all = Read();
                    if (all.TryGetValue(serviceId, out var list) && list.RemoveAll(a => a.Username == account.Username) > 0) Write(all);
                }
            }
        }
    }
}
