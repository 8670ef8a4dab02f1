/*
 * Base behaviour for pages that play uniSWF movie clips: it loads SWF asset bundles and clips,
 * runs twinkle and firework effects, and tracks which pages use each SWF so unused ones can be
 * freed. LoadMovieClip records the current page name against the SWF in a static map shared by all
 * instances, and WaitAndUnloadMovieClip later frees every SWF none of whose pages is still on the
 * page stack. Subclasses call Finish to stop the root clip, notify onFinish and, when destroiable
 * is set, destroy the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.ui;
using pumpkin.events;
using System;

public class SWFBase : MonoBehaviour {
	private bool _hasBeenDestroyed = false;

	/// <summary>
	/// Keys are SWF names, values the page names that loaded them; a page is appended on every
	/// load, so names can repeat.
	/// </summary>
	private static Dictionary<string, List<string>> referencePages = new Dictionary<string, List<string>> ();
	public bool destroiable = true;
	public bool hasBeenDestroyed {
		get {
			return this._hasBeenDestroyed;
		}
	}

	public InteractiveMovieClipBehaviour canvas;
	public Common common;
	public MovieClip root;
	public MovieClip tapBaseMc;
	public MovieClip twincleBaseMc;
	public Transform fireworkBaseTr;
	public Action onClick;
	public Action onPlay;
	public Action onFinish;
	
	protected virtual void Awake(){
		canvas = (InteractiveMovieClipBehaviour)gameObject.GetComponent<InteractiveMovieClipBehaviour>();
	}
	
	/// <summary>
	/// Returns at once if the bundle is already loaded; otherwise polls every 0.1 s until the
	/// request finishes, and only on success adds the bundle to the root resource loader.
	/// </summary>
	protected IEnumerator LoadAssetBundle(string _swfName) {
		string _swfAssetName = "swf/" + _swfName;
		AssetResources.instance.LoadAssetBundleByName (_swfAssetName);
		if (AssetResources.instance.IsLoaded (_swfAssetName))
		{
			yield break;
		}

		while (!AssetResources.instance.IsRequestDone (_swfAssetName)) {
			yield return new WaitForSeconds (0.1f);
		}
		if (!AssetResources.instance.IsRequestError (_swfAssetName)) {
			AssetBundle _assetBundle = AssetResources.instance.GetAssetBundle (_swfAssetName);
			Common.instance.swfLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
			Common.instance.swfLoader.addAssetBundle (_assetBundle);
		}

		yield break;
	}
	
	protected void ShowTwincle(int _rate = 2){
		StartCoroutine ("ShowTwincleCoroutine", _rate);
	}

	/// <summary>
	/// Every 0.1 s spawns _rate clips at random positions; the int Random.Range excludes its
	/// maximum, so x runs 0 to 1135 and y 0 to 639. With the default 2 that is about 20 clips a
	/// second, each removing itself at frame 10.
	/// </summary>
	protected IEnumerator ShowTwincleCoroutine(int _rate){
		if (twincleBaseMc == null) {
			twincleBaseMc = new MovieClip ();
			canvas.stage.addChild (twincleBaseMc);
		}
		while (true) {
			for (int _i = 0; _i < _rate; _i++) {
				MovieClip _mc = new MovieClip ("uniSWF/SWF/twincle.swf:twincle_mc");
				_mc.addFrameScript (10, (_e) => {
					twincleBaseMc.removeChild ((MovieClip)_e.target);
				});
				_mc.x = UnityEngine.Random.Range (0, 1136);
				_mc.y = UnityEngine.Random.Range (0, 640);
				twincleBaseMc.addChild (_mc);
			}
			yield return new WaitForSeconds (0.1f);
		}
	}
	
	protected void StopTwincle(){
		// Stopping by name matches the string form used by StartCoroutine.
		StopCoroutine ("ShowTwincleCoroutine");
		canvas.stage.removeChild (twincleBaseMc);
		twincleBaseMc = null;
	}
	
    protected void ShowFirework(int _rate = 1) {
        StartCoroutine("ShowFireworkCoroutine", _rate);
    }

    /// <summary>
    /// Creates the holder once as a child at local z 0, then spawns _rate pooled fireworks within
    /// ±284 by ±160 every 0.45 to 1.0 s.
    /// </summary>
    protected IEnumerator ShowFireworkCoroutine(int _rate) {
        if (fireworkBaseTr == null) {
            var _go = new GameObject();
            _go.transform.parent = transform;
            Vector3 _pos = _go.transform.localPosition;
            _pos.z = 0.0f;
            _go.transform.localPosition = _pos;
			fireworkBaseTr = _go.transform;
        }
        var prefab = Resources.Load("IcoParticle/firework/firework", typeof(GameObject)) as GameObject;
        while (true) {
            for (int _i = 0; _i < _rate; _i++) {
                var _firework = ObjectPool.Get(prefab, fireworkBaseTr, null);
                _firework.GetComponent<EffectBase>().pd = _firework.GetComponentsInChildren<IcoParticleSystem>();
                _firework.transform.position = new Vector3(UnityEngine.Random.Range(-284f, 284f), UnityEngine.Random.Range(-160f, 160f), fireworkBaseTr.position.z);
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.45f, 1.0f));
        }
    }

	protected void StopFirework(){
		StopCoroutine ("ShowFireworkCoroutine");
        Destroy(fireworkBaseTr.gameObject);
	}

	private void ScreenClick(){
		// Errors from onClick are logged rather than thrown to the caller.
		try{
			if (onClick != null) {
				onClick();	
			}
		}
		catch(Exception e){
			Debug.Log("Exception: \n" + e.Message + ":\n" + e.ToString ());
		}
	}

	protected void Finish(){
		root.stop();
		root.removeAllEventListeners(MouseEvent.CLICK);
		if (onFinish != null) {
			onFinish ();
		}
		if (destroiable) {
			Destroy (gameObject);
		}
	}
	
	protected void LoadMovieClips (string[] _swfNames, Action _callback = null) {
		Common.instance.StartPageCoroutine (LoadMovieClipsCoroutine (_swfNames, _callback));
	}
	
	/// <summary>
	/// Each completed load adds its name, and the loop waits until the count matches the array
	/// length; an empty array calls _callback at once.
	/// </summary>
	protected IEnumerator LoadMovieClipsCoroutine (string[] _swfNames, Action _callback = null) {
		List<string> _loadedSwf = new List<string> ();
		foreach(string _s in _swfNames) {
			LoadMovieClip(_s, (SwfBackgroundPreloader _loader)=>{
				_loadedSwf.Add(_s);
			});
		}
		
		while(_swfNames.Length > _loadedSwf.Count) {
			yield return new WaitForSeconds (0.1f);
		}
		
		if (_callback != null) {
			_callback ();
		}
	}
	
	/// <summary>
	/// Zero delays and 2048 chunks per step; the SWF is registered for the current page as soon as
	/// loading starts, before it completes.
	/// </summary>
	public void LoadMovieClip(string _swfName, SwfBackgroundPreloader.SwfPreloadCompleteCallback _callback){
		SwfBackgroundPreloader _loader = SwfBackgroundPreloader.backgroundLoadSwf(_swfName);
		_loader.swfStreampreloadDelay = 0.00f;
		_loader.texturePreloadDelay = 0.00f;
		_loader.dataChunksPerStep = 2048;
		Common.instance.StartPageCoroutine (_loader.Start());
		RegistSwf (_swfName);
		_loader.onComplete = (SwfBackgroundPreloader __loader) => {
			_callback (__loader);
		};
	}

	protected virtual void OnDestroy()
	{
		this._hasBeenDestroyed = true;
	}

	public static void RegistSwf(string _swfName)
	{
		if (referencePages.ContainsKey (_swfName))
		{
			referencePages [_swfName].Add (Common.instance.lastPageName);
		}
		else
		{
			List<string> _newRefPageList = new List<string> ();
			_newRefPageList.Add(Common.instance.lastPageName);
			referencePages.Add(_swfName, _newRefPageList);
		}
	}

	/// <summary>
	/// True if any page that loaded this SWF is still on the current page stack.
	/// </summary>
	public static bool IsReferedByPage(string _swfName)
	{
		if (referencePages.ContainsKey (_swfName))
		{
			List<string> _pageStack = Common.instance.GetPageNames ();
			foreach(var _r in referencePages[_swfName])
			{
				foreach(var _p in _pageStack)
				{
					if (_r == _p)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static IEnumerator WaitAndUnloadMovieClip()
	{
		yield return 0;
		List<string> _removableNames = new List<string> ();
		foreach(var _kvp in referencePages)
		{
			if (!IsReferedByPage (_kvp.Key))
			{
				UnLoadMovieClipCore(_kvp.Key);
				_removableNames.Add(_kvp.Key);
			}
		}
		// Removal happens after the scan because a Dictionary can't change while it is enumerated.
		foreach(var _name in _removableNames)
		{
			referencePages.Remove (_name);
		}
	}

	/// <summary>
	/// Matching is by prefix, so keys of any SWF whose name begins with this one are freed too.
	/// </summary>
	public static void UnLoadMovieClipCore(string _swfName){
        var _removableKeys = new List<string>();

		_removableKeys = new List<string> ();
		foreach (var _kvp in TextureManager.instance.materials) {
			if(_kvp.Key.StartsWith(_swfName)){
				_removableKeys.Add (_kvp.Key);
				GameObject.Destroy(_kvp.Value);
            }
        }
		foreach(var _key in _removableKeys) {
			TextureManager.instance.materials.Remove(_key);
		}
		// _removableKeys still holds material keys; removing them from textures is harmless, as
		// Remove on a missing key returns false.
		foreach (var _kvp in TextureManager.instance.textures) {
			if(_kvp.Key.StartsWith(_swfName)){
				Resources.UnloadAsset(_kvp.Value);
				_removableKeys.Add(_kvp.Key);
            }
		}
		foreach(var _key in _removableKeys) {
			TextureManager.instance.textures.Remove(_key);
		}
		MovieClipPlayer.unloadSwf (_swfName);
	}

	public  void DestroyByManual()
	{
		// OnDestroy sets this flag, so an object already being destroyed is skipped.
		if (hasBeenDestroyed)
		{
			return;
		}

		GameObject.Destroy(gameObject);
	}

    protected IEnumerator WaitAndPlay(float _sec, MovieClip _mc) {
        yield return new WaitForSeconds(_sec);
        _mc.play();
    }

	public void SetChildrenLooping(MovieClip _mc, bool _looping = false){
		// Only direct children change; deeper clips keep their looping setting.
		for (int _i = 0; _i < _mc.numChildren; _i++) {
			DisplayObject _child = _mc.getChildAt (_i);
			if (_child is MovieClip) {
				((MovieClip)_child).looping = _looping;
			}
		}
	}
}
