// Device stand-in helper: delivers the native plugins' callbacks as UnitySendMessage does (to the named object, with a string), on a later frame.
using System.Collections.Generic;
using UnityEngine;

public class NativeMessageQueue : MonoBehaviour
{
	static NativeMessageQueue runner;

	readonly List<string[]> pending = new List<string[]>();

	/// <summary>
	/// Queues <paramref name="_methodName"/>(<paramref name="_message"/>) for the active objects
	/// named <paramref name="_objectName"/>; it is sent from this helper's next Update.
	/// </summary>
	public static void Send(string _objectName, string _methodName, string _message)
	{
		if (runner == null)
		{
			GameObject _go = new GameObject();
			_go.name = "NativeMessageQueue";
			Object.DontDestroyOnLoad(_go);
			runner = _go.AddComponent<NativeMessageQueue>();
		}
		runner.pending.Add(new string[] { _objectName, _methodName, _message });
	}

	void Update()
	{
		if (pending.Count == 0)
		{
			return;
		}
		string[][] _messages = pending.ToArray();
		pending.Clear();
		foreach (string[] _m in _messages)
		{
			bool _sent = false;
			foreach (GameObject _go in Resources.FindObjectsOfTypeAll<GameObject>())
			{
				if (_go != null && _go.name == _m[0] && _go.activeInHierarchy)
				{
					_go.SendMessage(_m[1], _m[2], SendMessageOptions.DontRequireReceiver);
					_sent = true;
				}
			}
			if (!_sent)
			{
				Debug.Log("NativeMessageQueue: no active object named " + _m[0] + " for " + _m[1]);
			}
		}
	}
}
