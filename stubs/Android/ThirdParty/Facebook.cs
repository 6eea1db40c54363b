// Stand-in for the Facebook Android SDK's login (Xamarin.Facebook, Xamarin.Facebook.Login,
// Xamarin.Facebook.Login.Widget, and the Com.Facebook namespaces the app imports): a plain
// sign-in service. Tapping the LoginButton completes a login whose access token the host supplies
// (AndroidRuntime.FacebookLogin): the result comes back through the activity's OnActivityResult to
// the registered callback, as with the real SDK. There is no network.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    public sealed class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token) { Token = token; }
        /// <summary>The signed-in user's token; null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; set; }
        public string Token { get; }
    }

    public class CallbackManagerFactory : Java.Lang.Object
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    public interface ICallbackManager : IJavaObject
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    internal sealed class CallbackManager : Java.Lang.Object, ICallbackManager
    {
        internal const int LoginRequestCode = 64206;
        internal IFacebookCallback Callback;

        /// <summary>Takes the login screen's result: success sets the current access token.</summary>
        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode != LoginRequestCode || Callback == null) return false;
            var token = data?.GetStringExtra("access_token");
            if (resultCode != (int)Result.Ok || string.IsNullOrEmpty(token)) { Callback.OnCancel(); return true; }
            AccessToken.CurrentAccessToken = new AccessToken(token);
            Callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
            return true;
        }
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public sealed class FacebookSdk : Java.Lang.Object
    {
        public static bool IsInitialized { get; private set; }
        public static void SdkInitialize(Context applicationContext) => IsInitialized = true;
    }

    public interface IFacebookCallback : IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();
        /// <summary>The token the next login completes with, as the person at the phone supplies it; null cancels the login.</summary>
        public string HostAccessToken { get; set; }
        public virtual void LogOut() => AccessToken.CurrentAccessToken = null;
    }

    public class LoginResult : Java.Lang.Object
    {
        public LoginResult(AccessToken accessToken) { AccessToken = accessToken; }
        public AccessToken AccessToken { get; }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Android.Widget.Button
    {
        public LoginButton(Context context) : base(context)
        {
            Text = "Continue with Facebook";
            Click += (s, e) => LogIn();
        }

        public string[] ReadPermissions { get; private set; } = new string[0];

        public virtual void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) => ((CallbackManager)callbackManager).Callback = callback;
        public virtual void SetReadPermissions(params string[] permissions) => ReadPermissions = permissions;

        /// <summary>Facebook's login screen answers at once with the host's token.</summary>
        void LogIn()
        {
            var token = LoginManager.Instance.HostAccessToken;
            LoginManager.Instance.HostAccessToken = null;
            var data = new Intent();
            if (token != null) data.PutExtra("access_token", token);
            if (Context is Activity activity)
                AndroidRuntime.DeliverResult(activity, CallbackManager.LoginRequestCode, token != null ? Result.Ok : Result.Canceled, data);
        }
    }
}

// Namespaces that the app imports without using a member; each needs a type to exist.
namespace Com.Facebook { public sealed class FacebookSdkVersion { } }
namespace Com.Facebook.Login { public enum DefaultAudience { Friends } }
