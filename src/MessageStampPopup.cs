/*
 * Shows a stamp picker. Init builds the popup under the HUD and animates it in, and Initialize
 * lays out one texture per stamp name in a six-column grid. Click shows the given stamp in the
 * preview and remembers it. Confirm passes that selection to the callback, and Close then animates
 * the popup out and destroys it. m_Selection stays null until Click runs, so Confirm does nothing
 * before a stamp is picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageStampPopup : MonoBehaviour
{

	[SerializeField]
	private UIDraggablePanel m_DraggablePanel;
	[SerializeField]
	private GameObject m_Prefab = null;
	[SerializeField]
	private GameObject m_StampBackgroundPrefab = null;
	[SerializeField]
	private UITexture m_Preview;
	[SerializeField]
	private UILabel m_PreviewLabel;
	[SerializeField]
	private GameObject m_SlideIn;

	public GameObject SlideIn
	{
		get { return m_SlideIn; }
	}

	private List<string> m_List;
	private Action<string> m_Callback;

	private List<GameObject> m_Indicators;
	private string m_Selection;

	public static void Init(List<string> list, Action<string> callback)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("StampPopup")) as GameObject;
		go.transform.SetParent(SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0"));
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		MessageStampPopup popup = go.GetComponent<MessageStampPopup>();

		// The popup starts fully transparent and fades in over 0.1 seconds. At the same time the
		// slide-in part moves 150 units down and tweens back to its origin. Close plays the
		// reverse.
		go.GetComponent<UIPanel>().alpha = 0;
		TweenAlpha.Begin(go, 0.1f, 1);
		popup.SlideIn.transform.Translate(0, -150, 0);
		TweenPosition.Begin(popup.SlideIn, 0.1f, Vector3.zero);

		popup.Initialize (list, callback);
	}

	public void Initialize(List<string> list, Action<string> callback)
	{
		this.m_Callback = callback;
		this.m_List = list;

		m_Indicators = new List<GameObject>();
		for (int i=0, max=m_List.Count; i<max; ++i)
		{
			GameObject obj = Instantiate(m_Prefab) as GameObject;
			obj.transform.SetParent(m_DraggablePanel.gameObject.transform);
			StartCoroutine(IPageComponentExtentions.SetTexture(null, m_List[i], obj.GetComponent<UITexture>(), null));
			obj.name = string.Format(m_List[i]);
			// The grid has six columns 74 apart, centred on zero, and rows 64 apart starting at y
			// 78. For example, index 7 is column 1, row 1, which gives (-111, 14).
			obj.transform.localPosition = new Vector3(74 * (i % 6 - 2.5f), (78 - 64 * (i / 6)), -10);
			obj.transform.localScale = m_Prefab.transform.localScale;
			obj.SetActive(true);

			// Background tiles follow a checkerboard pattern because the row number flips the
			// parity on each row: indexes 0 and 7 get a tile, while 1 and 6 do not.
			if ((i + (i / 6)) % 2 == 0)
			{
				obj = Instantiate(m_StampBackgroundPrefab) as GameObject;
				obj.transform.SetParent(m_DraggablePanel.gameObject.transform);
				obj.transform.localPosition = new Vector3(74 * (i % 6 - 2.5f), (78 - 64 * (i / 6)), -9);
				obj.transform.localScale = m_StampBackgroundPrefab.transform.localScale;
				obj.SetActive(true);
			}
		}
	}

	public void Click(string name)
	{
		m_PreviewLabel.enabled = false;
		m_Preview.enabled = true;
		StartCoroutine(IPageComponentExtentions.SetTexture(null, name, m_Preview, null));
		m_Selection = name;
	}

	public void Confirm()
	{
		if (m_Selection == null)
		{
			return;
		}

		if (m_Callback != null)
		{
			m_Callback(m_Selection);
		}
		// Cleared after the call, so the callback fires at most once even if Confirm runs again
		// during the closing tween.
		m_Callback = null;
		Close();
	}

	public void CloseButton()
	{
		Close();
	}

	public void Close()
	{
		var obj = gameObject;
		TweenAlpha.Begin(obj, 0.1f, 0f);
		// The object is destroyed only when the slide-out tween finishes.
		TweenPosition.Begin(m_SlideIn, 0.1f, new Vector3(0f, -150f, 0f)).onFinished = _ => {
			Destroy(gameObject);
		};
	}
}
