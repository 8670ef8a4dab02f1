// Library stand-in: the JSONObject JSON library, rewritten from how src/ calls it (parse, fields, lists, print).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// One JSON value. Objects keep their keys in order in <see cref="keys"/> with the values at the
/// same index in <see cref="list"/>; arrays use <see cref="list"/> only. Both lists always exist.
/// Numbers are kept in a double <see cref="n"/>, so epoch seconds, CRCs and ids stay exact.
/// </summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public double n;
	public bool b;

	// Parsed values share the source text and cut their own slice only when it is read.
	string source;
	int sourceStart;
	int sourceLength;
	string original;

	/// <summary>
	/// The JSON text this value was parsed from (null for values built in code).
	/// </summary>
	public string originalStr
	{
		get
		{
			if (original == null && source != null)
			{
				original = source.Substring(sourceStart, sourceLength);
			}
			return original;
		}
		set
		{
			original = value;
			source = null;
		}
	}

	/// <summary>
	/// A NULL value; it becomes an OBJECT on AddField/SetField and an ARRAY on Add.
	/// </summary>
	public JSONObject()
	{
	}

	public JSONObject(bool _b)
	{
		type = Type.BOOL;
		b = _b;
	}

	public JSONObject(float _f)
	{
		type = Type.NUMBER;
		// Through the shortest float text, so 0.08f is kept as 0.08 and not 0.0799999982.
		n = double.Parse(_f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
	}

	public JSONObject(int _i)
	{
		type = Type.NUMBER;
		n = _i;
	}

	/// <summary>
	/// Parses JSON text. Text that isn't JSON gives a NULL value.
	/// </summary>
	public JSONObject(string _text)
	{
		if (_text == null)
		{
			return;
		}
		new Parser(_text).ParseInto(this);
		source = null;
		original = _text;
	}

	static JSONObject StringValue(string _s)
	{
		JSONObject _o = new JSONObject();
		_o.type = Type.STRING;
		_o.str = _s;
		return _o;
	}

	public int Count
	{
		get { return list.Count; }
	}

	public JSONObject this[string _key]
	{
		get { return GetField(_key); }
		set { SetField(_key, value); }
	}

	public bool HasField(string _key)
	{
		return type == Type.OBJECT && keys.IndexOf(_key) >= 0;
	}

	/// <summary>
	/// The value of the key, or null when this isn't an object or has no such key.
	/// </summary>
	public JSONObject GetField(string _key)
	{
		if (type != Type.OBJECT)
		{
			return null;
		}
		int _i = keys.IndexOf(_key);
		return _i < 0 ? null : list[_i];
	}

	/// <summary>
	/// Adds the key (or replaces its value when it is already there). A NULL value becomes an object.
	/// </summary>
	public void AddField(string _key, JSONObject _value)
	{
		if (type == Type.NULL)
		{
			type = Type.OBJECT;
		}
		if (type != Type.OBJECT)
		{
			return;
		}
		if (_value == null)
		{
			_value = new JSONObject();
		}
		int _i = keys.IndexOf(_key);
		if (_i >= 0)
		{
			list[_i] = _value;
		}
		else
		{
			keys.Add(_key);
			list.Add(_value);
		}
	}

	public void AddField(string _key, string _value)
	{
		AddField(_key, StringValue(_value));
	}

	public void SetField(string _key, JSONObject _value)
	{
		AddField(_key, _value);
	}

	/// <summary>
	/// Appends to an array. A NULL value becomes an array.
	/// </summary>
	public void Add(JSONObject _value)
	{
		if (type == Type.NULL)
		{
			type = Type.ARRAY;
		}
		if (type != Type.ARRAY)
		{
			return;
		}
		list.Add(_value ?? new JSONObject());
	}

	/// <summary>
	/// Merges another value into this one: object keys of the other side are added or replace
	/// ours, objects under the same key merge in turn, an array takes the other array's items;
	/// a NULL side takes a copy of the other's contents.
	/// </summary>
	public void Merge(JSONObject _other)
	{
		if (_other == null || _other.type == Type.NULL)
		{
			return;
		}
		if (type == Type.NULL)
		{
			Absorb(_other.Copy());
			return;
		}
		if (type == Type.OBJECT && _other.type == Type.OBJECT)
		{
			for (int i = 0; i < _other.keys.Count; i++)
			{
				JSONObject _mine = GetField(_other.keys[i]);
				JSONObject _theirs = _other.list[i];
				if (_mine != null && _mine.type == Type.OBJECT && _theirs.type == Type.OBJECT)
				{
					_mine.Merge(_theirs);
				}
				else
				{
					SetField(_other.keys[i], _theirs);
				}
			}
		}
		else if (type == Type.ARRAY && _other.type == Type.ARRAY)
		{
			list = new List<JSONObject>(_other.list);
		}
	}

	void Absorb(JSONObject _other)
	{
		type = _other.type;
		list = _other.list;
		keys = _other.keys;
		str = _other.str;
		n = _other.n;
		b = _other.b;
		source = _other.source;
		sourceStart = _other.sourceStart;
		sourceLength = _other.sourceLength;
		original = _other.original;
	}

	/// <summary>
	/// A deep copy.
	/// </summary>
	public JSONObject Copy()
	{
		JSONObject _c = new JSONObject();
		_c.type = type;
		_c.str = str;
		_c.n = n;
		_c.b = b;
		_c.source = source;
		_c.sourceStart = sourceStart;
		_c.sourceLength = sourceLength;
		_c.original = original;
		_c.keys = new List<string>(keys);
		foreach (JSONObject _v in list)
		{
			_c.list.Add(_v == null ? null : _v.Copy());
		}
		return _c;
	}

	/// <summary>
	/// An object's fields as strings: strings as they are, numbers as in Document.s, anything else
	/// as its JSON text.
	/// </summary>
	public Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> _d = new Dictionary<string, string>();
		if (type != Type.OBJECT)
		{
			return _d;
		}
		for (int i = 0; i < keys.Count; i++)
		{
			JSONObject _v = list[i];
			string _s;
			if (_v.type == Type.STRING)
			{
				_s = _v.str;
			}
			else if (_v.type == Type.NUMBER)
			{
				_s = _v.n.ToString();
			}
			else
			{
				_s = _v.print();
			}
			_d[keys[i]] = _s;
		}
		return _d;
	}

	/// <summary>
	/// Compact JSON text, strings escaped.
	/// </summary>
	public string print()
	{
		StringBuilder _sb = new StringBuilder();
		Print(_sb);
		return _sb.ToString();
	}

	public override string ToString()
	{
		return print();
	}

	void Print(StringBuilder _sb)
	{
		switch (type)
		{
			case Type.STRING:
				PrintString(_sb, str);
				break;
			case Type.NUMBER:
				if (double.IsNaN(n) || double.IsInfinity(n))
				{
					_sb.Append("null");
				}
				else
				{
					_sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				}
				break;
			case Type.BOOL:
				_sb.Append(b ? "true" : "false");
				break;
			case Type.BAKED:
				_sb.Append(str);
				break;
			case Type.OBJECT:
				_sb.Append('{');
				for (int i = 0; i < keys.Count; i++)
				{
					if (i > 0)
					{
						_sb.Append(',');
					}
					PrintString(_sb, keys[i]);
					_sb.Append(':');
					PrintValue(_sb, list[i]);
				}
				_sb.Append('}');
				break;
			case Type.ARRAY:
				_sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						_sb.Append(',');
					}
					PrintValue(_sb, list[i]);
				}
				_sb.Append(']');
				break;
			default:
				_sb.Append("null");
				break;
		}
	}

	static void PrintValue(StringBuilder _sb, JSONObject _v)
	{
		if (_v == null)
		{
			_sb.Append("null");
		}
		else
		{
			_v.Print(_sb);
		}
	}

	static void PrintString(StringBuilder _sb, string _s)
	{
		_sb.Append('"');
		foreach (char c in _s ?? string.Empty)
		{
			switch (c)
			{
				case '"': _sb.Append("\\\""); break;
				case '\\': _sb.Append("\\\\"); break;
				case '\n': _sb.Append("\\n"); break;
				case '\r': _sb.Append("\\r"); break;
				case '\t': _sb.Append("\\t"); break;
				case '\b': _sb.Append("\\b"); break;
				case '\f': _sb.Append("\\f"); break;
				default:
					if (c < ' ')
					{
						_sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						_sb.Append(c);
					}
					break;
			}
		}
		_sb.Append('"');
	}

	/// <summary>
	/// A lenient reader: raw control characters inside strings are kept, unknown escapes keep their
	/// character, a quote inside a string put in raw (not escaped) is kept, trailing commas and
	/// trailing text are ignored; anything unreadable is NULL.
	/// </summary>
	class Parser
	{
		readonly string s;
		int p;

		public Parser(string _s)
		{
			s = _s;
		}

		public void ParseInto(JSONObject _target)
		{
			SkipSpace();
			if (!ReadValue(_target, string.Empty))
			{
				_target.type = Type.NULL;
				_target.list = new List<JSONObject>();
				_target.keys = new List<string>();
				if (s.Trim().Length > 0)
				{
					UnityEngine.Debug.LogWarning("JSONObject: not JSON: " + (s.Length > 200 ? s.Substring(0, 200) + "..." : s));
				}
			}
		}

		void SkipSpace()
		{
			while (p < s.Length && char.IsWhiteSpace(s[p]))
			{
				p++;
			}
		}

		// _ends: the characters that may follow the value where it stands (none at the top: the end of the text).
		bool ReadValue(JSONObject _o, string _ends)
		{
			if (p >= s.Length)
			{
				return false;
			}
			int _start = p;
			bool _ok;
			char c = s[p];
			if (c == '{')
			{
				_ok = ReadObject(_o);
			}
			else if (c == '[')
			{
				_ok = ReadArray(_o);
			}
			else if (c == '"')
			{
				_o.type = Type.STRING;
				_o.str = ReadString(_ends);
				_ok = true;
			}
			else if (Word("true"))
			{
				_o.type = Type.BOOL;
				_o.b = true;
				_ok = true;
			}
			else if (Word("false"))
			{
				_o.type = Type.BOOL;
				_ok = true;
			}
			else if (Word("null"))
			{
				_o.type = Type.NULL;
				_ok = true;
			}
			else
			{
				_ok = ReadNumber(_o);
			}
			_o.source = s;
			_o.sourceStart = _start;
			_o.sourceLength = p - _start;
			return _ok;
		}

		bool Word(string _w)
		{
			if (string.CompareOrdinal(s, p, _w, 0, _w.Length) == 0)
			{
				p += _w.Length;
				return true;
			}
			return false;
		}

		bool ReadNumber(JSONObject _o)
		{
			int _start = p;
			while (p < s.Length && "+-0123456789.eE".IndexOf(s[p]) >= 0)
			{
				p++;
			}
			double _d;
			if (p == _start || !double.TryParse(s.Substring(_start, p - _start), NumberStyles.Float, CultureInfo.InvariantCulture, out _d))
			{
				return false;
			}
			_o.type = Type.NUMBER;
			_o.n = _d;
			return true;
		}

		// The string ends at the first unescaped quote that is followed (past spaces) by the end of
		// the text or one of _ends, so quotes put in raw stay in it; where none is, at the first.
		string ReadString(string _ends)
		{
			int _end = -1;
			for (int i = p + 1; i < s.Length; i++)
			{
				if (s[i] == '\\')
				{
					i++;
				}
				else if (s[i] == '"')
				{
					int j = i + 1;
					while (j < s.Length && char.IsWhiteSpace(s[j]))
					{
						j++;
					}
					_end = _end < 0 ? i : _end;
					if (j == s.Length || _ends.IndexOf(s[j]) >= 0)
					{
						_end = i;
						break;
					}
				}
			}
			StringBuilder _sb = new StringBuilder();
			p++;
			while (p < s.Length)
			{
				char c = s[p++];
				if (p - 1 == _end)
				{
					break;
				}
				if (c != '\\' || p >= s.Length)
				{
					_sb.Append(c);
					continue;
				}
				char e = s[p++];
				switch (e)
				{
					case 'n': _sb.Append('\n'); break;
					case 'r': _sb.Append('\r'); break;
					case 't': _sb.Append('\t'); break;
					case 'b': _sb.Append('\b'); break;
					case 'f': _sb.Append('\f'); break;
					case 'u':
						int _code;
						if (p + 4 <= s.Length && int.TryParse(s.Substring(p, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _code))
						{
							_sb.Append((char)_code);
							p += 4;
						}
						else
						{
							_sb.Append('u');
						}
						break;
					default: _sb.Append(e); break;
				}
			}
			return _sb.ToString();
		}

		bool ReadObject(JSONObject _o)
		{
			_o.type = Type.OBJECT;
			p++;
			while (true)
			{
				SkipSpace();
				if (p >= s.Length)
				{
					return false;
				}
				if (s[p] == '}')
				{
					p++;
					return true;
				}
				if (s[p] != '"')
				{
					return false;
				}
				string _key = ReadString(":");
				SkipSpace();
				if (p >= s.Length || s[p] != ':')
				{
					return false;
				}
				p++;
				SkipSpace();
				JSONObject _v = new JSONObject();
				if (!ReadValue(_v, ",}"))
				{
					return false;
				}
				_o.keys.Add(_key);
				_o.list.Add(_v);
				SkipSpace();
				if (p < s.Length && s[p] == ',')
				{
					p++;
				}
				else if (p < s.Length && s[p] != '}')
				{
					return false;
				}
			}
		}

		bool ReadArray(JSONObject _o)
		{
			_o.type = Type.ARRAY;
			p++;
			while (true)
			{
				SkipSpace();
				if (p >= s.Length)
				{
					return false;
				}
				if (s[p] == ']')
				{
					p++;
					return true;
				}
				JSONObject _v = new JSONObject();
				if (!ReadValue(_v, ",]"))
				{
					return false;
				}
				_o.list.Add(_v);
				SkipSpace();
				if (p < s.Length && s[p] == ',')
				{
					p++;
				}
				else if (p < s.Length && s[p] != ']')
				{
					return false;
				}
			}
		}
	}
}
