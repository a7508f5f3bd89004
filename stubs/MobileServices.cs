// Stand-in for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices, not on NuGet): remote tables
// over HTTP to json-server at <url>tables/<Type>; sync tables in a local store kept as one JSON file per table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        public MobileServiceSyncContext SyncContext { get; } = new MobileServiceSyncContext();
        public MobileServiceClient(string url) { this.url = url.EndsWith("/") ? url : url + "/"; }
        public IMobileServiceTable<T> GetTable<T>() => new RemoteTable<T>(http, url + "tables/" + typeof(T).Name);
        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new LocalTable<T>(SyncContext);
    }

    public class MobileServiceSyncContext
    {
        internal MobileServiceSQLiteStore Store;
        public Task InitializeAsync(MobileServiceSQLiteStore store) { Store = store; return Task.CompletedTask; }
    }

    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);
        Task<List<T>> ToListAsync();
    }

    public interface IMobileServiceTable<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task<List<T>> ToListAsync();
        Task InsertAsync(T item);
        Task UpdateAsync(T item);
    }

    // All rows are fetched, then the query's expressions are compiled and applied in memory.
    class TableQuery<T> : IMobileServiceTableQuery<T>
    {
        readonly Func<Task<List<T>>> rows;
        readonly Func<IEnumerable<T>, IEnumerable<T>> apply;
        public TableQuery(Func<Task<List<T>>> rows, Func<IEnumerable<T>, IEnumerable<T>> apply) { this.rows = rows; this.apply = apply; }
        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var f = predicate.Compile();
            return new TableQuery<T>(rows, s => apply(s).Where(f));
        }
        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            var f = keySelector.Compile();
            return new TableQuery<T>(rows, s => apply(s).OrderByDescending(f));
        }
        public async Task<List<T>> ToListAsync() => apply(await rows()).ToList();
    }

    static class Ids
    {
        public static string Get(object item) => (string)item.GetType().GetProperty("Id").GetValue(item);
        // As the real client does: an item without an Id gets a new Guid before it is sent or stored.
        public static string Ensure(object item)
        {
            var id = Get(item);
            if (string.IsNullOrEmpty(id)) item.GetType().GetProperty("Id").SetValue(item, id = Guid.NewGuid().ToString());
            return id;
        }
    }

    class RemoteTable<T> : IMobileServiceTable<T>
    {
        readonly HttpClient http;
        readonly string url;
        public RemoteTable(HttpClient http, string url) { this.http = http; this.url = url; }
        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => new TableQuery<T>(ToListAsync, s => s).Where(predicate);
        public async Task<List<T>> ToListAsync()
        {
            Network();
            var r = await http.GetAsync(url);
            r.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<T>>(await r.Content.ReadAsStringAsync());
        }
        public Task InsertAsync(T item) { Ids.Ensure(item); return Send(HttpMethod.Post, url, item); }
        public Task UpdateAsync(T item) => Send(HttpMethod.Patch, url + "/" + Uri.EscapeDataString(Ids.Get(item)), item);
        // A phone without a network fails every request, as a real one does.
        static void Network() { if (!Android.Phone.Online) throw new HttpRequestException("No network"); }
        async Task Send(HttpMethod method, string to, T item)
        {
            Network();
            var body = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            (await http.SendAsync(new HttpRequestMessage(method, to) { Content = body })).EnsureSuccessStatusCode();
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncTable<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task<List<T>> ToListAsync();
        Task InsertAsync(T item);
        Task UpdateAsync(T item);
    }

    class LocalTable<T> : IMobileServiceSyncTable<T>
    {
        readonly MobileServiceSyncContext context;
        public LocalTable(MobileServiceSyncContext context) { this.context = context; }
        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => new TableQuery<T>(ToListAsync, s => s).Where(predicate);
        public Task<List<T>> ToListAsync() => Task.FromResult(context.Store.Read<T>());
        public Task InsertAsync(T item) { Ids.Ensure(item); return Upsert(item); }
        public Task UpdateAsync(T item) => Upsert(item);
        // The row with the item's Id is replaced in place, or the item is added when there is none.
        Task Upsert(T item)
        {
            var id = Ids.Get(item);
            context.Store.Change<T>(rows =>
            {
                int i = rows.FindIndex(x => Ids.Get(x) == id);
                if (i < 0) rows.Add(item); else rows[i] = item;
            });
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    // The store is the folder "<path>.tables" with one <Type>.json file per table (a JSON array of rows),
    // read on every query and rewritten on every change, so the rows outlive the process.
    public class MobileServiceSQLiteStore
    {
        static readonly object gate = new object();
        readonly string folder;
        public MobileServiceSQLiteStore(string path) { folder = path + ".tables"; }
        public void DefineTable<T>() { Directory.CreateDirectory(folder); }
        string FileOf<T>() => Path.Combine(folder, typeof(T).Name + ".json");
        internal List<T> Read<T>()
        {
            lock (gate)
                return File.Exists(FileOf<T>()) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(FileOf<T>())) : new List<T>();
        }
        internal void Change<T>(Action<List<T>> change)
        {
            lock (gate)
            {
                var rows = Read<T>();
                change(rows);
                File.WriteAllText(FileOf<T>(), JsonConvert.SerializeObject(rows, Formatting.Indented));
            }
        }
    }
}
