/*
 * Downloads, tracks and frees the Unity asset bundles named by a server-side asset table, as a
 * single app-wide MonoBehaviour. LoadAssetInfo fetches that table as JSON and rebuilds nameAssets
 * plus the CRC lookups. Loads must wait for it, because GetCrc reads crcServer and crcClient,
 * which it sets. PreloadExecute, AdvanceLoad and LoadAssetBundleByName start coroutines that make
 * a BundleFile entry in bundleFiles, wait for a free connection slot, download through WWW and
 * hand the bundle to BundleFile.Loaded. Getters tag entries with the current page so
 * UnloadUselessTexturesAndAssetBundle can drop the rest, and the shared isError flag records any
 * failed download until ClearError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.swf;

public class AssetResources : SingletonAppMonoBehaviour<AssetResources>
{
    /// <summary>
    /// The wait loops go on only while more than this many entries are Downloading or Extracting.
    /// With four active, a waiting coroutine may proceed and become the fifth.
    /// </summary>
    private const int MAX_CONNECTION_COUNT = 4;
    public Common common;
    /// <summary>
    /// One Asset per name, rebuilt from scratch on each successful asset info load. Load requests
    /// for names missing here fall back to embeddedAssets or end in Timeout.
    /// </summary>
    public Dictionary<string, Asset> nameAssets = new Dictionary<string, Asset>();

    /// <summary>
    /// Names served from Resources instead of a download. They are used only when the name is
    /// absent from nameAssets, so an entry of the same name in the server table takes priority.
    /// </summary>
    public Dictionary<string, Asset> embeddedAssets = new Dictionary<string, Asset>();

    /// <summary>
    /// Load state per asset name. An entry is created when a load starts and removed by Unload,
    /// CancelAllLoading or UnloadUselessTexturesAndAssetBundle, so running coroutines re-check that
    /// their key still exists.
    /// </summary>
    public Dictionary<string, BundleFile> bundleFiles = new Dictionary<string, BundleFile>();

    public bool shouldHdpi;

    /// <summary>
    /// Counted from the moment the WWW is created, using realtimeSinceStartup, and it only fires
    /// while progress is still below 1.
    /// </summary>
    public int assetLoadingTimeoutSec = 15;

    // ローディング中にエラーが起きているか
    private bool                                  isError;                       

    /// <summary>
    /// Read once in Awake from settings; AdvanceLoad consults the same value to decide whether it
    /// clears the cache again.
    /// </summary>
    private CleanCache cleanCache;

    public Document assetInfo;
    public Document helpConf;

    /// <summary>
    /// Loaded once from the bundled Resources config and then reused across later asset info
    /// reloads; it is the fallback when the server has no CRC for a key.
    /// </summary>
    private JSONObject crcClient;
    /// <summary>
    /// Replaced with an empty object on each successful load and then set from the "crc" section,
    /// so no CRC from an earlier response survives into a new table.
    /// </summary>
    private JSONObject crcServer;

    /// <summary>
    /// Set only after a successful parse and never reset by LoadAssetInfo itself; AllLoadingTest
    /// clears it and polls it.
    /// </summary>
    public bool assetInfoLoaded;
    /// <summary>
    /// Used when expanding id lists into assets. Keys are handled in JSON order, so a version key
    /// that comes after its id list leaves those assets with the previous value, which is 0 on
    /// first load.
    /// </summary>
    private int monsterVersion;
    private int unitVersion;

    // ローディング中にエラーが起きているか
    public bool IsError()
    {
        return isError;
    }
    // エラー中断の説明を出すためのフラグを消す
    public void ClearError()
    {
        isError = false;
    }

    /// <summary>
    /// 指定されたアセットが読み込み中か
    /// </summary>
    /// <param name="_name">アセット名</param>
    /// <param name="_strict">ダウンロード中のみtrueを返すか、リクエスト中もtrueを返すか</param>
    public bool IsLoading(string _name, bool _strict = false)
    {
        // A name with no entry counts as not loading, even if a load for it was never asked for.
        if (!bundleFiles.ContainsKey(_name))
        {
            return false;
        }

        // Strict mode counts only Downloading and Extracting; the default also counts Waiting,
        // meaning queued for a connection slot.
        if (_strict)
        {
            return bundleFiles[_name].isLoading;
        }

        return bundleFiles[_name].isWaiting || bundleFiles[_name].isLoading;
    }

    /// <summary>
    /// 指定されたアセットが読み込み完了しているか
    /// </summary>
    /// <param name="_name">アセット名。指定がない場合は全てのアセットをチェックする</param>
    public bool IsLoaded(string _name = null)
    {
        if (_name != null)
        {
            // An existing entry in Timeout or Error returns false here, the same as a missing one.
            return bundleFiles.ContainsKey(_name) ? bundleFiles[_name].isLoaded : false;
        }

        // With no name this is true when nothing is Waiting, Downloading or Extracting. An empty
        // table, or one where every entry timed out, also counts as loaded.
        return !IsWaitingForLoad();
    }

    /// <summary>
    /// 指定されたアセットが読み込んだ後に成功か失敗しているか
    /// </summary>
    /// <param name="_name">アセット名。指定がない場合は全てのアセットをチェックする</param>
    public bool IsRequestDone(string _name = null)
    {
        if (_name != null)
        {
            return bundleFiles.ContainsKey(_name) ? bundleFiles[_name].isRequestDone : false;
        }

        // Same test as IsLoaded without a name: done means nothing is queued or in flight,
        // whatever the outcome.
        return !IsWaitingForLoad();
    }

    /// <summary>
    /// 指定されたアセットが読み込みできなかったか
    /// </summary>
    /// <param name="_name">アセット名</param>
    public bool IsRequestError(string _name)
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            // A missing entry counts as failed, so a name removed by CancelAllLoading or an unload
            // reads as an error to a poller.
            return true;
        }

        return bundleFiles[_name].isRequestFailed;
    }

    public bool IsWaitingForLoad()
    {
        // Uses non-strict IsLoading, so a single Waiting entry makes this true.
        foreach (KeyValuePair<string, BundleFile> item in bundleFiles)
        {
            if (IsLoading(item.Key))
            {
                return true;
            }
        }

        return false;
    }

    public int BundleFileCount(BundleFile.Status _fileStatus)
    {
        // Counts entries in the given status, including entries already found in the version
        // cache.
        List<BundleFile.Status> list = new List<BundleFile.Status>();

        list.Add(_fileStatus);

        return BundleFileCount(list);
    }

    private int BundleFileCount(List<BundleFile.Status> _statusList, bool _countAll = true)
    {
        int num = 0;

        foreach (KeyValuePair<string, BundleFile> item2 in bundleFiles)
        {
            // 全件数えない場合はキャッシュ済みは除外
            bool flag = _countAll || !item2.Value.isVersionCached;

            // The statuses in each shown list are distinct, so one entry adds at most 1.
            foreach(BundleFile.Status item in _statusList)
            {
                if (item == item2.Value.status)
                {
                    if (flag)
                    {
                        num++;
                    }
                }
            }
        }

        return num;
    }

    public int LoadingFileCount()
    {
        List<BundleFile.Status> list = new List<BundleFile.Status>();

        // Queued or in-flight work that was not already in the version cache.
        list.Add(BundleFile.Status.Waiting);
        list.Add(BundleFile.Status.Downloading);
        list.Add(BundleFile.Status.Extracting);

        return BundleFileCount(list, false);
    }

    // 待ち状態を除くロード中のものの数
    public int DownloadingOrExtractingFileCount()
    {
        // Includes cached entries; this is the count the connection limit in the load coroutines
        // compares against.
        List<BundleFile.Status> list = new List<BundleFile.Status>();

        list.Add(BundleFile.Status.Downloading);
        list.Add(BundleFile.Status.Extracting);

        return BundleFileCount(list);
    }

    // ロードしようとする全ての数（呼ばれない限りBundleFile.Status.Waitingのままの数も含む）
    public int AllFileCount()
    {
        List<BundleFile.Status> list = new List<BundleFile.Status>();

        // Loaded, Timeout and Error entries stay in this count until they are removed from
        // bundleFiles.
        foreach (BundleFile.Status value in Enum.GetValues(typeof(BundleFile.Status)))
        {
            list.Add(value);
        }

        return BundleFileCount(list, false);
    }

    protected override void Awake()
    {
        // When the setting is True, Unity's bundle cache is wiped at startup, so every later
        // LoadFromCacheOrDownload has to download again.
        cleanCache = Setting.v<CleanCache>("cleanCache", CleanCache.False);
        if (cleanCache == CleanCache.True)
        {
            Caching.CleanCache();
        }

        // Registered here rather than taken from the server table; the load coroutines serve it
        // through Resources.Load.
        embeddedAssets.Add("sound/B-10", new Asset("sound/B-10", "sound"));
    }

    // アセット情報をサーバから取る
    public void LoadAssetInfo(Action<JSONObject> _callback = null)
    {
        // The timestamp query, at one-second resolution, makes each request URL distinct.
        string url = Setting.getBaseURL() + "/" + Setting.AssetInfoJsonName + "?version=" + Common.Now.ToString("yyyyMMddHHmmss");
        JSONRequester.GetStaticFileFromServer(url, (JSONObject _json) =>
        {
            if (_json == null)
            {
                // On failure nameAssets and the CRC tables keep their previous contents, and the
                // callback still runs with null.
                isError = true;
            }
            else
            {
                assetInfo = new Document(_json);

                if (crcClient == null)
                {
                    // Loaded only the first time; later reloads keep this object.
                    TextAsset asset = (TextAsset)Resources.Load("Config/asset_crc");
                    crcClient = new JSONObject(asset.text);
                }

                crcServer = new JSONObject();

                // Previously known assets are dropped, but bundleFiles entries already created are
                // left as they are.
                nameAssets = new Dictionary<string, Asset>();

                // The order of keys matters: version keys must come before their id lists, and
                // "assets" entries only replace entries added earlier.
                for (int i = 0; i < _json.Count; i++)
                {
                    string key = _json.keys[i].ToString();
                    switch (key)
                    {
                        case "ios_version":
                            break;
                        case "android_version":
                        {
                            int _version = (int)_json.list[i].n;
                            // The installed app version is compared only against the Android key;
                            // "ios_version" is skipped.
                            if (UserInfo.Instance.VersionNumber < _version)
                            {
                                SingletonAppMonoBehaviour<Common>.instance.shouldVersionUp = true;
                            }
                            break;
                        }
                        case "maintenance":
                        {
                            string str = _json.list[i].str;
                            // An empty message leaves any message set earlier untouched.
                            if (str != string.Empty)
                            {
                                SingletonAppMonoBehaviour<Common>.instance.maintenanceMessage = str;
                            }
                            break;
                        }
                        case "unit_version":
                            unitVersion = (int)_json.list[i].n;
                            break;
                        case "monster_version":
                            monsterVersion = (int)_json.list[i].n;
                            break;
                        case "unit_ids":
                        {
                            // Each id expands to one asset per type. For example, id 5 gives
                            // "unit/unit_5", "unit/unit_btn_5" and so on, seven names in all, all
                            // with unitVersion and with both flags off.
                            string[] _types = new string[]
                            {
                            "unit",
                            "unit_btn",
                            "unit_large",
                            "unit_large_ns",
                            "unit_list",
                            "unit_rectangle",
                            "unit_square"
                            };

                            JSONObject _idsJson = _json.list[i];

                            foreach (JSONObject idItemObj in _idsJson.list)
                            {
                                // An entry is either a number or an inclusive "first..last"
                                // string; see GetIdRange.
                                int[] idRange = GetIdRange(idItemObj);

                                foreach (int _id in idRange)
                                {
                                    foreach (string _type in _types)
                                    {
                                        // その種族の素材ファイルを設定しなおす
                                        Asset _asset = new Asset(string.Format("unit/{0}_{1}", _type, _id), _type, unitVersion, false, false);
                                        // Dictionary.Add throws on a name already present, as
                                        // happens with overlapping ranges or an id listed twice.
                                        nameAssets.Add(_asset.name, _asset);
                                    }
                                }
                            }

                            break;
                        }
                        case "monster_ids":
                        {
                            // Six types here; unlike units, there is no plain large type.
                            string[] _types = new string[]
                            {
                            "monster",
                            "monster_btn",
                            "monster_large_ns",
                            "monster_list",
                            "monster_rectangle",
                            "monster_square"
                            };
                            JSONObject _idsJson = _json.list[i];

                            foreach (JSONObject idItemObj in _idsJson.list)
                            {
                                int[] idRange = GetIdRange(idItemObj);

                                foreach (int _id in idRange)
                                {
                                    foreach (string _type in _types)
                                    {
                                        // その種族の素材ファイルを設定しなおす
                                        Asset _asset = new Asset(string.Format("monster/{0}_{1}", _type, _id), _type, monsterVersion, false, false);
                                        // Add throws on duplicates here too, including a name that
                                        // an earlier "assets" entry already added.
                                        nameAssets.Add(_asset.name, _asset);
                                    }
                                }
                            }

                            break;
                        }
                        case "group_assets":
                            // Every name in a group shares the group's type, version and flags;
                            // preload and advance default to false when absent.
                            foreach (JSONObject data in _json.list[i].list)
                            {
                                string type = data.GetField("type").str;
                                double version = data.GetField("version").n;
                                bool preload = false;
                                if (data.HasField("preload"))
                                {
                                    preload = data.GetField("preload").b;
                                }

                                bool advance = false;
                                if (data.HasField("advance"))
                                {
                                    advance = data.GetField("advance").b;
                                }

                                foreach (JSONObject obj in data.GetField("names").list)
                                {
                                    string nameReal = obj.str;
                                    // The fourth argument is preload and the fifth is advance,
                                    // matching the field names read above.
                                    Asset groupAsset = new Asset(nameReal, type, version, preload, advance);
                                    // Add throws if the name already exists, for example from a
                                    // generated unit or monster entry.
                                    nameAssets.Add(groupAsset.name, groupAsset);
                                }
                            }

                            break;
                        case "assets":
                        foreach (JSONObject obj in _json.list[i].list)
                        {
                            // Unlike the sections above, a duplicate name here overwrites the
                            // existing entry, so individual assets listed after the generated and
                            // group ones take their place.
                            Asset asset = new Asset(obj);

                            if (nameAssets.ContainsKey(asset.name))
                            {
                                nameAssets[asset.name] = asset;
                            }
                            else
                            {
                                nameAssets.Add(asset.name, asset);
                            }
                        }

                        break;
                        case "crc":
                            // A JSON object keyed by "/" + nameReal + platform suffix; GetCrc
                            // reads it before crcClient.
                            crcServer = _json.list[i];
                            break;
                        case "helpConf":
                            helpConf = new Document(_json.list[i]);
                            break;
                    }
                }

                assetInfoLoaded = true;
            }
            // Runs whether or not parsing happened; callers tell failure by the null argument.
            _callback?.Invoke(_json);
        });
    }

    /// <summary>
    /// Assetのプリロードを実行
    /// </summary>
    public void PreloadExecute()
    {
        // Each preload asset gets its own coroutine at once; the connection limit inside the load
        // coroutine does the throttling.
        foreach (Asset asset in nameAssets.Values)
        {
            // アセット情報テーブル　preloadフラグ=trueのファイルを事前ロード
            if (asset.preload)
            {
                // _justLoad stays false, so anything that is not already cached or is a sound
                // bundle keeps its contents in bundleFiles after loading.
                StartCoroutine(PreloadAssetBundle(asset));
            }
        }
    }

    private IEnumerator AllLoadingTest()
    {
        // Starts from an empty cache, so every bundle in the test is really downloaded.
        Caching.CleanCache();

        // テストしない場合は空配列にする
        int[] unitIds = new int[] { };
        int[] monsterIds = new int[] { };
        List<string> checkUnitAssetNames = new List<string>();
        string[] unitTypes = new string[] {
            "unit",
            "unit_btn",
            "unit_large",
            "unit_large_ns",
            "unit_list",
            "unit_rectangle",
            "unit_square"
        };
        List<string> checkMonsterAssetNames = new List<string>();
        string[] monsterTypes = new string[] {
            "monster",
            "monster_btn",
            "monster_large_ns",
            "monster_list",
            "monster_rectangle",
            "monster_square"
        };

        string[] checkPlatformNames = new string[]
        {
            ".iPhone",
            ".Android"
        };

        // These types are downloaded a second time from the "_240" folder variant.
        string[] targetTypesForHdpi = new string[]
        {
            "unit_list",
            "unit_large",
            "monster_list",
            "monster_large_ns"
        };

        shouldHdpi = false;

        foreach (int id in unitIds)
        {
            foreach (string unitType in unitTypes)
            {
                checkUnitAssetNames.Add(string.Format("unit/{0}_{1}", unitType, id));
            }
        }

        foreach (int id in monsterIds)
        {
            foreach (string monsterType in monsterTypes)
            {
                checkMonsterAssetNames.Add(string.Format("monster/{0}_{1}", monsterType, id));
            }
        }

        foreach (string checkPlatformName in checkPlatformNames)
        {
            // Cleared so that the poll below waits for this platform's table and not an earlier
            // one.
            assetInfoLoaded = false;

            LoadAssetInfoForAllLoadingTest(checkPlatformName);

            while (true)
            {
                // Checks every half second; the flag is only set by a successful parse.
                yield return new WaitForSeconds(0.5f);

                if (assetInfoLoaded)
                {
                    break;
                }
            }

            foreach (Asset __asset in this.nameAssets.Values)
            {
                // The base URL is compared with one fixed development value. That value picks a
                // path with no CRC in the file name; any other base puts the CRC into the file
                // name.
                string _base = Setting.getStaticBaseURL();

                bool _hdpi_type = false;

                // The flag is declared inside the loop, so each asset starts with the normal,
                // non-240 CRC lookup.
                uint crcCode = GetCrcForAllLoadingTest(__asset, checkPlatformName, _hdpi_type);

                string _url;

                if (_base == "http://localhost:3000")
                {
                    _url = _base + "/devbundle/" + __asset.nameReal + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                }
                else
                {
                    _url = _base + "/toto_image_s3/jp_v4/" + __asset.nameReal + "_" + crcCode + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                }

                if (__asset.name.StartsWith("unit"))
                {
                    // With a non-empty name list, unit assets outside it are skipped; with an
                    // empty list, all are loaded.
                    if (0 < checkUnitAssetNames.Count && !checkUnitAssetNames.Contains(__asset.name))
                    {
                        continue;
                    }

                    // Waits for each download to finish before the next, so the test runs one
                    // bundle at a time.
                    yield return StartCoroutine(LoadAssetBundleByUrlCoroutineForAllLoadingTest(_url, __asset, crcCode));

                    if (0 <= Array.IndexOf(targetTypesForHdpi, __asset.type))
                    {
                        _hdpi_type = true;

                        // The CRC is looked up again under the "_240" key, because that variant is
                        // a separate file.
                        crcCode = GetCrcForAllLoadingTest(__asset, checkPlatformName, _hdpi_type);

                        if (_base == "http://localhost:3000")
                        {
                            _url = _base + "/devbundle/" + __asset.nameReal + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                        }
                        else
                        {
                            _url = _base + "/toto_image_s3/jp_v4/" + __asset.nameReal + "_" + crcCode + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                        }

                        // Swaps the folder in the built URL so the request goes to the variant;
                        // the CRC key was renamed the same way.
                        _url = _url.Replace("unit/", "unit_240/");

                        yield return StartCoroutine(LoadAssetBundleByUrlCoroutineForAllLoadingTest(_url, __asset, crcCode));
                    }
                }
                else if (__asset.name.StartsWith("monster"))
                {
                    if (0 < checkMonsterAssetNames.Count && !checkMonsterAssetNames.Contains(__asset.name))
                    {
                        continue;
                    }

                    yield return StartCoroutine(LoadAssetBundleByUrlCoroutineForAllLoadingTest(_url, __asset, crcCode));

                    if (0 <= Array.IndexOf(targetTypesForHdpi, __asset.type))
                    {
                        _hdpi_type = true;

                        crcCode = GetCrcForAllLoadingTest(__asset, checkPlatformName, _hdpi_type);

                        if (_base == "http://localhost:3000")
                        {
                            _url = _base + "/devbundle/" + __asset.nameReal + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                        }
                        else
                        {
                            _url = _base + "/toto_image_s3/jp_v4/" + __asset.nameReal + "_" + crcCode + checkPlatformName + ".unity3d?nocache=" + __asset.version;
                        }

                        _url = _url.Replace("monster/", "monster_240/");

                        yield return StartCoroutine(LoadAssetBundleByUrlCoroutineForAllLoadingTest(_url, __asset, crcCode));
                    }
                }
                else
                {
                    // Assets whose names start with neither prefix are loaded once, with no filter
                    // and no variant.
                    yield return StartCoroutine(LoadAssetBundleByUrlCoroutineForAllLoadingTest(_url, __asset, crcCode));
                }
            }
        }
        yield break;
    }

    public void LoadAssetInfoForAllLoadingTest(string _platformName)
    {
        string filePath;
        if (_platformName == ".iPhone")
        {
            // Fetches the table for one platform, named by the version from settings, instead of
            // the default asset info file.
            filePath = Setting.getBaseURL() + "/asset_info/ios/" + Setting.v("ios_version") + ".json?version=" + Common.Now.ToString("yyyyMMddHHmmss");
        }
        else if (_platformName == ".Android")
        {
            filePath = Setting.getBaseURL() + "/asset_info/android/" + Setting.v("android_version") + ".json?version=" + Common.Now.ToString("yyyyMMddHHmmss");
        }
        else
        {
            filePath = Setting.getBaseURL() + "/" + Setting.AssetInfoJsonName + "?version=" + Common.Now.ToString("yyyyMMddHHmmss");
        }

        JSONRequester.GetStaticFileFromServer(filePath, (JSONObject _json) =>
        {
            if (_json == null)
            {
                isError = true;
            }
            else
            {
                assetInfo = new Document(_json);

                TextAsset asset;
                if (_platformName == ".iPhone")
                {
                    // Unlike LoadAssetInfo, the client CRC table is reloaded on every call from a
                    // per-platform file under Config/Editor.
                    asset = (TextAsset)Resources.Load("Config/Editor/asset_crc_iphone");
                }
                else if (_platformName == ".Android")
                {
                    asset = (TextAsset)Resources.Load("Config/Editor/asset_crc_android");
                }
                else
                {
                    asset = (TextAsset)Resources.Load("Config/asset_crc");
                }
                // The parse below mirrors LoadAssetInfo, except that it invokes no callback and
                // sets the flags of generated assets differently.
                crcClient = new JSONObject(asset.text);
                crcServer = new JSONObject();

                nameAssets = new Dictionary<string, Asset>();

                for (int i = 0; i < _json.Count; i++)
                {
                    string key = _json.keys[i].ToString();
                    switch (key)
                    {
                        case "ios_version":
                            {
                                break;
                            }
                        case "android_version":
                            {
                                int _version = (int)_json.list[i].n;
                                if (UserInfo.Instance.VersionNumber < _version)
                                {
                                    SingletonAppMonoBehaviour<Common>.instance.shouldVersionUp = true;
                                }

                                break;
                            }
                        case "maintenance":
                            {
                                string str = _json.list[i].str;
                                if (str != string.Empty)
                                {
                                    SingletonAppMonoBehaviour<Common>.instance.maintenanceMessage = str;
                                }
                            }
                            break;
                        case "unit_version":
                            unitVersion = (int)_json.list[i].n;
                            break;
                        case "monster_version":
                            monsterVersion = (int)_json.list[i].n;
                            break;
                        case "unit_ids":
                            {
                                string[] _types = new string[]
                                {
                                    "unit",
                                    "unit_btn",
                                    "unit_large",
                                    "unit_large_ns",
                                    "unit_list",
                                    "unit_rectangle",
                                    "unit_square"
                                };
                                JSONObject _idsJson = _json.list[i];

                                foreach (JSONObject idItemObj in _idsJson.list)
                                {
                                    int[] idRange = GetIdRange(idItemObj);

                                    foreach (int _id in idRange)
                                    {
                                        // その種族の素材ファイルを設定しなおす
                                        foreach (string _type in _types)
                                        {
                                            // true goes into the fifth constructor argument, which
                                            // group_assets fills with advance, and only for the
                                            // base "unit" type.
                                            bool _preload = _type == "unit" ? true : false;
                                            Asset _asset = new Asset(string.Format("unit/{0}_{1}", _type, _id), _type, unitVersion, false, _preload);
                                            nameAssets.Add(_asset.name, _asset);
                                        }
                                    }
                                }
                                break;
                            }
                        case "monster_ids":
                            {
                                string[] _types = new string[]
                                {
                                    "monster",
                                    "monster_btn",
                                    "monster_large_ns",
                                    "monster_list",
                                    "monster_rectangle",
                                    "monster_square"
                                };
                                JSONObject _idsJson = _json.list[i];

                                foreach (JSONObject idItemObj in _idsJson.list)
                                {
                                    int[] idRange = GetIdRange(idItemObj);

                                    foreach (int _id in idRange)
                                    {
                                        // その種族の素材ファイルを設定しなおす
                                        foreach (string _type in _types)
                                        {
                                            // As with units, only the base "monster" type gets
                                            // true in the fifth constructor argument.
                                            bool _preload = _type == "monster" ? true : false;
                                            Asset _asset = new Asset(string.Format("monster/{0}_{1}", _type, _id), _type, monsterVersion, false, _preload);
                                            nameAssets.Add(_asset.name, _asset);
                                        }
                                    }
                                }
                                break;
                            }
                        case "group_assets": // グループアセット
                            {
                                foreach (JSONObject item in _json.list[i].list)
                                {
                                    string type = item.GetField("type").str;
                                    double version = item.GetField("version").n;
                                    bool preload = false;
                                    if (item.HasField("preload"))
                                    {
                                        preload = item.GetField("preload").b;
                                    }
                                    bool advance = false;
                                    if (item.HasField("advance"))
                                    {
                                        advance = item.GetField("advance").b;
                                    }

                                    foreach (JSONObject nameObj in item.GetField("names").list)
                                    {
                                        string nameReal = nameObj.str;

                                        Asset _asset = new Asset(nameReal, type, version, preload, advance);
                                        nameAssets.Add(_asset.name, _asset);
                                    }
                                }
                                break;
                            }
                        case "assets": // 単独アセット
                            {
                                foreach (JSONObject assetObj in _json.list[i].list)
                                {
                                    Asset _asset = new Asset(assetObj);

                                    if (nameAssets.ContainsKey(_asset.name))
                                    {
                                        nameAssets[_asset.name] = _asset;
                                    }
                                    else
                                    {
                                        nameAssets.Add(_asset.name, _asset);
                                    }
                                }
                                break;
                            }
                        case "crc":
                            {
                                crcServer = _json.list[i];
                                break;
                            }
                        case "helpConf":
                            {
                                helpConf = new Document(_json.list[i]);
                                break;
                            }
                    }
                }

                // This is the signal AllLoadingTest polls for; on failure it is never set.
                assetInfoLoaded = true;
            }

            return;
        });
    }

    /// <summary>
    /// Follows the same entry and slot logic as LoadAssetBundleByNameCoroutine, but with a given
    /// URL and CRC. It always keeps the bundle only on disk and drops its entry once done.
    /// </summary>
    public IEnumerator LoadAssetBundleByUrlCoroutineForAllLoadingTest(string _url, Asset _asset, uint crcCode)
    {
        string _name = _asset.name;

        // LoadAssetInfo()でnameAssetsに追加されているのでここはどのルートでも実質的には通らない
        if (!nameAssets.ContainsKey(_name))
        {
            if (embeddedAssets.ContainsKey(_name))
            {
                bundleFiles[_name] = new BundleFile(embeddedAssets[_name]);
                bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);
                bundleFiles[_name].Loaded(Resources.Load(_name));
                yield break;
            }

            bundleFiles[_name] = new BundleFile(new Asset(_name, string.Empty));
            bundleFiles[_name].Timeout();

            Debug.Log("Unknown asset name : " + _name);

            yield break;
        }

        // From here on the table entry is used, not the passed object; only their names have to
        // match.
        _asset = nameAssets[_name];

        bool shouldLoad = true;
        // An entry that is Loaded, Waiting or in flight only gets the page tag. An entry in
        // Timeout or Error is replaced, so the load is tried again.
        if (IsLoaded(_name) || IsLoading(_name))
        {
            shouldLoad = false;
        }
        else
        {
            bundleFiles[_name] = new BundleFile(_asset);
        }

        bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);

        if (!shouldLoad)
        {
            yield break;
        }

        bundleFiles[_name].Waiting();

        // 同時に通信しているアセットバンドルの数に余裕があるかの確認
        while (DownloadingOrExtractingFileCount() > MAX_CONNECTION_COUNT)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // 途中でロードできているかの確認
        if (IsLoaded(_name) || IsLoading(_name, true))
        {
            yield break;
        }

        bundleFiles[_name].Downloading();

        // A CRC of 0 means neither table had the key. The entry is marked Timeout without setting
        // isError, and no request is made.
        if (crcCode == 0)
        {
            Debug.LogError("Unknown crc : " + _asset.name);

            bundleFiles[_name].Timeout();

            yield break;
        }

        Debug.Log(_url);
        // The cache is keyed by URL and the version truncated to int; the CRC is checked against
        // the downloaded data.
        using (WWW _www = WWW.LoadFromCacheOrDownload(_url, (int)_asset.version, crcCode))
        {
            float _startAt = Time.realtimeSinceStartup;
            float _timeoutAt = _startAt + assetLoadingTimeoutSec;
            while (!_www.isDone)
            {
                float progress = _www.progress;

                // Example: with the default 15 s and a download stuck at 0.4 after 16 s, the entry
                // becomes Timeout and isError is set. Once progress reaches 1, no timeout applies.
                if (_timeoutAt < Time.realtimeSinceStartup && progress < 1)
                {
                    Debug.LogError("Download timeout : " + _www.progress.ToString("N2") + ":" + _name + ":" + _url);

                    bundleFiles[_name].Timeout();

                    isError = true;

                    yield break;
                }

                // WWWの進捗率100%後のバンドル参照中にローディングバーに達するように適当な系数
                if (progress > 0.9999f)
                {
                    // Progress at about 1 while isDone is still false is reported as Extracting.
                    bundleFiles[_name].Extracting();
                }

                yield return 0;
            }

            if (_www.error != null)
            {
                Debug.LogError("Download error : " + _www.error + ":" + _name + ":" + _url);

                bundleFiles[_name].Error();

                isError = true;

                yield break;
            }

            // Only the disk cache is wanted here; Unload(false) frees the in-memory bundle.
            _www.assetBundle.Unload(false);

            bundleFiles[_name].Loaded();

            // Removes the entry so repeated test loads don't pile up in bundleFiles.
            Unload(_asset.name);
        }
    }

    private uint GetCrcForAllLoadingTest(Asset _asset, string _platformName, bool _hdpi_type)
    {
        // Example: nameReal "unit/unit_list_5" with ".Android" gives "/unit/unit_list_5.Android",
        // which becomes "/unit_240/unit_list_5.Android" for the variant.
        string key = "/" + _asset.nameReal + _platformName;

        if (_hdpi_type)
        {
            key = key.Replace("unit/", "unit_240/");
            key = key.Replace("monster/", "monster_240/");
        }

        // Returns 0 when neither table has the key. There is no -1 handling here, unlike GetCrc.
        uint result = 0u;
        if (crcServer.HasField(key))
        {
            result = (uint)crcServer.GetField(key).n;
        }
        else if (crcClient.HasField(key))
        {
            result = (uint)crcClient.GetField(key).n;
        }

        return result;
    }

    /// <summary>
    /// "100..105" => { 100, 101, 102, 103, 104, 105 } (連番） または "100" => { 100 }
    /// </summary>
    private int[] GetIdRange(JSONObject obj)
    {
        // A numeric JSON value has no string, so it yields one id.
        if (obj.str == null)
        {
            int[] result = { (int)obj.n };
            return result;
        }
        else
        {
            // A string without ".." leaves ids with one element, and reading ids[1] throws; a part
            // that is not numeric makes int.Parse throw.
            string[] ids = obj.str.Split(new string[] { ".." }, StringSplitOptions.None);
            int first = int.Parse(ids[0]);
            int last = int.Parse(ids[1]);
            // Inclusive range. "105..100" gives a count of max(0, -4) = 0, which is an empty
            // array.
            return Enumerable.Range(first, Math.Max(0, last - first + 1)).ToArray();
        }
    }

    private string GetAssetFileUrl(Asset asset)
    {
        string assetUrlBase = Setting.getStaticBaseURL();

        // Example form: base + "/…/" + nameReal + "_" + crc + ".Android.unity3d?nocache=" +
        // version. A CRC of uint.MaxValue appears as 4294967295.
        return string.Format("{0}/toto_image_s3/jp_v4/{1}_{2}{3}.unity3d?nocache={4}", new object[]
            {
                assetUrlBase,
                asset.nameReal,
                GetCrc(asset),
                GetPlatformSuffix(),
                asset.version
            });
    }

    private string GetPlatformSuffix()
    {
        // Every URL and CRC key built by the non-test path uses this suffix, on any platform.
        return ".Android";
    }

    private IEnumerator PreloadAssetBundle(Asset _asset, bool _justLoad = false)
    {
        // Unity's Caching API must be ready before IsVersionCached can be asked.
        while (!Caching.ready)
        {
            yield return null;
        }

        // すでにキャッシュされている場合はスルー
        string _url = GetAssetFileUrl(_asset);
        int _version = (int)_asset.version;
        bool isVersionCached = false;
        // The cache check uses the same URL and int version that the download uses, so a changed
        // CRC or version counts as not cached.
        if (Caching.IsVersionCached(_url, _version))
        {
            // Refreshes the cache entry's last-used time so it is kept.
            Caching.MarkAsUsed(_url, _version);
            isVersionCached = true;

            // 効果音バンドルだけはメモリに配置
            if (_asset.type != "sound")
            {
                // Cached non-sound assets stop here with no bundleFiles entry; sound bundles go on
                // so their contents end up in memory.
                yield break;
            }
        }

        // The cached flag travels into the BundleFile, which keeps the entry out of
        // LoadingFileCount and AllFileCount.
        yield return StartCoroutine(LoadAssetBundleByNameCoroutine(_asset.name, isVersionCached, _justLoad));

        if (_asset.type == "swf")
        {
            // SWF bundles keep their AssetBundle on load, so it is released here and the entry is
            // dropped; preloading them leaves only the disk cache.
            bundleFiles[_asset.name].Unload();
            bundleFiles.Remove(_asset.name);
        }
    }

    /// <summary>
    /// 事前ロード対象でないアセットを事前ロード
    /// </summary>
    public void AdvanceLoad()
    {
        // The extra list is read before the cache is cleaned, and the clean runs before any
        // preload starts. The clean only happens with the cleanCache setting on.
        List<string> list = SingletonAppMonoBehaviour<Common>.instance.cache.Get("advance_load_assets").strs();

        if (cleanCache == CleanCache.True)
        {
            Caching.CleanCache();
        }

        // Each selected asset starts its own coroutine, and the connection limit throttles them.
        foreach (Asset asset in nameAssets.Values)
        {
            // アセット情報テーブル　preloadフラグかadvanceフラグがtrueのファイルか、
            // その時だけのプリロードリストに入っているファイルを事前ロード
            if (asset.preload || asset.advance || list.Contains(asset.name))
            {
                // Passing true makes the load unload the bundle after download, so these entries
                // end up Loaded without contents.
                StartCoroutine(PreloadAssetBundle(asset, true));
            }
        }
    }

    /// <summary>
    /// 表示ページに関係なく全てのアセットバンドル変数を消し去ってロード中のバーの表示をキャンセルする
    /// </summary>
    public void CancelAllLoading()
    {
        // Deactivating the GameObject stops every coroutine running on this component, which
        // cancels all waits and downloads at once.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // Keys are collected first because a Dictionary can't be changed while it is being
        // enumerated.
        List<string> list = new List<string>();
        // 表示ページに関係なく全て消し去る
        foreach (KeyValuePair<string, BundleFile> item in bundleFiles)
        {
            // Only unfinished entries are dropped; Loaded, Timeout and Error entries stay.
            if (item.Value.status == BundleFile.Status.Waiting ||
                item.Value.status == BundleFile.Status.Downloading ||
                item.Value.status == BundleFile.Status.Extracting)
            {
                list.Add(item.Key);
            }
        }

        foreach (string item in list)
        {
            bundleFiles.Remove(item);
        }
    }

    public Asset GetAssetByName(string _name)
    {
        if (!nameAssets.ContainsKey(_name))
        {
            Debug.Log("Unknown asset name : " + _name);
            // Returns null for names not in the current table, so callers must check.
            return null;
        }

        return nameAssets[_name];
    }

    public void LoadAssetBundleByName(string _name)
    {
        // Nothing is returned to wait on; callers poll IsLoaded or IsRequestDone for the result.
        StartCoroutine(LoadAssetBundleByNameCoroutine(_name));
    }

    private uint GetCrc(Asset _asset)
    {
        // プラットフォーム名を取得
        string platformName = GetPlatformSuffix();

        string key = "/" + _asset.nameReal + platformName;

        uint result = 0u;

        // The server table wins over the client table.
        if (crcServer.HasField(key))
        {
            // Example: a server value of -1 becomes uint.MaxValue, which makes the load use a
            // plain WWW with no cache and no CRC check.
            if (crcServer.GetField(key).n == -1)
            {
                result = uint.MaxValue;
            }
            else
            {
                // A value that is absent from both tables leaves 0, which makes the load coroutine
                // mark the entry Timeout.
                result = (uint)crcServer.GetField(key).n;
            }
        }
        else if (crcClient.HasField(key))
        {
            result = (uint)crcClient.GetField(key).n;
        }

        return result;
    }

    public IEnumerator LoadAssetBundleByNameCoroutine(string _name, bool isVersionCached = false, bool justCache = false)
    {
        if (!nameAssets.ContainsKey(_name))
        {
            // Embedded assets finish at once from Resources, in the same frame, with the object
            // stored under the "" key.
            if (embeddedAssets.ContainsKey(_name))
            {
                bundleFiles[_name] = new BundleFile(embeddedAssets[_name]);
                bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);
                bundleFiles[_name].Loaded(Resources.Load(_name));
                yield break;
            }

            // An unknown name still gets an entry, so pollers see it as done and failed; isError
            // is not set.
            bundleFiles[_name] = new BundleFile(new Asset(_name, string.Empty));
            bundleFiles[_name].Timeout();

            Debug.Log("Unknown asset name : " + _name);

            yield break;
        }

        Asset _asset = nameAssets[_name];

        bool shouldLoad = true;
        // Loaded, Waiting and in-flight entries are reused, and only the page is tagged. Timeout
        // or Error entries are recreated, so asking again retries.
        if (IsLoaded(_name) || IsLoading(_name))
        {
            shouldLoad = false;
        }
        else
        {
            // The fresh entry starts as Waiting, so it counts as loading from now on.
            bundleFiles[_name] = new BundleFile(_asset, isVersionCached);
            
        }

        // The tag is added even when no new load starts, so any page that asks for an asset
        // protects it from unloading.
        bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);

        if (!shouldLoad)
        {
            yield break;
        }

        bundleFiles[_name].Waiting();

        // 同時に通信しているアセットバンドルの数に余裕があるかの確認
        while (DownloadingOrExtractingFileCount() > MAX_CONNECTION_COUNT)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // 途中でロードできているかの確認
        if (IsLoaded(_name) || IsLoading(_name, true))
        {
            yield break;
        }

        // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
        if (!bundleFiles.ContainsKey(_name))
        {
            yield break;
        }

        bundleFiles[_name].Downloading();

        // The CRC is read only after the slot is taken; 0 means missing and uint.MaxValue means
        // fetch without the cache.
        uint crcCode = GetCrc(_asset);
        if (crcCode == 0)
        {
            Debug.LogError("Unknown crc : " + _asset.name);

            bundleFiles[_name].Timeout();

            yield break;
        }

        string _url = GetAssetFileUrl(_asset);
        // The WWW is disposed when the block exits, including through the early yield breaks
        // below.
        using (WWW _www = crcCode == uint.MaxValue ? new WWW(_url) : WWW.LoadFromCacheOrDownload(_url, (int)_asset.version, crcCode))
        {
            float _startAt = Time.realtimeSinceStartup;
            float _timeoutAt = _startAt + assetLoadingTimeoutSec;

            while (!_www.isDone)
            {
                float progress = _www.progress;

                // Example: with the default 15 s, a download still below progress 1 after 15 s
                // gives up. After progress reaches 1, the loop waits for isDone with no limit.
                if (_timeoutAt < Time.realtimeSinceStartup && progress < 1)
                {
                    Debug.LogError("Download timeout : " + _www.progress.ToString("N2") + ":" + _name + ":" + _url);

                    // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
                    if (bundleFiles.ContainsKey(_name))
                    {
                        bundleFiles[_name].Timeout();
                    }

                    isError = true;

                    yield break;
                }

                // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
                if (!bundleFiles.ContainsKey(_name))
                {
                    yield break;
                }

                // WWWの進捗率100%後のバンドル参照中にローディングバーに達するように適当な系数
                if (progress > 0.9999f)
                {
                    bundleFiles[_name].Extracting();
                }

                yield return 0;
            }

            if (_www.error != null)
            {
                Debug.LogError("Download error : " + _www.error + ":" + _name + ":" + _url);

                // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
                if (bundleFiles.ContainsKey(_name))
                {
                    bundleFiles[_name].Error();
                }

                isError = true;

                yield break;
            }

            // justCache is true from AdvanceLoad. The entry then becomes Loaded with a null
            // contentsCache, so GetContents returns the blank texture or null.
            if (justCache)
            {
                _www.assetBundle.Unload(false);

                // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
                if (bundleFiles.ContainsKey(_name))
                {
                    bundleFiles[_name].Loaded();
                }
            }
            else
            {
                // 読み込んでいる途中にそのアセットからだけ離れることがあるのでチェック
                if (bundleFiles.ContainsKey(_name))
                {
                    // BundleFile.Loaded extracts the contents by asset type and decides whether to
                    // keep the bundle.
                    bundleFiles[_name].Loaded(_www.assetBundle);
                }
            }
        }
    }

    public Dictionary<string, UnityEngine.Object> GetAllContents(string _name)
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            // Returns null if the name has no entry. An entry that is still loading returns its
            // contentsCache, which is null until it loads.
            Debug.Log(_name + "はまだロードされていません");
            return null;
        }

        // Each read tags the entry with the current page, which keeps it alive through
        // UnloadUselessTexturesAndAssetBundle.
        bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);

        return bundleFiles[_name].contentsCache;
    }

    public T GetContents<T>(string _name, string _assetName = "") where T : UnityEngine.Object
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            Debug.Log(_name + "はまだロードされていません");
            return null;
        }

        bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);

        // Missing contents give Common's blank texture for T exactly Texture, or null otherwise;
        // see BundleFile.GetContents.
        return bundleFiles[_name].GetContents<T>(_assetName);
    }

    public AssetBundle GetAssetBundle(string _name)
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            Debug.Log(_name + "はまだロードされていません");
            return null;
        }

        bundleFiles[_name].pageNames.Add(SingletonAppMonoBehaviour<Common>.instance.lastPageName);

        // Non-null only for entries that keep their bundle, which are SWF and "common/ssshader";
        // the rest drop it on load.
        return bundleFiles[_name].assetBundle;
    }

    public void Unload(string _name)
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            return;
        }

        // Releases the bundle and cached objects first; removal then makes any running coroutine
        // for this name stop.
        bundleFiles[_name].Unload();
        bundleFiles.Remove(_name);
    }

    public bool IsUsedAsset(string _name)
    {
        if (!bundleFiles.ContainsKey(_name))
        {
            return false;
        }

        BundleFile _bundleFile = bundleFiles[_name];

        // True when the entry carries any page in Common's page list. The last page is not checked
        // separately here, unlike in the unload method below.
        List<string> pages = SingletonAppMonoBehaviour<Common>.instance.GetPageNames();

        foreach (string page in pages)
        {
            if (_bundleFile.pageNames.Contains(page))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 表示中のページで使っているアセットかそのページで事前ロードされたものは残して、それ以外はアンロードする
    /// </summary>
    public void UnloadUselessTexturesAndAssetBundle()
    {
        List<string> pages = SingletonAppMonoBehaviour<Common>.instance.GetPageNames();
        string last = SingletonAppMonoBehaviour<Common>.instance.lastPageName;

        List<string> delList = new List<string>();

        foreach (KeyValuePair<string, BundleFile> item in bundleFiles)
        {
            // Entries tagged with the last page name are kept whatever the page list holds.
            if (item.Value.pageNames.Contains(last))
            {
                // 現在のページで使われている
                continue;
            }

            bool isUsed = false;
            // Example: an entry tagged {A, B}, with page list [C] and last page D, is unloaded;
            // with [B] it stays.
            foreach (string page in pages)
            {
                if (item.Value.pageNames.Contains(page))
                {
                    isUsed = true;
                    break;
                }
            }

            // 読み込み中（遷移前ページのロードが終わっていない状態で次ページに遷移した（し続けられている）場合に備える）
            if (SingletonAppMonoBehaviour<Common>.instance.loading.currentBgAssetName == item.Key)
            {
                isUsed = true;
            }

            if (!isUsed)
            {
                // In-flight entries are removed too; their coroutines see the missing key and
                // stop.
                item.Value.Unload();
                delList.Add(item.Key);
            }
        }

        foreach (string item in delList)
        {
            bundleFiles.Remove(item);
        }
    }

    /// <summary>
    /// Holds one asset's load status, the objects extracted from its bundle, the pages that used it
    /// and the animations to end on unload.
    /// </summary>
    public class BundleFile
    {
        public enum Status
        {
            // リストに積まれたけれど、通信許可待ちの状態
            Waiting = 1,

            // Downloading中の状態
            Downloading = 2,

            // 展開中の状態
            Extracting = 3,

            // データの取得に成功した状態
            Loaded = 4,

            // リクエストがタイムアウトした状態
            Timeout = 8,

            // リクエストの通信でエラーが起こった状態
            Error = 9,
        }

        /// <summary>
        /// Its type decides how contents are extracted and whether the bundle is kept; its name is
        /// used by SWF cleanup and in log text.
        /// </summary>
        private Asset asset;

        /// <summary>
        /// Set only for bundles kept after loading, which are SWF and "common/ssshader"; null for
        /// everything else.
        /// </summary>
        public AssetBundle assetBundle;

        /// <summary>
        /// Starts as Waiting, so a newly made entry already counts as loading in the non-strict
        /// checks.
        /// </summary>
        public Status status = Status.Waiting;

        /// <summary>
        /// Set when the version was already on disk before the load; such entries are left out of
        /// LoadingFileCount and AllFileCount.
        /// </summary>
        public bool isVersionCached;

        /// <summary>
        /// A set, so repeated tagging from every getter adds each page once; pages are never
        /// removed from it.
        /// </summary>
        public HashSet<string> pageNames = new HashSet<string>();

        /// <summary>
        /// Filled by AddAnimation; Unload terminates each of them.
        /// </summary>
        private List<Script_SpriteStudio_AnimationReferenced> animations;

        /// <summary>
        /// Maps names inside the bundle to loaded objects; single-object bundles and embedded
        /// assets use the "" key.
        /// </summary>
        public Dictionary<string, UnityEngine.Object> contentsCache;

        public BundleFile(Asset _asset, bool _isVersionCached = false)
        {
            this.asset = _asset;
            this.isVersionCached = _isVersionCached;
        }

        // 待機中か
        public bool isWaiting
        {
            get
            {
                return status == Status.Waiting;
            }
        }

        // ダウンロード中か
        public bool isDownloading
        {
            get
            {
                return status == Status.Downloading;
            }
        }

        // バンドルの抽出中か
        public bool isExtracting
        {
            get
            {
                return status == Status.Extracting;
            }
        }
        public bool isLoaded
        {
            get
            {
                return status == Status.Loaded;
            }
        }

        // リクエストがタイムアウトしたか
        public bool isTimeout
        {
            get
            {
                return status == Status.Timeout;
            }
        }

        // リクエストの通信でエラーが起こったか
        public bool isError
        {
            get
            {
                return status == Status.Error;
            }
        }

        public void Waiting()
        {
            status = Status.Waiting;
        }

        public void Downloading()
        {
            status = Status.Downloading;
        }

        public void Extracting()
        {
            status = Status.Extracting;
        }

        public void Loaded()
        {
            status = Status.Loaded;
        }

        public void Timeout()
        {
            status = Status.Timeout;
        }

        public void Error()
        {
            status = Status.Error;
        }
        // 読み込み中か
        public bool isLoading
        {
            get
            {
                // Waiting is not included, which is why the non-strict IsLoading checks isWaiting
                // separately.
                return status == BundleFile.Status.Extracting || status == BundleFile.Status.Downloading;
            }
        }

        /// <summary>
        /// Used for embedded assets loaded through Resources; there is no AssetBundle to release.
        /// </summary>
        public void Loaded(UnityEngine.Object _obj)
        {
            this.status = BundleFile.Status.Loaded;
            this.contentsCache = new Dictionary<string, UnityEngine.Object>();
            this.contentsCache.Add("", _obj);
        }

        public void Loaded(AssetBundle _assetBundle)
        {
            this.status = BundleFile.Status.Loaded;
            this.contentsCache = new Dictionary<string, UnityEngine.Object>();

            // アンロード判定
            // SWFだけ中身を使うのでassetBundle.Unload(false)でのアンロードをしない
            bool _isUnload = true;

            // Unit and monster bundles share one extraction routine, and both story types share
            // another.
            switch (asset.type)
            {
                case "unit":
                    contentsCache = AssetResourceInitializer.InitPieceAssetBundle(_assetBundle);
                    break;
                case "monster":
                    contentsCache = AssetResourceInitializer.InitPieceAssetBundle(_assetBundle);
                    break;
                case "background":
                    contentsCache = AssetResourceInitializer.InitBackgroundAssetBundle(_assetBundle);
                    break;
                case "effect":
                    contentsCache = AssetResourceInitializer.InitEffectAssetBundle(_assetBundle, asset.name);
                    break;
                case "storybackground":
                case "storyactress":
                    contentsCache = AssetResourceInitializer.InitStoryAssetBundle(_assetBundle);
                    break;
                case "swf":
                    // SWF bundles keep an empty contents map; their objects are read through the
                    // kept AssetBundle.
                    _isUnload = false;
                    break;
                default:
                    // Any other type stores only the bundle's main asset, under "".
                    contentsCache.Add("", _assetBundle.mainAsset);
                    break;
            }

            if (asset.name == "common/ssshader")
            {
                _isUnload = false;
            }

            if (_isUnload)
            {
                // Unload(false) frees the bundle data but leaves the extracted objects in
                // contentsCache usable.
                _assetBundle.Unload(false);
            }
            else
            {
                this.assetBundle = _assetBundle;
            }
        }

        // リクエストが一段落したか
        public bool isRequestDone
        {
            get
            {
                // Terminal states: Loaded, Timeout and Error. Waiting, Downloading and Extracting
                // are not done.
                switch (status)
                {
                    case BundleFile.Status.Loaded:
                    case BundleFile.Status.Timeout:
                    case BundleFile.Status.Error:
                        return true;

                    default:
                        return false;
                }
            }
        }

        // リクエストが失敗か
        public bool isRequestFailed
        {
            get
            {
                switch (status)
                {
                    case BundleFile.Status.Timeout:
                    case BundleFile.Status.Error:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public void AddAnimation(Script_SpriteStudio_AnimationReferenced anim)
        {
            if (animations == null)
            {
                animations = new List<Script_SpriteStudio_AnimationReferenced>();
            }

            // The same animation registered twice is terminated only once on Unload.
            if (!animations.Contains(anim))
            {
                animations.Add(anim);
            }
        }

        public T GetContents<T>(string _assetName = "") where T : UnityEngine.Object
        {
            // Covers both a bundle loaded without contents and a name not in it.
            if (contentsCache == null || !contentsCache.ContainsKey(_assetName))
            {
                Debug.Log(asset.name + "の'" + _assetName + "'はロードされていません");

                if (typeof(T) == typeof(UnityEngine.Texture))
                {
                    return (T)(UnityEngine.Object)SingletonAppMonoBehaviour<Common>.instance.blankTexture;
                }

                return null;
            }

            // A stored object of another type makes this cast throw.
            return (T)contentsCache[_assetName];
        }

        public void Unload()
        {
            if (assetBundle != null)
            {
                // Unload(true) also destroys the objects loaded from the bundle.
                assetBundle.Unload(true);
            }

            if (contentsCache != null)
            {
                foreach (KeyValuePair<string, UnityEngine.Object> item in contentsCache)
                {
                    // Resources.UnloadAsset can't be used on GameObjects or components, so those
                    // are skipped and left to their owners.
                    if (!(item.Value is UnityEngine.GameObject) && !(item.Value is Transform))
                    {
                        Resources.UnloadAsset(item.Value);
                    }
                }
            }

            if (animations != null)
            {
                for (int i = 0; i < animations.Count; i++)
                {
                    animations[i].Terminate();
                }
                animations = null;
            }

            // 消してからじゃないとエラーを吐くだけのエントリが残る
            if (asset.type == "swf")
            {
                SingletonAppMonoBehaviour<Common>.instance.swfLoader.bundles.Remove(assetBundle);

                // MovieClipとしてキャッシュしているデータを消去
                string _name = asset.name.Replace("swf/", string.Empty);
                SWFBase.UnLoadMovieClipCore(_name);
                SingletonAppMonoBehaviour<Common>.instance.swfLoader.unloadSWF(_name);
                MovieClipPlayer.unloadSwf(string.Format("Resources/{0}", _name));
            }

            // Cleared so that a second Unload call does nothing to the bundle or the cached
            // objects.
            assetBundle = null;
            contentsCache = null;
        }
    }

}
