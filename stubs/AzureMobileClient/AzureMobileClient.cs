/*
 * Stand-in for Microsoft.Azure.Mobile.Client with its .Sync and .SQLiteStore parts, which no package
 * registry here serves. It holds only the members 007 (Pritarix.Standard.Azure) calls and talks to no
 * server: the "cloud" tables of a mobile app live in memory, one set per app URL, so every client made
 * for the same URL sees the same items. Items are kept as JSON copies, as a server would keep them.
 * Sign-in is left to the caller (AzureService.LoginAction); the HTTP handlers given to a client go
 * unused, as no request is sent. The offline store (MobileServiceSQLiteStore) keeps its tables in
 * memory too; sync-table changes wait in the sync context's queue until PushAsync sends them to the
 * cloud tables, and PullAsync copies the cloud tables into the store, keeping items with changes still
 * queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceUser
    {
        public MobileServiceUser(string userId) { UserId = userId; }
        public string UserId { get; set; }
        public string MobileServiceAuthenticationToken { get; set; }
    }

    public interface IMobileServiceClient
    {
        MobileServiceUser CurrentUser { get; set; }
    }

    public class MobileServiceClient : IMobileServiceClient
    {
        private static readonly Dictionary<string, Dictionary<string, Dictionary<string, JObject>>> clouds =
            new Dictionary<string, Dictionary<string, Dictionary<string, JObject>>>();
        private readonly Dictionary<string, Dictionary<string, JObject>> _cloud;

        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            lock (clouds)
            {
                if (!clouds.TryGetValue(mobileAppUri, out _cloud))
                    clouds[mobileAppUri] = _cloud = new Dictionary<string, Dictionary<string, JObject>>();
            }
            SyncContext = new MobileServiceSyncContext(this);
        }

        public static string DefaultDatabasePath => System.IO.Path.GetTempPath();

        public MobileServiceUser CurrentUser { get; set; }
        public MobileServiceSyncContext SyncContext { get; }

        public IMobileServiceTable<T> GetTable<T>() => new MemoryTable<T>(CloudTable(typeof(T).Name), null);

        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MemoryTable<T>(null, SyncContext);

        internal Dictionary<string, JObject> CloudTable(string name)
        {
            lock (_cloud)
            {
                if (!_cloud.TryGetValue(name, out var table))
                    _cloud[name] = table = new Dictionary<string, JObject>();
                return table;
            }
        }
    }

    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Take(int count);
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> IncludeTotalCount();
        Task<IEnumerable<T>> ToEnumerableAsync();
    }

    public interface IMobileServiceTable<T>
    {
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
        Task<T> LookupAsync(string id);
        Task<List<T>> ToListAsync();
        Task<IEnumerable<T>> ToEnumerableAsync();
        IMobileServiceTableQuery<T> Take(int count);
        IMobileServiceTableQuery<T> CreateQuery();
    }

    public interface IQueryResultEnumerable<T> : IEnumerable<T>
    {
        long TotalCount { get; }
    }

    public class PullOptions
    {
        public int MaxPageSize { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class VersionAttribute : Attribute
    {
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message) : base(message) { }
    }

    internal class QueryResult<T> : IQueryResultEnumerable<T>
    {
        private readonly List<T> _items;
        public QueryResult(List<T> items, long totalCount) { _items = items; TotalCount = totalCount; }
        public long TotalCount { get; }
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    internal class MemoryQuery<T> : IMobileServiceTableQuery<T>
    {
        private readonly Func<IEnumerable<T>> _source;
        private readonly List<Func<T, bool>> _predicates = new List<Func<T, bool>>();
        private int? _take;
        private bool _includeTotalCount;

        public MemoryQuery(Func<IEnumerable<T>> source) { _source = source; }

        public IMobileServiceTableQuery<T> Take(int count) { _take = count; return this; }
        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) { _predicates.Add(predicate.Compile()); return this; }
        public IMobileServiceTableQuery<T> IncludeTotalCount() { _includeTotalCount = true; return this; }

        public Task<IEnumerable<T>> ToEnumerableAsync()
        {
            var items = _source().Where(i => _predicates.All(p => p(i))).ToList();
            var page = _take.HasValue ? items.Take(_take.Value).ToList() : items;
            IEnumerable<T> result = _includeTotalCount ? new QueryResult<T>(page, items.Count) : (IEnumerable<T>)page;
            return Task.FromResult(result);
        }
    }

    // One table class for both kinds: with no sync context it works on the cloud table directly,
    // with one it works on the local store and queues each change for PushAsync.
    internal class MemoryTable<T> : IMobileServiceTable<T>, IMobileServiceSyncTable<T>
    {
        private readonly Dictionary<string, JObject> _cloud;
        private readonly MobileServiceSyncContext _context;

        public MemoryTable(Dictionary<string, JObject> cloud, MobileServiceSyncContext context)
        {
            _cloud = cloud;
            _context = context;
        }

        public string TableName => typeof(T).Name;

        private Dictionary<string, JObject> Items => _context == null ? _cloud : _context.LocalTable(TableName);

        internal static string IdOf(JObject item) => (string)item.GetValue("id", StringComparison.OrdinalIgnoreCase);

        public Task InsertAsync(T instance)
        {
            var item = JObject.FromObject(instance);
            var id = IdOf(item);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                item["id"] = id;
                Newtonsoft.Json.JsonConvert.PopulateObject(item.ToString(), instance);
            }
            lock (Items)
            {
                if (Items.ContainsKey(id))
                {
                    if (_context != null) throw new MobileServiceLocalStoreException("The local store already holds an item with id " + id);
                    throw new MobileServiceInvalidOperationException("Conflict: an item with id " + id + " already exists");
                }
                Items[id] = item;
            }
            _context?.Queue(MobileServiceTableOperationKind.Insert, TableName, id, item);
            return Task.CompletedTask;
        }

        public Task UpdateAsync(T instance)
        {
            var item = JObject.FromObject(instance);
            var id = IdOf(item);
            lock (Items)
            {
                if (id == null || !Items.ContainsKey(id))
                    throw new MobileServiceInvalidOperationException("Not found: no item with id " + id);
                Items[id] = item;
            }
            _context?.Queue(MobileServiceTableOperationKind.Update, TableName, id, item);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(T instance)
        {
            var id = IdOf(JObject.FromObject(instance));
            lock (Items)
            {
                if (id == null || !Items.Remove(id))
                    throw new MobileServiceInvalidOperationException("Not found: no item with id " + id);
            }
            _context?.Queue(MobileServiceTableOperationKind.Delete, TableName, id, null);
            return Task.CompletedTask;
        }

        public Task<T> LookupAsync(string id)
        {
            JObject item;
            lock (Items)
                Items.TryGetValue(id ?? "", out item);
            if (item == null && _context == null)
                throw new MobileServiceInvalidOperationException("Not found: no item with id " + id);
            return Task.FromResult(item == null ? default(T) : item.ToObject<T>());
        }

        private IEnumerable<T> All()
        {
            lock (Items)
                return Items.Values.Select(i => i.ToObject<T>()).ToList();
        }

        public Task<List<T>> ToListAsync() => Task.FromResult(All().ToList());
        public Task<IEnumerable<T>> ToEnumerableAsync() => Task.FromResult(All());
        public IMobileServiceTableQuery<T> CreateQuery() => new MemoryQuery<T>(All);
        public IMobileServiceTableQuery<T> Take(int count) => CreateQuery().Take(count);

        public Task PullAsync(string queryId, IMobileServiceTableQuery<T> query, PullOptions pullOptions)
        {
            var cloud = _context.Client.CloudTable(TableName);
            var local = _context.LocalTable(TableName);
            var pending = _context.PendingIds(TableName);
            lock (cloud)
            lock (local)
            {
                foreach (var id in local.Keys.Where(k => !pending.Contains(k)).ToList())
                    local.Remove(id);
                foreach (var entry in cloud.Where(e => !pending.Contains(e.Key)))
                    local[entry.Key] = (JObject)entry.Value.DeepClone();
            }
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum MobileServiceTableOperationKind
    {
        Insert,
        Update,
        Delete
    }

    // The calls of a cloud table, on the local store, plus its name and the pull from the cloud.
    public interface IMobileServiceSyncTable<T> : IMobileServiceTable<T>
    {
        string TableName { get; }
        Task PullAsync(string queryId, IMobileServiceTableQuery<T> query, PullOptions pullOptions);
    }

    public class MobileServiceLocalStoreException : Exception
    {
        public MobileServiceLocalStoreException(string message) : base(message) { }
    }

    public class MobileServiceTableOperationError
    {
        private readonly MobileServiceSyncContext _context;
        internal MobileServiceTableOperationError(MobileServiceSyncContext context, MobileServiceTableOperationKind kind,
            string tableName, string id, JObject result)
        {
            _context = context;
            OperationKind = kind;
            TableName = tableName;
            Id = id;
            Result = result;
        }

        public MobileServiceTableOperationKind OperationKind { get; }
        public string TableName { get; }
        public string Id { get; }
        // The cloud's copy of the item, when it has one.
        public JObject Result { get; }

        public Task CancelAndUpdateItemAsync(JObject item)
        {
            _context.Cancel(TableName, Id, item);
            return Task.CompletedTask;
        }

        public Task CancelAndDiscardItemAsync()
        {
            _context.Cancel(TableName, Id, null);
            return Task.CompletedTask;
        }
    }

    public class MobileServicePushCompletionResult
    {
        public List<MobileServiceTableOperationError> Errors { get; } = new List<MobileServiceTableOperationError>();
    }

    public class MobileServicePushFailedException : Exception
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult)
            : base("Push failed for " + pushResult.Errors.Count + " operation(s)")
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }

    public class MobileServiceSyncContext
    {
        private class Operation
        {
            public MobileServiceTableOperationKind Kind;
            public string TableName;
            public string Id;
            public JObject Item;
        }

        private readonly List<Operation> _queue = new List<Operation>();
        private MobileServiceSQLiteStore _store;

        internal MobileServiceSyncContext(MobileServiceClient client) { Client = client; }

        internal MobileServiceClient Client { get; }
        public bool IsInitialized => _store != null;

        public Task InitializeAsync(MobileServiceSQLiteStore store)
        {
            _store = store;
            return Task.CompletedTask;
        }

        internal Dictionary<string, JObject> LocalTable(string name)
        {
            if (_store == null) throw new InvalidOperationException("The sync context is not initialized");
            return _store.Table(name);
        }

        internal void Queue(MobileServiceTableOperationKind kind, string tableName, string id, JObject item)
        {
            lock (_queue)
            {
                var queued = _queue.FirstOrDefault(o => o.TableName == tableName && o.Id == id);
                if (queued == null)
                    _queue.Add(new Operation { Kind = kind, TableName = tableName, Id = id, Item = item });
                else if (queued.Kind == MobileServiceTableOperationKind.Insert && kind == MobileServiceTableOperationKind.Delete)
                    _queue.Remove(queued); // never reached the cloud
                else
                {
                    if (queued.Kind != MobileServiceTableOperationKind.Insert) queued.Kind = kind;
                    queued.Item = item;
                }
            }
        }

        internal HashSet<string> PendingIds(string tableName)
        {
            lock (_queue)
                return new HashSet<string>(_queue.Where(o => o.TableName == tableName).Select(o => o.Id));
        }

        internal void Cancel(string tableName, string id, JObject item)
        {
            lock (_queue)
                _queue.RemoveAll(o => o.TableName == tableName && o.Id == id);
            var local = LocalTable(tableName);
            lock (local)
            {
                if (item != null) local[id] = item;
                else local.Remove(id);
            }
        }

        public Task PushAsync()
        {
            var result = new MobileServicePushCompletionResult();
            List<Operation> operations;
            lock (_queue)
                operations = _queue.ToList();
            foreach (var operation in operations)
            {
                var cloud = Client.CloudTable(operation.TableName);
                bool done;
                lock (cloud)
                {
                    cloud.TryGetValue(operation.Id, out var current);
                    done = operation.Kind == MobileServiceTableOperationKind.Insert ? current == null : current != null;
                    if (done && operation.Kind == MobileServiceTableOperationKind.Delete)
                        cloud.Remove(operation.Id);
                    else if (done)
                        cloud[operation.Id] = (JObject)operation.Item.DeepClone();
                    else
                        result.Errors.Add(new MobileServiceTableOperationError(this, operation.Kind, operation.TableName,
                            operation.Id, (JObject)current?.DeepClone()));
                }
                if (done)
                    lock (_queue)
                        _queue.Remove(operation);
            }
            if (result.Errors.Count > 0)
                throw new MobileServicePushFailedException(result);
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore
    {
        private readonly Dictionary<string, Dictionary<string, JObject>> _tables = new Dictionary<string, Dictionary<string, JObject>>();

        // The file name goes unused; the tables stay in memory.
        public MobileServiceSQLiteStore(string fileName) { }

        internal Dictionary<string, JObject> Table(string name)
        {
            lock (_tables)
            {
                if (!_tables.TryGetValue(name, out var table))
                    _tables[name] = table = new Dictionary<string, JObject>();
                return table;
            }
        }
    }
}
