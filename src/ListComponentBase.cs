/*
 * Base class for list behaviour. Its hooks do nothing or return their input unchanged, and its
 * click hooks return true so handling propagates by default. SetOption stores the option,
 * positions the component and only then calls OnLoadOption, so subclasses can read `option` there.
 * Awake hides the fade-in panels at alpha zero. hasBeenDestroyed lets code check whether the
 * component has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListComponentBase : MonoBehaviour, IPageComponent
{
	public ListParts list;
	public string lastTransactionId;
	public Document option;
	public List<UIPanel> fadeInPanels = new List<UIPanel>();

	bool _hasBeenDestroyed;
	public bool hasBeenDestroyed {
		get {
			return this._hasBeenDestroyed;
		}
	}
	
	void OnDestroy ()
	{
		this._hasBeenDestroyed = true;
	}
	
	public virtual void OnLoadOption () {}
	public virtual void OnPrepareReshow () {}
	public virtual void OnRequireDocumentUpdated (string _transactionId, string _key) {}
	
	public virtual void SetOption (Document _option)
	{
		this.option = _option;
		// The option is stored before the transform update and OnLoadOption, because both read it.
		this.UpdatePartsTransform (this.option, this.list.page.transform, this.transform);
		this.OnLoadOption ();
	}

	// Return false if this click hanlding is completed here, true
	// if this click should be propagated
	// 行クリックの処理
	public virtual bool RowClick (ListRowBase _row)
	{
		return true;
	}

	//長押しの処理
	public virtual bool RowLongPress (ListRowBase _row)
	{
		return true;
	}

	void Awake()
	{
		// Panels start invisible so they can be faded in later.
		foreach (UIPanel panel in this.fadeInPanels) {
			panel.alpha = 0f;
		}
	}

	public virtual Document BeforeLoadListRows (Document _listDocument)
	{
		return _listDocument;
	}

	public virtual List<Document> AfterFilterAndSortListRows (List<Document> _docs)
	{
		return _docs;
	}

	public virtual void AfterLoadListRow (ListRowBase _row)
	{
	}

	public virtual void AfterLoadListRows ()
	{}
}
