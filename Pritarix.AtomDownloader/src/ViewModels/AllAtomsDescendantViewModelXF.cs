/*
 * Extends the atom descendant view model so that each child it creates is an AtomViewModelXF. On
 * every update-timer tick, it repaints each child and folds the children's first and last sample
 * times into two properties. Each property keeps the largest tick count seen so far, so it can
 * only move forward. FirstDataSampleTime therefore holds the latest first sample among the
 * children, not the earliest.
 */
using System;

using Pritarix.Standard.MVVM;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;

namespace Pritarix.AtomDownloader.ViewModels
{
    public class AllAtomsDescendantViewModelXF : AllAtomsDescendantViewModel
    {
        #region Private Fields

        /// <summary>
        /// Both fields start at default(DateTime), which is zero ticks, so the first real sample
        /// always wins the Max comparison.
        /// </summary>
        private DateTime _lastDataSampleTime;

        private DateTime _firstDataSampleTime;

        #endregion

        #region Public Properties

        public DateTime LastDataSampleTime
        {
            get
            {
                return _lastDataSampleTime;
            }

            set
            {
                SetProperty(ref _lastDataSampleTime, value);
            }
        }

        public DateTime FirstDataSampleTime
        {
            get
            {
                return _firstDataSampleTime;
            }

            set
            {
                SetProperty(ref _firstDataSampleTime, value);
            }
        }

        #endregion

        #region Constructors

        public AllAtomsDescendantViewModelXF(BaseAtomObject atomObjectType) : base(atomObjectType)
        {
            ItemName = $"AllAtomsDescendantViewModelXF {atomObjectType}";
        }

        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // If the object is not an Atom, null is passed on. The tick loop checks Atom for null
            // before painting.
            var newVM = new AtomViewModelXF(atomObject as Atom, this, false);

            SetChildViewModelProperties(newVM);

            return newVM;
        }

        #endregion

        protected override void OnUpdateTimerChildren()
        {
            // The base tick work runs first, so the children are current before they are repainted
            // and read.
            base.OnUpdateTimerChildren();

            foreach (var child in Children)
            {
                // Children of any other type are ignored for both repainting and timestamps.
                if (child is AtomViewModelXF avmf)
                {
                    var atom = avmf?.Atom;
                    if (atom != null)
                    {
                        // Update all child AtomViewModels
                        avmf.UpdateDataPointAndPaint();
                    }

                    //Set FirstDataSample time
                    if (avmf.FirstDataSample != null)
                    {
                        try
                        {
                            // For example, if the stored time is 100 ticks and this child's is
                            // 250, the result is 250. A later child at 180 leaves it at 250.
                            var newTicks = Math.Max(FirstDataSampleTime.Ticks, avmf.FirstDataSample.DateTime.Ticks);
                            FirstDataSampleTime = new DateTime(newTicks);
                        }
                        catch { }
                    }

                    //Set LastDataSample time
                    if (avmf.LastDataSample != null)
                    {
                        try
                        {
                            // Uses the same Max rule as the first-sample time. Exceptions here are
                            // swallowed, so one bad child cannot stop the loop over the remaining
                            // children.
                            var newTicks = Math.Max(LastDataSampleTime.Ticks, avmf.LastDataSample.DateTime.Ticks);
                            LastDataSampleTime = new DateTime(newTicks);
                        }
                        catch { }
                    }
                }
            }
        }
    }

}
