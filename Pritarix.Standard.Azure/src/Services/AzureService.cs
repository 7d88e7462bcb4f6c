/*
 * Wraps a Mobile Apps client that a table wrapper uses for every data call: it holds the service
 * URL, the login state and, when offline sync is on, a SQLite store used as the local copy of the
 * data. The constructor records the settings and registers the instance as the process-wide
 * DefaultService. Initialize must run before table access; it builds the MobileServiceClient,
 * restores a saved user, runs the caller's table-definition hooks and initializes the sync
 * context. LoginAsync and IsLoggedIn let callers require a signed-in user before each operation.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
namespace Pritarix.Standard.Azure.Services
{
    public class AzureService
    {
        /// <summary>
        /// Saved credentials; Initialize restores a signed-in user from these two only when both
        /// are non-blank.
        /// </summary>
        private string _authenticationToken = null;
        private string _azureUserId = null;
        private string _syncDatabaseFullFileName = null;
        private MobileServiceSQLiteStore _mobileServiceSQLiteStore = null;

        private INetConnectivityService _connectivityService = null;
        public INetConnectivityService ConnectivityService
        {
            get { return _connectivityService; }
            set { _connectivityService = value; }
        }

        private IAuthenticationService _authenticationService = null;
        public IAuthenticationService AuthenticationService
        {
            get { return _authenticationService; }
            set { _authenticationService = value; }
        }

        /// <summary>
        /// Run by LoginAsync only when no user is signed in; the login counts as successful only if
        /// this leaves AzureUserId non-blank.
        /// </summary>
        public Func<Task> LoginAction { get; set; }

        /// <summary>
        /// Runs inside Initialize after the SQLite store is created but before the sync context is
        /// initialized with it; DefineSyncTablesAction runs after that initialization.
        /// </summary>
        public Action DefineTablesAction { get; set; }
        public Action DefineSyncTablesAction { get; set; }
        private bool _useAuthentication = true;
        /// <summary>
        /// These starting values never last, because the only constructor assigns every one of
        /// these fields.
        /// </summary>
        private string _appId = "YOUR_APP_ID";
        private string _appUrl = "https://app.example";
        private string _syncDatabaseFileName = "app.db";
        private string _appCallBackUrl = "https://app.example/.auth/login/facebook/callback";

        /// <summary>
        /// Assigning DefaultService here means the most recently constructed instance is the one
        /// the parameterless AzureSyncTable constructor picks up. A null database file name turns
        /// offline sync off; any non-null name, even an empty one, turns it on.
        /// </summary>
        public AzureService(IAuthenticationService authenticationService, INetConnectivityService connectivityService, string appUrl, string syncDatabaseFileName, string appId = "", bool useAuthentication = true, string appCallBackUrl = "", string authenticationToken = "")
        {
            _authenticationService = authenticationService;
            _connectivityService = connectivityService;
            _appUrl = appUrl;
            _syncDatabaseFileName = syncDatabaseFileName;
            _appId = appId;
            _appCallBackUrl = appCallBackUrl;
            _authenticationToken = authenticationToken;
            _useAuthentication = useAuthentication;
            //Default Service
            DefaultService = this;
            // offline sync set
            if (_syncDatabaseFileName == null) { _offLineSyncEnable = false; } else { _offLineSyncEnable = true; }
            // Config sync database
            if (_syncDatabaseFileName != null)
            {
                // Places the file in the SDK's default database folder, so "app.db" becomes that
                // folder's path joined with "app.db".
                SyncDatabaseFullFileName = System.IO.Path.Combine(
                    MobileServiceClient.DefaultDatabasePath, SyncDatabaseFileName);
                MobileServiceSQLiteStore = new MobileServiceSQLiteStore(SyncDatabaseFullFileName);
            }
        }
        /// <summary>
        /// Replaced by a new client on every Initialize call that does not return early.
        /// </summary>
        public MobileServiceClient MobileClient { get; set; }

        public bool UseAuthentication
        {
            get { return _useAuthentication; }
            set { _useAuthentication = value; }
        }

        public string AuthenticationToken
        {
            get { return _authenticationToken; }
            set { _authenticationToken = value; }
        }
        public string AzureUserId
        {
            get { return _azureUserId; }
            set { _azureUserId = value; }
        }

        public string AppUrl
        {
            get { return _appUrl; }
            set { _appUrl = value; }
        }
        private bool _offLineSyncEnable = true;
        public bool OffLineSyncEnable
        {
            get { return _offLineSyncEnable; }
            set { _offLineSyncEnable = value; }
        }
        public string SyncDatabaseFileName
        {
            get { return _syncDatabaseFileName; }
            set { _syncDatabaseFileName = value; }
        }

        public MobileServiceSQLiteStore MobileServiceSQLiteStore
        {
            get { return _mobileServiceSQLiteStore; }
            set { _mobileServiceSQLiteStore = value; }
        }

        public string SyncDatabaseFullFileName
        {
            get { return _syncDatabaseFullFileName; }
            set { _syncDatabaseFullFileName = value; }
        }

        public string AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        public string AppCallBackUrl
        {
            get { return _appCallBackUrl; }
            set { _appCallBackUrl = value; }
        }

        private static AzureService _defaultService;
        public static AzureService DefaultService { get => _defaultService; set => _defaultService = value; }

        /// <summary>
        /// Returns false and changes nothing once offline sync is on and the sync context is
        /// initialized, so later calls are cheap. Otherwise it builds a new client and returns
        /// true, which AzureSyncTable.Initialize takes as the signal to fetch fresh table handles.
        /// With offline sync off the early return can never fire, so every call rebuilds the
        /// client.
        /// </summary>
        public async Task<bool> Initialize()
        {
            if (OffLineSyncEnable && MobileClient?.SyncContext?.IsInitialized == true)
            {
                return false;
            }

            if (UseAuthentication)
            {
                this.MobileClient = new MobileServiceClient(this.AppUrl, new MessagesHandlerWithAuthentication(this.AuthenticationService));

                // A user is restored only when both token and user id are present; otherwise the
                // client starts with no current user.
                if (!string.IsNullOrWhiteSpace(this.AuthenticationToken)
                    && !string.IsNullOrWhiteSpace(this.AzureUserId))
                {
                    this.MobileClient.CurrentUser = new MobileServiceUser(this.AzureUserId)
                    {
                        MobileServiceAuthenticationToken = this.AuthenticationToken
                    };
                }
            }
            else
            {
                this.MobileClient = new MobileServiceClient(this.AppUrl);
            }

            if (OffLineSyncEnable)
            {
                // Replaces the store made in the constructor, so each rebuilt client gets its own
                // store object over the same database file.
                MobileServiceSQLiteStore = new MobileServiceSQLiteStore(SyncDatabaseFullFileName);
            }

            DefineTablesAction?.Invoke();

            if (OffLineSyncEnable)
            {
                await MobileClient?.SyncContext?.InitializeAsync(MobileServiceSQLiteStore);
                AzureSyncTableLocator.Instance.GetSyncTable(MobileClient);
            }

            DefineSyncTablesAction?.Invoke();

            return true;
        }
        /// <summary>
        /// Already signed in, or authentication off: returns true at once. Otherwise runs
        /// LoginAction, or nothing when it is null, and then reports IsLoggedIn again.
        /// </summary>
        public async Task<bool> LoginAsync()
        {
            if (IsLoggedIn) return await Task.FromResult(true);

            await (LoginAction?.Invoke() ?? Task.CompletedTask);

            return await Task.FromResult(IsLoggedIn);
        }

        /// <summary>
        /// With authentication on, only AzureUserId decides the result; AuthenticationToken is not
        /// checked here.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                if (!this.UseAuthentication)
                {
                    return true;
                }

                return !string.IsNullOrWhiteSpace(this.AzureUserId);
            }
        }
    }

    public class AzureServiceIAuthentication
    {
        public MobileServiceClient Client { get; set; }
    }
}
