/*
 * Runs the app's sign-in flows end to end: each test opens a Phone, sends it text commands (tap,
 * type, fblogin, menu) through Do, and reads Screen, a text dump of the current activity, its
 * views and any dialogs or toasts. The ServerFixture shared by the "server" collection answers the
 * phone's requests, hands out ready accounts through NewCustomer and SignedIn, and records the
 * codes it mails, which Code reads back for the test to type. Each sign-up test uses an email no
 * other test uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Hamper.Web.Models;
using HamperServer;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// The sign-in jobs of the app (003), each driven through the host's own command handling as
    /// the person at the phone types it, against the server stand-in in-process.
    /// </summary>
    [Collection("server")]
    public class AppSignInTests
    {
        readonly ServerFixture server;

        public AppSignInTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Looks the customer up while holding Store.Gate, the lock the in-process server shares.
        /// It then returns the code recorded as mailed to that customer for the given kind
        /// ("verify" or "reset" here), as the digits to type.
        /// </summary>
        string Code(string email, string kind)
        {
            Customer c;
            lock (server.Store.Gate) c = server.Store.ByEmail(email);
            return server.MailedCode(c.customerID, kind).ToString();
        }

        /// <summary>
        /// Home counts as reached when the dump starts with HomeDrawerActivity and the drawer
        /// header's name and email views show the expected text in quotes.
        /// </summary>
        static void AssertHome(Phone phone, string name, string email)
        {
            string screen = phone.Screen;
            Assert.StartsWith("activity HomeDrawerActivity", screen);
            Assert.Contains("TextView tvName \"" + name + "\"", screen);
            Assert.Contains("TextView tvEmail \"" + email + "\"", screen);
        }

        [Fact]
        public void LaunchWithNoSavedUserShowsTheLandingScreen()
        {
            using var phone = new Phone();
            // The whole landing screen is compared, so an extra or reordered view fails; carriage
            // returns are dropped so the line ending the dump uses does not matter.
            Assert.Equal("activity HamperActivity\n  Button btn_login \"Log In\"\n  Button btn_signup \"Sign Up\"\n", phone.Screen.Replace("\r", ""));
        }

        [Fact]
        public async Task LoginShowsHomeWithTheCustomerInTheDrawerHeader()
        {
            Customer c = await server.NewCustomer();
            using var phone = new Phone();
            phone.Do("tap btn_login", "type et_loginEmail " + c.email);
            Assert.Contains("Button btn_next_login_signup \"Log In\" (disabled)", phone.Screen);
            // A password with the email cleared (nothing typed after the field name) keeps Log In
            // disabled too, so both fields must hold text.
            phone.Do("type et_loginPassword pw-" + c.email, "type et_loginEmail ");
            Assert.Contains("Button btn_next_login_signup \"Log In\" (disabled)", phone.Screen);
            phone.Do("type et_loginEmail " + c.email, "tap btn_next_login_signup");
            // The name checked is the one NewCustomer gives the customers it makes.
            AssertHome(phone, "Ann Lee", c.email);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            using var phone = new Phone();
            phone.LogIn("demo@mail.example", "not-the-password");
            string screen = phone.Screen;
            Assert.StartsWith("activity LoginActivity", screen);
            Assert.Contains("dialog ErrorDialogFragment", screen);
            Assert.Contains("TextView tv_content \"The email or password is incorrect\"", screen);
        }

        /// <summary>
        /// Walks both sign-up pages: names and email, then the page greeting by first name, then
        /// password and phone. Completing must leave the code dialog open for the caller to fill.
        /// </summary>
        static void SignUp(Phone phone, string email)
        {
            phone.Do("tap btn_signup", "type et_firstName_signup Nina", "type et_lastName_signup Park", "type et_signUp_email " + email, "tap btn_next_login_signup");
            // The doubled backslash expects a literal backslash-n, as the dump escapes a newline
            // inside view text.
            Assert.Contains("\"Hey, Nina!\\nAlmost done.\"", phone.Screen);
            phone.Do("type et_sign_up_password nina-pass1", "type et_sign_up_phone_number 7135550123", "tap btn_complete_signup");
            Assert.Contains("dialog InputDialogFragment", phone.Screen);
        }

        [Fact]
        public void SignUpWithTheMailedCodeReachesHome()
        {
            using var phone = new Phone();
            SignUp(phone, "nina@app.example");
            phone.Do("type etAddress " + Code("nina@app.example", "verify"), "tap ok_btn");
            AssertHome(phone, "Nina Park", "nina@app.example");
        }

        [Fact]
        public void WrongVerificationCodeShowsTheErrorAndTheDialogAgainForTheRightOne()
        {
            using var phone = new Phone();
            SignUp(phone, "nina.wrong@app.example");
            // Picks a code sure to be wrong: if the mailed one is 123456 it types 654321,
            // otherwise 123456.
            string wrong = Code("nina.wrong@app.example", "verify") == "123456" ? "654321" : "123456";
            phone.Do("type etAddress " + wrong, "tap ok_btn");
            string screen = phone.Screen;
            Assert.Contains("TextView tv_content \"Invalid code. Please try again\"", screen);
            // The error dialog is listed before a new code dialog, so the code can be entered
            // again without restarting sign-up; the screen is the failure message.
            Assert.True(screen.IndexOf("dialog ErrorDialogFragment") < screen.IndexOf("dialog InputDialogFragment"), screen);

            // The dialog on top takes the right code.
            phone.Do("type etAddress " + Code("nina.wrong@app.example", "verify"), "tap ok_btn");
            AssertHome(phone, "Nina Park", "nina.wrong@app.example");
        }

        [Fact]
        public void FacebookNewUserCompletesSignUpThenComesStraightHome()
        {
            lock (server.Store.Gate)
                server.Store.Seed.facebookUsers.Add(new FacebookUser { token = "fb-token-finn", first_name = "Finn", last_name = "Berg", email = "finn@app.example" });
            using var phone = new Phone();
            // The seeded token signs in a user with no account yet, who lands on the second
            // sign-up page greeted by the seeded first name; only password and phone are asked,
            // with no code.
            phone.Do("tap btn_login", "fblogin fb-token-finn");
            Assert.Contains("\"Hey, Finn!\\nAlmost done.\"", phone.Screen);
            phone.Do("type et_sign_up_password finn-pass1", "type et_sign_up_phone_number 7135550166", "tap btn_complete_signup");
            AssertHome(phone, "Finn Berg", "finn@app.example");

            // Logging out and using the same token again skips sign-up, since the account now
            // exists.
            phone.Do("menu tvLogout", "tap btn_login", "fblogin fb-token-finn");
            AssertHome(phone, "Finn Berg", "finn@app.example");
        }

        [Fact]
        public async Task ForgotPasswordSetsANewPasswordToLogInWith()
        {
            Customer c = await server.NewCustomer();
            using var phone = new Phone();
            // The forgot-password screen reuses topEditText, bottomEditText and loginButton for
            // every step: the email, then the reset code, then the new password twice.
            phone.Do("tap btn_login", "tap btn_forgot_password", "type topEditText " + c.email, "tap loginButton");
            phone.Do("type bottomEditText " + Code(c.email, "reset"), "tap loginButton");
            Assert.Contains("TextView forgotTitle \"Enter your new\\npassword\"", phone.Screen);
            phone.Do("type topEditText brand-new-pw", "type bottomEditText brand-new-pw", "tap loginButton");
            string screen = phone.Screen;
            Assert.StartsWith("activity LoginActivity", screen);
            Assert.Contains("toast \"Your password has been reset successfully\"", screen);

            // The login form still holds the email, so only the new password is typed.
            phone.Do("type et_loginPassword brand-new-pw", "tap btn_next_login_signup");
            AssertHome(phone, "Ann Lee", c.email);
        }

        [Fact]
        public async Task RelaunchLogsInAutomatically()
        {
            var (c, phone) = await server.SignedIn();
            // Relaunch gives a new Phone, assigned back so the using block disposes it; the saved
            // user is signed in with nothing typed.
            using (phone = phone.Relaunch())
                AssertHome(phone, "Ann Lee", c.email);
        }

        [Fact]
        public async Task LogOutShowsTheLandingScreenAndARelaunchStaysThere()
        {
            var (_, phone) = await server.SignedIn();
            phone.Do("tap home", "menu tvLogout");
            Assert.StartsWith("activity HamperActivity", phone.Screen);
            // Logout removed the saved user, so a relaunch opens at the landing screen again.
            using (phone = phone.Relaunch())
                Assert.StartsWith("activity HamperActivity", phone.Screen);
        }
    }
}
