/*
 * Shows one movie clip from an SWF asset bundle. It takes swf_name and movie_clip_linkage from the
 * first term whose begin_at/end_at window is current, and any value still empty comes from the
 * part's own options. OnPrepare loads the bundle and adds it to the MovieClipPlayer root resource
 * loader. OnShow builds the clip, puts it on the stage and calls onFinish at its last frame.
 * OnPrepareReshow and OnDestroy empty the stage.
 */
using UnityEngine;
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;

public class SWFParts : PagePartsBase {
    public Action onFinish;
    public string swfName = String.Empty;
    public string swfAssetName = String.Empty;
    public string linkage = String.Empty;
    public MovieClipBehaviour movieClipBehaviour;

    public override IEnumerator OnPrepare() {
        var _terms = option.docs("terms");
        foreach (var _term in _terms) {
            if (PageBase.IsValidTime(_term.i("begin_at", 0), _term.i("end_at", 0))) {
                swfName = _term.s("swf_name", String.Empty);
                linkage = _term.s("movie_clip_linkage", String.Empty);
                break;
            }
        }
        if (swfName == String.Empty) swfName = option.s("swf_name", String.Empty);
        if (linkage == String.Empty) linkage = option.s("movie_clip_linkage", String.Empty);

        swfAssetName = "swf/" + swfName;
        AssetResources.instance.LoadAssetBundleByName(swfAssetName);
        // If the bundle is already loaded, the method returns here and does not add the bundle to
        // the loader again.
        if (AssetResources.instance.IsLoaded(swfAssetName)) yield break;
        while (!AssetResources.instance.IsRequestDone(swfAssetName)) {
            yield return new WaitForSeconds(0.1f);
        }
        var _assetBundle = AssetResources.instance.GetAssetBundle(swfAssetName);
        common.swfLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
        common.swfLoader.addAssetBundle(_assetBundle);
    }

    public override IEnumerator OnShow() {
        var _uri = String.Format("Resources/{0}:{1}", swfName, linkage);
        var _mc = new MovieClip(_uri);
        if (onFinish != null) {
            var _frames = _mc.getTotalFrames();
            // The script replaces itself with a no-op on its first run, so onFinish fires once
            // even if the last frame is reached again.
            _mc.addFrameScript(_frames, (e) => {
                _mc.addFrameScript(_frames, (_e) => {
                    return;
                });
                onFinish();
            });
        }
        movieClipBehaviour.stage.addChild(_mc);

        yield break;
    }

    public override IEnumerator OnPrepareReshow() {
        movieClipBehaviour.stage.removeAllChildren();
        yield break;
    }

    void OnDestroy() {
        movieClipBehaviour.stage.removeAllChildren();
    }
}
