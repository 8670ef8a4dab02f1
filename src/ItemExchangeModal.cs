/*
 * Drives a modal that trades one powerup item for another. Init reads the item document and its
 * "upper" child to get the source item, the target item and how many source units one target
 * costs, then fills in names, counts and textures. The player picks a quantity with the up and
 * down buttons, or holds them to run repeating coroutines. Every change goes through CanPowerup
 * and UpdateLabel, so the preview counts and button states stay in step. ExecuteButton sends one
 * exchange request with the chosen count and closes the modal on the reply. Init must run before
 * Show or any button, because the labels read the items it loads.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemExchangeModal : MonoBehaviour
{
	/// <summary>
	/// Serialized groups of NGUI widget references set in the inspector; the public properties
	/// below only forward to them.
	/// </summary>
	[Serializable]
	public class UpperArea
	{
		public UITexture textureBefore;

		public UITexture textureAfter;

		public UILabel labelBefore;

		public UILabel labelAfter;

		public UILabel labelDesc;
	}

	[Serializable]
	public class LowerLeftArea
	{
		public UILabel labelNameBefore;

		public UILabel labelCountBeforeFrom;

		public UILabel labelCountBeforeTo;

		public UILabel labelNameAfter;

		public UILabel labelCountAfterFrom;

		public UILabel labelCountAfterTo;
	}

	[Serializable]
	public class LowerRightArea
	{
		public UILabel countLabel;

		public UIImageButton upButton;

		public UIImageButton downButton;

		public UIImageButton executeButton;
	}

	protected PageBase parentPage;

	[SerializeField]
	private UpperArea upperArea;

	[SerializeField]
	private LowerLeftArea lowerLeftArea;

	[SerializeField]
	private LowerRightArea lowerRightArea;

	/// <summary>
	/// Describes the source item; its "upper" child document describes the target item and the
	/// exchange rate.
	/// </summary>
	protected Document itemDoc;

	protected PowerupItem powerupItemBefore;

	protected PowerupItem powerupItemAfter;

	/// <summary>
	/// Source items used up per target item, read from upper.count; it is 0 when that field is
	/// absent.
	/// </summary>
	protected long incrCount;

	/// <summary>
	/// Set when the request is sent and never cleared, so later taps on execute do nothing until
	/// the modal is destroyed.
	/// </summary>
	private bool isExecuting;

	/// <summary>
	/// Number of target items to make; starts at 1, and DownButton keeps it at 1 or more.
	/// </summary>
	protected long count = 1L;

	public UITexture textureBefore
	{
		get
		{
			return upperArea.textureBefore;
		}
	}

	public UITexture textureAfter
	{
		get
		{
			return upperArea.textureAfter;
		}
	}

	public UILabel labelBefore
	{
		get
		{
			return upperArea.labelBefore;
		}
	}

	public UILabel labelAfter
	{
		get
		{
			return upperArea.labelAfter;
		}
	}

	public UILabel labelDesc
	{
		get
		{
			return upperArea.labelDesc;
		}
	}

	public UILabel labelNameBefore
	{
		get
		{
			return lowerLeftArea.labelNameBefore;
		}
	}

	public UILabel labelCountBeforeFrom
	{
		get
		{
			return lowerLeftArea.labelCountBeforeFrom;
		}
	}

	public UILabel labelCountBeforeTo
	{
		get
		{
			return lowerLeftArea.labelCountBeforeTo;
		}
	}

	public UILabel labelNameAfter
	{
		get
		{
			return lowerLeftArea.labelNameAfter;
		}
	}

	public UILabel labelCountAfterFrom
	{
		get
		{
			return lowerLeftArea.labelCountAfterFrom;
		}
	}

	public UILabel labelCountAfterTo
	{
		get
		{
			return lowerLeftArea.labelCountAfterTo;
		}
	}

	public UILabel countLabel
	{
		get
		{
			return lowerRightArea.countLabel;
		}
	}

	public UIImageButton upButton
	{
		get
		{
			return lowerRightArea.upButton;
		}
	}

	public UIImageButton downButton
	{
		get
		{
			return lowerRightArea.downButton;
		}
	}

	public UIImageButton executeButton
	{
		get
		{
			return lowerRightArea.executeButton;
		}
	}

	public void Init(Document _doc, PageBase _parentPage)
	{
		itemDoc = _doc;
		// Both item ids fall back to 0 when the document has no "id".
		powerupItemBefore = PowerupItem.Get(itemDoc.i("id", 0));
		powerupItemAfter = PowerupItem.Get(itemDoc.doc("upper").i("id", 0));
		incrCount = itemDoc.doc("upper").l("count", 0L);
		labelCountBeforeFrom.text = powerupItemBefore.HasCount().ToString("N0");
		labelCountAfterFrom.text = powerupItemAfter.HasCount().ToString("N0");
		// Format arguments in order: source name, cost per target, target name, and 1 target.
		labelDesc.text = string.Format(Localization.instance.Get("ITEMEXCHANGEMODAL_DESCRIPTION"), powerupItemBefore.name, incrCount, powerupItemAfter.name, 1);
		labelBefore.text = (labelNameBefore.text = powerupItemBefore.name);
		labelAfter.text = (labelNameAfter.text = powerupItemAfter.name);
		UpdateLabel();
		// Both textures load asynchronously on the shared Common page runner, so they may appear
		// after Show.
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(_parentPage.SetTexture(itemDoc.s("asset_name", string.Empty), textureBefore, null));
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(_parentPage.SetTexture(itemDoc.doc("upper").s("asset_name", string.Empty), textureAfter, null));
	}

	public void Hide()
	{
		// The GameObject is destroyed only after the zoom-out tween ends, so each modal instance
		// is used once.
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(base.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	public void Show()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(base.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
		// Reset to the origin, then z is copied from the HUD0 child of Common so the modal draws
		// at HUD depth.
		base.transform.position = Vector3.zero;
		Vector3 position = base.transform.position;
		position.z = SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").position.z;
		base.transform.position = position;
	}

	protected void UpdateLabel()
	{
		countLabel.text = count.ToString("N0");
		// Preview of the result: with 50 source held, cost 10 and count 3, the source shows 20 and
		// the target shows its held count plus 3.
		labelCountBeforeTo.text = (powerupItemBefore.HasCount() - count * incrCount).ToString("N0");
		labelCountAfterTo.text = (powerupItemAfter.HasCount() + count).ToString("N0");
		// Each button is enabled only if one more step that way is allowed; with 50 held and cost
		// 10, up turns off at count 5 because 6 × 10 = 60 > 50.
		upButton.isEnabled = CanPowerup(true);
		downButton.isEnabled = CanPowerup(false);
		if (powerupItemBefore.HasCount() > 0)
		{
			CanPowerup(true);
		}
		// Execute needs a positive count and at least one exchange's worth of source items; with
		// cost 10 and 9 held it stays disabled.
		executeButton.isEnabled = 0 < count && !(powerupItemBefore.HasCount() < incrCount);
	}

	public void CancelButton()
	{
		Hide();
	}

	public void UpButton()
	{
		if (CanPowerup(true))
		{
			// The sound plays only on a successful step, so a held button goes quiet at the limit.
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-3");
			count++;
			UpdateLabel();
		}
	}

	public void DownButton()
	{
		if (CanPowerup(false))
		{
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-4");
			count--;
			// Keeps the count at 1 or more.
			count = Math.Max(count, 1L);
			UpdateLabel();
		}
	}

	/// <summary>
	/// Pressing one direction stops the other's repeat coroutine so only one runs; the coroutines
	/// are started by name so StopCoroutine can find them on release.
	/// </summary>
	private void UpButtonPress()
	{
		StopCoroutine("DownButtonPressCoroutine");
		StartCoroutine("UpButtonPressCoroutine");
	}

	private void DownButtonPress()
	{
		StopCoroutine("UpButtonPressCoroutine");
		StartCoroutine("DownButtonPressCoroutine");
	}

	private void UpButtonRelease()
	{
		StopCoroutine("UpButtonPressCoroutine");
	}

	private void DownButtonRelease()
	{
		StopCoroutine("DownButtonPressCoroutine");
	}

	protected bool CanPowerup(bool isUp)
	{
		// Works out the count after one step and allows it only if it stays positive and the held
		// source covers it times incrCount. Example: count 1 stepping down gives 0, so false. When
		// incrCount is 0, only the positive check limits the count.
		long num = count + ((!isUp) ? (-1) : 1);
		if (powerupItemBefore.HasCount() < num * incrCount || num <= 0)
		{
			return false;
		}
		return true;
	}

	public void ExecuteButton()
	{
		if (!isExecuting)
		{
			isExecuting = true;
			// Sends the item document's id and the chosen count in the query; GetFromServer
			// encrypts that query when JSONRequester.shouldEncrypt is set.
			string url = string.Format("/user_items/exchange?id={0}&count={1}", itemDoc.s("id", string.Empty), count);
			JSONRequester.GetFromServer(Setting.getBaseURL() + url, delegate(JSONObject _json)
			{
				// Runs for every callback, including the null one sent on timeout or error, and
				// closes the modal before Common.ResponseFilter handles the result.
				Hide();
				SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json);
			});
		}
	}

	/// <summary>
	/// Steps once at once, waits 0.6 s, then steps every 0.05 s until stopped; past the limit
	/// UpButton does nothing, so the loop idles.
	/// </summary>
	private IEnumerator UpButtonPressCoroutine()
	{
		UpButton();
		yield return new WaitForSeconds(0.6f);
		while (true)
		{
			UpButton();
			yield return new WaitForSeconds(0.05f);
		}
	}

	private IEnumerator DownButtonPressCoroutine()
	{
		DownButton();
		yield return new WaitForSeconds(0.6f);
		while (true)
		{
			DownButton();
			yield return new WaitForSeconds(0.05f);
		}
	}
}
