/*
 * Builds one row per title under the grid on Start, then clicks the row at a saved or default
 * index. A click tints that row, resets the others, stores the row's position in PlayerPrefs under
 * keyName when keyName is not empty, and hands the row to selectedCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectList : MonoBehaviour {
	public UIGrid grid;
	public GameObject rowPrefab;
	public List<string> titles;
	public int defaultIndex;
	public string keyName;
	public Action<GameObject> selectedCallback;
	
	GameObject selectedGo;

	public string selectedTitle {
		get {
			return selectedGo.transform.Find("title").GetComponent<UILabel>().text;
		}
	}

	/// <summary>
	/// The saved index is the row's position among the grid's children, so it only picks the same
	/// title while titles keep their order.
	/// </summary>
	void RowClick(GameObject _rowGo) {
		selectedGo = _rowGo;
		int i=0;
		foreach (Transform trans in grid.transform) {
			if (trans.gameObject == _rowGo) {
				trans.Find("sprite").GetComponent<UISlicedSprite>().color = new Color(1f, 1f, 0.63f, 1f);
				if (keyName != string.Empty) {
					PlayerPrefs.SetInt(keyName, i);
					PlayerPrefs.Save();
				}
			} else {
				trans.Find("sprite").GetComponent<UISlicedSprite>().color = new Color(1f, 1f, 1f, 1f);
			}
			i++;
		}
		if (selectedCallback != null) selectedCallback(selectedGo);
	}

	void Start() {
		foreach (Transform trans in grid.transform) Destroy(trans.gameObject);
		// Destroy takes effect at the end of the frame, so without detaching, the old rows would
		// still be iterated and counted by the selection loop below.
		grid.transform.DetachChildren();
		foreach (var e in titles) {
			GameObject row = (GameObject)Common.instance.InstantiateByRatio(rowPrefab);
			row.SetActive(true);
			row.transform.parent = grid.transform;
			Vector3 position = row.transform.localPosition;
			position.z = 0;
			row.transform.localPosition = position;
			row.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			row.transform.Find("title").GetComponent<UILabel>().text = e;
		}
		int k = 0;
		var ind = defaultIndex;
		if (keyName != string.Empty && PlayerPrefs.HasKey(keyName)) ind = PlayerPrefs.GetInt(keyName);
		foreach (Transform trans in grid.transform) {
			// If the index is past the last row, no row is clicked and selectedGo stays unset,
			// leaving selectedTitle nothing to read.
			if (ind == k++) RowClick(trans.gameObject);
		}
	}
}
