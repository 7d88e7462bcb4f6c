/*
 * Adapts the USB interfaces group view model to WPF. It sets the item name and supplies a WPF
 * timing view model for the group when the base class asks for one.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class UsbInterfacesGroupViewModelWPF : UsbInterfacesGroupViewModel
    {
        public UsbInterfacesGroupViewModelWPF(UsbInterfacesGroup usbInterfacesGroup, PCViewModelWPF parent, bool lazyLoadChildren = false) : base(usbInterfacesGroup, parent, lazyLoadChildren)
        {
            ItemName = "UsbInterfacesGroupViewModelWPF";
        }

        public override AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(UsbInterfacesGroup usbInterfacesGroup)
        {
            return new AtomsCommonTimesViewModelWPF(usbInterfacesGroup);
        }
    }
}
