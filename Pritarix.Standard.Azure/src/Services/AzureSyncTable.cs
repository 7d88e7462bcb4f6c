/*
 * Gives typed create, read, update, delete and count operations on one table of type T, going
 * through an AzureService, by default the static DefaultService. Each operation first logs in
 * through the service when authentication is on and stops early if that fails. It then calls
 * Initialize, which lets the service build its client and fetches the table handle from it, and
 * uses either the local sync table or the online table depending on OffLineSyncEnable. In offline
 * mode writes go to the local store and are followed by Sync, while reads call Sync first. Sync
 * pulls this table from the server and then pushes all pending local changes.
 */
using Pritarix.Standard.Azure.Models;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public class AzureSyncTable<T> where T : AzureNonSyncObservableObject
    {
        private IMobileServiceSyncTable<T> _azureMobileServiceSyncTable;
        private AzureService _azureService;
        private IMobileServiceTable<T> _azureMobileServiceTable;
        /// <summary>
        /// Copied from the service once, when the object is constructed; later changes to the
        /// service's own flag are not picked up here.
        /// </summary>
        private bool _offLineSyncEnable = true;

        public AzureSyncTable()
        {
            // Uses whichever AzureService was constructed last; when none exists yet,
            // _azureService is null and offline sync is off.
            _azureService = AzureService.DefaultService;

            if (_azureService?.OffLineSyncEnable == true)
            {
                _offLineSyncEnable = true;
            }
            else
            {
                _offLineSyncEnable = false;
            }
        }
        public AzureSyncTable(AzureService azureService)
        {
            _azureService = azureService;

            if (_azureService?.OffLineSyncEnable == true)
            {
                _offLineSyncEnable = true;
            }
            else
            {
                _offLineSyncEnable = false;
            }
        }
        public bool OffLineSyncEnable
        {
            get { return _offLineSyncEnable; }
            set { _offLineSyncEnable = value; }
        }
        /// <summary>
        /// The client that the current table handles came from; Initialize compares it with
        /// CurrentMobileClient to tell when the service has built a new client.
        /// </summary>
        public MobileServiceClient MobileClient { get; set; }
        public MobileServiceClient CurrentMobileClient
        {
            get
            {
                return this.AzureService?.MobileClient;
            }
        }
        public IMobileServiceSyncTable<T> AzureMobileServiceSyncTable { get => _azureMobileServiceSyncTable; set => _azureMobileServiceSyncTable = value; }
        public IMobileServiceTable<T> AzureMobileServiceTable { get => _azureMobileServiceTable; set => _azureMobileServiceTable = value; }
        public AzureService AzureService { get => _azureService; set => _azureService = value; }

        /// <summary>
        /// Returns null when login fails, without touching the table. In offline mode the row is
        /// inserted locally and Sync runs only after the insert succeeds, so a failed insert is
        /// never pushed.
        /// </summary>
        public async Task<T> CreateAsync(T instance)
        {
            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return null;
                }

                await Initialize();

                if (OffLineSyncEnable)
                {
                    await this.AzureMobileServiceSyncTable.InsertAsync(instance);
                }
                else
                {
                    await this.AzureMobileServiceTable.InsertAsync(instance);
                }
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }

            if (OffLineSyncEnable)
            {
                await Sync();
            }

            return instance;
        }
        /// <summary>
        /// Same flow as CreateAsync: null on a failed login, otherwise the instance passed in. In
        /// offline mode the local update is followed by Sync.
        /// </summary>
        public async Task<T> UpdateAsync(T instance)
        {
            if (this.AzureService.UseAuthentication)
            {
                var loggedIn = await this.AzureService?.LoginAsync();

                if (!loggedIn) return null;
            }

            try
            {
                await Initialize();
            }
            catch (Exception)
            {
                throw;
            }

            if (OffLineSyncEnable)
            {
                await this.AzureMobileServiceSyncTable.UpdateAsync(instance);

                await Sync();
            }
            else
            {
                try
                {
                    await this.AzureMobileServiceTable.UpdateAsync(instance);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return instance;
        }

        public async Task<T> ReadAsync(string id)
        {
            if (this.AzureService.UseAuthentication)
            {
                var loggedIn = await this.AzureService?.LoginAsync();

                if (!loggedIn) return null;
            }

            await Initialize();

            // Syncing before the lookup means the local store holds the latest pulled rows when
            // the id is looked up.
            if (OffLineSyncEnable)
            {
                await Sync();

                var result = await this.AzureMobileServiceSyncTable.LookupAsync(id);

                return result as T;
            }
            else
            {
                return await this.AzureMobileServiceTable.LookupAsync(id);
            }
        }

        public async Task<ICollection<T>> ReadAllAsync()
        {
            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return null;
                }

                await Initialize();

                if (OffLineSyncEnable)
                {
                    await Sync();
                    var azureListSync = await this.AzureMobileServiceSyncTable.ToListAsync();
                    // ToListAsync yields a List<T>, which is an ICollection<T>, so this cast
                    // returns the list itself.
                    return azureListSync as ICollection<T>;
                }
                else
                {
                    var azureList = await this.AzureMobileServiceTable.ToListAsync();
                    return azureList as ICollection<T>;
                }
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }
        public async Task<IEnumerable<T>> ReadAllAsyncAsIEnumerable()
        {
            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return null;
                }

                await Initialize();

                if (OffLineSyncEnable)
                {
                    await Sync();
                    return await this.AzureMobileServiceSyncTable.ToEnumerableAsync();
                }
                else
                {
                    return await this.AzureMobileServiceTable.ToEnumerableAsync();
                }
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Counts rows without fetching them: Take(0) asks for no items while IncludeTotalCount
        /// still requests the total. Returns 0 when login fails.
        /// </summary>
        public async Task<long> TotalRows()
        {
            long count = 0;

            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return count;
                }

                await Initialize();

                IEnumerable<T> azureSource;
                if (OffLineSyncEnable)
                {
                    await Sync();
                    var azureListSync = await this.AzureMobileServiceSyncTable.Take(0).IncludeTotalCount().ToEnumerableAsync();
                    // The count is read from the IQueryResultEnumerable<T> returned by the query.
                    azureSource = azureListSync as IQueryResultEnumerable<T>;
                }
                else
                {
                    var azureList = await this.AzureMobileServiceTable.Take(0).IncludeTotalCount().ToEnumerableAsync();
                    azureSource = azureList as IQueryResultEnumerable<T>;
                }

                count = (azureSource as IQueryResultEnumerable<T>).TotalCount;
                return count;
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return count;
        }

        /// <summary>
        /// Same as TotalRows() but with the predicate applied. The filter narrows the total, while
        /// Take(0) still keeps the result empty; for example, 40 rows of which 12 match gives 12.
        /// </summary>
        public async Task<long> TotalRows(Expression<Func<T, bool>> predicate)
        {
            long count = 0;

            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return count;
                }

                await Initialize();

                IEnumerable<T> azureSource;
                if (OffLineSyncEnable)
                {
                    await Sync();
                    var query = this.AzureMobileServiceSyncTable.CreateQuery().Take(0).Where(predicate).IncludeTotalCount();
                    var azureListSync = await query.ToEnumerableAsync();
                    azureSource = azureListSync as IQueryResultEnumerable<T>;
                }
                else
                {
                    var query = this.AzureMobileServiceTable.CreateQuery().Take(0).Where(predicate).IncludeTotalCount();
                    var azureList = await query.ToEnumerableAsync();
                    azureSource = azureList as IQueryResultEnumerable<T>;
                }

                count = (azureSource as IQueryResultEnumerable<T>).TotalCount;
                return count;
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return count;
        }

        /// <summary>
        /// Runs a query the caller has already built; both branches execute it the same way, and
        /// the only difference is that offline mode syncs first. Whether the query targets the
        /// local or the online table depends on how the caller created it.
        /// </summary>
        public async Task<IEnumerable<T>> ReadAllAsyncAsIEnumerable(IMobileServiceTableQuery<T> query)
        {
            try
            {
                if (this.AzureService.UseAuthentication)
                {
                    var loggedIn = await this.AzureService?.LoginAsync();

                    if (!loggedIn) return null;
                }

                await Initialize();

                if (OffLineSyncEnable)
                {
                    await Sync();
                    return await query.ToEnumerableAsync();
                }
                else
                {
                    return await query.ToEnumerableAsync();
                }
            }
            catch (MobileServiceLocalStoreException)
            {
                throw;
            }
            catch (MobileServiceInvalidOperationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when login fails; otherwise true after the delete, with any exception
        /// passed on to the caller.
        /// </summary>
        public async Task<bool> DeleteAsync(T instance)
        {
            if (this.AzureService.UseAuthentication)
            {
                var loggedIn = await this.AzureService?.LoginAsync();

                if (!loggedIn) return false;
            }

            await Initialize();

            if (OffLineSyncEnable)
            {
                await this.AzureMobileServiceSyncTable.DeleteAsync(instance);

                await Sync();
            }
            else
            {
                await this.AzureMobileServiceTable.DeleteAsync(instance);
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless offline sync is on and the connectivity service reports a
        /// connection. Push failures are resolved below, and every other exception is caught here,
        /// so callers see Sync finish normally.
        /// </summary>
        public async Task Sync()
        {
            IEnumerable<MobileServiceTableOperationError> syncErrors = null;
            try
            {
                if (OffLineSyncEnable)
                {
                    if (this.AzureService.ConnectivityService.IsConnected())
                    {
                        // Int32.MaxValue as page size lets each pull request ask for as many rows
                        // as the server will return in one page.
                        var pullOptions = new PullOptions
                        {
                            MaxPageSize = Int32.MaxValue, // set the maximum page size
                        };
                        await AzureMobileServiceSyncTable.PullAsync(
                            //The first parameter is a query name that is used internally by the client SDK to implement incremental sync.
                            //Use a different query name for each unique query in your program
                            $"queryPullAll{this.AzureMobileServiceSyncTable.TableName}",
                            this.AzureMobileServiceSyncTable.CreateQuery(), pullOptions);
                        // PushAsync works on the whole sync context, so it sends pending changes
                        // for every sync table, not only this one.
                        await this.AzureService.MobileClient.SyncContext.PushAsync();
                    }
                }
            }
            catch (MobileServicePushFailedException pushEx)
            {
                if (pushEx.PushResult != null)
                {
                    syncErrors = pushEx.PushResult.Errors;
                    foreach (var err in pushEx.PushResult.Errors)
                    {

                    }
                }
            }
            catch (System.ArgumentException argEx)
            {
                var m = argEx.Message;
            }
            catch (Exception genEx)
            {
                var m = genEx.Message;
            }

            // Conflict resolution: a failed update that has a server copy is replaced locally by
            // that copy, so the server version wins. Every other failed operation is cancelled and
            // its local change dropped.
            if (syncErrors != null)
            {
                foreach (var err in syncErrors)
                {
                    if (err != null)
                    {
                        if (err.OperationKind == MobileServiceTableOperationKind.Update && err.Result != null)
                        {
                            await err.CancelAndUpdateItemAsync(err.Result);
                        }
                        else
                        {
                            await err.CancelAndDiscardItemAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The service returns true when it has built a new client, and then both table handles are
        /// fetched again. On false the handles are refreshed only when this object still holds a
        /// different client. For example, a second table object created after the service is
        /// already initialized has a null MobileClient, so it adopts the service's client and gets
        /// its sync table here.
        /// </summary>
        public async Task Initialize()
        {
            var result = await this.AzureService.Initialize();

            if (result)
            {
                MobileClient = CurrentMobileClient;

                if (OffLineSyncEnable)
                {
                    this.AzureMobileServiceSyncTable = MobileClient?.GetSyncTable<T>();
                }
                else
                {
                    this.AzureMobileServiceTable = MobileClient?.GetTable<T>();
                }
            }
            else
            {
                if (MobileClient != CurrentMobileClient)
                {
                    if (OffLineSyncEnable)
                    {
                        // In offline mode the client is adopted only once its sync context is
                        // initialized, because a sync table needs the local store.
                        if (CurrentMobileClient != null && (CurrentMobileClient.SyncContext?.IsInitialized) == true)
                        {
                            MobileClient = CurrentMobileClient;
                            this.AzureMobileServiceSyncTable = MobileClient?.GetSyncTable<T>();
                        }
                    }
                    else
                    {
                        MobileClient = CurrentMobileClient;
                        this.AzureMobileServiceTable = MobileClient?.GetTable<T>();
                    }
                }
            }
        }
    }
}
