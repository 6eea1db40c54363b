using System;

namespace Hamper.Droid
{
    /// <summary>
    /// Editable address card on the account screen for the "AddressIndex" argument (1 home,
    /// 2 office); calls onEditFinished when editing is done. Its content comes in a later step.
    /// </summary>
    public class EditAddressFragment : BaseFragment
    {
        private readonly EventHandler onEditFinished;

        public EditAddressFragment(EventHandler onEditFinished)
        {
            this.onEditFinished = onEditFinished;
        }

        public void PopulateAddressCard(int addressIndex)
        {
        }
    }
}
