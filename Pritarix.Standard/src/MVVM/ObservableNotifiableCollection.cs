/*
 * Extends ObservableCollection so a listener hears about property changes of the items, not only
 * additions and removals. Each collection change hooks PropertyChanged on new items and unhooks it
 * from removed ones. Every item change is relayed through ItemPropertyChanged, with the item and
 * property name wrapped in ItemPropertyChangedEventArgs. Clearing unhooks all items and raises
 * CollectionCleared before the items go.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace Pritarix.Standard.MVVM
{
    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private readonly object _item;
        public ItemPropertyChangedEventArgs(object item, string propertyName)
            : base(propertyName)
        {
            this._item = item;
        }
        public object Item
        {
            get
            {
                return _item;
            }
        }
    }

    public class ObservableNotifiableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ItemPropertyChangedEventHandler ItemPropertyChanged;
        public EventHandler CollectionCleared;

        public ObservableNotifiableCollection(List<T> list): base(list)
        {
            HookInitialItems();
        }

        public ObservableNotifiableCollection(IEnumerable<T> collection): base(collection)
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
        }

        public ObservableNotifiableCollection()
        {
        }
        /// <summary>
        /// The base runs first, so collection listeners see the change before item handlers are
        /// moved. A Replace carries both lists, so the new item is hooked and the old one unhooked.
        /// A Reset carries neither, which is why ClearItems unhooks on its own.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            base.OnCollectionChanged(args);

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
                foreach (INotifyPropertyChanged item in args.OldItems)
                {
                    if (item != null)
                        item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// The sender is the item that changed. The collection becomes the sender of the relayed
        /// event.
        /// </summary>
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
    }
}
