/*
 * Holds one parsed JSON value and offers typed readers that return a default when a key is absent.
 * Load picks a local, static or server fetch, and each fetch callback records completion and any
 * error before handing the JSON to Parse. Parse resets the list flag and the child cache, stores
 * the JSON and calls the virtual ParseCore. Subclasses override ParseCore to build their own
 * fields, while the base version turns a JSON array into docList. Subclasses supply request URLs
 * by overriding GetEndpoint and GetLocalEndpoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Document
{
    /// <summary>
    /// Stores the result of Common's ResponseFilter after each server or static load and is reset
    /// to false before the request starts.
    /// </summary>
    public bool modalShownByResponse;
    public bool shouldSilent;
    /// <summary>
    /// True only after the base ParseCore has seen a JSON array; Count and strs() then read the
    /// list, and every Parse resets it to false first.
    /// </summary>
    public bool isList;
    /// <summary>
    /// Cleared when a load starts and set at the top of the load callback, before the response is
    /// parsed.
    /// </summary>
    bool isRequestDone;
    public JSONRequester.ErrorType errorType;
    /// <summary>
    /// Set by every Parse call, including Parse(null), and never cleared afterwards.
    /// </summary>
    bool isPrepared;

    public JSONObject json;

    /// <summary>
    /// Cache for docHash(name), keyed by field name; Parse clears it so that cached children never
    /// outlive the JSON they were built from.
    /// </summary>
    public Dictionary<string, Dictionary<string, Document>> docHashCache = new Dictionary<string, Dictionary<string, Document>>();
    public List<Document> docList = new List<Document>();

    public enum DataLocation
    {
        Server = 0,
        ServerStatic = 1,
        Local = 2,
    }

    /// <summary>
    /// Starts with an empty JSONObject and does not call Parse, so isPrepared stays false.
    /// </summary>
    public Document()
    {
        this.json = new JSONObject();
    }

    public Document(string _jsonStr)
    {
        Parse(new JSONObject(_jsonStr));
    }

    public Document(JSONObject _json)
    {
        Parse(_json);
    }

    public bool IsRequestDone()
    {
        return this.isRequestDone;
    }

    public bool IsRequestSuccess()
    {
        return errorType == JSONRequester.ErrorType.None;
    }

    public bool IsTimeout()
    {
        return errorType == JSONRequester.ErrorType.Timeout;
    }

    public bool IsServerError()
    {
        return errorType == JSONRequester.ErrorType.Error;
    }

    public bool IsPrepared()
    {
        return isPrepared;
    }

    public int Count
    {
        get
        {
            if (isList)
            {
                return docList.Count;
            }
            return this.json.keys.Count;
        }
    }    
    /// <summary>
    /// Any location other than Local or ServerStatic, including Server, goes to the coroutine
    /// server load; the returned coroutine is discarded here.
    /// </summary>
    public void Load(PageMessage _pageMessage, DataLocation _location, bool _silent = false)
    {
        shouldSilent = _silent;
        if (_location == DataLocation.Local)
        {
            LoadFromLocal(_pageMessage);
        }
        else if (_location == DataLocation.ServerStatic)
        {
            LoadStatic(_pageMessage);
        }
        else
        {
            Load(_pageMessage);
        }
    }

    /// <summary>
    /// A path entry in the page message takes priority over the subclass endpoint; it is unescaped
    /// and prefixed with the base URL, whereas GetEndpoint must return a full URL itself.
    /// </summary>
    public Coroutine Load(PageMessage _pageMessage)
    {
        isRequestDone = false;
        errorType = JSONRequester.ErrorType.None;
        string _endPoint;
        if (_pageMessage.data.ContainsKey("path"))
        {
            _endPoint = Setting.getBaseURL() + WWW.UnEscapeURL(_pageMessage.data["path"]);
        }
        else
        {
            _endPoint = GetEndpoint(_pageMessage);
        }
        modalShownByResponse = false;
        return JSONRequester.GetFromServer(_endPoint, delegate(JSONObject _json)
        {
            isRequestDone = true;
            // A null response means the request failed: the error kind is copied from
            // JSONRequester.lastError, and Parse(null) then leaves an empty JSON object.
            if (_json == null)
            {
                errorType = JSONRequester.lastError;
            }
            modalShownByResponse = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, shouldSilent, true);
            // Parse also runs after a failure, where ParseCore is skipped and subclass fields keep
            // their earlier values.
            Parse(_json);
        });
    }

    /// <summary>
    /// Same flow as Load, but the fetch goes through GetStaticFileFromServer.
    /// </summary>
    public Coroutine LoadStatic(PageMessage _pageMessage)
    {
        isRequestDone = false;
        errorType = JSONRequester.ErrorType.None;
        string _endPoint;
        if (_pageMessage.data.ContainsKey("path"))
        {
            _endPoint = Setting.getBaseURL() + WWW.UnEscapeURL(_pageMessage.data["path"]);
        }
        else
        {
            _endPoint = GetEndpoint(_pageMessage);
        }
        modalShownByResponse = false;
        return JSONRequester.GetStaticFileFromServer(_endPoint, delegate(JSONObject _json)
        {
            isRequestDone = true;
            if (_json == null)
            {
                errorType = JSONRequester.lastError;
            }
            modalShownByResponse = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, shouldSilent, true);
            Parse(_json);
        });
    }

    /// <summary>
    /// The path gets no base URL prefix, the response filter is not applied and errorType is not
    /// reset before the request.
    /// </summary>
    public void LoadFromLocal(PageMessage _pageMessage)
    {
        isRequestDone = false;
        string _path = null;
        if (_pageMessage.data.ContainsKey("path"))
        {
            _path = WWW.UnEscapeURL(_pageMessage.data["path"]);
        }
        else
        {
            _path = GetLocalEndpoint(_pageMessage);
        }

        JSONRequester.GetFromLocal(_path, delegate(JSONObject _json)
        {
            isRequestDone = true;
            if (_json == null)
            {
                errorType = JSONRequester.lastError;
            }
            Parse(_json);
        });
    }

    /// <summary>
    /// The base returns null, so a subclass loading from the server without a path entry must
    /// override it.
    /// </summary>
    public virtual string GetEndpoint(PageMessage _pageMessage)
    {
        return null;
    }

    public virtual string GetLocalEndpoint(PageMessage _pageMessage)
    {
        return null;
    }

    ///////// JSONObject

    public void Parse(JSONObject _json)
    {
        isList = false;
        docHashCache.Clear();
        this.json = _json;
        // Even null input ends up prepared, holding an empty object, and ParseCore is not called.
        if (_json == null)
        {
            this.json = new JSONObject();
        }
        else
        {
            ParseCore(_json);
        }
        isPrepared = true;
    }

    /// <summary>
    /// Only array JSON is handled here, while object fields stay in json and are read through the
    /// accessors. Overrides replace this method, so their documents stay non-list unless they call
    /// the base.
    /// </summary>
    public virtual void ParseCore(JSONObject _json)
    {
        if (_json.type == JSONObject.Type.ARRAY)
        {
            this.isList = true;
            this.docList = new List<Document>();
            for (int i = 0; i < _json.Count; i++)
            {
                docList.Add(new Document(_json.list[i]));
            }
        }
    }

    /// <summary>
    /// Deep copies the JSON through Copy and parses it again as a plain Document, so a subclass
    /// clone loses its type and its ParseCore fields.
    /// </summary>
    public Document Clone()
    {
        return new Document(this.json.Copy());
    }

    /// <summary>
    /// Merges only when the argument is non-null and this document already has at least one entry.
    /// Afterwards it parses again, so the cache and subclass fields follow the merged JSON.
    /// </summary>
    public Document Merge(Document _doc)
    {
        if (_doc != null && Count > 0)
        {
            this.json.Merge(_doc.json);
            Parse(json);
        }
        return this;
    }

    public void AddField(string _key, JSONObject _obj)
    {
        this.json.AddField(_key, _obj);
    }

    public void AddField(string _key, string _val)
    {
        // The value is wrapped in quotes and parsed as JSON text so that it is stored as a string
        // value.
        this.json.SetField(_key, new JSONObject("\"" + _val + "\""));
    }

    public void AddField(string _key, int _val)
    {
        this.json.SetField(_key, new JSONObject(_val));
    }

    public void AddField(string _key, bool _val)
    {
        this.json.SetField(_key, new JSONObject(_val));
    }

    public void AddField(string _key, float _val)
    {
        this.json.SetField(_key, new JSONObject(_val));
    }

    /// <summary>
    /// Every typed reader below checks this first and returns its default when the key is absent.
    /// </summary>
    public bool has(string _name)
    {
        if (this.json == null)
        {
            return false;
        }
        return this.json.HasField(_name);
    }

    public int i(string _name, int _default = 0)
    {
        if (!has(_name))
        {
            return _default;
        }
        // The value is read from its n field and truncated by the cast, so 2.9 gives 2.
        return (int)json[_name].n;
    }

    public long l(string _name, long _default = 0)
    {
        if (!has(_name))
        {
            return _default;
        }
        return (long)json[_name].n;
    }

    public float f(string _name, float _default = 0.0f)
    {
        if (!has(_name))
        {
            return _default;
        }
        return (float)json[_name].n;
    }

    public decimal dec(string _name, decimal _default = 0)
    {
        if (!has(_name))
        {
            return _default;
        }
        // Converts the value's originalStr text, not n, with Convert.ToDecimal, which throws when
        // that text is not a number.
        return Convert.ToDecimal(json[_name].originalStr);
    }

    public double d(string _name, double _default = 0d)
    {
        if (!has(_name))
        {
            return _default;
        }
        return json[_name].n;
    }

    /// <summary>
    /// Treats the stored value as milliseconds, so 1500 gives 1.5; the default is returned as
    /// given, not divided.
    /// </summary>
    public float sec(string _name, float _default = 0.0f)
    {
        if (!has(_name))
        {
            return _default;
        }
        return this.f(_name) / 1000f;
    }

    public double secD(string _name, double _default = 0d)
    {
        if (!has(_name))
        {
            return _default;
        }
        return this.d(_name) / 1000.0;
    }

    /// <summary>
    /// Numbers come back as text, strings are unescaped by DecordReturn, and any other JSON type
    /// gives the default.
    /// </summary>
    public string s(string _name, string _default = "")
    {
        if (!has(_name))
        {
            return _default;
        }
        
        if (json[_name].type == JSONObject.Type.NUMBER)
        {
            return json[_name].n.ToString();
        }
        else if (json[_name].type == JSONObject.Type.STRING)
        {
            string _s = json[_name].str;
            return DecordReturn(_s);
        }
        return _default;
    }

    /// <summary>
    /// Turns escape sequences into real characters, and strings without a backslash come back
    /// untouched. Order matters: backslash-n becomes a newline first, then a doubled backslash
    /// collapses, and the third step turns a backslash followed by a newline back into a literal
    /// backslash-n. For the text backslash, backslash, n this yields a literal backslash-n rather
    /// than a newline.
    /// </summary>
    static public string DecordReturn(string _val)
    {
        if (_val == null)
        {
            return String.Empty;
        }

        if (_val.IndexOf("\\") == -1)
        {
            return _val;
        }

        _val = _val.Replace("\\n", "\n");
        _val = _val.Replace("\\\\", "\\");
        _val = _val.Replace("\\\n", "\\n");
        _val = _val.Replace("\\\"", "\"");
        return _val;
    }

    public bool b(string _name, bool _default = false)
    {
        if (!has(_name))
        {
            return _default;
        }
        return json[_name].b;
    }

    /// <summary>
    /// Gives a new empty JSONObject instead of null when absent, so docs() and doc() get an empty
    /// object to work on.
    /// </summary>
    public JSONObject j(string _name)
    {
        if (!has(_name))
        {
            return new JSONObject();
        }
        return json[_name];
    }

    /// <summary>
    /// Works only on array documents and reads each element's str.
    /// </summary>
    public List<string> strs()
    {
        if (!isList)
        {
            return new List<string>();
        }
        List<string> _l = new List<string>();
        
        foreach (JSONObject _json in this.json.list)
        {
            _l.Add(_json.str);
        }
        return _l;
    }

    public List<string> strs(string _name)
    {
        if (!has(_name))
        {
            return new List<string>();
        }
        List<string> _l = new List<string>();

        foreach (JSONObject _json in j(_name).list)
        {
            _l.Add(_json.str);
        }
        return _l;
    }

    public List<int> ints(string _name)
    {
        if (!has(_name))
        {
            return new List<int>();
        }
        List<int> _l = new List<int>();
        foreach (JSONObject _json in j(_name).list)
        {
            _l.Add((int)_json.n);
        }
        return _l;
    }

    public List<long> longs(string _name)
    {
        if (!has(_name))
        {
            return new List<long>();
        }
        List<long> _l = new List<long>();
        foreach (JSONObject _json in j(_name).list)
        {
            _l.Add((long)_json.n);
        }
        return _l;
    }

    public List<float> floats(string _name)
    {
        if (!has(_name))
        {
            return new List<float>();
        }
        List<float> _l = new List<float>();
        foreach (JSONObject _json in j(_name).list)
        {
            _l.Add((float)_json.n);
        }
        return _l;
    }

    public List<bool> bools(string _name)
    {
        if (!has(_name))
        {
            return new List<bool>();
        }
        List<bool> _l = new List<bool>();
        foreach (JSONObject _json in j(_name).list)
        {
            _l.Add(_json.b);
        }
        return _l;
    }

    /// <summary>
    /// Each element becomes a new child Document; nothing is cached, so every call parses again.
    /// </summary>
    public List<Document> docs(string _name)
    {
        List<Document> _l = new List<Document>();
        JSONObject _j = j(_name);
        for (int i = 0; i < _j.Count; i++)
        {
            Document _doc = new Document();
            _doc.Parse(_j.list[i]);
            _l.Add(_doc);
        }
        return _l;
    }

    /// <summary>
    /// Iterates this document's own JSON elements, whether the JSON is an array or an object.
    /// </summary>
    public List<Document> docs()
    {
        List<Document> _l = new List<Document>();
        JSONObject _j = json;
        for (int i = 0; i < _j.Count; i++)
        {
            Document _doc = new Document();
            _doc.Parse(_j.list[i]);
            _l.Add(_doc);
        }
        return _l;
    }

    /// <summary>
    /// Never returns null, because a missing key yields an empty Document.
    /// </summary>
    public Document doc(string _name)
    {
        Document _doc = new Document();
        _doc.Parse(j(_name));
        return _doc;
    }

    /// <summary>
    /// Results are cached per name until the next Parse. A missing key stores an empty entry in the
    /// cache but returns a separate empty dictionary, and later calls return the cached one. A
    /// duplicate key in the JSON makes Add throw.
    /// </summary>
    public Dictionary<string, Document> docHash(string _name)
    {
        if (docHashCache.ContainsKey(_name))
        {
            return docHashCache[_name];
        }
        docHashCache[_name] = new Dictionary<string, Document>();
        if (!has(_name))
        {
            return new Dictionary<string, Document>();
        }
        JSONObject _j = j(_name);
        for (int i = 0; i < _j.Count; i++)
        {
            docHashCache[_name].Add(_j.keys[i].ToString(), new Document(_j.list[i]));
        }
        return docHashCache[_name];
    }

    public Dictionary<string, string> docHash()
    {
        return json.ToDictionary();
    }

    /// <summary>
    /// Follows nested keys in order, so Traverse("a", "b") reads json["a"]["b"]; it returns null as
    /// soon as a step has produced null instead of indexing further.
    /// </summary>
    public JSONObject Traverse(params string[] keys)
    {
        JSONObject obj = json;
        foreach (string key in keys)
        {
            if (obj == null)
            {
                return null;
            }
            obj = obj[key];
        }
        return obj;
    }
}
