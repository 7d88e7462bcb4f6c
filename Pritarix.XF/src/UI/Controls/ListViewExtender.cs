/*
 * Provides an attached ListView property that scrolls to each item as it appears, plus a button
 * subclass and a button behavior that repeat an action while pressed, and event args for splitter
 * state changes. Both repeat types share one pattern: Pressed arms a one-shot Timer for Interval
 * milliseconds, and each tick, if the button is still held, posts the action to the UI thread and
 * re-arms the timer. Released fires the action once if no tick had fired, otherwise it stops the
 * timer. A lock serializes timer creation, re-arming and disposal between the UI thread and the
 * timer thread.
 */
using System;
using System.Threading;

using Xamarin.Forms;

using Pritarix.Standard;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// Microsoft has removed ScrollToLast from XF.
    /// And we need to to simulate a terminal appearance
    /// </summary>
    public class ListViewExtender : BindableObject
    {
        /// <summary>
        /// Defaults to false and binds two-way; its change callback only hooks the ListView, so the
        /// handler reads the current value on each event.
        /// </summary>
        public static readonly BindableProperty AutoScrollToLastItemProperty = BindableProperty.Create(
            "AutoScrollToLastItem",
            typeof(bool),
            typeof(ListViewExtender),
            false,
            BindingMode.TwoWay,
            propertyChanged: OnAutoScrollToLastItemChanged);

        public static bool AutoScrollSubscribed { get; set; } = false;

        public bool AutoScrollToLastItem
        {
            get { return (bool)GetValue(AutoScrollToLastItemProperty); }
            set { SetValue(AutoScrollToLastItemProperty, value); }
        }

        public static bool GetAutoScrollToLastItem(BindableObject obj)
        {
            return (bool)obj.GetValue(AutoScrollToLastItemProperty);
        }

        public static void SetAutoScrollToLastItem(BindableObject obj, bool value)
        {
            obj.SetValue(AutoScrollToLastItemProperty, value);
        }

        /// <summary>
        /// Runs on any value change, including a change to false; removing before adding keeps
        /// exactly one handler per ListView however often the value changes. A target that is not a
        /// ListView is ignored.
        /// </summary>
        public static void OnAutoScrollToLastItemChanged(
            BindableObject bindableObject, object oldValue, object newValue)
        {
            var listView = bindableObject as ListView;

            // Check subscription status
            if (listView != null)
            {
                // Subscribe to event
                AutoScrollSubscribed = true;
                listView.ItemAppearing -= ListBoxItemAppearing;
                listView.ItemAppearing += ListBoxItemAppearing;
            }
        }

        private static void ListBoxItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var listView = sender as ListView;

            // Read on every event rather than cached, so setting the property to false stops the
            // scrolling without unsubscribing.
            var autoScrollToLastItem = GetAutoScrollToLastItem(listView);

            // Check whether AutoScrollToLastItem is set to true
            // e.Item should not be null
            if (autoScrollToLastItem && e.Item != null)
            {
                // Scrolling to each newly visible item at the End position, without animation,
                // keeps the view following the latest items as they are appended.
                listView.ScrollTo(e.Item, ScrollToPosition.End, false);
            }
        }
    }

    /// <summary>
    /// This buttin can execute code repeatedly while down
    /// </summary>
    public class RepeatButton : Button, IDisposable
    {
        /// <summary>
        /// Default of 150 milliseconds, used both as the delay before the first repeat and as the
        /// gap between repeats.
        /// </summary>
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(
            nameof(IntervalProperty), typeof(int), typeof(RepeatButtonBehavior), 150);

        /// <summary>
        /// Guards _timer and _executedOnce between the UI thread and the timer callback thread.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// True once the action fired during the current press; on release it decides between
        /// firing a single click and only stopping the timer.
        /// </summary>
        private bool _executedOnce;
        /// <summary>
        /// Lets a Released event that arrives before any Pressed be ignored.
        /// </summary>
        private bool _isPressedOnce;
        private Timer _timer;
        /// <summary>
        /// Volatile because the timer callback reads it on a pool thread while the UI thread writes
        /// it.
        /// </summary>
        private volatile bool _isReleased;

        public RepeatButton()
        {
            _isReleased = true;
            Pressed += OnButtonPressed;
            Released += OnButtonReleased;
        }

        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public event EventHandler ClickedOrHeldDown;

        /// <summary>
        /// Stops and disposes the timer and clears _executedOnce so the next press starts fresh; a
        /// second call finds _timer null and returns at once.
        /// </summary>
        private void DeInitializeTimer()
        {
            lock (_lockObject)
            {
                if (_timer == null)
                    return;

                _timer.Change(-1, -1);
                _timer.Dispose();
                _timer = null;
                _executedOnce = false;
            }
        }

        /// <summary>
        /// Any earlier timer is disposed before the new one-shot timer is armed, so repeated
        /// presses never leave two timers ticking.
        /// </summary>
        private void OnButtonPressed(object sender, EventArgs e)
        {
            _isPressedOnce = true;
            lock (_lockObject)
            {
                _isReleased = false;
                _timer?.Dispose();
                _timer = new Timer(OnTimerElapsed, null, Interval, -1);
            }
        }

        /// <summary>
        /// With Interval 150: released after 100 ms, no tick has fired, so the action fires once as
        /// a click; released after 400 ms, ticks near 150 and 300 ms already fired, so only the
        /// timer is stopped.
        /// </summary>
        private void OnButtonReleased(object sender, EventArgs e)
        {
            if (!_isPressedOnce)
                return;

            _isReleased = true;

            if (!_executedOnce)
                OnFireRepeatAction();
            else
                DeInitializeTimer();
        }

        /// <summary>
        /// Raises ClickedOrHeldDown, then runs the button's Command when CanExecute allows, passing
        /// CommandParameter. It runs on the UI thread, called directly from Released or posted by
        /// the timer.
        /// </summary>
        protected virtual void OnFireRepeatAction()
        {
            _executedOnce = true;

            ClickedOrHeldDown?.Invoke(this, EventArgs.Empty);

            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            // A button no longer pressed is marked released, so the next tick tears the timer down
            // instead of repeating.
            if (IsPressed == false)
                _isReleased = true;
        }

        /// <summary>
        /// Runs on a pool thread and posts the action to the UI thread, then re-arms for one more
        /// Interval; under the lock the re-arm is skipped when DeInitializeTimer has already set
        /// _timer to null.
        /// </summary>
        private void OnTimerElapsed(object state)
        {
            if (_isReleased)
            {
                DeInitializeTimer();
                return;
            }

            Device.BeginInvokeOnMainThread(OnFireRepeatAction);
            lock (_lockObject)
                _timer?.Change(Interval, -1);
        }

        /// <summary>
        /// Only unhooks the Pressed and Released handlers; the timer is not touched here.
        /// </summary>
        public void Dispose()
        {
            Pressed -= OnButtonPressed;
            Released -= OnButtonReleased;
        }
    }

    /// <summary>
    /// This buttin can execute code repeatedly while down
    /// </summary>
    public class RepeatButtonBehavior : Behavior<Button>
    {
        /// <summary>
        /// The behavior runs its own Command and CommandParameter, not the button's; bindings on
        /// them resolve through the BindingContext mirrored from the button.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(System.Windows.Input.ICommand), typeof(RepeatButtonBehavior));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(RepeatButtonBehavior));

        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(
            nameof(IntervalProperty), typeof(int), typeof(RepeatButtonBehavior), 150);

        private readonly object _lockObject = new object();
        private bool _executedOnce;
        private Timer _timer;
        private volatile bool _isReleased;

        public RepeatButtonBehavior()
        {
            _isReleased = true;
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public event EventHandler ClickedOrHeldDown;

        public Button AssociatedButton { get; private set; }

        /// <summary>
        /// Keeps the button so OnFireRepeatAction can read IsPressed and its context changes can be
        /// mirrored onto the behavior.
        /// </summary>
        protected override void OnAttachedTo(Button button)
        {
            base.OnAttachedTo(button);

            button.Pressed += OnButtonPressed;
            button.Released += OnButtonReleased;
            AssociatedButton = button;
            button.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(Button button)
        {
            base.OnDetachingFrom(button);

            button.Pressed -= OnButtonPressed;
            button.Released -= OnButtonReleased;
            button.BindingContextChanged -= OnBindingContextChanged;
            AssociatedButton = null;
        }

        /// <summary>
        /// The context is copied only when the button raises a change event, not at attach time.
        /// </summary>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedButton.BindingContext;
        }

        private void DeInitializeTimer()
        {
            lock (_lockObject)
            {
                if (_timer == null)
                    return;

                _timer.Change(-1, -1);
                _timer.Dispose();
                _timer = null;
                _executedOnce = false;
            }
        }

        private void OnButtonPressed(object sender, EventArgs e)
        {
            lock (_lockObject)
            {
                _isReleased = false;
                _timer?.Dispose();
                _timer = new Timer(OnTimerElapsed, null, Interval, -1);
            }
        }

        /// <summary>
        /// Same timing as RepeatButton but without a pressed-once check, so a Released with no
        /// prior Pressed still fires the action once.
        /// </summary>
        private void OnButtonReleased(object sender, EventArgs e)
        {
            _isReleased = true;

            if (!_executedOnce)
                OnFireRepeatAction();
            else
                DeInitializeTimer();
        }

        protected virtual void OnFireRepeatAction()
        {
            _executedOnce = true;

            ClickedOrHeldDown?.Invoke(this, EventArgs.Empty);

            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            // A null AssociatedButton, as after detaching, counts as released, so the next tick
            // stops the timer.
            if (AssociatedButton?.IsPressed != true)
                _isReleased = true;
        }

        private void OnTimerElapsed(object state)
        {
            if (_isReleased)
            {
                DeInitializeTimer();
                return;
            }

            Device.BeginInvokeOnMainThread(OnFireRepeatAction);
            lock (_lockObject)
                _timer?.Change(Interval, -1);
        }
    }

    /// <summary>
    /// Carries the splitter state before and after a change, in constructor order new then old.
    /// </summary>
    public class GridSplitterStateEventArgs : EventArgs
    {
        public GridSplitterState NewState { get; set; }
        public GridSplitterState OldState { get; set; }

        public GridSplitterStateEventArgs(GridSplitterState NewState, GridSplitterState OldState)
        {
            this.NewState = NewState;
            this.OldState = OldState;
        }
    }
}
