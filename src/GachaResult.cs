/*
 * Shows the outcome of a gacha draw. OnPrepare waits for the result to appear in the shared cache,
 * starts the reveal animation and chains its finish callbacks. It then waits until the animation
 * plays and may start a Lobi recording using metadata from the cache. On the first show,
 * UpdateDisplay builds either a sorted, draggable list of icon rows for two or more results or a
 * single large row; later shows only reapply the background mask for the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaResult : PageBase
{
	public GameObject rowPrefab;
	public UIGrid grid;
	public UIDraggablePanel draggablePanel;

	public UnitListRow userUnitLargeRow;

	private bool isMultiResult;
	public bool IsBackable;

	public Document lobiInfo;
	public bool record;

	public override IEnumerator OnPrepare()
	{
		// Polls every 0.05 seconds, with no time limit, until the result entry exists in the
		// cache.
		while (!SingletonAppMonoBehaviour<Common>.instance.cache.Has("temp_gacha_result"))
		{
			yield return new WaitForSeconds(0.05f);
		}

		GachaAnimation animation = GachaAnimation.Create(this.common.cache.Get("temp_gacha_result").docList);
		Document reward = this.common.cache.Get("temp_gacha_reward");
		animation.onFinish = delegate
		{
			this.IsBackable = true;
		};
		// Delegate.Combine appends, so on finish IsBackable is set first and the reward modal
		// opens after it; with an empty reward only the first callback runs.
		if (0 < reward.Count)
		{
			Action onFinish = animation.onFinish;
			animation.onFinish = (Action)Delegate.Combine(onFinish, new Action(delegate
			{
				this.common.modal.ShowOkModal(reward.s("title", string.Empty), reward.s("body", string.Empty), null);
			}));
		}

		bool isPlaying = false;
		animation.onPlay = delegate
		{
			isPlaying = true;
		};

		// onPlay sets the local flag, so preparation does not continue until the animation has
		// started playing.
		while (!isPlaying)
		{
			yield return new WaitForSeconds(0.05f);
		}

		this.lobiInfo = this.common.cache.Get("temp_gacha_lobi_info");
		// Recording is skipped when the Lobi_Scout_Enabled preference is 0, its default, or when
		// the gacha_rec_enable constant is false.
		if (PlayerPrefs.GetInt("Lobi_Scout_Enabled", 0) == 0 || !SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("gacha_rec_enable", false))
		{
			this.record = false;
		}
		else
		{
			yield return StartCoroutine(SingletonAppMonoBehaviour<Common>.instance.LobiStartRec());
			SingletonAppMonoBehaviour<Common>.instance.LobiSetMeta(this.lobiInfo.s("name", string.Empty), this.lobiInfo.s("description", string.Empty), 0, this.lobiInfo.s("lobi_category", string.Empty), this.lobiInfo.j("meta"));
		}
		yield break;
	}

	public override IEnumerator OnShow()
	{
		if (this.firstTimeShow)
		{
			if (this.record)
			{
				SingletonAppMonoBehaviour<Common>.instance.message.HideFooterMessage();
			}
			this.UpdateDisplay();
		}
		else if (this.isMultiResult)
		{
			this.SetBackgroundMask();
		}
		yield break;
	}

	private void SetBackgroundMask()
	{
		SingletonAppMonoBehaviour<Common>.instance.background.ChangeBackgroundMask("Materials/gradation_vertical");
		SingletonAppMonoBehaviour<Common>.instance.background.UpdateMaskTr(this.grid.transform, 0f);
	}

	private void UpdateDisplay()
	{
		Document document = this.common.cache.Get("temp_gacha_result").Clone();
		if (2 <= document.docList.Count)
		{
			// Sorts ascending by rare_type_id, with a missing value counting as 0; rarities 5, 3,
			// 4 become 3, 4, 5.
			document.docList.Sort((Document l, Document r) => (l.i("rare_type_id", 0)) - (r.i("rare_type_id", 0)));
			this.isMultiResult = true;
			int num = 0;
			this.rowPrefab = (GameObject)Resources.Load("Common/Piece/UserUnitIconRow");
			foreach (Document current in document.docList)
			{
				GameObject gameObject = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.rowPrefab);
				gameObject.transform.parent = this.grid.transform;
				// Rows are placed 81 units apart by index: 0, 81, 162 and so on.
				gameObject.transform.localPosition = new Vector3(0f, (float)(num * 81), -1f);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				gameObject.SetActive(true);
				gameObject.name = string.Format("{0}", num++);
				ListRowBase component = gameObject.GetComponent<ListRowBase>();
				component.document = current;
				component.UpdateContents();
				gameObject.AddComponent<UIDragPanelContents>();
				// A 340 by 75 collider gives each row an area that can receive touches.
				BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
				boxCollider.size = new Vector3(340f, 75f, 0f);
			}
			this.draggablePanel.ResetPosition();
			this.SetBackgroundMask();
			return;
		}
		// Reached with fewer than two entries; the first entry is read, so at least one is
		// expected.
		this.isMultiResult = false;
		GameObject original = (GameObject)Resources.Load("Common/Piece/UserUnitLargeRow");
		GameObject gameObject2 = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(original);
		gameObject2.transform.parent = base.transform.Find("L7");
		gameObject2.transform.localPosition = new Vector3(0f, 18f, 0f);
		gameObject2.SetActive(true);
		this.userUnitLargeRow = gameObject2.GetComponent<UnitListRow>();
		this.userUnitLargeRow.document = document.docList[0];
		this.userUnitLargeRow.UpdateContents();
	}
}
