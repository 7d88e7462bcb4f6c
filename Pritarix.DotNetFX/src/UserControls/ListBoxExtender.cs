/*
 * Provides attached properties that make a ListBox follow its items. AutoScrollToCurrentItem hooks
 * the Items view's CurrentChanged event and scrolls the current item into view, waiting for Loaded
 * if the list is not yet loaded. The scroll-to-last helpers scroll to and select the final item.
 * They do this either on each add, remove or reset through OnItemsChanged, or on each tick of a
 * Timer whose callback goes through Invoker.Invoke. The timer, its interval and the collection
 * handler are all static, so every ListBox shares them.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Pritarix.Standard.Helpers;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Pritarix.DotNetFX.UserControls
{
	public class ListBoxExtender : DependencyObject
	{
		public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
			DependencyProperty.RegisterAttached("AutoScrollToCurrentItem",
				typeof(bool),
				typeof(ListBoxExtender),
				new UIPropertyMetadata(false, OnAutoScrollToCurrentItemChanged));

		public static readonly DependencyProperty AutoScrollToLastItemProperty =
			DependencyProperty.RegisterAttached("AutoScrollToLastItem",
				typeof(bool),
				typeof(ListBoxExtender),
				new UIPropertyMetadata(false, OnAutoScrollToLastItemChanged));

		/// <summary>
		/// Interval for the shared timer in milliseconds. Changing it through UpdateIntervalInMS
		/// also reschedules a running timer.
		/// </summary>
		private static int _updateIntervalInMS = 300;
		private static Timer _updateTimer;
		private static readonly ConditionalWeakTable<ListBox, EventHandler> _currentItemHandlers = new ConditionalWeakTable<ListBox, EventHandler>();

		public bool AutoScrollToCurrentItem
		{
			get { return (bool)GetValue(AutoScrollToCurrentItemProperty); }
			set { SetValue(AutoScrollToCurrentItemProperty, value); }
		}

		public static bool GetAutoScrollToCurrentItem(DependencyObject obj)
		{
			return (bool)obj.GetValue(AutoScrollToCurrentItemProperty);
		}

		public static void SetAutoScrollToCurrentItem(DependencyObject obj, bool value)
		{
			obj.SetValue(AutoScrollToCurrentItemProperty, value);
		}

		public bool AutoScrollToLastItem
		{
			get { return (bool)GetValue(AutoScrollToLastItemProperty); }
			set { SetValue(AutoScrollToLastItemProperty, value); }
		}

		public static bool GetAutoScrollToLastItem(DependencyObject obj)
		{
			return (bool)obj.GetValue(AutoScrollToLastItemProperty);
		}

		public static void SetAutoScrollToLastItem(DependencyObject obj, bool value)
		{
			obj.SetValue(AutoScrollToLastItemProperty, value);
		}

		/// <summary>
		/// Only ListBox targets are handled, and any other object is ignored. The handler reads
		/// Items.CurrentPosition at the moment of each change, not when it subscribes.
		/// </summary>
		public static void OnAutoScrollToCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			ListBox listBox = s as ListBox;
			if (listBox != null)
			{
				ItemCollection items = listBox.Items;
				if (items != null)
				{
					bool newValue = (bool)e.NewValue;
					EventHandler handler;
					if (newValue)
					{
						handler = (s1, e2) => OnAutoScrollToCurrentItem(listBox, listBox.Items.CurrentPosition);
						_currentItemHandlers.Remove(listBox);
						_currentItemHandlers.Add(listBox, handler);
						items.CurrentChanged += handler;
					}
					else if (_currentItemHandlers.TryGetValue(listBox, out handler))
					{
						items.CurrentChanged -= handler;
						_currentItemHandlers.Remove(listBox);
					}
				}
			}
		}

		/// <summary>
		/// A single static handler shared by the whole type. It is created on the first enable and
		/// captures the ListBox from that call.
		/// </summary>
		public static NotifyCollectionChangedEventHandler AutoScrollToLastItemHandler { get; set; }

		public static void OnAutoScrollToLastItemChangedOld(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			ListBox listBox = s as ListBox;
			if (listBox != null)
			{
				ItemCollection items = listBox.Items;
				if (items != null)
				{
					bool newValue = (bool)e.NewValue;
					if (AutoScrollToLastItemHandler == null)
					{
						AutoScrollToLastItemHandler = (s1, s2) => OnItemsChanged(listBox, s1, s2);
					}
					if (newValue)
						((INotifyCollectionChanged)items).CollectionChanged += AutoScrollToLastItemHandler;
					else
						((INotifyCollectionChanged)items).CollectionChanged -= AutoScrollToLastItemHandler;
				}
			}
		}

		/// <summary>
		/// True starts a timer that fires at once and then every UpdateIntervalInMS milliseconds,
		/// passing the ListBox as state. False disposes the timer and clears it. Each enable
		/// overwrites the one static UpdateTimer reference.
		/// </summary>
		public static void OnAutoScrollToLastItemChangedOldTimer(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
			ListBox l = s as ListBox;
			if (l != null && l.Items != null)
			{
				if ((bool)e.NewValue)
				{
					UpdateTimer = new Timer(OnUpdateTimer, l, 0, _updateIntervalInMS);
				}
				else
				{
					UpdateTimer?.Dispose();
					UpdateTimer = null;
				}
			}
		}

		/// <summary>
		/// Only adds, removes and resets scroll the list, and only while AutoScrollToLastItem is
		/// still true on it. The last index is Count - 1, so a list of three items selects index 2.
		/// Exceptions are swallowed so that a failed scroll does not propagate out of the
		/// collection's change notification.
		/// </summary>
		private static void ItemsChanged(ListBox listBox, object collection, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				if (GetAutoScrollToLastItem(listBox))
				{
					if (e.Action == NotifyCollectionChangedAction.Add ||
					e.Action == NotifyCollectionChangedAction.Remove ||
					e.Action == NotifyCollectionChangedAction.Reset)
					{
						if (listBox != null && listBox.Items != null && listBox.Items.Count > 0)
						{
							int newItemIndex = listBox.Items.Count - 1;
							listBox.ScrollIntoView(listBox.Items[newItemIndex]);
							listBox.SelectedItem = listBox.Items[newItemIndex];
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		protected static void OnItemsChanged(ListBox listBox, object collection, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				ItemsChanged(listBox, collection, e);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// If the list is not loaded yet, scrolling waits for Loaded. At that point the current
		/// position is read again instead of using the index passed here.
		/// </summary>
		public static void OnAutoScrollToCurrentItem(ListBox listBox, int index)
		{
			if (listBox != null)
			{
				if (listBox.IsLoaded)
				{
					ScrollToItem(listBox, index);
				}
				else
				{
					listBox.Loaded += OnListBoxLoaded;
				}
			}
		}

		private static void OnListBoxLoaded(object sender, RoutedEventArgs e)
		{
			ListBox listBox = sender as ListBox;
			if (listBox != null)
			{
				ScrollToItem(listBox, listBox.Items.CurrentPosition);
			}
		}

		/// <summary>
		/// Positions outside 0 to Count - 1 are ignored. This includes -1, which the view reports
		/// when it is before its first item.
		/// </summary>
		private static void ScrollToItem(ListBox listBox, int itemIndex)
		{
			if (listBox != null && (listBox.Items != null && listBox.Items.Count > itemIndex && itemIndex >= 0))
			{
				listBox.ScrollIntoView(listBox.Items[itemIndex]);
			}
		}

		public static void OnAutoScrollToLastItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
		{
		}

		public static Timer UpdateTimer { get => _updateTimer; set => _updateTimer = value; }
		/// <summary>
		/// Setting the interval restarts a running timer immediately with the new period. With no
		/// timer, it only stores the value.
		/// </summary>
		public static int UpdateIntervalInMS
		{
			get => _updateIntervalInMS;
			set
			{
				_updateIntervalInMS = value;
				UpdateTimer?.Change(0, _updateIntervalInMS);
			}
		}

		//https://stackoverflow.com/questions/15487901/how-can-i-automatically-update-my-bindings-with-time/15488307#15488307
		public static void OnUpdateTimer(object state)
		{
			// Timer callbacks run on a thread-pool thread, so the ListBox work is passed to
			// Invoker.Invoke. Each tick re-checks AutoScrollToLastItem before scrolling to and
			// selecting the last item.
			Invoker.Invoke(() =>
			{
				ListBox l = state as ListBox;
				if (l != null)
				{
					if (l.Items != null && l.Items.Count > 0)
					{
						if (GetAutoScrollToLastItem(l))
						{
							int newItemIndex = l.Items.Count - 1;
							l.ScrollIntoView(l.Items[newItemIndex]);
							l.SelectedItem = l.Items[newItemIndex];
						}
					}
				}
			}, true);
		}
	}
}
