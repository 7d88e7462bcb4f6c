/*
 * Builds one WPF view model for each PC in a PC group and exposes them through PCs. It disposes
 * them when the group view model frees its managed resources.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.ExtensionsUtils;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomsBaseViewModelWPF : AtomsBaseViewModel
    {
        private Collection<PCViewModelWPF> _pcCollection;

        public AtomsBaseViewModelWPF(PcGroup pcGroup) : base(pcGroup)
        {
            _pcCollection = new Collection<PCViewModelWPF>(pcGroup.PcCollection.Select(pc => new PCViewModelWPF(pc, this)).GetList());
        }

        public Collection<PCViewModelWPF> PCs
        {
            get { return _pcCollection; }
        }

        protected override void FreeManagedResources()
        {
            base.FreeManagedResources();

            // Each PC view model is disposed, then the list is cleared and the field is set to
            // null, so PCs returns null afterwards.
            var pcs = _pcCollection;
            pcs?.DisposeElements();
            _pcCollection.Clear();
            _pcCollection = null;
        }
    }
}
