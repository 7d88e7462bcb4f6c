/*
 * Base view model that gives its view the title "Atoms" and stores the PcGroup passed to its
 * constructor.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.MVVM;


namespace Pritarix.Standard.Atoms.ViewModels
{
    public class AtomsBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so all instances share one PcGroup, and each new instance overwrites it with its
        /// own argument.
        /// </summary>
        private static PcGroup _pcGroup;
        public static PcGroup PcGroup {
            get => _pcGroup;
            set => _pcGroup = value;
        }

        public AtomsBaseViewModel(PcGroup pcGroup) : base()
        {
            ViewTitle = "Atoms";
            PcGroup = pcGroup;
        }
    }
}
