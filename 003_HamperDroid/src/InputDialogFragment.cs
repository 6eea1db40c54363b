/*
 * Shows a dialog with a title and a text field, and hands the entered text back to the caller. The
 * title is read from the fragment's Arguments under the key "title". OnCreateDialog inflates the
 * layout, limits the input and wires both buttons. OK raises OkClicked with an
 * InputDialogEventArgs holding the text, and Cancel raises CancelClicked. Both buttons then
 * dismiss the dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;

namespace Hamper.Droid
{
    public class InputDialogFragment : DialogFragment
    {
        private EditText etInput;
        private TextView tvTitle;
        private Button btnOk, btnCancel;

        private LinearLayout mainLayout;

        public event EventHandler<InputDialogEventArgs> OkClicked;
        public event EventHandler CancelClicked;

        public InputDialogFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.CenterDialogStyle);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            var inflater = Activity.LayoutInflater;
            View view = inflater.Inflate(Resource.Layout.InputDialog, null);

            if (view != null)
            {
                etInput = view.FindViewById<EditText>(Resource.Id.etAddress);
                tvTitle = view.FindViewById<TextView>(Resource.Id.tv_title);
                btnOk = view.FindViewById<Button>(Resource.Id.ok_btn);
                btnCancel = view.FindViewById<Button>(Resource.Id.cancel_btn);
                mainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);

                // The length filter caps the field at six characters, and any extra typed or
                // pasted characters are dropped.
                etInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(6) });

                if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    mainLayout.Background = new ColorDrawable(Color.White);
                }

                // Arguments must be set before the dialog is created, since it is read here with
                // no null check. If there is no "title" string, the layout's own title text stays.
                if (Arguments.GetString("title") != null)
                    tvTitle.Text = Arguments.GetString("title");

                alert.SetView(view);
            }

            btnOk.Click += (a, b) =>
            {
                if (OkClicked != null)
                {
                    // The text is read at click time, so the event carries whatever the field
                    // holds, which may be an empty string.
                    OkClicked(this, new InputDialogEventArgs()
                    {
                        verificationCode = etInput.Text
                    });
                }

                Dismiss();
            };

            
            btnCancel.Click += (a, b) =>
            {
                if (CancelClicked != null)
                {
                    // CancelClicked passes null instead of EventArgs.Empty, so handlers must not
                    // dereference the second argument.
                    CancelClicked(this, null);
                }

                Dismiss();
            };


            var dialog = alert.Create();
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            
            return dialog;

        }

    }

    /// <summary>
    /// A plain holder passed with OkClicked. Its verificationCode is set to the field's text when
    /// OK is pressed.
    /// </summary>
    public class InputDialogEventArgs
    {
        public string verificationCode { get; set; }
    }
}
