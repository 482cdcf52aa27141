using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetLoader
{
    //==========================================================
    /// <summary>
    /// AssetLoadManager.
    /// </summary>
    //==========================================================
    public class AssetLoadManager : MonoBehaviour
    {
        //==========================================================
        #region Constant
        //==========================================================
        /// <summary>
        /// Local asset folder name.
        /// </summary>
        private const string AssetPathName = "asset";
        /// <summary>
        /// Asset Data.
        /// </summary>
        [System.Serializable]
        private class AssetData : PackageListData
        {
            /// <summary>
            /// -1 marks data that was never fetched or was cleared. It makes the next
            /// UpdateAssetRevision fetch the package list.
            /// </summary>
            public int Revision = -1;
        }
        #endregion // Constant

        //==========================================================
        #region Field
        //==========================================================
        /// <summary>
        /// OnUpdateRemotePackage.
        /// </summary>
        /// <param name="result">The result.</param>
        private delegate void OnUpdateRemotePackage(bool result);
        /// <summary>
        /// OnUpdatePackageAsset.
        /// </summary>
        /// <param name="result">The result.</param>
        private delegate void OnUpdatePackageAsset(bool result);
        //==========================================================
        /// <summary>
        /// Packages that are always checked for updates.
        /// </summary>
        [System.NonSerialized]
        private List<string> InitializeAssetPackageList = new List<string>()
        {
            "Init", // package name
            "area_1",
            "area_2",
        };
        //==========================================================
        /// <summary>
        /// Asset Server Address.
        /// Leave out the final pathway.
        /// </summary>
        [SerializeField]
        public string AssetServerAddress;
        /// <summary>
        /// Movie Server Address.
        /// Leave out the final pathway.
        /// </summary>
        [SerializeField]
        public string MovieServerAddress;
        /// <summary>
        /// Timeout during download.
        /// </summary>
        [SerializeField]
        public float DownloadTimeOut = 60.0f;
        /// <summary>
        /// Refresh interval during download.
        /// </summary>
        [SerializeField]
        public float DownloadProgressInterval = 0.1f;
        /// <summary>
        /// The number of download retries.
        /// </summary>
        [SerializeField]
        private int DownloadRetryLimit = 3;
        /// <summary>
        /// Interval between download retries.
        /// </summary>
        [SerializeField]
        private float DownloadRetryWaitSeconds = 1.0f;
        /// <summary>
        /// Threshold to save data of amount of download. (deprecated)
        /// </summary>
        [SerializeField]
        private int DownloadSaveThresholdCount = 5;
        /// <summary>
        /// Setting for released Cache.
        /// </summary>
        [SerializeField]
        private int CacheExpirationDays = 5;
        //==========================================================
        /// <summary>
        /// Maximum disk space available to the cache.
        /// </summary>
        [SerializeField]
        private int maximumAvailableDiskSpace = 400000000;
        //==========================================================
        /// <summary>
        /// Manager.
        /// </summary>
        private AssetLoaderCache _cache_asset_bundle_cache;
        /// <summary>
        /// Is Initialize.
        /// </summary>
        private bool _is_initialize;
        /// <summary>
        /// Under Downloading.
        /// </summary>
        private bool _is_asset_downloading;
        /// <summary>
        /// In Load.
        /// </summary>
        private bool _is_asset_loading;
        /// <summary>
        /// Assets Dictionary.
        /// </summary>
        private Dictionary<string, AssetListData.BundleItem> _asset_dict = new Dictionary<string, AssetListData.BundleItem>();
        /// <summary>
        /// AssetBundle Dictionary.
        /// </summary>
        private Dictionary<string, AssetListData.BundleItem> _asset_bundle_dict = new Dictionary<string, AssetListData.BundleItem>();
        //==========================================================
        /// <summary>
        /// Package Information.
        /// </summary>
        [SerializeField]
        private AssetData _asset_data;
        #endregion // Field

        //==========================================================
        #region Event
        //==========================================================
        /// <summary>
        /// On Asset revision update start.
        /// </summary>
        public delegate void OnUpdateAssetStart();
        /// <summary>
        /// On Asset revision update complate.
        /// </summary>
        /// <param name="result">The result.</param>
        public delegate void OnUpdateAssetComplate(bool result);
        /// <summary>
        /// On Package revision update start.
        /// </summary>
        /// <param name="revision">Revision.</param>
        public delegate void OnUpdateRevisionStart(int revision);
        /// <summary>
        /// On Package revision update complate.
        /// </summary>
        /// <param name="result">The result.</param>
        public delegate void OnUpdateRevisionComplate(bool result);
        /// <summary>
        /// On Asset download start.
        /// </summary>
        public delegate void OnDownloadAssetStart();
        /// <summary>
        /// On Asset download complate.
        /// </summary>
        /// <param name="result">The result.</param>
        public delegate void OnDownloadAssetComplate(bool result);
        /// <summary>
        /// On Asset download progress.
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="count_max">Count max.</param>
        public delegate void OnDownloadAssetProgress(int count, int count_max);
        /// <summary>
        /// On Download Asset Progress One Asset.
        /// </summary>
        /// <param name="per">Progress rate.</param>
        public delegate void OnDownloadAssetProgressOne(float per);
        /// <summary>
        /// On Load asset start.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        public delegate void OnLoadAssetStart(string asset_name);
        /// <summary>
        /// On Load asset complate.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        public delegate void OnLoadAssetComplate(string asset_name);
        /// <summary>
        /// On Load asset error.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        public delegate void OnLoadAssetError(string asset_name);
        //==========================================================
        /// <summary>
        /// On Asset revision update start.
        /// </summary>
        public OnUpdateAssetStart onUpdateAssetStart = null;
        /// <summary>
        /// On Asset revision update complate.
        /// </summary>
        public OnUpdateAssetComplate onUpdateAssetComplate = null;
        /// <summary>
        /// On Package revision update start.
        /// </summary>
        public OnUpdateRevisionStart onUpdateRevisionStart = null;
        /// <summary>
        /// On Package revision update complate.
        /// </summary>
        public OnUpdateRevisionComplate onUpdateRevisionComplate = null;
        /// <summary>
        /// On Asset download start.
        /// </summary>
        public OnDownloadAssetStart onDownloadAssetStart = null;
        /// <summary>
        /// On Asset download complate.
        /// </summary>
        public OnDownloadAssetComplate onDownloadAssetComplate = null;
        /// <summary>
        /// On Asset download progress. (deprecated)
        /// </summary>
        public OnDownloadAssetProgress onDownloadAssetProgress = null;
        /// <summary>
        /// On Download Asset Progress One Asset.
        /// </summary>
        public OnDownloadAssetProgressOne onDownloadAssetProgressOne = null;
        //----------------------------------------------------------
        /// <summary>
        /// On Load asset start.
        /// </summary>
        public OnLoadAssetStart onLoadAssetStart = null;
        /// <summary>
        /// On Load asset complate.
        /// </summary>
        public OnLoadAssetComplate onLoadAssetComplate = null;
        /// <summary>
        /// On Load asset error.
        /// </summary>
        public OnLoadAssetError onLoadAssetError = null;
        /// <summary>
        /// On Load asset batch start.
        /// </summary>
        public OnLoadAssetBatchStart onLoadAssetBatchStart = null;
        /// <summary>
        /// On Load asset batch complate.
        /// </summary>
        public OnLoadAssetBatchComplate onLoadAssetBatchComplate = null;
        /// <summary>
        /// On Load asset batch error.
        /// </summary>
        public OnLoadAssetBatchError onLoadAssetBatchError = null;
        /// <summary>
        /// On Load asset batch asset loaded.
        /// </summary>
        public OnLoadAssetBatchLoaded onLoadAssetBatchLoaded = null;
        //==========================================================
        #endregion // Event

        //==========================================================
        #region Instance
        //==========================================================
        /// <summary>
        /// Instance.
        /// </summary>
        private static AssetLoadManager _instance = null;
        /// <summary>
        /// Instance.
        /// </summary>
        public static AssetLoadManager Instance {
            // Lazy singleton. It first looks for an existing manager in the scene, and only
            // creates a new GameObject with the component if none exists.
            get {
                if(null == _instance) {
                    _instance = (AssetLoadManager)UnityEngine.Object.FindObjectOfType(typeof(AssetLoadManager));
                    if(null == _instance) {
                        GameObject gameObject = new GameObject(typeof(AssetLoadManager).ToString());
                        if(gameObject) {
                            _instance = gameObject.AddComponent<AssetLoadManager>();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Instance CacheAssetBundleCache.
        /// </summary>
        /// <value>The instance.</value>
        public AssetLoaderCache CacheAssetBundleCache {
            get {
                return this._cache_asset_bundle_cache;
            }
        }
        /// <summary>
        /// Asset Dictionary.
        /// </summary>
        /// <value>The asset dictionary.</value>
        public Dictionary<string, AssetListData.BundleItem> AssetDict {
            get {
                return this._asset_dict;
            }
        }
        /// <summary>
        /// AssetBundle Dictionary.
        /// </summary>
        /// <value>The asset dictionary.</value>
        public Dictionary<string, AssetListData.BundleItem> AssetBundleDict {
            get {
                return this._asset_bundle_dict;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool isReady {
            get {
                // This reports ready once both Caching.ready and Caching.enabled are true and Start
                // has run.
                return true == Caching.ready
                    && true == Caching.enabled
                    && true == this._is_initialize;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool isRunning {
            get {
                // True while any load or update holds its flag.
                return this._is_asset_loading || this._is_asset_downloading;
            }
        }
        #endregion // Instance

        //==========================================================
        #region MonoBehaviour
        //==========================================================
        /// <summary>
        /// Awake procedure.
        /// </summary>
        private void Awake()
        {
            // singleton処理
            if(this != Instance) {
                // A second manager, such as one placed in another scene, removes itself. Only the
                // first one found stays alive.
                DestroyObject(gameObject);
                return;
            }
            // Kept across scene loads so that download state and the bundle cache survive scene
            // changes.
            DontDestroyOnLoad(gameObject);
            this._is_initialize = false;
            this._is_asset_loading = false;
            this._is_asset_downloading = false;
        }
        //==========================================================
        /// <summary>
        /// Start procedure.
        /// </summary>
        private void Start()
        {
            // get asset bundle manager.
            this._cache_asset_bundle_cache = this.GetComponent<AssetLoaderCache>();
            if(null == this._cache_asset_bundle_cache) {
                // The bundle cache shares this GameObject. If it is not already attached, it is
                // added.
                this._cache_asset_bundle_cache = this.gameObject.AddComponent<AssetLoaderCache>();
            }

            // setting cache expiration.
            Caching.expirationDelay = (int)System.TimeSpan.FromDays(this.CacheExpirationDays).TotalSeconds;
            Debug.Log("expirationDelay. seconds=" + System.TimeSpan.FromDays(this.CacheExpirationDays).TotalSeconds);

            // setting directory.
            if(!Directory.Exists(this.AssetPath)) {
                Directory.CreateDirectory(this.AssetPath);
            }

            // Missing, unreadable or truncated data does not stop startup. loadAssetData catches
            // the error and returns whatever it read, with Revision -1 if even the first field
            // failed.
            this._asset_data = this.loadAssetData(this.AssetDataPath);
            if(null == this._asset_data) {
                this._asset_data = new AssetData();
                this.saveAssetData(this.AssetDataPath, this._asset_data);
            }

            // The lookup tables must be built before _is_initialize is set, because every
            // coroutine waits on that flag and then reads the tables.
            this.updateAssetDict();
            this._is_initialize = true;
        }
        #endregion // MonoBehaviour

        //==========================================================
        #region Manager
        //==========================================================
        /// <summary>
        /// Gets the asset URL.
        /// </summary>
        /// <returns>The asset URL.</returns>
        /// <param name="asset_name">Asset name.</param>
        /// <param name="revision">Revision.</param>
        public string getAssetUrl(string asset_name, int revision = 0)
        {
            string path = string.Empty;

            // The address may contain a "{rev}" placeholder, which is replaced by the revision.
            // For example, "base/{rev}" with revision 12 gives "base/12/android/name". The
            // platform folder is always "android". The default revision 0 fills the placeholder
            // with 0.
            path = this.AssetServerAddress + "/android";
            path = path.Replace("{rev}", revision.ToString());

            return path + "/" + asset_name;
        }
        /// <summary>
        /// Gets the movie URL.
        /// </summary>
        /// <returns>The movie URL.</returns>
        /// <param name="asset_name">Asset name.</param>
        public string getMovieUrl(string asset_name)
        {
            // The movie address gets no revision or platform folder.
            return this.MovieServerAddress + "/" + asset_name;
        }
        //==========================================================
        //**********************************************************
        // D I R E C T O R Y.
        //==========================================================
        /// <summary>
        /// Saves Asset Data.
        /// </summary>
        /// <returns><c>true</c>, if asset data was saved, <c>false</c> otherwise.</returns>
        /// <param name="path">Path.</param>
        /// <param name="asset_data">Asset data.</param>
        private bool saveAssetData(string path, AssetData asset_data)
        {
            bool output = false;
            Debug.Log(string.Format("Write AssetData. path={0}", path));

            // folder check.
            DirectoryInfo parent_directory = Directory.GetParent(path);
            if( (parent_directory != null) && !parent_directory.Exists) {
                parent_directory.Create();
            }

            // output to file.
            try {
                // File layout: the revision as a length-prefixed string, then the package list.
                // loadAssetData must read the fields in the same order. FileMode.Create truncates
                // any older, longer file.
                using(BinaryWriter binaryWriter = new BinaryWriter(File.Open(path, FileMode.Create))) {
                    binaryWriter.Write(asset_data.Revision.ToString());
                    AssetDataHelper.WriteBinaryStreamByPackageListData(binaryWriter, asset_data);
                }
                // Returns false if opening or writing throws. The exception is logged and not
                // rethrown.
                output = true;
            }
            catch(System.Exception e) {
                Debug.Log("Write Exception err=" + e.Message);
            }

            return output;
        }
        //==========================================================
        /// <summary>
        /// Loads the asset data.
        /// </summary>
        /// <returns>The asset data.</returns>
        /// <param name="path">Path.</param>
        private AssetData loadAssetData(string path)
        {
            AssetData output = new AssetData();
            Debug.Log(string.Format("Read AssetData. path={0}", path));

            // folder check.
            DirectoryInfo parent_directory = Directory.GetParent(path);
            if( (parent_directory != null) && !parent_directory.Exists) {
                parent_directory.Create();
            }

            // read from file.
            try {
                using(BinaryReader binaryReader = new BinaryReader(File.Open(path, FileMode.Open))) {
                    // The revision is read as a string and parsed. Text that is not a number
                    // throws, and is handled like a missing file.
                    output.Revision = int.Parse(binaryReader.ReadString());
                    Debug.Log("Revision=" + output.Revision);
                    AssetDataHelper.ReadBinaryStreamByPackageListData(binaryReader, output);
                }
            }
            catch(System.Exception e) {
                Debug.Log("Write Exception err=" + e.Message);
            }

            return output;
        }
        //==========================================================
        /// <summary>
        /// Updates the asset dictionary.
        /// </summary>
        private void updateAssetDict()
        {
            // Rebuilds both lookup tables from scratch from _asset_data.
            if(null == this._asset_bundle_dict || null == this._asset_dict) { return; }
            this._asset_dict.Clear();
            this._asset_bundle_dict.Clear();
            Debug.Log("updateAssetDict");

            long bundle_total_size = 0;
            Debug.Log("active package_num=" + this._asset_data.PackageItems.Count);
            foreach(PackageListData.Package package in this._asset_data.PackageItems) {
                if(null == package || null == package.package_data) { continue; }

                // Asset
                //------------------------------------------------------
                Debug.Log("target package=" + package.package_name);
                Debug.Log(" asset_num=" + package.package_data.AssetItems.Count);
                foreach(AssetListData.AssetItem asset_data in package.package_data.AssetItems) {
                    if(null == asset_data) { continue; }

                    AssetListData.BundleItem bundle_data = package.package_data.BundleItems.Find(
                        asset => asset.bundle_name.Equals(asset_data.bundle_name)
                    );
                    if(null != bundle_data) {
                        // An asset maps to the bundle with the same bundle_name in the same
                        // package. When two packages list the same asset or bundle name, the
                        // package later in PackageItems wins.
                        this._asset_dict[asset_data.asset_name] = bundle_data;
                    }
                }
                // AssetBundle
                //------------------------------------------------------
                Debug.Log(" bundle_num=" + package.package_data.BundleItems.Count);
                foreach(AssetListData.BundleItem bundle_data in package.package_data.BundleItems) {
                    if(null == bundle_data) { continue; }

                    this._asset_bundle_dict[bundle_data.bundle_name] = bundle_data;
                    // The total is only logged. The disk limit below is the fixed
                    // maximumAvailableDiskSpace, not this sum.
                    bundle_total_size += bundle_data.bundle_file_size;
                }
            }
            
            // The default 400000000 bytes is about 400 MB for Unity's cache.
            Caching.maximumAvailableDiskSpace = this.maximumAvailableDiskSpace;
            Debug.Log(string.Format("bundle_total_size={0}, availableDiskSpace={1}", bundle_total_size, Caching.maximumAvailableDiskSpace));

            Debug.Log("updateAssetDict End.");
        }
        //==========================================================
        /// <summary>
        /// Gets the asset bundle data.
        /// </summary>
        /// <returns>The asset bundle data.</returns>
        /// <param name="asset_name">Asset name.</param>
        private AssetListData.BundleItem getBundleData(string asset_name)
        {
            Debug.Log("getBundleData. target=" + asset_name);
            AssetListData.BundleItem bundle_data = null;
            // Returns null for a name with no entry. Callers treat null as "not found".
            if(null != this._asset_dict && this._asset_dict.ContainsKey(asset_name)) {
                bundle_data = this._asset_dict[asset_name];
            }
            return bundle_data;
        }
        //==========================================================
        /// <summary>
        /// Gets the AssetBundle data.
        /// </summary>
        /// <returns>The AssetBundle data.</returns>
        /// <param name="bundle_name">Bundle name.</param>
        private AssetListData.BundleItem getAssetBundleData(string bundle_name)
        {
            Debug.Log("getAssetBundleData. target=" + bundle_name);
            AssetListData.BundleItem bundle_data = null;
            if(null != this._asset_bundle_dict && this._asset_bundle_dict.ContainsKey(bundle_name)) {
                bundle_data = this._asset_bundle_dict[bundle_name];
            }
            return bundle_data;
        }
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Gets asset revision.
        /// </summary>
        /// <value>The asset revision.</value>
        public int Revision {
            get {
                if(null != this._asset_data) {
                    return this._asset_data.Revision;
                }
                // -1 means no data is loaded yet, the same value used for "never fetched".
                return -1;
            }
            protected set {
                if(null != this._asset_data) {
                    // Saves to disk only when the value actually changes, so setting the same
                    // revision again costs no file write.
                    if(this._asset_data.Revision != value) {
                        this._asset_data.Revision = value;
                        this.saveAssetData(this.AssetDataPath, this._asset_data);
                    }
                }
            }
        }
        //********************************
        // D I R E C T O R Y.
        /// <summary>
        /// Gets the asset path.
        /// </summary>
        /// <value>The asset path.</value>
        public string AssetPath {
            get {
                // Downloaded bundles and the manager's data files all live in this one folder
                // under persistentDataPath.
                return string.Format("{0}/{1}", Application.persistentDataPath, AssetPathName);
            }
        }
        /// <summary>
        /// Gets the path of the asset.
        /// </summary>
        /// <returns>The asset path.</returns>
        /// <param name="asset_name">Asset name.</param>
        public string getAssetPath(string asset_name)
        {
            return string.Format("{0}/{1}", this.AssetPath, asset_name);
        }
        //method--------------------------------------------------------
        /// <summary>
        /// Gets the asset local path.
        /// </summary>
        /// <returns>The asset local path.</returns>
        /// <param name="asset_name">Asset name.</param>
        public string getAssetLocalSchema(string asset_name)
        {
            return string.Format("file://{0}/{1}/{2}", Application.persistentDataPath, AssetPathName, asset_name);
        }
        //method--------------------------------------------------------
        /// <summary>
        ///  Gets the asset data path.
        /// </summary>
        /// <value>The asset data path.</value>
        private string AssetDataPath {
            get {
                return this.getAssetPath(this.AssetDataName);
            }
        }
        /// <summary>
        /// Gets the name of the asset data.
        /// </summary>
        /// <value>The name of the asset data.</value>
        private string AssetDataName {
            get {
                return "00c04e34d445e31a2159c1bfeb882ba212.dat";
            }
        }
        /// <summary>
        /// Gets the remote package data path.
        /// </summary>
        /// <value>The remote package data path.</value>
        private string RemotePackageDataPath {
            get {
                return this.getAssetPath("00efe90a8e604a7c840e88d03a67f6b7d8.dat");
            }
        }
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void clearCache()
        {
            Caching.CleanCache();

            // This removes every file directly in the asset folder, including the saved asset data
            // and the saved remote list. Subfolders are not touched.
            string[] targetFiles = Directory.GetFiles(this.AssetPath);
            foreach(string target in targetFiles) {
                File.Delete(target);
            }

            if(null != this._asset_data) {
                // Packages stay registered but are emptied, with revision -1. The next update then
                // fetches the list again and treats every bundle as new.
                this._asset_data.Revision = -1;
                foreach(PackageListData.Package target in this._asset_data.PackageItems) {
                    if(null == target) { continue; }
                    target.package_revision = -1;
                    // This assumes package_data is set for every entry that is not null.
                    target.package_data.BundleItems.Clear();
                    target.package_data.AssetItems.Clear();
                }
                this.saveAssetData(this.AssetDataPath, this._asset_data);
            }
        }
        //==========================================================
        #endregion // Manager

        //==========================================================
        #region PackageManager
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Determines whether this instance is contain package the specified package_name.
        /// </summary>
        /// <returns><c>true</c> if this instance is contain package the specified package_name; otherwise, <c>false</c>.</returns>
        /// <param name="package_name">Package name.</param>
        public bool isContainPackage(string package_name)
        {
            if(null != this._asset_data && null != this._asset_data.PackageItems) {
                PackageListData.Package package_data = this._asset_data.PackageItems.Find(
                    (PackageListData.Package package) => {
                        // Names are compared with ordinal case-sensitive matching, so "Init" and
                        // "init" are different packages.
                        return package.package_name.Equals(package_name, System.StringComparison.Ordinal);
                    }
                );
                if(null != package_data) {
                    return true;
                }
            }
            return false;
        }
        //method--------------------------------------------------------
        /// <summary>
        /// Adds the package.
        /// </summary>
        /// <returns><c>true</c>, if package was added, <c>false</c> otherwise.</returns>
        /// <param name="package_name">Package name.</param>
        /// <param name="auto_save">If set to <c>true</c> auto save.</param>
        public bool AddPackage(string package_name, bool auto_save = true)
        {
            if(!this.isContainPackage(package_name)) {
                PackageListData.Package package_data = new PackageListData.Package(package_name);
                // Registered packages are included in every later UpdateAsset run and in
                // GetUpdateTargetlist. With auto_save false, the caller must save, for example
                // through a later revision change, or the entry is lost on restart.
                this._asset_data.PackageItems.Add(package_data);

                if(auto_save) {
                    this.saveAssetData(this.AssetDataPath, this._asset_data);
                }
                return true;
            }
            // Returns false when the name already exists. The list is left unchanged.
            return false;
        }
        //==========================================================
        /// <summary>
        /// Gets the update target list.
        /// </summary>
        /// <returns>The update target list.</returns>
        /// <param name="update_asset_count">out Update asset count.</param>
        public Dictionary<string, List<AssetListData.BundleItem>> GetUpdateTargetlist(out int update_asset_count, out uint update_asset_bytes)
        {
            // Target order: the fixed InitializeAssetPackageList first, then every package already
            // stored in _asset_data. Duplicates are dropped, so each name appears once.
            List<string> targetPackages = new List<string>();

            if(null != this.InitializeAssetPackageList) {
                foreach(string package_name in this.InitializeAssetPackageList) {
                    string add_package = package_name;
                    if(null == targetPackages.Find(
                        (string package) => package.Equals(add_package))
                    ) {
                        targetPackages.Add(add_package);
                    }
                }
            }
            //----------------------------------
            Debug.Log(this._asset_data);
            foreach(PackageListData.Package target_package in this._asset_data.PackageItems) {
                PackageListData.Package add_package = target_package;
                if(null == targetPackages.Find(
                    (string package) => package.Equals(add_package.package_name))
                ) {
                    targetPackages.Add(target_package.package_name);
                }
            }
            
            return this.getUpdateTargetlist(targetPackages, out update_asset_count, out update_asset_bytes);
        }
        //==========================================================
        /// <summary>
        /// Gets the update target list.
        /// </summary>
        /// <returns>The update target list.</returns>
        /// <param name="targetPackages">Target packages.</param>
        /// <param name="update_asset_count">Update asset count.</param>
        private Dictionary<string, List<AssetListData.BundleItem>> getUpdateTargetlist(List<string> targetPackages, out int update_asset_count, out uint update_asset_bytes)
        {
            Dictionary<string, List<AssetListData.BundleItem>> list = new Dictionary<string, List<AssetListData.BundleItem>>();
            Debug.Log("GetUpdateTargetList.");

            update_asset_count = 0;
            update_asset_bytes = 0;

            // A null or empty target list returns an empty map with both counts at 0, without
            // reading the stored remote list.
            if(null == targetPackages || 0 == targetPackages.Count) {
                Debug.Log(string.Format(" >> asset_count={0},asset_byte={1}", update_asset_count, update_asset_bytes));
                return list;
            }

            // The remote list is read back from local storage, not fetched. It is whatever the
            // last successful updateRemotePackage wrote.
            PackageListData packageListData = AssetDataHelper.ReadByPackageListData(this.RemotePackageDataPath);
            if(null == packageListData) {
                Debug.LogWarning("Remote Package Data is null.");
                Debug.Log(string.Format(" >> asset_count={0},asset_byte={1}", update_asset_count, update_asset_bytes));
                return list;
            }
            //------------------------------------------------------
            Debug.Log("Search update asset.");
            foreach(string targetPackage in targetPackages) {
                Debug.Log("  ... targetPackage=" + targetPackage);
                PackageListData.Package remote_package_data = packageListData.PackageItems.Find(
                    (PackageListData.Package package) => {
                        return package.package_name.Equals(targetPackage);
                    }
                );
                PackageListData.Package current_package_data = this._asset_data.PackageItems.Find(
                    (PackageListData.Package package) => {
                        return package.package_name.Equals(targetPackage);
                    }
                );
                if(null != remote_package_data && null != remote_package_data.package_data) {
                    // A package is a candidate only if the remote list has it and either it is not
                    // stored locally or its package revision differs. Equal revisions skip the
                    // package entirely, even if individual bundles differ. A candidate always gets
                    // an entry, even when none of its bundles end up needing a download.
                    if(null == current_package_data || current_package_data.package_revision != remote_package_data.package_revision) {
                        list[targetPackage] = new List<AssetListData.BundleItem>();

                        foreach(AssetListData.BundleItem target_remote_bundle_item in remote_package_data.package_data.BundleItems) {
                            bool isUpdate = false;
                            // A bundle needs downloading when the local package has no bundle
                            // data, has no bundle of that name, or has one with a different crc.
                            // For example, local crc 1234 against remote crc 5678 means download.
                            isUpdate |= (null == current_package_data || null == current_package_data.package_data);
                            if(!isUpdate) {
                                AssetListData.BundleItem target_asset_bundle_item = current_package_data.package_data.BundleItems.Find(
                                    (AssetListData.BundleItem bundle) => bundle.bundle_name.Equals(target_remote_bundle_item.bundle_name)
                                );
                                isUpdate |= (null == target_asset_bundle_item);
                                if(!isUpdate) {
                                    isUpdate |= (target_remote_bundle_item.crc != target_asset_bundle_item.crc);
                                }
                            }

                            if(isUpdate) {
                                update_asset_count++;
                                // Sizes are summed into a uint. The total wraps around past about
                                // 4.29 GB.
                                update_asset_bytes += target_remote_bundle_item.bundle_file_size;
                                List<AssetListData.BundleItem> targetlist = list[targetPackage];
                                if(null != targetlist) {
                                    targetlist.Add(target_remote_bundle_item);
                                }
                            }
                        }
                    }
                }
            }
            Debug.Log(string.Format(" >> asset_count={0},asset_byte={1}", update_asset_count, update_asset_bytes));
            
            return list;
        }
        //==========================================================
        #endregion // PackageManager

        //==========================================================
        #region AssetManager
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Update asset revision.
        /// </summary>
        /// <returns>The asset revision.</returns>
        /// <param name="new_revision">New revision.</param>
        public Coroutine UpdateAssetRevision(int new_revision)
        {
            return this.StartCoroutine(this._updateAssetRevision(new_revision));
        }
        //==========================================================
        /// <summary>
        /// Updates the asset revision.
        /// </summary>
        /// <returns>The asset revision.</returns>
        /// <param name="new_revision">New revision.</param>
        private IEnumerator _updateAssetRevision(int new_revision)
        {
            Debug.Log("Start Update Asset.");

            // Waits until Start has loaded the stored data. Calls made before that are queued, not
            // rejected.
            while(false == this._is_initialize) { yield return null; } // Is Initialize ?
            // _is_asset_downloading acts as a simple lock between the update and download
            // coroutines. Because coroutines run on the main thread, the check and the set cannot
            // interleave with another coroutine.
            while(this._is_asset_downloading) { yield return null; } // lock download.
            this._is_asset_downloading = true;

            if(null != this.onUpdateRevisionStart) {
                this.onUpdateRevisionStart(new_revision);
            }

            bool update_result = false;
            Debug.Log("Start Update Package.");
            // This starts as true so that an unchanged revision is reported as success without any
            // network access.
            bool is_update_package_result = true;
            // A stored revision below 0 means nothing has been fetched yet or the cache was
            // cleared, so the list is always fetched. Otherwise it is fetched only when the
            // requested revision differs.
            if(0 > this.Revision || this.Revision != new_revision) {
                is_update_package_result = false;
                yield return this.StartCoroutine(
                    this.updateRemotePackage(new_revision, (bool result) => {
                        if(result) {
                            // Revision is only advanced after the list was fetched, parsed and
                            // written. A failed fetch leaves the old revision, so the next call
                            // tries again.
                            this.Revision = new_revision;
                        }
                        is_update_package_result = result;
                    })
                );
            }
            update_result = is_update_package_result;
            Debug.Log("Finish Update Package. revision=" + this.Revision + ",result=" + is_update_package_result);

            if(null != this.onUpdateRevisionComplate) {
                this.onUpdateRevisionComplate(update_result);
            }

            // The lock is released before the final yield, so a waiting coroutine can proceed on
            // the next frame.
            this._is_asset_downloading = false;
            yield return null;
        }
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Update the asset.
        /// </summary>
        /// <returns>The asset.</returns>
        public Coroutine UpdateAsset()
        {
            return this.StartCoroutine(this._updateAsset());
        }
        //==========================================================
        /// <summary>
        /// Updates the asset.
        /// </summary>
        /// <returns>The asset.</returns>
        private IEnumerator _updateAsset()
        {
            Debug.Log("Start Update Asset.");

            while(false == this._is_initialize) { yield return null; } // Is Initialize ?
            while(this._is_asset_downloading) { yield return null; } // lock download.
            this._is_asset_downloading = true;

            if(null != this.onUpdateAssetStart) {
                this.onUpdateAssetStart();
            }

            bool update_result = false;
            bool is_update_package_asset_result = false;
            Debug.Log("Start Update Package Asset.");
            List<string> targetPackages = new List<string>();

            if(null != this.InitializeAssetPackageList) {
                foreach(string package_name in this.InitializeAssetPackageList) {
                    string add_package = package_name;
                    if(null == targetPackages.Find(
                        (string package) => package.Equals(add_package))
                    ) {
                        targetPackages.Add(add_package);
                    }
                }
            }
            //----------------------------------
            Debug.Log(this._asset_data);
            foreach(PackageListData.Package target_package in this._asset_data.PackageItems) {
                PackageListData.Package add_package = target_package;
                if(null == targetPackages.Find(
                    (string package) => package.Equals(add_package.package_name))
                ) {
                    targetPackages.Add(target_package.package_name);
                }
            }

            yield return this.StartCoroutine(
                this.updatePackageAsset(targetPackages,
                    (bool result) => {
                        is_update_package_asset_result = result;
                    }
                )
            );
            Debug.Log("Finish Update Package Asset. result=" + is_update_package_asset_result);

            if(!is_update_package_asset_result) {
            }
            else {
                update_result = true;
            }

            if(null != this.onUpdateAssetComplate) {
                this.onUpdateAssetComplate(update_result);
            }

            this._is_asset_downloading = false;
            yield return null;
        }
        //==========================================================
        //method--------------------------------------------------------
        /// <summary>
        /// Download the asset.
        /// </summary>
        /// <returns>The asset.</returns>
        /// <param name="download_packages">Download packages.</param>
        public Coroutine DownloadAsset(params string[] download_packages)
        {
            return this.StartCoroutine(this._downloadAsset(download_packages));
        }
        //==========================================================
        /// <summary>
        /// Downloads the asset.
        /// </summary>
        /// <returns>The asset.</returns>
        /// <param name="download_packages">Download packages.</param>
        private IEnumerator _downloadAsset(string[] download_packages)
        {
            Debug.Log("Start Download Asset.");

            while(false == this._is_initialize) { yield return null; } // Is Initialize ?
            // This waits for any running update to finish, then holds the lock until the end.
            while(this._is_asset_downloading) { yield return null; } // lock download.
            this._is_asset_downloading = true;

            if(null != this.onDownloadAssetStart) {
                this.onDownloadAssetStart();
            }

            bool update_result = false;
            bool is_update_package_asset_result = false;
            Debug.Log("Start Update Package Asset.");
            // Only the named packages are checked; the fixed initial list is not added. Package
            // names with no entry in the stored remote list are silently skipped.
            List<string> targetPackages = new List<string>(download_packages);

            yield return this.StartCoroutine(
                this.updatePackageAsset(targetPackages,
                    (bool result) => {
                        is_update_package_asset_result = result;
                    }
                )
            );
            Debug.Log("Finish Update Package Asset. result=" + is_update_package_asset_result);

            if(!is_update_package_asset_result) {
            }
            else {
                update_result = true;
            }

            if(null != this.onDownloadAssetComplate) {
                this.onDownloadAssetComplate(update_result);
            }

            this._is_asset_downloading = false;
            yield return null;
        }
        //==========================================================
        /// <summary>
        /// Updates the remote package.
        /// </summary>
        /// <returns>The remote package.</returns>
        /// <param name="callback">Callback.</param>
        private IEnumerator updateRemotePackage(int revision, OnUpdateRemotePackage callback)
        {
            Debug.Log(string.Format("Revision Update. rev={0},to={1}", this.Revision, revision));

            bool result = false;
            // disable screen lock.
            Screen.sleepTimeout = -1;

            // Asset Package List Download.
            string url = this.getAssetUrl("00efe90a8e604a7c840e88d03a67f6b7d8.dat", revision);
            Debug.Log("url=" + url);
            byte[] package_list_data = null;
            using(WWW www = new WWW(url)) {
                // The timeout is checked inside responseChecker. A timed-out request leaves isDone
                // false, so this branch treats it as a failure.
                yield return this.StartCoroutine(this.responseChecker(www, this.DownloadTimeOut));
                if(www.isDone && null == www.error) {
                    package_list_data = www.bytes;
                }
                else {
                    Debug.Log(www.error);
                }
            }
            if(null == package_list_data) {
                Debug.Log("response data is null.");
            }
            else {
                // package_listからData化
                PackageListData package_data = AssetDataHelper.ReadByPackageListData(package_list_data);
                if(null == package_data) {
                    Debug.Log("can't deserialize data.");
                }
                else {
                    // Every package and bundle in the fetched list is stamped with the requested
                    // revision. Later URL building and change detection rely on this stamp rather
                    // than on values from the server.
                    foreach(PackageListData.Package target in package_data.PackageItems) {
                        target.package_revision = revision;
                        foreach(AssetListData.BundleItem targetBundle in target.package_data.BundleItems) {
                            targetBundle.revision = revision;
                        }
                    }
                    // The list is only saved locally here. _asset_data is not changed, so the
                    // differences stay visible to getUpdateTargetlist until the bundles are
                    // handled.
                    bool write_result = AssetDataHelper.WriteByPackageListData(
                        this.RemotePackageDataPath, package_data);
                    if(false == write_result) {
                        Debug.Log("write fail PackageListData.");
                    }
                    else {
                        result = true;
                        Debug.Log("Revision Update Success.");
                    }
                }
            }

            // restore screen lock.
            Screen.sleepTimeout = -2;

            Debug.Log("Revision Update Complate.");
            if(null != callback) callback(result);
            yield return null;
        }
        //==========================================================
        /// <summary>
        /// Updates the package asset.
        /// 
        /// Asset Packageを元にファイルを取得する。
        /// 存在しない場合は、ダウンロードする。
        /// </summary>
        /// <returns>The package asset.</returns>
        /// <param name="callback">Callback.</param>
        private IEnumerator updatePackageAsset(List<string> targetPackages, OnUpdatePackageAsset callback)
        {
            Debug.Log("Asset Update Check.");
            bool result = false;
            bool isFailed = false;
            // disable screen lock.
            Screen.sleepTimeout = -1;

            int update_asset_count;
            uint update_asset_bytes;
            // Change detection compares the saved remote list on disk with _asset_data.
            // UpdateAssetRevision must therefore have written RemotePackageDataPath before this
            // finds anything to download.
            Dictionary<string, List<AssetListData.BundleItem>> update_target_list = this.getUpdateTargetlist(targetPackages, out update_asset_count, out update_asset_bytes);
            // An empty map means nothing differs, or that there was no remote list to compare
            // against. Both cases are reported as success.
            if(null == update_target_list || 0 == update_target_list.Count) {
                Debug.Log("not found update target.");
                result = true;
            }
            else {
                PackageListData packageListData = AssetDataHelper.ReadByPackageListData(this.RemotePackageDataPath);
                if(null == packageListData) {
                    Debug.LogWarning("Remote Package Data is null.");
                }
                else {
                    Debug.Log("Bundle DL Start.");
                    int downloaded_count = 0;
                    foreach(string package in update_target_list.Keys) {
                        PackageListData.Package package_data = packageListData.PackageItems.Find(
                            (PackageListData.Package target) => {
                                return target.package_name.Equals(package);
                            }
                        );

                        if(null == package_data) {
                            Debug.Log("package_data is null. package=" + package);
                            continue;
                        }
                        bool isError = false;
                        Debug.Log("package data contain. :" + package);
                        foreach(AssetListData.BundleItem target in update_target_list[package]) {
                            isError = false;
                            // 1つでもエラーがあれば、中断
                            string url = this.getAssetUrl(target.bundle_name, package_data.package_revision);
                            Debug.Log("  target. url=" + url);
                            int retryCount = 0;
                            byte[] dlObject = null;
                            // Attempts are counted by retryCount. With DownloadRetryLimit 3, a
                            // bundle is tried at most 3 times. Because this is a do-while, a limit
                            // of 0 or less still makes exactly one attempt.
                            do {
                                Debug.Log("  try. count=" + retryCount);
                                using(WWW www = new WWW(url)) {
                                    yield return this.StartCoroutine(this.downloadChecker(www, this.DownloadTimeOut, target.bundle_file_size));
                                    if(www.isDone && null == www.error) {
                                        isError = false;
                                        dlObject = www.bytes;
                                        File.WriteAllBytes(this.getAssetPath(target.bundle_name), dlObject);
                                        if(null != this.onDownloadAssetProgress) {
                                            // A running total over every bundle to download.
                                            this.onDownloadAssetProgress(++downloaded_count, update_asset_count);
                                        }
                                        break;
                                    }
                                    else {
                                        isError = true;
                                        Debug.Log("  cant download asset. rev=" + package_data.package_revision + ",asset=" + target.bundle_name + "," + www.error);
                                        retryCount++;
                                        // The wait runs after every failure, including the last
                                        // one. A bundle that fails every time costs about
                                        // DownloadRetryLimit × (timeout or error time +
                                        // DownloadRetryWaitSeconds).
                                        yield return new WaitForSeconds(this.DownloadRetryWaitSeconds);
                                    }
                                }
                            } while(this.DownloadRetryLimit > retryCount);
                            // The first bundle that exhausts its retries stops the rest of this
                            // package. Later packages are still attempted.
                            if(isError) {
                                isFailed = true;
                                break;
                            }
                        }
                        // result becomes true as soon as any package finishes without a failed
                        // bundle; a package that fails makes the whole update fail (isFailed). A
                        // package whose target list is empty also counts as success.
                        if(!isError) {
                            result = true;
                            // The finished package becomes the local one, so its assets can be
                            // loaded and it is not downloaded again.
                            this._asset_data.PackageItems.RemoveAll(p => p.package_name.Equals(package));
                            this._asset_data.PackageItems.Add(package_data);
                            this.saveAssetData(this.AssetDataPath, this._asset_data);
                            this.updateAssetDict();
                        }
                    }
                    Debug.Log("Bundle DL End.");
                }
            }
            // restore screen lock.
            Screen.sleepTimeout = -2;

            Debug.Log("Asset Update Complate.");
            {
                if(null != callback) callback(result && !isFailed);
            }
        }
        //==========================================================
        #endregion // AssetManager

        //==========================================================
        #region Loader
        //==========================================================
        /// <summary>
        /// On Load Asset Bundle Complate.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        /// <param name="asset">Asset.</param>
        public delegate void OnLoadAssetBundleComplate(string asset_name, Object asset);
        //==========================================================
        /// <summary>
        /// Loads the asset bundle.
        /// </summary>
        /// <returns>The asset bundle.</returns>
        /// <param name="asset_name">Asset name.</param>
        /// <param name="auto_unload">If set to <c>true</c> auto unload.</param>
        /// <param name="callback">Callback.</param>
        public Coroutine LoadAssetBundle(string asset_name, System.Type asset_type, bool auto_unload = true, OnLoadAssetBundleComplate callback = null)
        {
            // asset_type narrows the load to one type when several assets in a bundle share the
            // same name.
            return this.StartCoroutine(this._loadAssetBundle(asset_name, asset_type, auto_unload, callback));
        }

        public Coroutine LoadAssetBundle(string asset_name, bool auto_unload = true, OnLoadAssetBundleComplate callback = null)
        {
            return this.StartCoroutine(this._loadAssetBundle(asset_name, null, auto_unload, callback));
        }
        private IEnumerator _loadAssetBundle(string asset_name, System.Type asset_type, bool auto_unload, OnLoadAssetBundleComplate callback)
        {
            while(false == this._is_initialize) { yield return null; } // wait initialize.
            // Only one single-asset or batch load runs at a time. A second call waits here until
            // the first clears _is_asset_loading.
            while(this._is_asset_loading) { yield return null; } // lock
            this._is_asset_loading = true;

            Debug.Log("LoadAssetBundle. start. asset_name=" + asset_name);
            if(null != this.onLoadAssetStart) {
                this.onLoadAssetStart(asset_name);
            }

            // wait cache ready state.
            while(false == Caching.ready && false == Caching.enabled) { yield return null; }

            // under download.
            while(this._is_asset_downloading) { yield return null; }

            UnityEngine.Object asset = null;

            // Get Asset Data
            AssetListData.BundleItem target_asset_bundle_data = this.getBundleData(asset_name);
            if(null == target_asset_bundle_data) {
                Debug.Log("not found asset bundle data. asset_name=" + asset_name);
            }
            else if(target_asset_bundle_data.movie) {
                Debug.Log("not AssetBundle File.");
            }
            else {
                Debug.Log("AssetBundleName. name=" + target_asset_bundle_data.bundle_name);
                string local_path = this.getAssetLocalSchema(target_asset_bundle_data.bundle_name);
                Debug.Log("load. path=" + local_path);

                // Get AssetBundle Cache
                AssetBundle bundle = (null != this.CacheAssetBundleCache) ? this.CacheAssetBundleCache.getAssetBundleCache(target_asset_bundle_data.bundle_name) : null;
                if(null == bundle) {
                    Debug.Log("LoadFromCacheOrDownload. path=" + local_path +
                        ",revision=" + target_asset_bundle_data.revision +
                        ",crc=" + target_asset_bundle_data.crc);
                    using(WWW www = WWW.LoadFromCacheOrDownload(local_path, 0, target_asset_bundle_data.crc)) {
                        yield return www;
                        if(null == www.error) {
                            bundle = www.assetBundle;
                            // Refreshes the cache entry's last-used time so that
                            // CacheExpirationDays counts from the last load, not the first.
                            Caching.MarkAsUsed(local_path, 0);
                            Debug.Log("load AssetBundle. ok");
                        }
                        else {
                            Debug.LogWarning(www.error);
                        }
                    }
                    if(null != this.CacheAssetBundleCache && null != bundle) {
                        this.CacheAssetBundleCache.addAssetBundleCache(target_asset_bundle_data.bundle_name, bundle);
                    }
                }
                // Unity objects compare to null through their overloaded bool. An unloaded bundle
                // is therefore treated as missing here.
                if(bundle) {
                    // Get Asset
                    string bundle_in_asset_name = Path.GetFileNameWithoutExtension(asset_name);
                    Debug.Log("AssetName. name=" + bundle_in_asset_name);

                    if(bundle.Contains(bundle_in_asset_name)) {
                        Debug.Log("Contains ok.");
                        try {
                            if(null != asset_type) {
                                Debug.Log("AssetType. type=" + asset_type);
                                asset = bundle.LoadAsset(bundle_in_asset_name, asset_type);
                            }
                            else {
                                asset = bundle.LoadAsset(bundle_in_asset_name);
                            }
                        }
                        catch(System.Exception e) {
                            Debug.Log(e.Message);
                        }
                    }
                    else {
                        Debug.Log("not found bundle asset.");
                    }

                    Debug.Log("complate.");
                    // Asset Unload
                    if(this.CacheAssetBundleCache && auto_unload) {
                        // With auto_unload, the bundle is removed from the in-memory cache right
                        // after this one asset. The next load of any asset in it reopens the
                        // bundle.
                        this.CacheAssetBundleCache.removeAssetBundleCache(target_asset_bundle_data.bundle_name, true);
                    }
                }
            }
            Debug.Log("LoadAssetBundle. complate");
            // The lock is released before callbacks run, so a callback may start another load
            // immediately.
            this._is_asset_loading = false;

            if(asset) {
                if(null != this.onLoadAssetComplate) {
                    this.onLoadAssetComplate(asset_name);
                }
            }
            else {
                if(null != this.onLoadAssetError) {
                    this.onLoadAssetError(asset_name);
                }
            }

            if(null != callback) {
                // The callback always runs, with asset set to null on any failure.
                // onLoadAssetComplate and onLoadAssetError report only the name.
                callback(asset_name, asset);
            }
        }
        //==========================================================
        /// <summary>
        /// On Load Asset Bundle Batch Complate.
        /// </summary>
        public delegate void OnLoadAssetBatchComplate();
        /// <summary>
        /// On Load Asset Bundle Batch Error.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        public delegate void OnLoadAssetBatchError(string asset_name);
        /// <summary>
        /// On Load Asset Bundle Batch Loaded.
        /// </summary>
        /// <param name="asset_name">Asset name.</param>
        /// <param name="asset">Asset.</param>
        /// <param name="param">Parameter.</param>
        public delegate void OnLoadAssetBatchLoaded(string asset_name, Object asset, object param = null);
        /// <summary>
        /// On Load Asset Bundle Batch Start.
        /// </summary>
        public delegate void OnLoadAssetBatchStart();

        /// <summary>
        /// Asset Batch Node
        /// </summary>
        public class AssetBatchNode
        {
            /// <summary>
            /// Asset Type.
            /// </summary>
            public System.Type asset_type = null;
            /// <summary>
            /// Asset Parameter.
            /// </summary>
            public object asset_param = null;
            /// <summary>
            /// Asset Name.
            /// </summary>
            public string asset_name = string.Empty;

            /// <summary>
            /// Initializes a new instance of the <see cref="AssetLoadManager.AssetBatchNode"/> class.
            /// </summary>
            /// <param name="name">Name.</param>
            /// <param name="type">Type.</param>
            /// <param name="param">Parameter.</param>
            public AssetBatchNode(string name, System.Type type = null, object param = null)
            {
                // type and param may be null. A null type loads by name only, and param is passed
                // back unchanged in the callbacks.
                this.asset_name = name;
                this.asset_type = type;
                this.asset_param = param;
            }
        }
        /// <summary>
        /// Loads the asset batch.
        /// </summary>
        /// <returns>The asset batch.</returns>
        /// <param name="asset_name_array">Asset name array.</param>
        /// <param name="auto_unload">If set to <c>true</c> auto unload.</param>
        /// <param name="callback">Callback.</param>
        public Coroutine LoadAssetBatch(List<AssetBatchNode> asset_name_array, bool auto_unload = true, OnLoadAssetBatchLoaded callback = null)
        {
            return this.StartCoroutine(this._loadAssetBatch(asset_name_array, auto_unload, callback));
        }

        private IEnumerator _loadAssetBatch(List<AssetBatchNode> asset_name_array, bool auto_unload, OnLoadAssetBatchLoaded callback)
        {
            while(false == this._is_initialize) { yield return null; } // wait initialize.
            while(this._is_asset_loading) { yield return null; } // lock
            this._is_asset_loading = true;

            Debug.Log("LoadAssetBatch. start.");

            // wait cache ready state.
            while(false == Caching.ready && false == Caching.enabled) { yield return null; }
            // under download.
            while(this._is_asset_downloading) { yield return null; }

            if(null != this.onLoadAssetBatchStart) {
                this.onLoadAssetBatchStart();
            }

            // Get AssetBundle Name
            Dictionary<string, List<AssetBatchNode>> asset_batch_profile = new Dictionary<string, List<AssetBatchNode>>();
            foreach(AssetBatchNode asset_node in asset_name_array) {
                AssetListData.BundleItem asset_data = this.getBundleData(asset_node.asset_name);
                if(null == asset_data) {
                    Debug.Log("not found asset data. asset_name=" + asset_node.asset_name);
                    if(null != callback) {
                        // An asset with no entry in _asset_dict is reported to the callback with
                        // null straight away, before any bundle is loaded.
                        callback(asset_node.asset_name, null, asset_node.asset_param);
                    }
                    continue;
                }
                if(false == asset_batch_profile.ContainsKey(asset_data.bundle_name)) {
                    asset_batch_profile[asset_data.bundle_name] = new List<AssetBatchNode>();
                }
                asset_batch_profile[asset_data.bundle_name].Add(asset_node);
            }
            // Get AssetBundle.
            foreach(KeyValuePair<string, List<AssetBatchNode>> pair in asset_batch_profile) {
                AssetListData.BundleItem asset_bundle_data = this.getAssetBundleData(pair.Key);
                if(null == asset_bundle_data) {
                    Debug.Log("not found asset data. asset_bundle_name=" + pair.Key);
                    continue;
                }
                string local_path = this.getAssetLocalSchema(pair.Key);
                Debug.Log("load. path=" + local_path);

                // Get AssetBundle
                AssetBundle bundle = (null != this.CacheAssetBundleCache) ? this.CacheAssetBundleCache.getAssetBundleCache(asset_bundle_data.bundle_name) : null;
                if(null == bundle) {
                    Debug.Log("LoadFromCacheOrDownload. path=" + local_path +
                        ",revision=" + asset_bundle_data.revision +
                        ",crc=" + asset_bundle_data.crc);
                    using(WWW www = WWW.LoadFromCacheOrDownload(local_path, 0, asset_bundle_data.crc)) {
                        yield return www;
                        if(null == www.error) {
                            bundle = www.assetBundle;
                            Caching.MarkAsUsed(local_path, 0);
                            Debug.Log("load AssetBundle. ok");
                        }
                        else {
                            Debug.LogWarning(www.error);
                        }
                    }
                    if(null == bundle) {
                        Debug.Log("AssetBundle Load fail.");
                        // When a bundle cannot be loaded, the requests grouped under it get no
                        // callback and no batch event.
                        continue;
                    }
                    if(null != this.CacheAssetBundleCache && null != bundle) {
                        this.CacheAssetBundleCache.addAssetBundleCache(asset_bundle_data.bundle_name, bundle);
                    }
                }
                if(bundle) {
                    // Get Asset.
                    List<AssetBatchNode> target_asset_array = pair.Value;
                    foreach(AssetBatchNode target_asset in target_asset_array) {
                        UnityEngine.Object asset = null;
                        string bundle_in_asset_name = Path.GetFileNameWithoutExtension(target_asset.asset_name);
                        Debug.Log("AssetName. name=" + bundle_in_asset_name + ", type=" + target_asset.asset_type);

                        if(!bundle.Contains(bundle_in_asset_name)) {
                            Debug.Log("not found bundle asset.");
                        }
                        else {
                            Debug.Log("Contains ok.");
                            try {
                                if(null != target_asset.asset_type) {
                                    Debug.Log("AssetType. type=" + target_asset.asset_type);
                                    asset = bundle.LoadAsset(bundle_in_asset_name, target_asset.asset_type);
                                }
                                else {
                                    asset = bundle.LoadAsset(bundle_in_asset_name);
                                }
                            }
                            catch(System.Exception e) {
                                Debug.Log(e.Message);
                            }
                        }
                        Debug.Log("Asset loaded. asset=" + asset);

                        // The callback receives every node whose bundle loaded, with asset null if
                        // it was missing or failed. onLoadAssetBatchLoaded and
                        // onLoadAssetBatchError fire according to success.
                        if(null != callback) {
                            callback(target_asset.asset_name, asset, target_asset.asset_param);
                        }

                        if(null != asset) {
                            if(null != this.onLoadAssetBatchLoaded) {
                                this.onLoadAssetBatchLoaded(target_asset.asset_name, asset, target_asset.asset_param);
                            }
                        }
                        else {
                            if(null != this.onLoadAssetBatchError) {
                                this.onLoadAssetBatchError(target_asset.asset_name);
                            }
                        }
                    }

                    // Asset Unload
                    if(auto_unload) {
                        // Unlike the single-asset path, this uses CacheAssetBundleCache without a
                        // null check.
                        this.CacheAssetBundleCache.removeAssetBundleCache(asset_bundle_data.bundle_name, true);
                    }
                }
            }
            Debug.Log("LoadAssetBatch. complate");

            // onLoadAssetBatchComplate fires once per batch, even if every item failed.
            this._is_asset_loading = false;

            // on complate.
            if(null != this.onLoadAssetBatchComplate) {
                this.onLoadAssetBatchComplate();
            }
        }
        //==========================================================
        /// <summary>
        /// Downloads check.
        /// </summary>
        /// <returns>The checker.</returns>
        /// <param name="www">WWW.</param>
        /// <param name="timeout">Timeout.</param>
        /// <param name="download_size">Download size.</param>
        private IEnumerator downloadChecker(WWW www, float timeout, uint download_size)
        {
            // Stall watchdog. The timer restarts whenever bytesDownloaded changes, so
            // DownloadTimeOut limits how long a download may go without new bytes, not its total
            // length. With 60 seconds and a 0.1 second interval, a slow but steady download never
            // times out, while one that gets no new bytes for 60 seconds is abandoned.
            int progress_download = 0;
            float requestTime = Time.time;
            do {
                if(progress_download != www.bytesDownloaded) {
                    progress_download = www.bytesDownloaded;
                    requestTime = Time.time;
                }

                if(timeout <= Time.time - requestTime) {
                    Debug.LogWarning("TimeOut");
                    // Breaking out only stops the waiting. The request is not cancelled here, so
                    // the caller sees isDone false or an error and counts it as a failed attempt.
                    break;
                }

                if(null != this.onDownloadAssetProgressOne) {
                    // This is the fraction of the bundle's listed size, roughly 0.0 to 1.0. For
                    // example, 250000 bytes of a 1000000 byte bundle reports 0.25. A listed size
                    // of zero makes this float division give infinity or NaN, and the value can
                    // pass 1.0 if the actual file is larger than listed.
                    this.onDownloadAssetProgressOne(www.bytesDownloaded / (float)download_size);
                }

                // Progress and the timeout are only checked once per DownloadProgressInterval. A
                // timeout can therefore fire up to one interval later than the exact limit.
                yield return new WaitForSeconds(this.DownloadProgressInterval);
            } while(false == www.isDone);
        }

        /// <summary>
        /// Same stall watchdog as downloadChecker, without per-file progress reporting. It is used
        /// for the package list, whose size is not known in advance.
        /// </summary>
        private IEnumerator responseChecker(WWW www, float timeout)
        {
            int progress_download = 0;
            float requestTime = Time.time;
            do {
                if(progress_download != www.bytesDownloaded) {
                    progress_download = www.bytesDownloaded;
                    requestTime = Time.time;
                }

                if(timeout <= Time.time - requestTime) {
                    Debug.LogWarning("TimeOut");
                    break;
                }
                yield return new WaitForSeconds(this.DownloadProgressInterval);
            } while(false == www.isDone);
        }
        #endregion // Loader
    }
}
