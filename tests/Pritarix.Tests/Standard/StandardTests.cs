using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Pritarix.Standard.Location;
using Pritarix.Standard.Models.Cultures;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Network;
using Pritarix.Tests.Device;
using Xunit;

namespace Pritarix.Tests.Standard
{
    public class StandardTests
    {
        [Fact]
        public void LogManagerWritesMessagesToItsListAndLogFiles()
        {
            var directory = Path.Combine(Path.GetTempPath(), "pritarix-log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            LogManager.CreateAndConfigureLogList(new ObservableCollection<LogMessage>());
            LogManager.CreateAndConfigureXmlLogFile(directory, "test");
            LogManager.CreateAndConfigureTextLogFile(directory, "test");
            var text = "message " + Guid.NewGuid().ToString("N");

            LogManager.WriteAll(text, "details", LogMessageType.Information);

            Assert.True(DeviceRig.WaitUntil(() => LogManager.LogMessages.ToList().Any(m => m.BasicMessage == text)));
            Assert.True(DeviceRig.WaitUntil(() => ReadShared(LogManager.XmlLogFileFullPathName).Contains(text)));
            Assert.True(DeviceRig.WaitUntil(() => ReadShared(LogManager.TextLogFileFullPathName).Contains(text)));
        }

        [Fact]
        public void ClosedLogViewNoLongerFollowsTheDebugSwitch()
        {
            var logViewModel = new LogViewModel(new ObservableCollection<LogMessage>());
            logViewModel.Dispose();
            try
            {
                DebuggableObservableObject.DebugEnable = true;

                Assert.Equal(LogMessageType.None, logViewModel.EnableLogMessageType);
            }
            finally
            {
                DebuggableObservableObject.DebugEnable = false;
            }
        }

        private static string ReadShared(string path)
        {
            if (path == null || !File.Exists(path)) return "";
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        private class TestLocale : ILocale
        {
            public CultureInfo Culture = new CultureInfo("en-US");
            public CultureInfo GetCurrentCultureInfo() => Culture;
            public void SetLocale(CultureInfo ci) => Culture = ci;
        }

        private static CulturesManager Manager(ILocale locale, params string[] cultures)
        {
            var manager = new CulturesManager(new ResourceContainer(locale, typeof(StandardTests)));
            foreach (var culture in cultures) manager.AddLanguage(culture);
            return manager;
        }

        [Fact]
        public void CultureChangeAppliesACultureThatEveryLibrarySupports()
        {
            var locale = new TestLocale();
            var app = Manager(locale, "en-US", "fr-FR", "ja-JP");
            var library = Manager(locale, "en-US", "fr-FR");
            var all = new CulturesAssembliesManager();
            all.AddCulturesManager(app);
            all.AddCulturesManager(library);

            all.ChangeCulture("fr-FR");

            Assert.Equal("fr-FR", all.SelectedCulturesName);
            Assert.Equal("fr-FR", locale.Culture.Name);
            Assert.Equal(new[] { "fr-FR", "en-US" }, all.FinalCultureList.Select(c => c.CultureName));

            // Japanese is not in every library: the current culture stays.
            all.ChangeCulture("ja-JP");
            Assert.Equal("fr-FR", all.SelectedCulturesName);
        }

        [Fact]
        public void SubnetCheckComparesTheMaskedAddresses()
        {
            Assert.True(IpAddresses.IsAddressOnSubnet("127.0.0.1", "127.0.0.255"));
            Assert.False(IpAddresses.IsAddressOnSubnet("127.0.1.1", "127.0.0.255"));
            Assert.False(IpAddresses.IsAddressOnSubnet("not an address", "127.0.0.255"));
        }

        [Fact]
        public void BearingDueEastOnTheEquatorIsNinety()
        {
            Assert.Equal(90, GeoPosition.CalculateBearing(0, 0, 0, 1), 6);
        }

        [Fact]
        public void DerivedPositionWestwardAcrossTheDateLineWraps()
        {
            GeoPosition.CalculateDerivedPosition(0, -179.999, 1000, -90, out double latitude, out double longitude);

            Assert.Equal(0, latitude, 6);
            Assert.InRange(longitude, 179.99, 180);
        }

        private class Node : TreeViewItemViewModel
        {
            public int Loads;
            public Node(TreeViewItemViewModel parent, bool lazy) : base(parent, lazy) { }
            protected override void LoadChildren()
            {
                Loads++;
                Children.Add(new Node(this, true));
            }
        }

        [Fact]
        public void TreeItemLoadsItsChildrenOnFirstExpansionOnly()
        {
            var root = new Node(null, true);
            Assert.True(root.HasDummyChild);

            root.IsExpanded = true;
            root.IsExpanded = false;
            root.IsExpanded = true;

            Assert.Equal(1, root.Loads);
            var child = (Node)root.Children.Single();
            Assert.True(child.HasDummyChild);

            root.IsExpanded = false;
            child.IsExpanded = true;
            Assert.True(root.IsExpanded);
            Assert.Equal(1, child.Loads);
        }
    }
}
