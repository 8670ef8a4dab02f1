/*
 * Holds menu references and a callback table, but Awake destroys the object as soon as it wakes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EdgeMenu : SingletonAppMonoBehaviour<EdgeMenu>
{
	[SerializeField]
	private UIAtlas commonAtlas;

	[SerializeField]
	private UIFont mainFont;

	[SerializeField]
	private Transform menuTransform;

	private Vector3 basePosition;

	private bool isShown;

	private Dictionary<string, Action> callbacks = new Dictionary<string, Action>();

	private void Awake()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
