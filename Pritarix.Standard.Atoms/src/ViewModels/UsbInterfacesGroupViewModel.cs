/*
 * Tree node view model for a group of USB interfaces under a PCViewModel. Unless lazy loading is
 * requested, the constructor builds one child per non-null UsbInterface and expands the node.
 * Selecting the node creates the two group-level view models on first selection and reloads them
 * with the same group afterwards, skipping all of it while _cleaning is set.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public class UsbInterfacesGroupViewModel : AtomTreeViewItemViewModel
    {
        private UsbInterfacesGroup _usbInterfacesGroup;

        private MVVM.DebuggableObservableObject _debuggableObject;

        public UsbInterfacesGroupViewModel(UsbInterfacesGroup usbInterfacesGroup,
            PCViewModel parent, bool lazyLoadChildren = false) : base(usbInterfacesGroup,
                parent, lazyLoadChildren)
        {
            ItemName = "UsbInterfacesGroupViewModel";
            UsbInterfacesGroup = usbInterfacesGroup;
            DebuggableObject = new MVVM.DebuggableObservableObject();

            // UsbInterfacesGroup is assigned before this point because LoadChildren reads it; when
            // lazyLoadChildren is true nothing is loaded here and the node is not expanded.
            if (!lazyLoadChildren)
            {
                LoadChildren();
                IsExpanded = true;
            }
        }

        public UsbInterfacesGroup UsbInterfacesGroup
        {
            get { return _usbInterfacesGroup; }

            set { SetProperty(ref _usbInterfacesGroup, value, nameof(UsbInterfacesGroup)); }
        }

        public MVVM.DebuggableObservableObject DebuggableObject
        {
            get { return _debuggableObject; }

            set { SetProperty(ref _debuggableObject, value, nameof(DebuggableObject)); }
        }

        protected override void LoadChildren()
        {
            // A null group or collection leaves the node without children, and null entries are
            // skipped.
            if (UsbInterfacesGroup?.UsbInterfacesCollection != null)
            {
                foreach (UsbInterface atom in UsbInterfacesGroup.UsbInterfacesCollection.GetList())
                {
                    if (atom != null)
                    {
                        MVVM.TreeViewItemViewModel childWVM = CreateChildViewModel(atom);
                        Children.Add(childWVM);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can return its own view model; OnTreeViewItemSelected calls these
        /// factories only while the matching property is still null.
        /// </summary>
        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(UsbInterfacesGroup usbInterfacesGroup)
        {
            return new AtomsCommonTimesViewModel(usbInterfacesGroup);
        }
        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(UsbInterfacesGroup usbInterfacesGroup)
        {
            return new AllAtomsDescendantViewModel(usbInterfacesGroup);
        }
        protected override void OnTreeViewItemSelected()
        {
            if (_cleaning)
            {
                return;
            }
            // An existing instance is reused and reloaded with the current group rather than
            // replaced.
            if (AllAtomsDescendantViewModel == null)
            {
                AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(UsbInterfacesGroup);
            }
            else
            {
                AllAtomsDescendantViewModel.LoadAtomViewModels(UsbInterfacesGroup);
            }

            if (AtomsCommonTimesViewModel == null)
            {
                AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(UsbInterfacesGroup);
            }
            else
            {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(UsbInterfacesGroup);
            }
        }
    }
}
