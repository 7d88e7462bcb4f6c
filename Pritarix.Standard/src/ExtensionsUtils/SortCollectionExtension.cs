using Pritarix.Standard.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class SortCollectionExtension
    {
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                int j = i;
                while (!EqualityComparer<T>.Default.Equals(collection[j], sortableList[i])) j++;
                collection.Move(j, i);
            }
        }
        /// <summary>
        /// Adds an item to the list. The item is inserted so that all preceeding items
        /// are less than it according to the given comparer and all following items are greater.
        /// </summary>
        /// 
        /// <typeparam name="T">The type of items stored by the list.</typeparam>
        /// 
        /// <param name="items">The source list.</param>
        /// <param name="item">The item to add to the list.</param>
        /// <param name="comparer">The comparer to use.
        ///     The default comparer for T will be used if this is omitted.</param>
        public static void AddSorted<T>(this IList<T> items, T item, IComparer<T> comparer = null)
        {
            if (comparer == null) comparer = Comparer<T>.Default;

            int i = 0;
            for (; i < items.Count && comparer.Compare(items[i], item) < 0; ++i) ;

            items.Insert(i, item);
        }

        public static void AddSorted<T>(this ObservableCollection<T> items, T item, IComparer<T> comparer = null)
        {
            if (comparer == null) comparer = Comparer<T>.Default;

            int i = 0;
            for (; i < items.Count && comparer.Compare(items[i], item) < 0; ++i) ;

            items.Insert(i, item);
        }

        public static void AddSorted<T>(this ObservableRangeCollection<T> items, T item, IComparer<T> comparer = null)
        {
            if (comparer == null) comparer = Comparer<T>.Default;

            int i = 0;
            for (; i < items.Count && comparer.Compare(items[i], item) < 0; ++i) ;

            items.Insert(i, item);
        }

        public static void AddSorted<T>(this ObservableNotifiableCollection<T> items, T item, IComparer<T> comparer = null)
            where T : INotifyPropertyChanged
        {
            if (comparer == null) comparer = Comparer<T>.Default;

            int i = 0;
            for (; i < items.Count && comparer.Compare(items[i], item) < 0; ++i) ;

            items.Insert(i, item);
        }

        public static void AddSorted<T>(this ObservableNotifiableRangeCollection<T> items, T item, IComparer<T> comparer = null)
            where T : INotifyPropertyChanged
        {
            if (comparer == null) comparer = Comparer<T>.Default;

            int i = 0;
            for (; i < items.Count && comparer.Compare(items[i], item) < 0; ++i) ;

            items.Insert(i, item);
        }
    }
}
