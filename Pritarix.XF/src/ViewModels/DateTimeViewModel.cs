/*
 * Exposes the current local time as a bindable property, refreshed by a Xamarin.Forms timer every
 * 500 ms that never stops because its callback always returns true; PropertyChanged fires only
 * when the value differs.
 */
using System;
using System.ComponentModel;

namespace Pritarix.XF.ViewModels
{
	public class DateTimeViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		private DateTime _dateTime = DateTime.Now;

		public DateTimeViewModel()
		{
			Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(500), OnTimerTick);
		}

		private bool OnTimerTick()
		{
			DateTime = DateTime.Now;
			return true;
		}

		public DateTime DateTime
		{
			get => this._dateTime;
			private set
			{
				if (this._dateTime != value)
				{
					this._dateTime = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DateTime"));
				}
			}
		}
	}
}
