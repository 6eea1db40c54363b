/*
 * Base for fragments that share one controller and one progress dialog. Both are static, so each
 * fragment constructed or created replaces the instance every fragment uses, and
 * ShowProgressDialog and DismissProgressDialog act on the dialog built by the latest OnCreate.
 * Showing must follow an OnCreate, since the dialog is null before one.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Hamper.Shared.Controller;
using System;

namespace Hamper.Droid
{
    public class BaseFragment : Fragment
    {
        protected static ProgressDialog progressDialog;
        protected static ViewModelController vmController;
        protected ErrorDialog errorDialog;

        public BaseFragment()
        {
            vmController = ServiceContainer.Resolve<ViewModelController>();
            errorDialog = new ErrorDialog(this.Activity);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            progressDialog = new ProgressDialog(Activity, Resource.Style.AppCompatAlertDialogStyle);
        }

        public void ShowProgressDialog(String message)
        {
            // On Lollipop and newer the drawable is resolved against the fragment's theme; older
            // versions use the overload without one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                progressDialog.SetIndeterminateDrawable(this.Resources.GetDrawable(Resource.Drawable.circle_progress_bar, this.Context.Theme));
            }
            else {
                progressDialog.SetIndeterminateDrawable(this.Resources.GetDrawable(Resource.Drawable.circle_progress_bar));
            }

            // Message and show are posted to the UI thread, while the drawable above is set on the
            // caller's thread.
            this.Activity.RunOnUiThread(() =>
            {
                progressDialog.SetMessage(message);
                progressDialog.Show();
            });
        }

        public void DismissProgressDialog()
        {
            this.Activity.RunOnUiThread(() => { progressDialog.Dismiss(); });
        }

        public static ViewModelController GetVmController() => vmController;

    }
}
