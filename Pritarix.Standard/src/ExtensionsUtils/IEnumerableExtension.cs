using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pritarix.Standard.ExtensionsUtils
{
    /// <summary>
    /// Contains various Helper methods that will help in Sorting Data in IEnumerable
    /// </summary>
    public static class IEnumerableExtension
    {
        #region Basic IEnumerable Functions

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T. 
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <returns></returns>
        public static List<T> GetList<T>(this IEnumerable<T> enumerableData)
        {
            try
            {
                return enumerableData == null ? new List<T>() : enumerableData.ToList();

            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when converting to list: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return new List<T>();
            }
            catch (Exception ex)
            {
                string message = "Exception when converting to list: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return new List<T>();
            }
        }

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T with thread safety. 
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="enumerableDataLock"></param>
        /// <returns>Generic Type T List.</returns>
        public static List<T> GetList<T>(this IEnumerable<T> enumerableData, object enumerableDataLock)
        {
            if (enumerableDataLock != null)
            {
                lock (enumerableDataLock)
                {
                    return enumerableData.GetList();
                }
            }
            else
            {
                return enumerableData.GetList();
            }
        }

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T. 
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="match">The Predicate delegate that defines the conditions of the elements to search for.</param>
        /// <returns></returns>
        public static List<T> GetList<T>(this IEnumerable<T> enumerableData, Predicate<T> match)
        {
            var sourceList = enumerableData.GetList();

            if (match == null) return sourceList;

            try
            {
                return sourceList.FindAll(match);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when converting to list: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return new List<T>();
            }
            catch (Exception ex)
            {
                string message = "Exception when converting to list: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return new List<T>();
            }
        }

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T with thread safety. 
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="match">The Predicate delegate that defines the conditions of the elements to search for.</param>
        /// <param name="enumerableDataLock"></param>
        /// <returns></returns>
        public static List<T> GetList<T>(this IEnumerable<T> enumerableData, Predicate<T> match, object enumerableDataLock)
        {
            if (enumerableDataLock != null)
            {
                lock (enumerableDataLock)
                {
                    return enumerableData.GetList(match);
                }
            }
            else
            {
                return enumerableData.GetList(match);
            }
        }

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T. 
        /// It Uses System.Linq
        /// E.g. Where(source , () => true)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData">The IEnumerable Data</param>
        /// <param name="predicate">System.Linq.Enumerable.Where(source , () => true) </param>
        /// <returns>List Of T where T is Generic</returns>
        public static List<T> FilterList<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (predicate == null || enumerableData == null)
            {
                return enumerableData.GetList();
            }

            try
            {
                var enumerable = enumerableData.Where(predicate);
                return enumerable.GetList();
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when converting to list with predicate: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return new List<T>();
            }
            catch (Exception ex)
            {
                string message = "Exception when converting to list with predicate: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return new List<T>();
            }
        }

        /// <summary>
        /// Returns list (of type T) from IEnumerable of type T with thread safety. 
        /// It Uses System.Linq
        /// E.g. Where(source , () => true)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="predicate">System.Linq.Enumerable.Where(source , () => true)</param>
        /// <param name="enumerableDataLock"></param>
        /// <returns></returns>
        public static List<T> FilterList<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate, object enumerableDataLock)
        {
            if (enumerableDataLock != null)
            {
                lock (enumerableDataLock)
                {
                    return enumerableData.FilterList(predicate);
                }
            }
            else
            {
                return enumerableData.FilterList(predicate);
            }
        }

        /// <summary>
        /// Returns IEnumerable of type T after filter is done.
        /// It Uses System.Linq
        /// E.g. Where(source , () => true).
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData">The IEnumerable Data</param>
        /// <param name="predicate">System.Linq.Enumerable.Where(source , () => true) </param>
        /// <returns></returns>
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null)
            {
                return Enumerable.Empty<T>();
            }

            if (predicate == null)
            {
                return enumerableData;
            }

            try
            {
                return enumerableData.Where(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when filtering IEnumerable with predicate: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return enumerableData;
            }
            catch (Exception ex)
            {
                string message = "Exception when filtering IEnumerable with predicate: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return enumerableData;
            }
        }

        /// <summary>
        /// Returns IEnumerable of type T after filter with while clause is done.
        /// It Uses System.Linq
        /// E.g. Where(source , () => true).TakeWhile(source, ()=>true);
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData">The IEnumerable Data</param>
        /// <param name="filterPredicate">System.Linq.Enumerable.Where(source , () => true).</param>
        /// <param name="whilePredicate">System.Linq.TakeWhile(source, ()=>true);</param>
        /// <returns></returns>
        public static IEnumerable<T> FilterWhile<T>(this IEnumerable<T> enumerableData, Func<T, bool> filterPredicate,
            Func<T, bool> whilePredicate)
        {
            if (enumerableData == null)
            {
                return Enumerable.Empty<T>();
            }

            if (filterPredicate == null && whilePredicate == null)
            {
                return enumerableData;
            }

            IEnumerable<T> enumerableResult;

            if (filterPredicate == null)
            {
                try
                {
                    enumerableResult = enumerableData.TakeWhile(whilePredicate);
                    return enumerableResult;
                }
                catch (ArgumentNullException ax)
                {
                    string message = "ArgumentNullException when filtering + while (FilterWhile) IEnumerable with predicate: " + ax.Message + " ";
                    LogManager.WriteAll(message, ax.StackTrace);
                    return enumerableData;
                }
                catch (Exception ex)
                {
                    string message = "Exception when filtering + while (FilterWhile) IEnumerable with predicates : " + ex.Message + " ";
                    LogManager.WriteAll(message, ex.StackTrace);
                    return enumerableData;
                }
            }

            if (whilePredicate == null)
            {
                try
                {
                    enumerableResult = enumerableData.Where(filterPredicate);
                    return enumerableResult;
                }
                catch (ArgumentNullException ax)
                {
                    string message = "ArgumentNullException when filtering + while (FilterWhile) IEnumerable with predicates: " + ax.Message + " ";
                    LogManager.WriteAll(message, ax.StackTrace);
                    return enumerableData;
                }
                catch (Exception ex)
                {
                    string message = "Exception when filtering + while (FilterWhile) IEnumerable  with predicates : " + ex.Message + " ";
                    LogManager.WriteAll(message, ex.StackTrace);
                    return enumerableData;
                }
            }

            try
            {
                var enumerableFilter = enumerableData.Where(filterPredicate);
                enumerableResult = enumerableFilter.TakeWhile(whilePredicate);
                return enumerableResult;
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when filtering + while (FilterWhile) IEnumerable  with predicates: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return enumerableData;
            }
            catch (Exception ex)
            {
                string message = "Exception when filtering + while (FilterWhile) IEnumerable with predicates : " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return enumerableData;
            }
        }

        /// <summary>
        /// Returns first element or default for example 
        /// FirstOrDefault(<typeparamref name="T"/>)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <returns></returns>
        public static T FirstElement<T>(this IEnumerable<T> enumerableData)
        {
            if (enumerableData == null)
            {
                return default(T);
            }

            try
            {
                return enumerableData.FirstOrDefault();
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when looking for first element: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return default(T);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            catch (Exception ex)
            {
                string message = "Exception when looking for first element: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Returns first element or default for example 
        /// FirstOrDefault(<typeparamref name="T"/>,()=>true)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData">The IEnumerable Data</param>
        /// <param name="predicate">System.Linq.Enumerable.FirstOrDefault(() => true)</param>
        /// <returns>Generic Type T </returns>
        public static T FirstElement<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null || predicate == null)
            {
                return enumerableData.FirstElement();
            }

            try
            {
                return enumerableData.FirstOrDefault(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when looking for first element: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return default(T);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            catch (Exception ex)
            {
                string message = "Exception when looking for first element: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Returns last element or default for example 
        /// LastOrDefault(<typeparamref name="T"/>)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <returns>Generic Type T </returns>
        public static T LastElement<T>(this IEnumerable<T> enumerableData)
        {
            if (enumerableData == null)
            {
                return default(T);
            }

            try
            {
                return enumerableData.Last();
            }
            catch (ArgumentNullException)
            {
                return default(T);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns last element or default for example 
        /// LastOrDefault(<typeparamref name="T"/>,()=>true)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData">The IEnumerable Data</param>
        /// <param name="predicate">System.Linq.Enumerable.LastOrDefault(() => true)</param>
        /// <returns>Generic Type T </returns>
        public static T LastElement<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null || predicate == null)
            {
                return enumerableData.LastElement();
            }

            try
            {
                return enumerableData.Last(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when looking for last element: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return default(T);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            catch (Exception ex)
            {
                string message = "Exception when looking for last element: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Returns the total element count of a generic list or int.maxvalue on overflow.
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <returns></returns>
        public static int CountElements<T>(this IEnumerable<T> enumerableData)
        {
            if (enumerableData == null)
            {
                return 0;
            }

            try
            {
                return enumerableData.Count();
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when counting elements: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return 0;
            }
            catch (OverflowException ax)
            {
                string message = "OverflowException when counting elements: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return int.MaxValue;
            }
            catch (Exception ex)
            {
                string message = "Exception when counting elements: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the total element count of a generic list or int.maxvalue on overflow.
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="predicate">System.Linq.Enumerable.Count(() => true)</param>
        /// <returns></returns>
        public static int CountElements<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null || predicate == null)
            {
                return enumerableData.CountElements();
            }

            try
            {
                return enumerableData.Count(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when counting elements: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return 0;
            }
            catch (OverflowException ax)
            {
                string message = "OverflowException when counting elements: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return int.MaxValue;
            }
            catch (Exception ex)
            {
                string message = "Exception when counting elements: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Determines whether all elements of a sequence satisfy a condition.
        /// Use to determine if all elements of list is of a certain type.
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="predicate">Evaluate list with this. System.Linq.Enumerable.all(() => true)</param>
        /// <returns></returns>
        public static bool AllElements<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null || predicate == null)
            {
                return false;
            }

            try
            {
                return enumerableData.All(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when checking if all elements of a sequence satisfy a condition.: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return false;
            }
            catch (Exception ex)
            {
                string message = "Exception when checking if all elements of a sequence satisfy a condition.: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns a value indicating whether a sequence contains any elements.
        /// System.Linq.Enumerable.Any()
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <returns></returns>
        public static bool AnyElements<T>(this IEnumerable<T> enumerableData)
        {
            try
            {
                return enumerableData != null && enumerableData.Any();
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when checking if sequence contain any  elements: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return false;
            }
            catch (Exception ex)
            {
                string message = "Exception when checking if sequence contain any  elements: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns a value indicating whether a sequence contains any elements.
        /// System.Linq.Enumerable.Any(<typeparamref name="T"/>, () => true)
        /// </summary>
        /// <typeparam name="T">Type of list and Source</typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="predicate">
        /// Evaluates over sequance
        /// System.Linq.Enumerable.Any(<typeparamref name="T"/>, () => true)
        /// </param>
        /// <returns></returns>
        public static bool AnyElements<T>(this IEnumerable<T> enumerableData, Func<T, bool> predicate)
        {
            if (enumerableData == null || predicate == null)
            {
                return false;
            }

            try
            {
                return enumerableData.Any(predicate);
            }
            catch (ArgumentNullException ax)
            {
                string message = "ArgumentNullException when checking if any elements of a sequence satisfy a condition.: " + ax.Message + " ";
                LogManager.WriteAll(message, ax.StackTrace);
                return false;
            }
            catch (Exception ex)
            {
                string message = "Exception when checking if any elements of a sequence satisfy a condition.: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Disposes every element of IEnumerable
        /// </summary>
        /// <typeparam name="T">Type of Sources and items where <typeparamref name="T"/>:IDisposable </typeparam>
        /// <param name="enumerableData"></param>
        public static void DisposeElements<T>(this IEnumerable<T> enumerableData) where T : IDisposable
        {
            if (enumerableData == null)
            {
                return;
            }

            try
            {
                foreach (var item in enumerableData)
                {
                    if (item != null)
                    {
                        try
                        {
                            item.Dispose();
                        }
                        catch (Exception ex)
                        {
                            string message = "Exception when disposing element: " + ex.Message + " ";
                            LogManager.WriteAll(message, ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Exception when disposing elements: " + ex.Message + " ";
                LogManager.WriteAll(message, ex.StackTrace);

            }
        }

        /// <summary>
        /// Provide a Batch
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="enumerableData"></param>
        /// <param name="batchSize"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> enumerableData, int batchSize)
        {
            List<TSource> batch = new List<TSource>();
            foreach (var item in enumerableData)
            {
                batch.Add(item);
                if (batch.Count == batchSize)
                {
                    yield return batch;
                    batch = new List<TSource>();
                }
            }
            if (batch.Any())
            {
                yield return batch;
            }
        }
        #endregion


    }
}
