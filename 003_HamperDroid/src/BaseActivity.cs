/*
 * Abstract base activity that inflates the layout chosen by each subclass through LayoutResource.
 * If that layout has a toolbar, it becomes the support action bar with the up/home button enabled.
 * It then resolves the shared ViewModelController, so subclasses can use vmController once
 * base.OnCreate has returned.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using Hamper.Shared.Controller;

namespace Hamper.Droid
{
    public abstract class BaseActivity : AppCompatActivity
    {
        #region Computed Properties
        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected ViewModelController vmController;

        protected int ActionBarIcon
        {
            set
            {
                // Toolbar stays null when the layout has no Resource.Id.toolbar view, so this
                // setter only works for layouts that include one.
                Toolbar.SetNavigationIcon(value);
            }
        }

        protected abstract int LayoutResource
        {
            get;
        }
        #endregion

        #region Protected
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(LayoutResource);

            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // A missing toolbar is allowed, and the action bar setup is simply skipped.
            if (Toolbar != null)
            {
                // Setting the actionbar to the xml toolbar
                SetSupportActionBar(Toolbar);
                // Showing the back button in action bar          
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }

            // This is resolved after the content view is set, and it is the same instance every
            // subclass reads through vmController.
            vmController = ServiceContainer.Resolve<ViewModelController>();
        }
        #endregion
    }
}
