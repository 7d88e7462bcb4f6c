using System;
using System.Collections.Generic;
using System.Threading;
using Pritarix.Interface;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Mag.Models.Hardware.Events;
using Pritarix.Standard.Models.Cultures;
using Pritarix.XF.Internal;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.Resources;
using Pritarix.XF.UI.Converters;
using Pritarix.XF.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Pritarix.Tests.XF
{
    public class ViewModelTests
    {
        public ViewModelTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void GpsSimulatorWalksAlongItsBearingOnceStarted()
        {
            var positions = new List<TimedPosition>();
            var listener = new GPSListener();
            listener.GPSPositionReceived += (s, e) => { lock (positions) positions.Add(e.GPSPosition); };
            listener.Start();
            listener.AttachGPSSimulator(new GPSSimulatorViewModel(5, 10, 100, 45));
            Key.SendKeyEvent(KeyType.Pause);

            for (int i = 0; i < 50 && positions.Count < 3; i++)
                Thread.Sleep(100);
            listener.DetachGPSSimulator();

            lock (positions)
            {
                Assert.True(positions.Count >= 3);
                // Bearing 45: each position lies north-east of the one before.
                Assert.True(positions[2].Latitude > positions[1].Latitude && positions[1].Latitude > positions[0].Latitude);
                Assert.True(positions[2].Longitude > positions[1].Longitude && positions[1].Longitude > positions[0].Longitude);
            }
        }

        [Fact]
        public void CultureViewModelSwitchesTheLibraryTexts()
        {
            var manager = new CulturesAssembliesManager();
            manager.AddCulturesManager(PritarixLibraryCultures.Cultures);
            manager.ChangeCulture("en");
            var viewModel = new CultureViewModel { CulturesAssembliesManager = manager };
            Culture changedTo = null;
            viewModel.CultureChangedEvent += (s, e) => changedTo = e.Culture;

            viewModel.SelectedCulture = new Culture("fr");

            Assert.Equal("fr", changedTo?.CultureName);
            Assert.Equal("fr", manager.SelectedCulturesName);
            Assert.Equal("fr", LibResources.Culture?.Name);
            viewModel.SelectedCulture = new Culture("en");
        }

        private class ChargingBattery : IBattery
        {
            public int RemainingChargeInPercent => 80;
            public BatteryStatus Status => BatteryStatus.Charging;
            public PowerSource PowerSource => PowerSource.USB;
        }

        [Fact]
        public void BatteryViewModelTellsStatusChargeAndSourceAtOnce()
        {
            DependencyService.RegisterSingleton<IBattery>(new ChargingBattery());

            var viewModel = new BatteryViewModel();

            Assert.Equal("charging, 80%, USB", viewModel.FormattedStatus);
        }

        [Fact]
        public void DateTimeViewModelKeepsTheClockGoing()
        {
            var viewModel = new DateTimeViewModel();
            var first = viewModel.DateTime;
            using var changed = new ManualResetEventSlim();
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(DateTimeViewModel.DateTime)) changed.Set(); };

            Assert.True(changed.Wait(TimeSpan.FromSeconds(5)));
            Assert.True(viewModel.DateTime > first);
        }

        [Fact]
        public void BlankItemConverterHidesAMissingSampleTime()
        {
            var converter = new BlankItemToVisibilityConverter();

            Assert.Equal(false, converter.Convert(DateTime.MinValue, typeof(bool), null, null));
            Assert.Equal(true, converter.Convert(new DateTime(2026, 12, 18, 10, 0, 0), typeof(bool), null, null));
        }
    }
}
