/*
 * A thin create, read, update and delete wrapper over a Mobile Apps table for model type T. The
 * underlying IMobileServiceTable<T> comes either straight from a client passed to the constructor
 * or, lazily, from the AzureService's MobileClient on first use. Each async method awaits the
 * matching table call. Create and update hand back the same instance that was passed in.
 */
using System;
using Pritarix.Standard.Azure.Models;
using Microsoft.WindowsAzure.MobileServices;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Pritarix.Standard.Azure.Services
{
    public class AzureTable<T> where T : AzureObservableObject
    {
        private IMobileServiceTable<T> _azureMobileServiceTable;
        private AzureService _azureService;

        public AzureTable()
        {
            _azureService = AzureService.DefaultService;
        }

        public AzureTable(AzureService azureService)
        {
            _azureService = azureService;
        }

        /// <summary>
        /// This constructor leaves AzureService null, so the table set here is the only source; the
        /// getter can fall back to a service only if one is assigned later.
        /// </summary>
        public AzureTable(MobileServiceClient client)
        {
            AzureMobileServiceTable = client.GetTable<T>();
        }

        /// <summary>
        /// MobileClient is separate from CurrentMobileClient, and the table getter reads only
        /// CurrentMobileClient.
        /// </summary>
        public MobileServiceClient MobileClient { get; set; }

        public MobileServiceClient CurrentMobileClient => AzureService?.MobileClient;

        public IMobileServiceTable<T> AzureMobileServiceTable
        {
            // The table is cached once a lookup succeeds. While the service or its client is null,
            // the getter returns null and tries again on the next access, so a CRUD call made then
            // fails on a null table.
            get => _azureMobileServiceTable ?? (_azureMobileServiceTable = CurrentMobileClient?.GetTable<T>());
            set => _azureMobileServiceTable = value;
        }

        public AzureService AzureService
        {
            get => _azureService;
            set => _azureService = value;
        }

        public async Task<T> CreateAsync(T instance)
        {
            await AzureMobileServiceTable.InsertAsync(instance);
            // The caller gets back its own object, not a copy built from the server reply.
            return instance;
        }

        public async Task<T> UpdateAsync(T instance)
        {
            await AzureMobileServiceTable.UpdateAsync(instance);
            return instance;
        }

        public async Task<T> ReadAsync(string id)
        {
            return await AzureMobileServiceTable.LookupAsync(id);
        }

        public async Task<ICollection<T>> ReadAllAsync()
        {
            return await AzureMobileServiceTable.ToListAsync();
        }

        public async Task DeleteAsync(T instance)
        {
            await AzureMobileServiceTable.DeleteAsync(instance);
        }
    }
}
