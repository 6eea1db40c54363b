using System;

namespace Hamper.Droid
{
    /// <summary>
    /// Read-only card on the account screen: the profile when the "Profile" argument is true,
    /// otherwise the address chosen by "AddressIndex" (1 home, 2 office). Its content comes in a
    /// later step.
    /// </summary>
    public class DisplayCardFragment : BaseFragment
    {
        /// <summary>
        /// Raised when the customer asks to edit what the card shows.
        /// </summary>
        public event EventHandler EditClicked;

        public void PopulateAddressCard(int addressIndex)
        {
        }
    }
}
