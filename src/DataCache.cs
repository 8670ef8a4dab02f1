/*
 * Keeps server data in memory as Documents keyed by name, with the server time of each entry's
 * last write in dataUpdatedAt. DataLoad hands back a cached Document, the one already loading for
 * the same path, or a new one whose request it starts and tracks until done. UpdateDataByResponse
 * runs Add for each response entry, which triggers side effects for special keys and notifies
 * pages listing the key, then applies dotted-path field patches. CheckExpireDataCache drops
 * entries by scheduled times and time-to-live rules from the app config.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DataCache : MonoBehaviour
{
    public Common common;
    public Dictionary<string, Document> data = new Dictionary<string, Document>();
    public Dictionary<string, long> dataUpdatedAt = new Dictionary<string, long>();
    private Document _consts;

    public Dictionary<string, Document> loadingDocuments = new Dictionary<string, Document>();

    public bool IsLoaded(string _key)
    {
        return data.ContainsKey(_key);
    }

    public Document consts
    {
        get
        { return _consts; }
    }

    public bool Has(string _key)
    {
        return data.ContainsKey(_key);
    }

    public Document Get(string _key)
    {
        if (!data.ContainsKey(_key)) return new Document();
        return data[_key];
    }

    /// <summary>
    /// Server time of the previous CheckExpireDataCache run; it is -1 until the first run, which
    /// makes that run skip every "at" rule.
    /// </summary>
    private long beforeCheckServerTime = -1;

    public void CheckExpireDataCache()
    {
        var _expireAt = SingletonAppMonoBehaviour<Common>.instance.appConf.doc("expireAt");
        foreach (string _key in _expireAt.json.keys)
        {
            if (!Has(_key))
            {
                continue;
            }
            if (_expireAt.doc(_key).has("at"))
            {
                var _ats = new List<long>();
                // "at" is read as one timestamp when it is a positive number, otherwise as a list.
                if (0 < _expireAt.doc(_key).l("at"))
                {
                    _ats.Add(_expireAt.doc(_key).l("at"));
                }
                else
                {
                    _ats = _expireAt.doc(_key).longs("at");
                }
                foreach (var _at in _ats)
                {
                    // A scheduled time expires the key only if it fell after the previous check
                    // and no later than now: with the last check at 1000 and now 1060, an at of
                    // 1030 expires it, while 990 or 1100 do not.
                    if (beforeCheckServerTime != -1 && beforeCheckServerTime < _at &&
                        _at <= Common.GetServerTime())
                    {
                        Expire(_key);
                    }
                }
            }
            if (_expireAt.doc(_key).has("ttl"))
            {
                // With ttl 300, an entry written at 1000 is dropped once server time passes 1300,
                // since 1000 < 1301 - 300.
                if (GetDataUpdatedAt(_key) < Common.GetServerTime() - _expireAt.doc(_key).l("ttl"))
                {
                    Expire(_key);
                }
            }
        }
        beforeCheckServerTime = Common.GetServerTime();
    }

    public Document DataLoad(
            string _key,
            string _path,
            bool _force = false,
            bool _silent = false,
            bool _static = false
        )
    {
        var _pageMessage = new PageMessage("key=" + _key + "&path=" + WWW.EscapeURL(_path));
        return DataLoad(_pageMessage, _force, _silent, _static);
    }

    public Document DataLoad(PageMessage _pageMessage, bool _force = false, bool _silent = false, bool _static = false)
    {
        Document doc;
        var _key = _pageMessage.data["key"];
        var _path = _pageMessage.data["path"];
        // _force skips only the cache, so a request already in flight for the same path is still
        // reused. The in-flight table is keyed by path, so two keys loading one path share a
        // Document.
        if (data.ContainsKey(_key) && !_force)
        {
            doc = data[_key];
        }
        else if (loadingDocuments.ContainsKey(_path))
        {
            doc = loadingDocuments[_path];
        }
        else
        {
            doc = new Document();
            loadingDocuments.Add(_path, doc);
            if (_static)
            {
                doc.Load(_pageMessage, Document.DataLocation.ServerStatic, _silent);
            }
            else
            {
                doc.Load(_pageMessage, Document.DataLocation.Server, _silent);
            }
            StartCoroutine(WaitForLoad(doc, _path));
        }
        // The returned Document may still be loading, and this method never writes into data
        // itself.
        return doc;
    }

    private IEnumerator WaitForLoad(Document _doc, string _path)
    {
        while (!_doc.IsRequestDone())
        {
            yield return 0;
        }
        loadingDocuments.Remove(_path);
    }

    public void Expire(string _key)
    {
        if (data.ContainsKey(_key))
            data.Remove(_key);
    }

    public void ExpireAll()
    {
        var _tmpKeys = new List<string>(data.Keys);
        foreach (string _key in _tmpKeys)
        {
            data.Remove(_key);
        }
    }

    public long GetDataUpdatedAt(string _key)
    {
        if (dataUpdatedAt.ContainsKey(_key)) return dataUpdatedAt[_key];
        return 0;
    }

    public void Add(string _key, Document _value)
    {
        // A JSON null removes the key instead of storing it, without raising page updates.
        if (_value.json.type == JSONObject.Type.NULL)
        {
            Expire(_key);
            return;
        }
        var _updateView = false;
        // Pages are notified only when an existing entry's original text changes; a first
        // insertion or an identical payload notifies no one.
        if (data.ContainsKey(_key) && data[_key].json.originalStr != _value.json.originalStr)
        {
            _updateView = true;
        }
        data[_key] = _value;
        dataUpdatedAt[_key] = Common.GetServerTime();
        if (_key == "user")
        {
            common.user = _value;
            if (UserInfo.Instance.NickName != common.user.s("name") && common.user.s("name") != string.Empty)
            {
                UserInfo.Instance.NickName = common.user.s("name");
            }
            if (common.user.i("max_ap_recovery_time") != 0)
            {
                var time = common.user.i("max_ap_recovery_time");
                // A local notification is scheduled only when enabled, AP is below max and the
                // recovery time differs from the one saved in PlayerPrefs. Saving that time
                // afterwards keeps later user updates from scheduling it again.
                if (UserInfo.Instance.ApNotification && common.user.i("max_ap") != common.user.i("ap") && time != PlayerPrefs.GetInt("max_ap_recovery_time"))
                {
                    var _doc = new Document();
                    _doc.AddField("action", Localization.instance.Get("COMMON_LABEL_AP_MAX_LOCAL_PUSH_TITLE"));
                    _doc.AddField("message", Localization.instance.Get("COMMON_LABEL_AP_MAX_LOCAL_PUSH_MESSAGE"));
                    _doc.AddField("time", time);
                    _doc.AddField("key", "ap_update");
                    common.UpdateNotifications(new List<Document>() { _doc });
                    PlayerPrefs.SetInt("max_ap_recovery_time", time);
                }
            }
        }
        if (_key == "time")
        {
            SingletonAppMonoBehaviour<Common>.instance.UpdateTimeDiff((long)_value.json.n, false);
        }

        if (_key == "messages")
            common.message.UpdateMessageStack();

        if (_key == "consts")
            _consts = _value;

        if (_key == "hardness") WeaponExtension.ExpireBonusRateCache();

        if (_key == "messages_refresh")
        {
            common.message.InitQueue();
            // messages is assigned directly, not through Add, so its dataUpdatedAt is left as it
            // was and no page update is raised for it here.
            data["messages"] = data["messages_refresh"];
            Expire("messages_refresh");
            common.message.UpdateMessageStack();
        }

        if (_key == "battle_field_notifications" && UserInfo.Instance.BattleNotification)
        {
            common.UpdateNotifications(_value.docs());
        }

        if (_key == "cache_updated_info")
        {
            SingletonAppMonoBehaviour<Common>.instance.UpdateBattleCommentslastReadAt(_value.i("battle_comments"));
        }

        if (_updateView)
        {
            var _requestID = "id_" + Random.Range(0, 999999);
            foreach (var _page in common.pages)
            {
                if (0 <= _page.Value.requireDataKeys.IndexOf(_key))
                {
                    _page.Value.RequireDocumentUpdated(_requestID, _key);
                }
            }
        }
    }

    public void AddWithQuery(JSONObject queries)
    {
        foreach (var _key in queries.keys)
        {
            var needUpdate = false;
            foreach (var _qKey in queries[_key].keys)
            {
                // A query key such as "status.level" under "user" walks data["user"] through
                // "status" and sets "level". The top-level key must already be cached, since
                // data[_key] throws for a missing one.
                var _keys = _qKey.Split(new char[] { '.' });
                var _hash = data[_key].json;
                if (1 < _keys.Length)
                {
                    _hash = data[_key].Traverse(_keys.Take(_keys.Length - 1).ToArray());
                }
                // The key is marked for notification if the old field and the new value compare
                // unequal with !=, and the new value is written either way.
                if ((_hash.GetField(_keys[_keys.Length - 1]) as JSONObject) != queries[_key][_qKey])
                {
                    needUpdate = true;
                }
                _hash.SetField(_keys[_keys.Length - 1], queries[_key][_qKey]);
            }
            if (needUpdate)
            {
                var _requestID = "id_" + Random.Range(0, 999999);
                foreach (var _page in common.pages)
                {
                    if (0 <= _page.Value.requireDataKeys.IndexOf(_key))
                    {
                        _page.Value.RequireDocumentUpdated(_requestID, _key);
                    }
                }
            }
        }
    }

    public void UpdateDataByResponse(Document _responseDoc)
    {
        // Add data to cache
        foreach (var _kv in _responseDoc.docHash("data"))
        {
            Add(_kv.Key, _kv.Value);
        }

        // Patches run after every Add, so they apply on top of the documents just stored.
        AddWithQuery(_responseDoc.j("data_query"));
    }

    public Document FindByKey(string _dataKey, string _idName, string _val)
    {
        if (!IsLoaded(_dataKey))
        {
            return new Document();
        }

        Document _dataDoc = Get(_dataKey);
        // Linear scan that returns the first element whose field, read as a string, equals _val;
        // an unloaded key or no match gives an empty Document.
        foreach (Document _doc in _dataDoc.docList)
        {
            if (_doc.s(_idName) == _val)
            {
                return _doc;
            }
        }

        return new Document();
    }

    public Document FindByKey(string _dataKey, string _idName, int _val)
    {
        if (!IsLoaded(_dataKey))
        {
            return new Document();
        }

        Document _dataDoc = Get(_dataKey);
        foreach (Document _doc in _dataDoc.docList)
        {
            if (_doc.i(_idName) == _val)
            {
                return _doc;
            }
        }

        return new Document();
    }

    public string Enum(string _dataKey, string _id, string _colomnName = "name")
    {
        if (!IsLoaded(_dataKey))
        {
            return string.Empty;
        }
        Document _dataDoc = Get(_dataKey);
        foreach (Document _doc in _dataDoc.docList)
        {
            // Matches on the "id" field as a string and returns the requested column, "name" by
            // default; it returns an empty string when the key is unloaded or no id matches.
            if (_doc.s("id") == _id)
            {
                return _doc.s(_colomnName);
            }
        }
        return string.Empty;
    }

    public IEnumerator WaitForData(string _dataKey)
    {
        // Checks once per frame with no timeout, so it never ends if the key is never added.
        while (!IsLoaded(_dataKey))
        {
            yield return 0;
        }
    }
}
