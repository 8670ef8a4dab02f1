/*
 * Plays a scout result animation from an SWF timeline, one unit for each entry in documents.
 * WaitAndStart loads the main movie and runs PrepareMc, which gives each entry a rarity, may
 * choose a background, and starts the texture loads. WaitAndStart then polls until those textures
 * arrive before it adds root to the stage. From there control passes through frame scripts and
 * onClick handlers: ShowTicketScene waits for a tap, ShowUnitGetScene draws the current unit,
 * SetRootMcCallbacks replays it, and ShowUnitAwakeScene runs for duplicates. A shared index keys
 * documents and rareTypes in parallel, and Finish runs once the index passes the last entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using Sprite = pumpkin.display.Sprite;

public class SWFGacha : SWFBase {
    public bool gotoTopIfPrepareFaild = false;
    public UILabel countLabel;
    public UIImageButton skipButton;

    public Texture bgTexture;
    public string bgTextureName = String.Empty;

    /// <summary>
    /// Position in documents and rareTypes of the unit being shown; rareTypes is filled in the same
    /// order as documents, so one index serves both.
    /// </summary>
    private int index;
    private Document document;
    public List<Document> documents;
    MovieClip newMoveMc;

    private List<string> assetBundleNames = new List<string>();
    private List<string> rareTypes = new List<string>();
    /// <summary>
    /// Keyed by a rarity string such as SR and holding the linkage of the matching clip; an entry
    /// is added once per rarity, however many documents share that rarity.
    /// </summary>
    private Dictionary<string, string> rareTypeGets = new Dictionary<string, string>();
    private Dictionary<string, string> rareTypeStars = new Dictionary<string, string>();

    /// <summary>
    /// Distinct unit ids; WaitAndStart compares this count with the sizes of the two texture
    /// dictionaries to tell when loading is complete.
    /// </summary>
    private List<string> ids = new List<string>();
    private Dictionary<string, Texture> largeImages = new Dictionary<string, Texture>();
    private Dictionary<string, Texture> largeNsImages = new Dictionary<string, Texture>();

    /// <summary>
    /// Showings left for the current unit, set from choiced_count and lowered by one on each tap.
    /// </summary>
    int loopCount;
    /// <summary>
    /// Sum of choiced_count over all entries, each defaulting to 1; shownCount counts showings so
    /// far, and ShowUI displays the two as shown/total, for example 2/5.
    /// </summary>
    int choicedCount;
    int shownCount;

    protected override void OnDestroy() {
        base.OnDestroy();
        // Only the names recorded in LoadUnitImage are unloaded here; see the rule there for which
        // bundles get recorded.
        foreach (var _assetName in assetBundleNames) {
            AssetResources.instance.Unload(_assetName);
        }
    }

    void Start() {
        // The rarity label and star movies are loaded before scout_sf.swf because PrepareMc builds
        // linkages into them.
        LoadMovieClips(new string[] {
            "uniSWF/SWF/rarelityGetStr.swf",
            "uniSWF/SWF/rarelityStar.swf"
        }, () => {
            StartCoroutine("WaitAndStart");
        });
    }

    IEnumerator WaitAndStart() {
        yield return StartCoroutine(LoadAssetBundle("scout_sf.swf"));
        root = new MovieClip("Resources/scout_sf.swf:root");
        PrepareMc();
        // Each wait polls every 0.05 s; the LoadUnitImage coroutines fill the dictionaries in any
        // order, so only the sizes are compared.
        while (true) {
            if (ids.Count <= largeImages.Count) break;
            yield return new WaitForSeconds(0.05f);
        }
        while (true) {
            if (ids.Count <= largeNsImages.Count) break;
            yield return new WaitForSeconds(0.05f);
        }
        // Passes at once when no background was chosen; otherwise it waits for LoadBgTexture to
        // set bgTexture.
        while (true) {
            if (bgTextureName == String.Empty || bgTexture != null) break;
            yield return new WaitForSeconds(0.05f);
        }
        if (gotoTopIfPrepareFaild) {
            if (AssetResources.instance.IsError()) {
                Destroy(gameObject);
                SingletonAppMonoBehaviour<Common>.instance.modal.AssetDownloadErrorModal(() => {
                    SingletonAppMonoBehaviour<Common>.instance.InitAndGotoTop();
                });
            }
        }

        if (onPlay != null) onPlay();

        if (bgTexture != null) {
            // The background sprites sit on child movies that exist at frames 14 and 1, so the
            // timeline moves to each frame to reach its sprite before drawing.
            var _sprite = root.getChildAt<MovieClip>(0).getChildAt<Sprite>(0);
            _sprite.graphics.clear();
            _sprite.graphics.drawRectUV(bgTexture, new Rect(0, 0, 1, 1), new Rect(0, 0, bgTexture.width, bgTexture.height));
            root.setFrame(14);

            _sprite = root.getChildAt<MovieClip>(1).getChildAt<Sprite>(0);
            _sprite.graphics.clear();
            _sprite.graphics.drawRectUV(bgTexture, new Rect(0, 0, 1, 1), new Rect(0, 0, bgTexture.width, bgTexture.height));
            root.setFrame(1);
        }
        canvas.stage.addChild(root);

        ShowTicketScene();
    }

    void PrepareMc() {
        AssetResources.instance.ClearError();
        foreach (var _document in documents) {
            // Ids repeated across entries are loaded only once, and both the staged and the
            // no-stage image are requested for each id.
            var _id = _document.s("id", String.Empty);
            if (!ids.Contains(_id)) {
                ids.Add(_id);
                StartCoroutine(LoadUnitImage(_id, true));
                StartCoroutine(LoadUnitImage(_id, false));
            }
        }

        index = 0;
        // Random.Range with int bounds returns 0 to 99, so a test of at most 50 passes for 51 of
        // the 100 values.
        float _rand;
        foreach (var _document in documents) {
            var _rarityValue = _document.i("rare_type_id", 0);
            var _rarityString = "N";
            switch (_rarityValue) {
            case 10: _rarityString = "N"; break;
            case 20: _rarityString = "R"; break;
            case 30: _rarityString = "HR"; break;
            // An SR entry picks the evening background about half the time, and only if none has
            // been chosen yet, so a background set earlier wins over later SR rolls.
            case 40: 
                _rarityString = "SR";
                if (bgTextureName == String.Empty) {
                    _rand = UnityEngine.Random.Range(0, 100);
                    if (_rand <= 50f) {
                        bgTextureName = "common/bg-scout_evening_fs_128";
                    }
                }
                break;
            // A UR roll of 0 to 50 sets night even over an earlier choice, a roll of 51 to 75 sets
            // evening only if nothing has been chosen, and a roll of 76 to 99 leaves the choice as
            // it is. For example, an SR entry rolling 40 followed by a UR entry rolling 60 ends
            // with evening.
            case 50:
                _rarityString = "UR";
                _rand = UnityEngine.Random.Range(0, 100);
                if (_rand <= 50f) {
                    bgTextureName = "common/bg-scout_night_fs_128";
                } else if (_rand <= 75f && bgTextureName == String.Empty) {
                    bgTextureName = "common/bg-scout_evening_fs_128";
                }
                break;
            }
            if (!rareTypeGets.ContainsKey(_rarityString)) {
                var _get = "uniSWF/SWF/rarelityGetStr.swf:get" + _rarityString + "_mc";
                rareTypeGets.Add(_rarityString, _get);
                var _star = "uniSWF/SWF/rarelityStar.swf:reality" + _rarityString + "_mc";
                rareTypeStars.Add(_rarityString, _star);
            }
            rareTypes.Add(_rarityString);
            choicedCount += _document.i("choiced_count", 1);
        }
        // force_bg_image on the first entry overrides any random choice.
        if (0 < documents.Count && documents[0].has("force_bg_image")) {
            bgTextureName = documents[0].s("force_bg_image", String.Empty);
        }
        if (bgTextureName == String.Empty) {
            bgTexture = null;
        } else {
            StartCoroutine(LoadBgTexture());
        }
    }

    IEnumerator LoadBgTexture() {
        AssetResources.instance.LoadAssetBundleByName(bgTextureName);
        while (!AssetResources.instance.IsRequestDone(bgTextureName)) {
            yield return new WaitForSeconds(0.05f);
        }
        bgTexture = AssetResources.instance.GetContents<Texture>(bgTextureName, String.Empty);
    }

    /// <summary>
    /// _noStage picks the unit_large_ns_ bundle instead of unit_large_; the two textures are stored
    /// under the same id in separate dictionaries.
    /// </summary>
    IEnumerator LoadUnitImage(string _id, bool _noStage) {
        string _assetName;
        if (_noStage) {
            _assetName = "unit/unit_large_ns_" + _id;
        } else {
            _assetName = "unit/unit_large_" + _id;
        }

        AssetResources.instance.LoadAssetBundleByName(_assetName);
        while (!AssetResources.instance.IsRequestDone(_assetName)) {
            yield return new WaitForSeconds(0.1f);
        }
        var _texture = AssetResources.instance.GetContents<Texture>(_assetName, String.Empty);
        // The no-stage bundle is always recorded for unloading, but the staged bundle is recorded
        // only if ids held more than one id when this load finished, so with a single unit the
        // staged bundle stays loaded after OnDestroy.
        if (_noStage || 1 < ids.Count) {
            assetBundleNames.Add(_assetName);
        }
        if (_noStage) {
            largeNsImages.Add(_id, _texture);
        } else {
            largeImages.Add(_id, _texture);
        }
    }

    void ShowTicketScene() {
        // Each frame script in this class replaces itself with a no-op on its first run, so it
        // fires once per registration even if the frame is reached again.
        root.addFrameScript(24, (e) => {
            root.addFrameScript(24, (_e) => {
                return;
            });
            root.stop();
            // The timeline stops on the ticket until a tap; the handler clears onClick before
            // acting.
            ShowTwincle(2);
            onClick = () => {
                onClick = null;
                common.audioManager.PlaySE("sound/S-35", 1f, 0f, 1f);
                StopTwincle();
                ShowUnitGetScene();
            };
        });
    }

    void ShowUnitGetScene() {
        HideUI();
        StopTwincle();
        if (documents.Count <= index) {
            Finish();
            return;
        }
        document = documents[index];
        var _id = document.s("id", String.Empty);
        // A positive duplicated_count_diff marks the unit for the extra awake scene at frame 95.
        var _convert = false;
        if (0 < document.i("duplicated_count_diff", 0)) {
            _convert = true;
        }
        var _rookieImage = largeImages[_id];
        var _beforeFrame = root.currentFrame;
        Sprite _sprite;

        // The unit sprites exist only on frames 54, 65 and 95, so the timeline moves to each of
        // them to draw and is then put back at _beforeFrame before playback resumes.
        root.setFrame(54);
        float _scaleRate = 1f;
        // The drawn size is the texture size times 4/3 when shouldHdpi is set, so a 512-pixel-wide
        // image is drawn about 682.67 wide.
        if (AssetResources.instance.shouldHdpi) _scaleRate = 1.3333334f;
        _sprite = root.getChildAt<MovieClip>(2).getChildAt<Sprite>(0);
        _sprite.graphics.clear();
        // The silhouette draws the no-stage texture through the Custom/Black shader but takes its
        // size from the staged image.
        var _material = new Material(Shader.Find("Custom/Black"));
        _material.mainTexture = largeNsImages[_id];
        _sprite.graphics.drawRectUV(_material, new Rect(0, 0, 1, 1), new Rect(0, 0, largeImages[_id].width * _scaleRate, largeImages[_id].height * _scaleRate));
        root.setFrame(65);
        _sprite = root.getChildAt<MovieClip>(2).getChildAt<Sprite>(0);
        _sprite.graphics.clear();
        _sprite.graphics.drawRectUV(_rookieImage, new Rect(0, 0, 1, 1), new Rect(0, 0, _rookieImage.width * _scaleRate, _rookieImage.height * _scaleRate));
        if (_convert) {
            root.setFrame(95);
            _sprite = root.getChildAt<MovieClip>(4).getChildAt<Sprite>(0);
            _sprite.graphics.clear();
            _sprite.graphics.drawRectUV(_rookieImage, new Rect(0, 0, 1, 1), new Rect(0, 0, _rookieImage.width * _scaleRate, _rookieImage.height * _scaleRate));
        }
        root.setFrame(_beforeFrame);

        // The first unit plays from frame 25, right after the ticket; later units skip straight to
        // frame 54.
        if (index == 0) {
            root.gotoAndPlay(25);
        } else {
            root.gotoAndPlay(54);
        }
        loopCount = document.i("choiced_count", 1);
        SetRootMcCallbacks(_convert, true);
    }

    /// <summary>
    /// Registers the frame scripts for one showing and raises shownCount. It is called again for
    /// each replay. The label and star clips are built at once from rareTypes[index] and are added
    /// to the stage at frames 65 and 75.
    /// </summary>
    void SetRootMcCallbacks(bool _awaked, bool _firstTime) {
        shownCount++;
        var _getMc = CreateRareTypeGet();
        root.addFrameScript(65, (e) => {
            root.addFrameScript(65, (_e) => {
                return;
            });
            canvas.stage.addChild(_getMc);
            // SR and UR play a different sound from the other rarities.
            if (rareTypes[index] == "SR" || rareTypes[index] == "UR") {
                common.audioManager.PlaySE("sound/S-37", 1f, 0f, 1f);
            } else {
                common.audioManager.PlaySE("sound/S-36", 1f, 0f, 1f);
            }
        });
        var _starMc = CreateRareTypeStar();
        root.addFrameScript(75, (e) => {
            root.addFrameScript(75, (_e) => {
                return;
            });
            canvas.stage.addChild(_starMc);
            canvas.stage.addChild(CreateStarMove());
            onClick = () => {
                onClick = null;
                // With choiced_count 3, the first two taps replay the unit from frame 54 with
                // newly registered scripts, and the third tap moves on to the awake scene or the
                // next unit.
                if (1 < loopCount) {
                    Debug.Log("loopCount: " + loopCount);
                    loopCount--;
                    SetRootMcCallbacks(_awaked, false);
                    root.gotoAndPlay(54);
                    canvas.stage.removeChild(_getMc);
                    canvas.stage.removeChild(_starMc);
                    return;
                }
                canvas.stage.removeChild(_getMc);
                canvas.stage.removeChild(_starMc);
                if (_awaked) {
                    ShowUI();
                    ShowUnitAwakeScene();
                } else {
                    index++;
                    ShowUnitGetScene();
                }
            };
        });
        root.addFrameScript(80, (e) => {
            root.addFrameScript(80, (_e) => {
                return;
            });
            // The newcomer badge shows only on the first showing, not on replays.
            if (_firstTime && document.b("newcomer", false)) {
                root.getChildAt<MovieClip>(4).getChildAt<MovieClip>(0).getChildAt<Sprite>(0).visible = true;
            } else {
                root.getChildAt<MovieClip>(4).getChildAt<MovieClip>(0).getChildAt<Sprite>(0).visible = false;
            }
            ShowTwincle(2);
        });
        root.addFrameScript(94, (e) => {
            root.addFrameScript(94, (_e) => {
                return;
            });
            // Playback halts here, but the onClick set at frame 75 can already advance the scene
            // before this frame is reached.
            root.stop();
            ShowUI();
        });
    }

    void ShowUnitAwakeScene() {
        StopTwincle();
        // Plays from frame 95, where ShowUnitGetScene drew the unit when _convert was set; a tap
        // moves on only after frame 103 has set onClick, and the timeline stops at 120.
        root.gotoAndPlay(95);
        root.addFrameScript(103, (e) => {
            root.addFrameScript(103, (_e) => {
                return;
            });
            common.audioManager.PlaySE("sound/S-39", 1f, 0f, 1f);
            onClick = () => {
                onClick = null;
                index++;
                ShowUnitGetScene();
            };
        });
        root.addFrameScript(105, (e) => {
            root.addFrameScript(105, (_e) => {
                return;
            });
            canvas.stage.addChild(CreateStarMove());
            ShowTwincle(2);
        });
        root.addFrameScript(120, (e) => {
            root.addFrameScript(120, (_e) => {
                return;
            });
            root.stop();
        });
    }

    /// <summary>
    /// Child looping is turned off and the clip stops itself at frame 11, so the effect plays once
    /// and then holds that frame.
    /// </summary>
    MovieClip CreateStarMove() {
        var _mc = new MovieClip("uniSWF/SWF/starMove.swf:root");
        for (int i = 0; i < _mc.numChildren; i++) {
            _mc.getChildAt<MovieClip>(i).looping = false;
        }
        _mc.addFrameScript(11, (e) => {
            _mc.stop();
        });
        _mc.x = 568f;
        _mc.y = 320f;
        return _mc;
    }

    MovieClip CreateRareTypeStar() {
        // Looping is turned off on the children present at frames 10 and 13, and the clip is then
        // reset to frame 1 so it plays once from the start.
        var _mc = new MovieClip(rareTypeStars[rareTypes[index]]);
        _mc.setFrame(10);
        for (int i = 0; i < _mc.numChildren; i++) {
            _mc.getChildAt<MovieClip>(i).looping = false;
        }
        _mc.setFrame(13);
        for (int i = 0; i < _mc.numChildren; i++) {
            _mc.getChildAt<MovieClip>(i).looping = false;
        }
        _mc.looping = false;
        _mc.setFrame(1);
        return _mc;
    }

    MovieClip CreateRareTypeGet() {
        var _mc = new MovieClip(rareTypeGets[rareTypes[index]]);
        _mc.looping = false;
        return _mc;
    }

    void ShowUI() {
        // shownCount includes replays, so the counter rises with every showing, not only once per
        // entry.
        countLabel.text = String.Format("{0}/{1}", shownCount, choicedCount);
        countLabel.gameObject.SetActive(true);
        skipButton.gameObject.SetActive(true);
    }

    void HideUI() {
        countLabel.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
    }
}
