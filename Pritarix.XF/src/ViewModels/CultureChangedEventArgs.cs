/*
 * Carries the newly selected Culture to handlers of a culture-change event.
 */
using Pritarix.Standard.Models.Cultures;
using System;

namespace Pritarix.XF.ViewModels
{
	public class CultureChangedEventArgs : EventArgs
	{
		public Culture Culture { get; private set; }
		public CultureChangedEventArgs(Culture culture)
		{
			Culture = culture;
		}
	}
}
