using System;
using System.IO;
using AndroidHost;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>A phone (its own device folder) with the app started; commands must act without a complaint.</summary>
    sealed class Phone : IDisposable
    {
        public readonly string Dir;
        readonly Host host;

        public Phone(string dir = null)
        {
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "hamper-phone-" + Guid.NewGuid().ToString("N"));
            host = new Host(Dir);
            Do("start");
        }

        public string Screen => host.Execute("screen");

        public void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                string said = host.Execute(line);
                Assert.True(said == "", line + ": " + said);
            }
        }

        public void LogIn(string email, string password) =>
            Do("tap btn_login", "type et_loginEmail " + email, "type et_loginPassword " + password, "tap btn_next_login_signup");

        /// <summary>The same phone after the app's process ended and the app is opened again.</summary>
        public Phone Relaunch()
        {
            host.Dispose();
            return new Phone(Dir);
        }

        public void Dispose()
        {
            host.Dispose();
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
        }
    }
}
