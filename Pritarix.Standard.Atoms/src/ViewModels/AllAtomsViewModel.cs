/*
 * Presents every atom as a flat list of AtomViewModel entries under one tree item. LoadChildren
 * fills AtomViewModelCollection by walking the network interfaces, then each interface's atom
 * groups, then each group's atoms. The AtomAdded and AtomRemoved handlers subscribed in the
 * constructor keep the list in step after that. Every entry is created with this item as its
 * parent and with lazy loading off.
 */
using System;
using System.Collections.ObjectModel;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public class AllAtomsViewModel : AtomTreeViewItemViewModel
    {
        #region Properties

        private NetworkInterfacesGroup _networkInterfacesGroup;

        public NetworkInterfacesGroup NetworkInterfacesGroup {
            get => _networkInterfacesGroup;
            set => SetProperty(ref _networkInterfacesGroup, value);
        }

        /// <summary>
        /// Readonly and assigned once in the constructor, so bindings to AtomViewModelCollection
        /// always see the same instance, and changes reach the view through the collection's own
        /// change notifications.
        /// </summary>
        private readonly ObservableCollection<AtomViewModel> _atomViewModelCollection;

        public ObservableCollection<AtomViewModel> AtomViewModelCollection {
            get {
                return _atomViewModelCollection;
            }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Passes a null parent and lazy loading off to the base. The collection is created before
        /// the events are subscribed, since both handlers write to it.
        /// </summary>
        public AllAtomsViewModel(NetworkInterfacesGroup networkInterfacesGroup) : base(networkInterfacesGroup, null, false)
        {
            ItemName = "AllAtomsViewModel";
            NetworkInterfacesGroup = networkInterfacesGroup;
            _atomViewModelCollection = new ObservableCollection<AtomViewModel>();

            AtomsGroup.AtomAdded += OnAtomAdded;
            AtomsGroup.AtomRemoved += OnAtomRemoved;

        }

        private void OnAtomAdded(object sender, Atom atom)
        {
            var newAtomViewModel = new AtomViewModel(atom, this, false);
            AtomViewModelCollection.Add(newAtomViewModel);
        }

        /// <summary>
        /// Removes the first entry for which Equals(atom) is true. A null atom, no matching entry,
        /// or an ArgumentNullException from the lookup leaves the list unchanged.
        /// </summary>
        private void OnAtomRemoved(object sender, Atom atom)
        {
            AtomViewModel atomViewModelRemove;

            try
            {
                if (atom == null) return;
                atomViewModelRemove = AtomViewModelCollection?.FirstElement(x => x.Equals(atom));
                if (atomViewModelRemove == null) return;

            }
            catch (ArgumentNullException)
            {
                return;
            }

            AtomViewModelCollection?.Remove(atomViewModelRemove);
        }

        #endregion

        #region Private Methods

        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();

            var networkInterfacesGroup = NetworkInterfacesGroup;
        }

        #endregion

        protected override void LoadChildren()
        {

            // Null interfaces, groups and atoms are skipped at each level, so one missing item
            // does not stop the walk over the rest.
            foreach (var networkInterface in NetworkInterfacesGroup.NetworkInterfacesCollection.GetList()) {
                if (networkInterface == null) continue;
                foreach(var atomsGroup in networkInterface.AtomsGroupsCollection.GetList()) {
                    if (atomsGroup == null) continue;
                    foreach(var atom in atomsGroup.AtomsCollection.GetList()) {
                        if (atom == null) continue;
                        var atomViewModel = new AtomViewModel(atom, this, false);
                        AtomViewModelCollection.Add(atomViewModel);
                    }
                }
            };
        }
    }
}
