/*
 * Holds the one MobileServiceClient and publishes every table handle as a static field. Initialize
 * must finish before any handle is used, because each stays null until then. Four types get
 * offline tables, backed by a SQLite file in the app's private files folder. Their sync tables
 * read and write that file, and the matching o-tables query the backend. Settings, NgAgent and
 * NgResult have only online tables, so every use of them needs the network.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using MelsaVex.Helper;

namespace MelsaVex.Model
{
    /// <summary>
    /// The sync tables live in the local store on the device; the o-tables are the backend's.
    /// </summary>
    public static class DataTools
    {
        public static MobileServiceClient client;

        public static IMobileServiceSyncTable<NgEvent> EventTable;
        public static IMobileServiceSyncTable<NgProfile> ProfileTable;
        public static IMobileServiceSyncTable<NgContacts> ContactTable;
        public static IMobileServiceSyncTable<NgOfficeSet> OfficeSetTable;

        public static IMobileServiceTable<NgEvent> oEventTable;
        public static IMobileServiceTable<NgProfile> oProfileTable;
        public static IMobileServiceTable<NgContacts> oContactTable;
        public static IMobileServiceTable<Settings> oSettingsTable;
        public static IMobileServiceTable<NgAgent> oAgentTable;
        public static IMobileServiceTable<NgResult> oResultTable;

        /// <summary>
        /// ProfileTable is set last: callers test it to know whether the store is ready.
        /// </summary>
        public static async Task Initialize()
        {
            // The backend address comes from the mobile_backend string resource.
            client = new MobileServiceClient(Application.Context.GetString(Resource.String.mobile_backend));

            // A type must be defined on the store before InitializeAsync for its sync table to
            // work, which is why these four come first.
            var store = new MobileServiceSQLiteStore(Path.Combine(Application.Context.FilesDir.AbsolutePath, "localstore.db"));
            store.DefineTable<NgEvent>();
            store.DefineTable<NgProfile>();
            store.DefineTable<NgContacts>();
            store.DefineTable<NgOfficeSet>();
            await client.SyncContext.InitializeAsync(store);

            // Each call on these handles goes to the backend at once and fails without a
            // connection.
            oEventTable = client.GetTable<NgEvent>();
            oProfileTable = client.GetTable<NgProfile>();
            oContactTable = client.GetTable<NgContacts>();
            oSettingsTable = client.GetTable<Settings>();
            oAgentTable = client.GetTable<NgAgent>();
            oResultTable = client.GetTable<NgResult>();

            EventTable = client.GetSyncTable<NgEvent>();
            ContactTable = client.GetSyncTable<NgContacts>();
            OfficeSetTable = client.GetSyncTable<NgOfficeSet>();
            ProfileTable = client.GetSyncTable<NgProfile>();
        }
    }
}
