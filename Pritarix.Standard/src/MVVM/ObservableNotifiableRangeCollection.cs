/*
 * Relays item changes the same way as ObservableNotifiableCollection, but on top of
 * ObservableRangeCollection, whose range operations can raise a single Reset instead of one event
 * per item. A Reset carries no NewItems, so OnCollectionChanged hooks every current item on Reset.
 * ReplaceRange unhooks all items before clearing and then adding the new ones with a Reset.
 * Removed items are unhooked through OldItems, with a verbose log line each time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.MVVM
{
    public class ObservableNotifiableRangeCollection<T> : ObservableRangeCollection<T> where T : INotifyPropertyChanged
    {
        public ItemPropertyChangedEventHandler ItemPropertyChanged;
        public EventHandler CollectionCleared;

        private List<T> hookedItems = new List<T>();

        public ObservableNotifiableRangeCollection(List<T> list): base(list)
        {
            HookInitialItems();
        }

        public ObservableNotifiableRangeCollection(IEnumerable<T> collection): base(collection)
        {
            HookInitialItems();
        }

        private void HookInitialItems()
        {
            foreach (T item in Items)
            {
                if (item != null)
                    item.PropertyChanged += OnItemPropertyChanged;
            }
            hookedItems = new List<T>(Items);
        }

        public ObservableNotifiableRangeCollection() : base()
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            base.OnCollectionChanged(args);

            // A Reset with items, such as the one ReplaceRange asks AddRange to raise, hooks every
            // item present. An empty Reset, as after ClearItems, skips the loop.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in hookedItems)
                {
                    var inotify = (INotifyPropertyChanged)item;
                    if (inotify != null)
                        inotify.PropertyChanged -= OnItemPropertyChanged;
                }
            }
            if (args.Action == NotifyCollectionChangedAction.Reset && Items.Count > 0)
            {
                foreach (T item in Items)
                {
                    var inotify = (INotifyPropertyChanged)item;
                    if (inotify != null)
                        inotify.PropertyChanged += OnItemPropertyChanged;
                }
            }

            if (args.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in args.NewItems)
                {
                    if (item != null)
                        item.PropertyChanged += OnItemPropertyChanged;
                }
            }
            if (args.OldItems != null)
            {

                LogManager.WriteAll("OnCollectionChanged OldItems: Removing PropertyChanged", "", LogMessageType.Verbose);

                foreach (INotifyPropertyChanged item in args.OldItems)
                {
                    if (item != null)
                        item.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            hookedItems = new List<T>(Items);
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs(sender, args.PropertyName));
        }

        protected override void ClearItems()
        {
            foreach (T item in Items)
            {
                var inotify = (INotifyPropertyChanged)item;
                if (inotify != null)
                    inotify.PropertyChanged -= OnItemPropertyChanged;
            }

            // Raised while the items are still present, so handlers can still read them.
            CollectionCleared?.Invoke(this, EventArgs.Empty);

            base.ClearItems();
        }

         /// <summary>
         /// Throws on a null collection before anything changes. Existing items are unhooked first
         /// because Items.Clear works on the inner list and raises no event. The Reset requested
         /// from AddRange then hooks the items that are present afterwards.
         /// </summary>
         public override void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            foreach (T item in Items)
            {
                var inotify = (INotifyPropertyChanged)item;
                if (inotify != null)
                    inotify.PropertyChanged -= OnItemPropertyChanged;
            }
            Items?.Clear();

            AddRange(collection, NotifyCollectionChangedAction.Reset);
        }
    }
}
