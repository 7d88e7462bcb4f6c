/*
 * Desktop stand-in for the Xamarin.Forms platform that Forms.Init sets up on Android: one UI thread
 * (a single-thread dispatcher loop with its own SynchronizationContext) that BeginInvokeOnMainThread,
 * StartTimer and the animation ticker run on, Device.PlatformServices with the "Desktop" runtime
 * platform (neither Android nor iOS), Device.Info, and the ISystemResourcesProvider that
 * Application's constructor asks the DependencyService for.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pritarix.AtomDownloaderHost
{
    /// <summary>The one UI thread: runs queued work items in order until stopped.</summary>
    public class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        /// <summary>Called after each work item when the queue is empty (the screen prints changes then).</summary>
        public Action Idle { get; set; }

        /// <summary>How many work items have run.</summary>
        public long Executed => Interlocked.Read(ref _executed);
        long _executed;

        public UiThread()
        {
            _thread = new Thread(Loop) { Name = "UI thread", IsBackground = true };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            try { _queue.Add(action); }
            catch (InvalidOperationException) // stopped: run in place, so that no caller waits for it forever
            {
                try { action(); }
                catch (Exception ex) { Console.Error.WriteLine("UI thread (stopped): " + ex); }
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        public void Stop() => _queue.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Console.Error.WriteLine("UI thread: " + ex); }
                Interlocked.Increment(ref _executed);
                if (_queue.Count == 0)
                {
                    try { Idle?.Invoke(); }
                    catch (Exception ex) { Console.Error.WriteLine("UI thread: " + ex); }
                }
            }
        }
    }

    public class DesktopPlatformServices : IPlatformServices
    {
        readonly UiThread _ui;
        readonly Action<string> _show;
        readonly Action _quit;

        public DesktopPlatformServices(UiThread ui, Action<string> show, Action quit)
        {
            _ui = ui;
            _show = show;
            _quit = quit;
        }

        public bool IsInvokeRequired => !_ui.IsCurrent;

        public string RuntimePlatform => "Desktop";

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _ui.Enqueue(action);

        public Ticker CreateTicker() => new DesktopTicker(_ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        // Only UriImageSource (its download and cache) asks for the hashes, GetStreamAsync and
        // GetUserStoreForApplication: the app shows no image from a URI.
        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        // The sizes Android gives the named sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => _show("[opens " + uri + "]");

        /// <summary>Calls back on the UI thread every interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Enqueue(() =>
            {
                bool again;
                try { again = callback(); }
                catch { timer.Dispose(); throw; }
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => _quit();

        /// <summary>A character grid: 8 units a character of text, 20 a line; other views take no room of their own.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Picker)?.Title;
            if (text == null && !(view is InputView) && !(view is Picker) && !(view is CheckBox))
                return new SizeRequest(new Size(0, 0));
            double width = Math.Max(40, 8 * (text ?? "").Length);
            if (!double.IsInfinity(widthConstraint))
                width = Math.Min(width, widthConstraint);
            return new SizeRequest(new Size(width, 20 * Math.Max(1, Math.Ceiling(8 * (text ?? "").Length / Math.Max(width, 1)))));
        }
    }

    /// <summary>The animation ticker: signals every 16 ms on the UI thread while animations run.</summary>
    public class DesktopTicker : Ticker
    {
        readonly UiThread _ui;
        Timer _timer;

        public DesktopTicker(UiThread ui) { _ui = ui; }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _ui.Enqueue(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    public class DesktopDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2160);
        public override Size ScaledScreenSize => new Size(Host.ScreenWidth, Host.ScreenHeight);
        public override double ScalingFactor => 1080 / Host.ScreenWidth;
    }

    /// <summary>No system styles on the desktop: an empty dictionary.</summary>
    public class DesktopSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
