// Device stand-in: Unity's bridge to Java objects on a device with no Java side: calls are logged and return their type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected string className;

		/// <summary>
		/// The arguments are ignored and no Java object exists, whereas Unity's constructor creates
		/// one from them.
		/// </summary>
		public AndroidJavaObject(string _className, params object[] _args)
		{
			className = _className;
		}

		public void Call(string _methodName, params object[] _args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + _methodName + ": no Java side");
		}

		public ReturnType Call<ReturnType>(string _methodName, params object[] _args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + _methodName + ": no Java side");
			return default(ReturnType);
		}

		public void CallStatic(string _methodName, params object[] _args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + _methodName + "(" + string.Join(", ", _args) + ") (static): no Java side");
		}

		public ReturnType CallStatic<ReturnType>(string _methodName, params object[] _args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + _methodName + " (static): no Java side");
			return default(ReturnType);
		}

		public void Set<FieldType>(string _fieldName, FieldType _val)
		{
			Debug.Log("AndroidJavaObject " + className + "." + _fieldName + " = " + _val + ": no Java side");
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className)
		{
		}
	}
}
