/*
 * Singleton component whose registration method does nothing; disabling it clears Unity's log
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatchException : SingletonAppMonoBehaviour<CatchException>
{
	private List<Dictionary<string, string>> pending = new List<Dictionary<string, string>> ();

	public void RegisterLogCallback ()
	{
	}

	void OnDisable ()
	{
		Application.RegisterLogCallback (null);
	}
}
