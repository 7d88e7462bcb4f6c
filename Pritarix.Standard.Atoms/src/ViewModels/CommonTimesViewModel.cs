using Pritarix.Standard.Atoms.Models;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// One Atom's row in the common times view: the Atom's view model, owned by the AtomsCommonTimesViewModel that made it.
    /// </summary>
    public class CommonTimesViewModel : AtomViewModel
    {
        public CommonTimesViewModel(Atom atom, AtomsCommonTimesViewModel parent) : base(atom)
        {
            ItemName = "CommonTimesViewModel";
        }

        public bool IgnoreInComputeTimeWindow
        {
            get => Atom?.IgnoreInComputeTimeWindow ?? false;
            set
            {
                if (Atom != null && Atom.IgnoreInComputeTimeWindow != value)
                {
                    Atom.IgnoreInComputeTimeWindow = value;
                    OnPropertyChanged();
                }
            }
        }

        protected virtual bool CanDeleteSelectedWarning()
        {
            return false;
        }
    }
}
