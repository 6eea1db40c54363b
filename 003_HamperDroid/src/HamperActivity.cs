/*
 * Starter screen with two buttons. Login opens LoginActivity. Sign-up resets the shared view-model
 * controller and then opens the sign-up view through the inherited ShowSignupView.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Hamper.Shared.Controller;
using Hamper.Shared.UIHelpers;

namespace Hamper.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class HamperActivity : LoginBaseActivity
    {
        Button loginButton, signupButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_starter);

            loginButton = FindViewById<Button>(Resource.Id.btn_login);
            signupButton = FindViewById<Button>(Resource.Id.btn_signup);

            loginButton.Click += LoginButtonClick; 
            signupButton.Click += SignupButtonClick;
        }

        void LoginButtonClick(object sender, EventArgs e)
        {
            StartActivity(typeof(LoginActivity));
        }

        void SignupButtonClick(object sender, EventArgs e)
        {
            // Reset runs before ShowSignupView, so sign-up starts from the controller's reset
            // state rather than from values left by an earlier attempt.
            vmController.Reset();
            ShowSignupView();
        }
    }
}
