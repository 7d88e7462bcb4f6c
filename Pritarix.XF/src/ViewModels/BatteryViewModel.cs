/*
 * Polls a Battery object every two seconds and exposes its status, power source and charge as
 * bindable properties, along with localized labels and one combined status line. The constructor
 * fills the backing fields directly, raising no events, and then starts a Xamarin.Forms timer.
 * Each tick copies the raw values first and builds FormattedStatus last, because that line reads
 * the properties just updated. Every private setter raises PropertyChanged only when the new value
 * differs from the stored one.
 */
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.Resources;
using System;
using System.ComponentModel;

namespace Pritarix.XF.ViewModels
{
	public class BatteryViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Replacing CurrentBattery raises no notification; the new battery's values appear on the
		/// next tick.
		/// </summary>
		private Battery _currentBattery;
		public Battery CurrentBattery
		{
			get => this._currentBattery;
			set => this._currentBattery = value;
		}

		private BatteryStatus _batteryStatus;
		private PowerSource _powerSource;
		private int _remainingChargeInPercent;
		private string _formattedStatus;
		private string _batteryStatusString;
		private string _powerSourceString;

		public BatteryViewModel()
		{
			this.CurrentBattery = new Battery();
			_batteryStatus = CurrentBattery.Status;
			_powerSource = CurrentBattery.PowerSource;
			_remainingChargeInPercent = CurrentBattery.RemainingChargeInPercent;
			_batteryStatusString = GetBatteryStatusAsString();
			_powerSourceString = GetPowerSourceAsString();
			_formattedStatus = FormatBatteryStatus();

			// Xamarin.Forms repeats the timer while the callback returns true, and OnTimerTick
			// always does, so polling never stops on its own.
			Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(2000), OnTimerTick);
		}

		private bool OnTimerTick()
		{
			BatteryStatus = CurrentBattery.Status;
			PowerSource = CurrentBattery.PowerSource;
			RemainingChargeInPercent = CurrentBattery.RemainingChargeInPercent;
			BatteryStatusString = GetBatteryStatusAsString();
			PowerSourceString = GetPowerSourceAsString();
			FormattedStatus = FormatBatteryStatus();
			return true;
		}

		/// <summary>
		/// Returns an empty string when there is no battery, or when the charge is -1 or lower
		/// while on AC power. Otherwise it fills the BatteryStatusWithFormat resource with the
		/// status label, the percentage read fresh from the battery, and the power-source label as
		/// arguments 0, 1 and 2. For example, Charging, 80 and USB give those three values.
		/// </summary>
		public virtual string FormatBatteryStatus()
		{
			string formatttedStatus = "";
			if (CurrentBattery == null)
			{
				return formatttedStatus;
			}
			if (RemainingChargeInPercent <= -1 && PowerSource == PowerSource.AC)
			{
				return formatttedStatus;
			}

			formatttedStatus = string.Format(LibResources.BatteryStatusWithFormat, BatteryStatusString, CurrentBattery.RemainingChargeInPercent, PowerSourceString);
			return formatttedStatus;
		}

		/// <summary>
		/// Reads the status straight from CurrentBattery rather than the cached property and maps
		/// it to a localized label. A missing battery, or a value outside the five listed cases,
		/// gives an empty string.
		/// </summary>
		public virtual string GetBatteryStatusAsString()
		{
			if (CurrentBattery == null)
			{
				return "";
			}
			switch (CurrentBattery.Status)
			{
				case BatteryStatus.Charging:
					return LibResources.Charging;
				case BatteryStatus.Discharging:
					return LibResources.Discharging;
				case BatteryStatus.Full:
					return LibResources.Full;
				case BatteryStatus.NotCharging:
					return LibResources.NotCharging;
				case BatteryStatus.Unknown:
					return LibResources.Unknown;
				default:
					return "";
			}
		}


		/// <summary>
		/// Uses the same mapping for the power source: the five known sources get localized labels,
		/// and anything else or a missing battery gives an empty string.
		/// </summary>
		public virtual string GetPowerSourceAsString()
		{
			if (CurrentBattery == null)
			{
				return "";
			}
			switch (CurrentBattery.PowerSource)
			{
				case PowerSource.Battery:
					return LibResources.Battery;
				case PowerSource.AC:
					return LibResources.AC;
				case PowerSource.USB:
					return LibResources.USB;
				case PowerSource.Wireless:
					return LibResources.Wireless;
				case PowerSource.Other:
					return LibResources.Other;
				default:
					return "";
			}
		}




		public int RemainingChargeInPercent
		{
			get => this._remainingChargeInPercent;
			// Only the timer tick can change these values, and comparing before assigning keeps
			// unchanged readings from raising PropertyChanged every two seconds.
			private set
			{
				if (this._remainingChargeInPercent != value)
				{
					this._remainingChargeInPercent = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RemainingChargeInPercent"));
				}
			}
		}

		public BatteryStatus BatteryStatus
		{
			get => this._batteryStatus;
			private set
			{
				if (this._batteryStatus != value)
				{
					this._batteryStatus = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BatteryStatus"));
				}
			}
		}
		public string BatteryStatusString
		{
			get => this._batteryStatusString;
			private set
			{
				if (this._batteryStatusString != value)
				{
					this._batteryStatusString = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BatteryStatusString"));
				}
			}
		}


		public PowerSource PowerSource
		{
			get => this._powerSource;
			private set
			{
				if (this._powerSource != value)
				{
					this._powerSource = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PowerSource"));
				}
			}
		}
		public string PowerSourceString
		{
			get => this._powerSourceString;
			private set
			{
				if (this._powerSourceString != value)
				{
					this._powerSourceString = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PowerSourceString"));
				}
			}
		}
		public string FormattedStatus
		{
			get => this._formattedStatus;
			private set
			{
				if (this._formattedStatus != value)
				{
					this._formattedStatus = value;
					this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FormattedStatus"));
				}
			}
		}
	}
}
