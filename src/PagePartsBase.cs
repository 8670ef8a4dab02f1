/*
 * Base for page components that move through a fixed lifecycle: Prepare, Show, optionally
 * PrepareReshow, then Dispose. Each wrapper runs a virtual On* hook through
 * common.StartPageCoroutine and records the matching status only after that hook finishes.
 * Subclasses override the hooks, while the non-virtual wrappers own the status updates and the
 * cancel reset. Shared parts are handled differently: Awake records their parent and local z so
 * Dispose can put them back, and Close, fade changes and option-driven transform updates are
 * skipped for them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PagePartsBase : AppMonoBehaviour, IPageComponent {
	public string lastTransactionId;
	public bool cancel;
	public Common common;
	public PageBase page;
	public Transform orgParentTr;
	public float orgZ;

	private bool _hasBeenDestroyed;
	public bool hasBeenDestroyed {
		get {
			return _hasBeenDestroyed;
		}
		set {
			_hasBeenDestroyed = value;
		}
	}
	private void OnDestroy() {
		_hasBeenDestroyed = true;
	}

	public bool sharedParts;	//trueにすると親のページが破棄されない
	public bool IsShared() {
		return sharedParts;
	}

	public PageBase.Status status;
	public virtual void OnLoadOption() {}
	public virtual void OnInitOption() {}
	/// <summary>
	/// nullを入れてしまうとLoadOption時に毎回空documentをoptionにセットしてしまう。
	/// </summary>
	public Document option;
	public void InitOption() {
		option = new Document();
		OnInitOption();
	}

	public virtual IEnumerator OnPrepare() {yield break;}
	public virtual IEnumerator OnShow() {yield break;}
	public virtual IEnumerator OnPrepareReshow() {yield break;}
	public virtual IEnumerator OnDispose() {yield break;}
	public virtual void OnLoad() {}
	public virtual void OnClose() {}
	public virtual IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key) {yield break;}

	public virtual string ShowPageAdditionalQuery() {
		return string.Empty;
	}

	/// <summary>
	/// Panels start fully transparent, for non-shared parts only, because ChangeFadeInPanels
	/// returns early for shared ones; the parent and z captured here are what Dispose restores.
	/// </summary>
	protected virtual void Awake() {
		ChangeFadeInPanels(0f);
		if(IsShared()) {
			orgParentTr = transform.parent;
			orgZ = this.transform.localPosition.z; 
		}
	}
	public IEnumerator Prepare() {
		cancel = false;
		yield return common.StartPageCoroutine(OnPrepare());
		status = PageBase.Status.Prepared;
	}

	/// <summary>
	/// Cleared after the first Show completes, so OnShow overrides can tell the first display from
	/// later ones.
	/// </summary>
	public bool firstTimeShow = true;
	public IEnumerator Show() {
		// Option values are applied before OnShow runs.
		LoadOption();
		yield return common.StartPageCoroutine(OnShow());
		status = PageBase.Status.Shown;
		firstTimeShow = false;
	}

	public IEnumerator PrepareReshow() {
		cancel = false;
		yield return common.StartPageCoroutine(OnPrepareReshow());
		status = PageBase.Status.Prepared;
	}

	public IEnumerator Dispose() {
		if(IsShared()) {
			transform.parent = orgParentTr;
			var _pos = transform.localPosition;
			_pos.z = orgZ;
			transform.localPosition = _pos;		
		}
		// OnDispose is skipped for an inactive object, but status still becomes Disposed.
		if(gameObject.activeInHierarchy) {
			yield return common.StartPageCoroutine(OnDispose());
		}
		status = PageBase.Status.Disposed;
	}

	public void Close() {
		if(IsShared()) {
			return;
		}
		OnClose();
	}

	public IEnumerator RequireDocumentUpdated(string _transactionId, string _key) {
		yield return common.StartPageCoroutine(OnRequireDocumentUpdated(_transactionId, _key));
	}

	public void LoadOption() {
		// The transform is driven by options only when the part belongs to a page and is not
		// shared; OnLoadOption runs in every case.
		if((page != null) && (!IsShared())) {
			this.UpdatePartsTransform(option, page.transform, transform);
		}
		OnLoadOption();
	}

	public virtual void SetOption(Document _option) {
		option = _option;
	}

	/// <summary>
	/// Requires option to be non-null, so InitOption or SetOption(Document) must have been called
	/// first.
	/// </summary>
	public virtual void SetOption(string _key, string _value) {
		option.AddField(_key, _value);
	}

	public List<UIPanel> fadeInPanels = new List<UIPanel>();
	public virtual List<UIPanel> FadeInPanels() {
		return fadeInPanels;
	}

	public float currentFadeIn;
	//動的にフェードインする
	public void ChangeFadeInPanels(float _to, bool _withAnimation = false) {
		if(IsShared()) {
			return;
		}
		// Recorded before any tween runs, so it holds the target alpha rather than the one
		// currently on screen.
		currentFadeIn = _to;
		if(_withAnimation) {
			foreach(var panel in FadeInPanels()) {
				TweenAlpha.Begin(panel.gameObject, 0.1f, _to);
			}
		}else {
			foreach(var panel in FadeInPanels()) {
				if(panel == null) {
					continue;
				}
				panel.alpha = _to;
			}
		}		
	}
}
