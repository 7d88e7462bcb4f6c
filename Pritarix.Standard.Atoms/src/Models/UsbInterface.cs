/*
 * Represents one USB interface as a leaf under its UsbInterfacesGroup, keeping a settable
 * back-reference to that group alongside the parent passed to the base.
 */
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.Models
{
    public class UsbInterface : BaseAtomObject
    {
        private UsbInterfacesGroup _usbInterfacesGroup;

        public UsbInterface(UsbInterfacesGroup usbInterfacesGroup) : base(usbInterfacesGroup)
        {
            _usbInterfacesGroup = usbInterfacesGroup;
        }

        public UsbInterfacesGroup UsbInterfacesGroup
        {
            get => _usbInterfacesGroup;
            set => _usbInterfacesGroup = value;
        }
    }
}
