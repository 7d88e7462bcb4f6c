/*
 * Nests a TimeScale enum in the common-times view model, listing time units from milliseconds up
 * to years.
 */
using System.Timers;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.ViewModels
{
	public partial class AtomsCommonTimesViewModel : BaseViewModel
	{
		public enum TimeScale
		{
			MilliSeconds,
			Seconds,
			Minutes,
			Hours,
			DaysOfMonths,
			Months,
			Years
		}
	}
}
