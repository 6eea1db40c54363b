/*
 * Tests of the helpers that HamperBaseActivity gives its screens (expiry-date formatting and the
 * login button's state) and of KeyStore's single stored user. The activity tests get a Screen from
 * NewScreen, which resets the Android runtime and starts the app first. The key-store test points
 * AndroidRuntime.DeviceDir at a new temporary directory and deletes it at the end. Being in the
 * "server" collection, this class runs one at a time with the other classes in that collection.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Widget;
using Hamper.Droid;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>The rules of 003's base activity and key store that the sign-in and payment screens rest on.</summary>
    [Collection("server")]
    public class DroidRulesTests
    {
        /// <summary>A screen of the app, to reach HamperBaseActivity's helpers as its subclasses do.</summary>
        class Screen : HamperBaseActivity
        {
            public void FormatExpiry(TextView field) => ExpirationDateFormatting(field);
            public void EnableButton(bool enabled, Button button) => EnableLoginButton(enabled, button);
        }

        static Screen NewScreen()
        {
            // The runtime is reset and the app started before the activity is built, so each
            // Screen belongs to a freshly started application.
            AndroidRuntime.Reset();
            AndroidRuntime.StartApplication(typeof(Resource).Assembly);
            return new Screen();
        }

        [Fact]
        public void ExpiryDateGetsItsSlashAndLosesItWithTheBackspace()
        {
            Screen screen = NewScreen();
            var expiry = new EditText(screen);
            screen.FormatExpiry(expiry);

            expiry.Type("1230");
            // Four digits become "12 / 30", seven characters, with the cursor at 7, the end of the
            // text.
            Assert.Equal(("12 / 30", 7), (expiry.Text, expiry.SelectionStart));

            expiry.Type("12");
            // Two digits are enough for the separator " / " to be added.
            Assert.Equal("12 / ", expiry.Text);
            // Backspace over the space takes the slash and the second digit with it.
            expiry.Text = "12 /";
            Assert.Equal(("1", 1), (expiry.Text, expiry.SelectionStart));
        }

        [Fact]
        public void LoginButtonChangesOnlyWhenItsStateChanges()
        {
            Screen screen = NewScreen();
            var button = new Button(screen);

            // The button is taken to start disabled, so a first "disable" leaves it as it is.
            screen.EnableButton(false, button);
            Assert.Equal((true, (Color?)null), (button.Enabled, button.BackgroundColor));

            screen.EnableButton(true, button);
            Assert.Equal((true, "#71B3E4"), (button.Enabled, button.BackgroundColor.ToString()));
            screen.EnableButton(false, button);
            Assert.Equal((false, "#9B9B9B"), (button.Enabled, button.BackgroundColor.ToString()));
        }

        [Fact]
        public void KeyStoreKeepsOneUserUnderTheEmail()
        {
            // A new directory for each run means the key store starts with no user.
            AndroidRuntime.DeviceDir = Path.Combine(Path.GetTempPath(), "hamper-keystore-" + Guid.NewGuid().ToString("N"));
            Assert.False(KeyStore.StoreUserExist());
            Assert.Null(KeyStore.GetStoreUser("ann@mail.example"));
            KeyStore.RemoveStoreUser();

            // A blank token or a blank e-mail stores nothing, so no user exists afterwards.
            KeyStore.StoreUser("ann@mail.example", " ");
            KeyStore.StoreUser(" ", "token-1");
            Assert.False(KeyStore.StoreUserExist());

            KeyStore.StoreUser("ann@mail.example", "token-1");
            // Storing again under the same e-mail replaces the token, and a different e-mail finds
            // nothing.
            KeyStore.StoreUser("ann@mail.example", "token-2");
            Assert.True(KeyStore.StoreUserExist());
            Assert.Equal("token-2", KeyStore.GetStoreUser("ann@mail.example"));
            Assert.Null(KeyStore.GetStoreUser("bob@mail.example"));

            KeyStore.RemoveStoreUser();
            Assert.False(KeyStore.StoreUserExist());
            Assert.Null(KeyStore.GetStoreUser("ann@mail.example"));
            Directory.Delete(AndroidRuntime.DeviceDir, true);
        }
    }
}
