/*
 * Powers up one monster: it resolves the monster's size category, lets the player choose how many
 * powerup items to spend, previews the resulting stats and sends the request. The overridden
 * properties answer from a ScaleCategory resolved in Init, so Init must run before anything reads
 * them. Show loads the monster's animation from asset bundles in a coroutine. ExecuteButton sends
 * the count to the server, plays an effect and then hides, while hideable blocks Hide until the
 * response arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Galvitia;

public class MonsterPowerupModal : PowerupModal
{
    /// <summary>
    /// Null until Init resolves it from the document; only powerupItem checks for null.
    /// </summary>
    private ScaleCategory scaleCategory;

    protected override PowerupItem powerupItem
    {
        get
        {
            return scaleCategory == null ? null : scaleCategory.powerupItem;
        }
    }

    protected override bool isMax
    {
        get
        {
            return scaleCategory.isMaxScale;
        }
    }

    protected override decimal currentLevelScale
    {
        get
        {
            return scaleCategory.scale;
        }
    }

    protected override string currentCategory
    {
        get
        {
            return scaleCategory.name;
        }
    }

    protected override decimal LevelScaleWhenPowerup(int count)
    {
        return scaleCategory.ScaleWhenPowerup(count);
    }

    protected override string CategoryWhenPowerup(int count)
    {
        return scaleCategory.CategoryWhenPowerup(count);
    }

    protected override int maxItemForNextCategory
    {
        get
        {
            return scaleCategory.maxItemForNextCategory;
        }
    }

    public Script_SpriteStudio_PartsRoot sprite;
    public Transform tempPanelTr;

    public override void Init(Document _doc, PageBase _parentPage)
    {
        base.Init(_doc, _parentPage);
        scaleCategory = Monster.GetScaleCategory(document);
        // The count starts at the owned item count, capped at the number needed for the next
        // category, or 0 when none are owned. For example, owning 12 with 5 needed gives 5, and
        // owning 3 gives 3.
        count = powerupItem.HasCount() <= 0 ? 0 : (int)Mathf.Min(scaleCategory.maxItemForNextCategory, powerupItem.HasCount());
        // Enabled here; UpdateLabel then sets each button from CanPowerup and the count.
        powerupButton.isEnabled = true;
        upButton.isEnabled = true;
        downButton.isEnabled = true;
        UpdateLabel();
        InitDisplay();
    }

    public override void Show(Action _callback = null)
    {
        base.Show(_callback);

        // Loads the monster after base.Show, so the dialog is shown before the sprite is ready.
        StartCoroutine("LoadMonster");
    }

    IEnumerator LoadMonster()
    {
        var _pos = new Vector3(-100f, -30f, -5f);

        string assetName = "monster/monster_" + document.s("id");
        string contentName = "monster_" + document.s("id");
        SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(assetName);
        SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName("common/ssshader");
        // Waits a frame at a time until both the monster bundle and the shared shader bundle
        // report done; this loop has no timeout.
        while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(assetName)
            || !SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone("common/ssshader"))
        {
            yield return null;
        }
        // An empty container under tempPanelTr holds the sprite; it is added to objects once set
        // up.
        var baseObj = new GameObject();
        baseObj.transform.parent = tempPanelTr;
        var prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<GameObject>(assetName, contentName);
        sprite = SSHelper.InitAssetBundle(prefab, baseObj.transform).Root;
        baseObj.transform.localPosition = _pos;
        baseObj.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        WaitMonster();
        objects.Add(baseObj);
    }

    /// <summary>
    /// Plays the animation named "s" with PlayTimes set to 0; returns early if no sprite root was
    /// produced.
    /// </summary>
    private void WaitMonster()
    {
        if (sprite == null)
        {
            return;
        }
        sprite.AnimationNo = sprite.AnimationGetIndexNo("s");
        sprite.PlayTimes = 0;
    }

    protected override void InitDisplay()
    {
        nameLabel.text = document.s("name");
        // Four lines: category, scale to three decimals, then hp and seed_at with group
        // separators.
        currentLabel.text = string.Format("{0}\n{1}\n{2}\n{3}", currentCategory, currentLevelScale.ToString("N3"), document.i("hp").ToString("N0"), document.i("seed_at").ToString("N0"));
        if (powerupItem != null)
        {
            itemNameLabel.text = string.Format("<{0}>", powerupItem.name);
            maxItemCountLabel.text = powerupItem.HasCount().ToString("N0");
			itemSprite.spriteName = string.Format("questdrop_powerup_item_{0}", powerupItem.id);
        }
        // With no items owned the warning label is turned off.
        if (powerupItem.HasCount() <= 0)
        {
            warningLabel.enabled = false;
        }
        else
        {
            CanPowerup(true);
        }
    }

    protected override void UpdateLabel()
    {
        var _nextScale = LevelScaleWhenPowerup(count);
        // Preview stats for the chosen count, both floored: attack scales as base × scale^2.36, HP
        // as base × scale. For example, at scale 1.2, base_seed_at 100 gives floor(153.7) = 153
        // and base_hp 1000 gives 1200.
        var _nextSpeedAttack = Mathf.FloorToInt(document.i("base_seed_at") * Mathf.Pow((float)_nextScale, 2.36f));
        var _nextHp = Mathf.FloorToInt((float)(document.i("base_hp") * _nextScale));
        nextCountLabel.text = string.Format("{0}\n{1}\n{2}\n{3}", CategoryWhenPowerup(count), _nextScale.ToString("N3"), _nextHp.ToString("N0"), _nextSpeedAttack.ToString("N0"));
        countLabel.text = string.Format(Localization.instance.Get("C_POWERUPMODAL_FORMAT_ITEM_NUM"), count.ToString("N0"));
        // Up and down each follow CanPowerup in their direction; powerup needs a count above 0.
        upButton.isEnabled = CanPowerup(true);
        downButton.isEnabled = CanPowerup(false);
        if (powerupItem.HasCount() <= 0)
        {
            warningLabel.enabled = false;
        }
        else
        {
            CanPowerup(true);
        }
        powerupButton.isEnabled = 0 < count;
    }

    #region Executer
    private bool isExecuting = false;
    /// <summary>
    /// isExecuting stays true from the click until the effect finishes or the request fails, so
    /// repeated presses send only one request.
    /// </summary>
    public void ExecuteButton()
    {
        if (isExecuting)
        {
            return;
        }
        isExecuting = true;

        powerupButton.isEnabled = false;
        upButton.isEnabled = false;
        downButton.isEnabled = false;

        var _url = Setting.getBaseURL() + string.Format("/user_monsters/powerup?uuid={0}&powerup_item_id={1}&count={2}", document.s("uuid"), powerupItem.id, count);

        // Hide does nothing until the response arrives.
        hideable = false;
        JSONRequester.GetFromServer(_url, new Action<JSONObject>(_json =>
        {
            hideable = true;
            bool _errorDisplay = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true);
            // On a filtered error, the controls are re-enabled and a retry is allowed. On success,
            // the SWF effect plays a sound at frame 5, then at frame 20 removes itself, hides the
            // dialog and clears isExecuting.
            if (_errorDisplay)
            {
                powerupButton.isEnabled = true;
                upButton.isEnabled = true;
                downButton.isEnabled = true;
                isExecuting = false;
            }
            else
            {
                // スワフ表示
                var _swf = SingletonAppMonoBehaviour<Common>.instance.ShowSWF(this.transform, "uniSWF/SWF/seedSizeUp.swf", "root", 23, false);
                _swf.AddFrameScript(5, new Action(() =>
                {
                    SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-45");
                }));
                _swf.AddFrameScript(20, new Action(() =>
                {
                    Destroy(_swf.gameObject);
                    this.Hide();
                    isExecuting = false;
                }));
            }
        }));
    }
    #endregion
    #region Basic
    public override void Hide()
    {
        // Ignored while a request is pending; otherwise destroys the sprite root before the base
        // Hide.
        if (!hideable)
        {
            return;
        }
        if (sprite != null)
        {
            Destroy(sprite.gameObject);
            sprite = null;
        }
        base.Hide();
    }
    #endregion
}
