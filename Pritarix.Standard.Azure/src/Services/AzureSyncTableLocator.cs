/*
 * A process-wide locator that hands out one AzureSyncTable<T> per registered model type. Add<T>
 * stores a deferred factory keyed by the model type. The table is built only on the first
 * Resolve<T> for that type and is reused after that. Resolve<T> returns null for a type that was
 * never added.
 */
using System;
using System.Collections.Generic;
using Pritarix.Standard.Azure.Models;
using Microsoft.WindowsAzure.MobileServices;

namespace Pritarix.Standard.Azure.Services
{
    public sealed class AzureSyncTableLocator
    {
        private readonly Dictionary<Type, Lazy<object>> registeredAzureSyncTable = new Dictionary<Type, Lazy<object>>();
        private readonly Dictionary<Type, Type> registeredTableType = new Dictionary<Type, Type>();
        private static readonly Lazy<AzureSyncTableLocator> instance = new Lazy<AzureSyncTableLocator>(()=> new AzureSyncTableLocator());

        public static AzureSyncTableLocator Instance => instance.Value;

        public void Add<T>()
            where T : AzureObservableObject, new()
        {
            // Calling Add<T> again for the same type replaces the factory, so the next Resolve<T>
            // builds a new table instead of returning the earlier one.
            registeredAzureSyncTable[typeof(T)] = new Lazy<object>(() => Activator.CreateInstance(typeof(AzureSyncTable<T>)));
        }

        public AzureSyncTable<T> Resolve<T>()
            where T : AzureObservableObject
        {
            if (registeredAzureSyncTable.TryGetValue(typeof(T), out var azureSyncTable))
                return (AzureSyncTable<T>) azureSyncTable.Value;

            return null;
        }

        public void GetSyncTable(MobileServiceClient client)
        {
            
        }
    }
}
