/*
 * Lets the player choose how much guild asset to invest in one equipment row, confirm it, and
 * watch an animation afterwards. The row sets `row` and then calls Prepare and Show. Show reads
 * the investable total from the user's guild_asset_count value. The step buttons add to
 * currentAsset, which is capped at that total. A yes/no modal sends the invest request. On a
 * non-null response the modal hides and an SWF plays over the row. When the SWF ends, the row
 * display is refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildAssetModal : MonoBehaviour, IPageComponent
{
	public GameObject baseGo;
	public GameObject overlayGo;
	public UILabel currentAssetLabel;
	public UILabel maxAssetLabel;
	public UIImageButton investButton;
	public UIImageButton resetButton;
	public List<UITexture> assetIcons;
	public List<GameObject> overlayGos;
	public GameObject swfCollider;

	public GuildEquipmentListRow row;
	public int rowIndex;

	long totalAsset;
	long currentAsset_;
	/// <summary>
	/// Every change to the amount goes through this setter, so the label (formatted with thousands
	/// separators) and the button overlays never fall out of step with the value.
	/// </summary>
	long currentAsset {
		get { return this.currentAsset_; }
		set {
			this.currentAsset_ = value;
			currentAssetLabel.text = this.currentAsset_.ToString("N0");
			CheckButton();
		}
	}
	SWFBasic swf;
	bool isPrepared;

	public void Prepare()
	{
		// Icon textures are requested only on the first call; later Show calls reuse them.
		if (this.isPrepared) return;
		foreach (UITexture assetIcon in assetIcons) {
			SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
				this.SetTexture("common_icon/material", assetIcon)
			);
		}
		isPrepared = true;
	}

	public void Show()
	{
		this.ResetClick();
		// Sits at the origin but takes the z of the page's HUD2 child, so it is drawn at that
		// layer's depth.
		transform.position = new Vector3(
			0f,
			0f,
			row.list.page.transform.Find("HUD2").transform.position.z
		);
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(baseGo, overlayGo);
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2");
		// ResetClick above ran CheckButton against the previous total, so CheckButton runs again
		// once the fresh total is loaded.
		totalAsset = SingletonAppMonoBehaviour<Common>.instance.user.l("guild_asset_count");
		maxAssetLabel.text = "/" + totalAsset.ToString("N0");
		swf = null;
		CheckButton();
	}

	public void Hide()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(baseGo, overlayGo);
	}

	void InvestClick()
	{
		// Any amount from zero up to the total passes this guard; the invest button itself is
		// disabled at zero by CheckButton.
		if (currentAsset <= totalAsset) {
			// API Call
			string url = "/guilds/invest?equipment_type_id=" + row.equipmentTypeId + "&value=" + currentAsset.ToString();
			Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
			modal.Init(Localization.instance.Get("C_GUILDEQUIPMENTLISTROW_MODAL_TITLE"));
			modal.SetBody(string.Format(Localization.instance.Get("C_GUILDEQUIPMENTLISTROW_INFO_GUILD_INVEST_CONF"), currentAsset.ToString("N0"), totalAsset.ToString("N0")));
			// Both buttons stay disabled while the confirmation is open and are re-enabled on No
			// or on a null response.
			UpdateAllButtonEnable(false);
			modal.SetCallback(url, _json => {
				if (_json != null) {
					Hide();
					swfCollider.SetActive(true);
					swf = SingletonAppMonoBehaviour<Common>.instance.ShowSWF(row.list.transform, "uniSWF/SWF/invest.swf", "root", 90);
					swf.SetFPS(50);
					Vector3 p = swf.transform.localPosition;
					// Spreads the animation horizontally by row: rowIndex 0 gives x = -360 and
					// rowIndex 3 gives -360 + 324 = -36.
					p.x = -360 + 108 * row.rowIndex;
					swf.transform.localPosition = p;
					swf.transform.localScale = Vector3.one;
					// A sound cue plays at frames 8, 24, 39, 54 and 69; frame 86 ends the sequence
					// through OnEndSWF.
					swf.AddFrameScript(8, () => { SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-43"); });
					swf.AddFrameScript(24, () => { SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-43"); });
					swf.AddFrameScript(39, () => { SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-43"); });
					swf.AddFrameScript(54, () => { SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-43"); });
					swf.AddFrameScript(69, () => { SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-43"); });
					swf.AddFrameScript(86, () => { OnEndSWF(); });
				} else {
					UpdateAllButtonEnable(true);
				}
			});
			modal.SetNoCallback(() => {
				UpdateAllButtonEnable(true);
			});
			modal.ShowYesNoModal();
		}
	}

	void ClickSWF()
	{
		if (swf != null) {
			// Tapping the collider jumps to frame 70, just past the last sound cue, and drops the
			// reference so a second tap does nothing.
			swf.root.setFrame(70);
			swfCollider.SetActive(false);
			swf = null;
		}
	}

	void OnEndSWF()
	{
		// Redraws the row set from the cached guild data, then gives control back to the buttons.
		row.rowbase.UpdateDisplay();
		UpdateAllButtonEnable(true);
		swfCollider.SetActive(false);
		swf = null;
	}

	void UpdateAllButtonEnable(bool _enable)
	{
		investButton.isEnabled = _enable;
		resetButton.isEnabled = _enable;
	}

	void Click1()
	{
		this.AddAsset(100);
	}

	void Click2()
	{
		this.AddAsset(1000);
	}

	void Click3()
	{
		this.AddAsset(10000);
	}

	void Click4()
	{
		this.AddAsset(50000);
	}

	void Click5()
	{
		this.AddAsset(100000);
	}

	void Click6()
	{
		// Adds the whole total; AddAsset's cap makes this select exactly the maximum.
		this.AddAsset(totalAsset);
	}

	void ResetClick()
	{
		currentAsset = 0;
	}

	void AddAsset(long _asset)
	{
		// Clamps to the total: with a total of 25,000 and 20,000 chosen, adding 10,000 gives
		// 25,000.
		currentAsset = System.Math.Min(totalAsset, currentAsset + _asset);
	}

	void CheckButton()
	{
		// Overlays are matched by position in overlayGos: entries 0 to 4 stand for steps of 100,
		// 1,000, 10,000, 50,000 and 100,000.
		investButton.isEnabled = currentAsset > 0;
		int count = 0;
		foreach (GameObject go in overlayGos) {
			int diff = 0;
			switch (count) {
			case 0:
				diff = 100;
				break;
			case 1:
				diff = 1000;
				break;
			case 2:
				diff = 10000;
				break;
			case 3:
				diff = 50000;
				break;
			case 4:
				diff = 100000;
				break;
			case 5:
				// The sixth overlay (the max button) shows once the amount equals the total;
				// `continue` skips count++, so count stays at 5 for any entries after it.
				if (totalAsset == currentAsset) {
					go.SetActive(true);
				} else {
					go.SetActive(false);
				}
				continue;
			}
			// A step's overlay shows when it would overshoot. With a total of 25,000 and 20,000
			// chosen, 5,000 is left, so the 10,000, 50,000 and 100,000 overlays are active.
			if ((totalAsset - currentAsset) < diff || diff > totalAsset) {
				go.SetActive(true);
			} else {
				go.SetActive(false);
			}
			count++;
		}
	}
}
