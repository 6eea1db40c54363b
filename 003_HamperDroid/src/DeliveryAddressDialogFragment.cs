/*
 * Bottom-anchored dialog that lists exactly two address slots, home (tag 1) then office (tag 2),
 * each shown as a button. A slot with an address raises the display event. An empty slot shows an
 * "Add" placeholder and raises the edit event. Either click then dismisses the dialog. Handlers
 * assigned to AddressButtonClicked are copied into the adapter when the dialog is created, and the
 * adapter copies them into each row listener. So the owner must assign the field before the dialog
 * is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hamper.Shared.Controller;
using Hamper.Shared.ViewModelsV2;
using Java.IO;

namespace Hamper.Droid
{
    public class DeliveryAddressDialogFragment: BaseDialogFragment
    {
        Button btnCancel;
        ListView lvAddress;
        LinearLayout mainLayout;
        ViewModelController vmController;
        /// <summary>
        /// This is a plain delegate field, not an event, so the owner assigns it directly. It is
        /// read only once, in OnCreateDialog.
        /// </summary>
        public EventHandler<DeliveryAddress> AddressButtonClicked;
        public DeliveryAddressDialogFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // OnCreate runs before OnCreateDialog, and GetDeliveryAddress depends on vmController
            // being resolved here.
            vmController = ServiceContainer.Resolve<ViewModelController>();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            LayoutInflater inflater = Activity.LayoutInflater;
            var view = inflater.Inflate(Resource.Layout.delivery_address_dialog, null);

            if (view != null)
            {
                btnCancel = view.FindViewById<Button>(Resource.Id.btn_adr_dialog_cancel);
                lvAddress = view.FindViewById<ListView>(Resource.Id.lv_address);
                mainLayout = view.FindViewById<LinearLayout>(Resource.Id.delivery_layout);
                // On API 19 and below the layout gets an opaque white background. Newer versions
                // keep the layout's own background.
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    mainLayout.Background = new ColorDrawable(Color.White);
                }

                builder.SetView(view);
            }

            var dialog = builder.Create();

            btnCancel.Click += (sender, e) =>
            {
                Dismiss();
            };

            dialog.Window.SetGravity(GravityFlags.Bottom);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            // The window background is transparent, so only the inflated layout is drawn at the
            // bottom of the screen.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            var adapter = new DeliveryAddressAdapter(Activity, GetDeliveryAddress());
            // The edit and display events both go to the same handler. It tells them apart through
            // the DeliveryAddress passed, using isNewAdr and tag.
            adapter.EditCardClicked += AddressButtonClicked;
            adapter.DisplayCardClicked += AddressButtonClicked;

            adapter.CloseDialogClicked += (sender, e) =>
            {
                Dismiss();
            };

            lvAddress.Adapter = adapter;

            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Two entries are always returned, home first. Only an exact empty string counts as no
        /// address; any other value, including null, is added as a real address with isNewAdr
        /// false.
        /// </summary>
        public List<DeliveryAddress> GetDeliveryAddress()
        {
            List<DeliveryAddress> list = new List<DeliveryAddress>();

 
            var homeAdr = vmController.customerViewModel.getHomeAddressToDisplay();
            if (homeAdr != "")
            {
                list.Add(new DeliveryAddress()
                {
                    address = homeAdr,
                    isNewAdr = false,
                    tag = 1
                });
            } else
            {
                list.Add(new DeliveryAddress()
                {
                    address = "Add Home..",
                    isNewAdr = true,
                    tag = 1
                });
            }


            var officeAdr = vmController.customerViewModel.getOfficeAddressToDisplay();
            if (officeAdr != "")
            {
                list.Add(new DeliveryAddress()
                {
                    address = officeAdr,
                    isNewAdr = false,
                    tag = 2
                });
            } else
            {
                list.Add(new DeliveryAddress()
                {
                    address = "Add Office..",
                    isNewAdr = true,
                    tag = 2
                });
            }

            return list;
        }

        public class DeliveryAddressAdapter : BaseAdapter<DeliveryAddress>
        {
            Activity activity;
            List<DeliveryAddress> data;
            /// <summary>
            /// This is a plain delegate field, unlike the two events below, so it can be combined
            /// from outside the adapter.
            /// </summary>
            public EventHandler<DeliveryAddress> EditCardClicked;
            public event EventHandler<DeliveryAddress> DisplayCardClicked;
            public event EventHandler CloseDialogClicked;

            private class ButtonClickListener : Java.Lang.Object, View.IOnClickListener
            {
                string addressName;
                public int tag;
                public bool isNewAdr;

                DeliveryAddress adr;
                public event EventHandler<DeliveryAddress> EditCard;
                public event EventHandler<DeliveryAddress> DisplayCard;
                public event EventHandler CloseDialog;
                ViewModelController vmController;

                /// <summary>
                /// Clicks within 1000 ms of the last accepted click are ignored. For example, after
                /// a click accepted at 5000 ms, a click at 5800 ms is dropped and one at 6000 ms is
                /// accepted. The timer is per listener, and GetView creates a new listener each
                /// time.
                /// </summary>
                private long mLastClickTime = 0;

                public ButtonClickListener(DeliveryAddress delAdr)
                {
                    vmController = ServiceContainer.Resolve<ViewModelController>();

                    addressName = delAdr.address;
                    tag = delAdr.tag;
                    isNewAdr = delAdr.isNewAdr;

                    adr = delAdr;
                }

                public void OnClick(View v)
                {
                    if (SystemClock.ElapsedRealtime() - mLastClickTime < 1000)
                    {
                        return;
                    }
                    mLastClickTime = SystemClock.ElapsedRealtime();

                    // A placeholder slot raises EditCard and an existing address raises
                    // DisplayCard. CloseDialog is raised after either one.
                    if (isNewAdr)
                    {
                        if (EditCard != null)
                        {
                            EditCard(this, adr);
                        }
                    }
                    else
                    {
                        if (DisplayCard != null)
                        {
                            DisplayCard(this, adr);
                        }
                    }

                    if (CloseDialog != null)
                    {
                        CloseDialog(this, EventArgs.Empty);
                    }
                }
            }

            public DeliveryAddressAdapter(Activity activity, List<DeliveryAddress> data)
            {

                this.activity = activity;
                this.data = data;
            }

            public override DeliveryAddress this[int position]
            {
                get { return data[position]; }
            }

            public override int Count
            {
                get { return data.Count(); }
            }

            public override long GetItemId(int position)
            {
                // Every row reports id 0, so ids cannot tell rows apart.
                return 0;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Recycled row views are reused, but their button text and click listener are
                // replaced below, so old row data is not carried over.
                if (convertView == null)
                {
                    convertView = activity.LayoutInflater.Inflate(Resource.Layout.delivery_address_display, null);
                }

                var deliveryAddress = data[position];
                var addressButton = convertView.FindViewById<Button>(Resource.Id.adr_display_Button);
                addressButton.Text = deliveryAddress.address;

                // The listener copies the adapter's current handler lists, so handlers added to
                // the adapter later miss rows that are already bound.
                var clickListener = new ButtonClickListener(deliveryAddress);
                clickListener.EditCard += EditCardClicked;
                clickListener.DisplayCard += DisplayCardClicked;
                clickListener.CloseDialog += CloseDialogClicked;
                addressButton.SetOnClickListener(clickListener);

                return convertView;
            }
        }
    }

    public class AddressEventArgs
    {
        public string AddressSelected { get; set; }
        public bool isEdit { get; set; }
    }

    /// <summary>
    /// Filled by GetDeliveryAddress: tag 1 is home and tag 2 is office, and isNewAdr marks a
    /// placeholder whose address text is the "Add" prompt.
    /// </summary>
    public class DeliveryAddress
    {
        public string address;
        public bool isNewAdr;
        public int tag;
    }
}
