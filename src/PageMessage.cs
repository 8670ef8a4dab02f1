using System.Collections.Generic;

/// <summary>
/// A page request in query-string form, e.g. "name=Quest&amp;base=Quest/Quest&amp;id=1".
/// Values are kept as written: a value that was escaped with WWW.EscapeURL (a path or a nested
/// page message) stays escaped, and its reader unescapes it (e.g. PageBase, Document).
/// </summary>
public class PageMessage {

    public string originalStr;
    public Dictionary<string, string> data = new Dictionary<string, string>();

    public PageMessage(string _message) {
        originalStr = _message ?? string.Empty;
        foreach (string _pair in originalStr.Split('&')) {
            if (_pair.Length == 0) {
                continue;
            }
            int _index = _pair.IndexOf('=');
            if (_index < 0) {
                data[_pair] = string.Empty;
            } else {
                data[_pair.Substring(0, _index)] = _pair.Substring(_index + 1);
            }
        }
    }

    /// <summary>The value for the key, or null when the message has no such key.</summary>
    public string Get(string _key) {
        string _value;
        return data.TryGetValue(_key, out _value) ? _value : null;
    }
}
