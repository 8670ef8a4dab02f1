/*
 * Shows the detail page for one user-owned unit. It waits for the cached user_units and
 * user_monsters data, finds the unit by the id in the page message and then the monster attached
 * to it. It fills labels, rune icons, images and two radar charts from those two documents.
 * Buttons either open confirmation modals that send a server path (leader, helper, monster equip
 * or unequip, skill removal, lock) or stack other pages. Cache updates for either key reload both
 * documents and redraw everything, and the guts slider changes the attack timing of the preview
 * animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Uses members inherited from DetailPageBase such as pieceId, detailImage, motionNameLabel,
/// sprite, motionCoroutine, attackSec and attackSpeed; LoadDocuments must run before any display
/// method, because they all read unitDocument and monsterDocument.
/// </summary>
public class UserUnitDetail : DetailPageBase
{
    // Title
    public UILabel nameLabel;
    public UILabel rightLabel;
    public UILabel descriptionLabel;
    public UIImageButton compositeButton;
    public UIImageButton setLeaderButton;
    public UIImageButton setHelperButton;
    public UIImageButton storyButton;

    // Container1 - Center
    public UISprite icon1Sprite;
    public UISprite icon2Sprite;
    // Container1 - Left
    public UIImageButton monsterInfoButton;
    public UILabel monsterInfoLeftLabel;
    public UILabel monsterInfoRareTypeLabel;
    public UILabel monsterInfoCenterLabel;
    // Container1 - Right
    public UIImageButton skillInfoButton;
    /// <summary>
    /// Two atlases are needed because SetIconRune takes equipped skill icons from runeAtlas but the
    /// blank slot icon from emptyRuneAtlas.
    /// </summary>
    public UIAtlas emptyRuneAtlas;
    public UIAtlas runeAtlas;
    public UISprite skillInfoSprite1;
    public UISprite skillInfoSprite2;
    public UISprite skillInfoSprite3;
    public UISprite skillInfoSprite4;
    public UISprite skillInfoSprite5;
    public UISprite skillInfoSprite6;

    // Container2
    public UILabel statusRaderChartLeftLabel;
    public UILabel statusRaderChartRightLabel;
    public UILabel statusRaderChartCenterLabel;
    public Transform statusRaderChartBaseTr;
    // Container3
    public UILabel attrRaderChartLeftLabel;
    public UILabel attrRaderChartRightLabel;
    public UILabel attrRaderChartCenterLabel;
    public Transform attrRaderChartBaseTr;

    // Container4
    public UILabel summaryLeftLabel;
    public UILabel summaryRightLabel;
    public UILabel summaryRareTypeLabel;
    public UILabel summaryCenterLabel;
    public UITexture unitImage;
    public UITexture monsterIconImage;

    //Container8
    public GameObject levelupModalPrefab;

    /// <summary>
    /// Set by LoadDocuments. monsterDocument is the user_monsters row whose uuid matches the unit's
    /// monster_uuid, and the code treats Count 0 as "no monster attached".
    /// </summary>
    public Document unitDocument;
    public Document monsterDocument;

    /// <summary>
    /// Each flag is true only between a button press and either its release or the 0.5-second timer
    /// firing, whichever comes first; that order decides tap versus long press.
    /// </summary>
    private bool waitingForReleaseMonster = false;
    private bool waitingForReleaseSkill = false;

    /// <summary>
    /// Kept between 1 and 11 by SetGuts; 1 means no speed-up.
    /// </summary>
    private int guts = 1;

    public UILabel attackBtnLabel;

    /*
     * Public Methods
     */
    public override IEnumerator OnPrepare()
    {
        // Both caches must be ready before LoadDocuments, since it looks up rows in both tables.
        yield return StartCoroutine(common.cache.WaitForData("user_monsters"));
        yield return StartCoroutine(common.cache.WaitForData("user_units"));

        LoadDocuments();
        // An unknown unit id yields an empty document, so the page is cancelled instead of shown
        // with blank data.
        if (unitDocument.Count <= 0)
        {
            common.CancelShowPage();
            yield break;
        }
    }

    public override void LoadDocuments()
    {
        // Requires the page message to carry an "id" entry; the same value keys the user_units
        // lookup below.
        pieceId = pageMessage.data["id"];

        unitDocument = common.cache.FindByKey("user_units", "id", pieceId);
        pieceParameter = new PieceParameter(unitDocument);
        unitRange = new TriggerRange(null, unitDocument);
        // The monster lookup depends on the unit row, so it has to follow the unit lookup.
        monsterDocument = common.cache.FindByKey("user_monsters", "uuid", unitDocument.s("monster_uuid"));
    }

    public override IEnumerator OnShow()
    {
        LoadDisplayByDocuments();
        // Started by string name, so the chart is drawn after a short delay rather than in this
        // frame.
        StartCoroutine("DrawChartDelay");
        
        if (detailSelectListParts != null)
        {
            // When the selection list settles on child 1, the idle checkbox is ticked so that view
            // starts on the idle motion.
            detailSelectListParts.afterCenterOnChildCallback = (_centerNo) =>
            {
                if (_centerNo == 1)
                {
                    idleCheckBox.isChecked = true;
                }
            };
        }
        yield break;
    }
    public override IEnumerator OnLoad()
    {
        // The SelectListParts sits on the parent of the radar chart panel; centering here snaps
        // the list to a child once the page loads.
        SelectListParts _selectList = raderChartDraggablePanel.transform.parent.gameObject.GetComponent<SelectListParts>();
        _selectList.SetCenterOnChild();

        yield break;
    }

    public override void OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        //若不是异步请求，页面销毁后，异步请求回包可能造成错误！
        //使用transactionId解决请求回应是否是本页面发送的网络请求
        if (lastTransactionId == _transactionId)
        {
            return;
        }
        else
        {
            lastTransactionId = _transactionId;
        }

        // Only updates to the two tables this page reads cause a reload; any other key is ignored
        // after the transaction id is recorded.
        if (_key == "user_units" || _key == "user_monsters")
        {
            LoadDocuments();
            LoadDisplayByDocuments();
            StartCoroutine("DrawChartDelay");
        }
    }

    public override void LoadDisplayByDocuments()
    {
        string _str = string.Empty;

        nameLabel.text = string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_UNIT_NAME"), unitDocument.s("name"), unitDocument.s("age"));

        // Units without a prefix show only the main name; otherwise the prefix goes in brackets on
        // its own line above it.
        if (unitDocument.s("prefix_name") == string.Empty) {
            motionNameLabel.text = string.Format("{0}", unitDocument.s("main_name"));
        } else {
            motionNameLabel.text = string.Format("[{0}]\n{1}", unitDocument.s("prefix_name"), unitDocument.s("main_name"));
        }

        rightLabel.text = string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_UNIT_SUMMARY"),
            common.cache.Enum("country", unitDocument.s("country_id"), "name"),
            unitDocument.s("profession"),
            common.cache.Enum("sex", unitDocument.s("sex_id"), "name"),
            unitDocument.s("age"),
            unitDocument.s("favorite"),
            unitDocument.s("personality")
            );

        common.header.UpdateTitleLabel(unitDocument.s("name"), "- Unit -");
        // Clears the background mask and then anchors it to the radar chart panel's transform.
        common.background.ChangeBackgroundMask(null);
        common.background.UpdateMaskTr(raderChartDraggablePanel.transform);

        // With no monster attached, the centre label shows the "no monster" text, the side labels
        // get a single space, and the icon is hidden.
        if (monsterDocument.Count <= 0)
        {
            this.SetLabel(Localization.instance.Get("C_USERUNITDETAIL_STATE_NO_SET_MONSTER"), monsterInfoCenterLabel);
            this.SetLabel(" ", monsterInfoLeftLabel);
            this.SetLabel(" ", monsterInfoRareTypeLabel);
            monsterIconImage.gameObject.SetActive(false);
        }
        else {
            this.SetLabel(monsterDocument.s("rare_type_name"), monsterInfoRareTypeLabel);
            _str = string.Format("{0}\n\n{1}", monsterDocument.s("name"), monsterDocument.s("category_str"));
            this.SetLabel(_str, monsterInfoLeftLabel);
            this.SetLabel(" ", monsterInfoCenterLabel);
            monsterIconImage.gameObject.SetActive(true);
            StartCoroutine(this.SetImageAsset("monster/monster_square_" + monsterDocument.s("id"), monsterIconImage));
        }

        // skill_slot_count is how many slots the unit has and the skills list is how many are
        // filled; SetIconRune uses both to choose each of the six sprites.
        int _skillSlotCount = unitDocument.i("skill_slot_count");
        List<Document> _skillDocuments = unitDocument.docs("skills");
        SetIconRune(_skillDocuments, _skillSlotCount, 0, skillInfoSprite1);
        SetIconRune(_skillDocuments, _skillSlotCount, 1, skillInfoSprite2);
        SetIconRune(_skillDocuments, _skillSlotCount, 2, skillInfoSprite3);
        SetIconRune(_skillDocuments, _skillSlotCount, 3, skillInfoSprite4);
        SetIconRune(_skillDocuments, _skillSlotCount, 4, skillInfoSprite5);
        SetIconRune(_skillDocuments, _skillSlotCount, 5, skillInfoSprite6);

        string _weapon = common.cache.Enum("weapon", unitDocument.s("weapon_id"), "name");
        string _level = string.Format("{0}/{1}", unitDocument.s("level"), unitDocument.s("max_level"));
        // Compared as strings, so "10/10" is shown wrapped in the colour tag [ff4848]...[-], which
        // draws it in red.
        if (unitDocument.s("level") == unitDocument.s("max_level"))
        {
            _level = string.Format("[ff4848]{0}[-]", _level);
        }

        // duplicated_count and attackable_count fall back to "0" and bonus_sp to "-" when the key
        // is absent.
        _str = string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_UNIT_SUMMARY_2"),
            unitDocument.s("attr_name"),
            _level,
            unitDocument.s("hp_growth_type_name"),
            unitDocument.s("duplicated_count", "0"),
            unitDocument.s("bonus_sp", "-"),
            unitDocument.s("weapon"),
            _weapon,
            unitDocument.s("attackable_count", "0")
        );
        this.SetLabel(_str, summaryRightLabel);
        this.SetLabel(unitDocument.s("rare_type_name"), summaryRareTypeLabel);
        StartCoroutine(this.SetImageAsset("unit/unit_large_" + unitDocument.s("id"), unitImage));

        // attack_ms is read through sec and printed with two decimals, while the other stats are
        // whole numbers with group separators.
        _str = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}",
            unitDocument.f("hp").ToString("N0"),
            unitDocument.f("at").ToString("N0"),
            unitDocument.f("speed").ToString("N0"),
            unitDocument.sec("attack_ms").ToString("N2"),
            unitDocument.f("reach").ToString("N0"),
            unitDocument.f("taghness").ToString("N0")
            );
        this.SetLabel(_str, statusRaderChartRightLabel);

        // Rates are fractions; a fire_rate of 1.3 becomes Mathf.RoundToInt(130) and shows as
        // "130%".
        _str = string.Format("{0}%\n{1}%\n{2}%\n{3}%\n{4}%",
            Mathf.RoundToInt(unitDocument.f("fire_rate") * 100),
            Mathf.RoundToInt(unitDocument.f("water_rate") * 100),
            Mathf.RoundToInt(unitDocument.f("wind_rate") * 100),
            Mathf.RoundToInt(unitDocument.f("light_rate") * 100),
            Mathf.RoundToInt(unitDocument.f("dark_rate") * 100)
            );
        this.SetLabel(_str, attrRaderChartRightLabel);

        //Container6
        StartCoroutine(this.SetImageAsset("unit/unit_large_" + unitDocument.s("id"), detailImage));
        // Replaces the name-and-age text set at the top of this method with the plain name.
        nameLabel.text = unitDocument.s("name");
        // The description holds a literal backslash followed by n; this turns each one into a real
        // line break.
        descriptionLabel.text = unitDocument.s("description").Replace(@"\n", "\n");

        // Records where the detail image sits now, after the image load has been started, as its
        // base position.
        detailImageOriginalPosition = detailImage.transform.localPosition;

        // The story button is shown only when the unit has a story_id; OnStoryButton checks the
        // same thing again.
        storyButton.gameObject.SetActive(unitDocument.s("story_id") != string.Empty);

        // Leader and helper buttons are disabled when this unit already has that role for the
        // user, so the same request cannot be sent twice.
        if (common.user.i("leader_unit_id") == unitDocument.i("id"))
        {
            setLeaderButton.isEnabled = false;
        }
        else
        {
            setLeaderButton.isEnabled = true;
        }
        if (common.user.i("helper_unit_id") == unitDocument.i("id"))
        {
            setHelperButton.isEnabled = false;
        }
        else
        {
            setHelperButton.isEnabled = true;
        }

        compositeButton.isEnabled = true;

        //ロックボタン
        SetProtectButtonSprite(unitDocument.b("protected"));

        // The unit's animated model is loaded only on the first show, not on every refresh from a
        // cache update.
        if (firstTimeShow)
        {
            StartCoroutine(LoadUnit(unitDocument));
        }
    }
    IEnumerator DrawChartDelay()
    {
        // Waits 0.1 seconds before drawing, so labels and layout set in the same frame are in
        // place first.
        yield return new WaitForSeconds(0.1f);

        Color _color = GetColorOfAttr(unitDocument.i("attr_id"));

        // Each stat is divided by a fixed maximum to get the chart fraction; hp 3000 gives 0.5,
        // and attack_ms 1500 gives 1 - 0.25 = 0.75, so a shorter attack time plots further out.
        List<float> _percents = new List<float>()
        {
            unitDocument.f("hp") / 6000f,
            unitDocument.f("speed") / 100f,
            1 - unitDocument.f("attack_ms") / 6000f,
            unitDocument.f("at") / 6000f,
            unitDocument.f("reach") / 200f,
            unitDocument.f("taghness") / 100f,
        };

        DrawChart(statusRaderChartBaseTr, _percents, 35f, _color);

        // The attribute axes share a divisor of 1.95; a rate of 1.3 plots at about 0.667 of the
        // radius.
        _percents = new List<float>()
        {
            unitDocument.f("fire_rate") / 1.95f,
            unitDocument.f("water_rate") / 1.95f,
            unitDocument.f("wind_rate") / 1.95f,
            unitDocument.f("light_rate") / 1.95f,
            unitDocument.f("dark_rate") / 1.95f,
        };
        DrawChart(attrRaderChartBaseTr, _percents, 33f, _color);
    }

    public override IEnumerator OnDispose()
    {
        // Removes the chart objects that DrawChart created under both base transforms, so they do
        // not pile up on the next show.
        foreach (Transform _child in statusRaderChartBaseTr)
        {
            Destroy(_child.gameObject);
        }
        foreach (Transform _child in attrRaderChartBaseTr)
        {
            Destroy(_child.gameObject);
        }
        yield break;
    }

    /// <summary>
    /// For slot _i: an equipped skill shows its rune icon, a slot within skill_slot_count but past
    /// the equipped list shows the blank rune, and a slot past the count is hidden. With 2 skills
    /// and 4 slots, indices 0-1 get runes, 2-3 get blanks, and 4-5 are hidden.
    /// </summary>
    public void SetIconRune(List<Document> _skillDocuments, int _skillSlotCount, int _i, UISprite _sprite)
    {
        string _str;
        if (_i < _skillDocuments.Count)
        {
            _str = "questdrop_skill_" + _skillDocuments[_i].s("skill_id");
            _sprite.atlas = runeAtlas;
            _sprite.spriteName = _str;
            // The two icon kinds differ in size, so scale and vertical offset are set per kind
            // (48x46.7 at y -11, or 28x28 at y -12).
            _sprite.transform.localScale = new Vector3(48f, 46.7f, 1f);

            Vector3 _pos = _sprite.transform.localPosition;
            _pos.y = -11f;
            _sprite.transform.localPosition = _pos;
        }
        else if (_i < _skillSlotCount) {
            _str = "icon-runen_blank";
            _sprite.atlas = emptyRuneAtlas;
            _sprite.spriteName = _str;
            _sprite.transform.localScale = new Vector3(28f, 28f, 1f);

            Vector3 _pos = _sprite.transform.localPosition;
            _pos.y = -12f;
            _sprite.transform.localPosition = _pos;
        }
        else
        {
            _sprite.gameObject.SetActive(false);
        }
    }

    //ボタンイベント
    private void OnSetLeaderButton()
    {
        common.modal.Init(Localization.instance.Get("C_USERUNITDETAIL_TITLE_SET_LEADER_CONF"), true);
        common.modal.SetBody(string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_SET_LEADER_CONF"), unitDocument.s("name")));
        string _path = "/user_units/set_leader?";
        _path += string.Format("id={0}", unitDocument.s("id"));
        // The modal sends the path when the user says yes; on success the button is disabled
        // because this unit is now the leader.
        common.modal.SetCallback(_path, (JSONObject json) =>
        {
            setLeaderButton.isEnabled = false;
        });
        common.modal.ShowYesNoModal();
    }

    private void OnSetHelperButton()
    {
        common.modal.Init(Localization.instance.Get("C_USERUNITDETAIL_TITLE_SET_HELPER_CONF"), true);
        common.modal.SetBody(string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_SET_HELPER_CONF"), unitDocument.s("name")));
        string _path = "/user_units/set_helper?";
        _path += string.Format("id={0}", unitDocument.s("id"));
        common.modal.SetCallback(_path, (JSONObject json) =>
        {
            setHelperButton.isEnabled = false;
        });
        common.modal.ShowYesNoModal();
    }

    private void OnCompositeButton()
    {
        // The levelup modal is parented under this page and given the current unit document before
        // it is shown.
        var _levelupModal = (GameObject)Instantiate(levelupModalPrefab);
        _levelupModal.transform.parent = transform;
        UnitLevelupModal _ulm = _levelupModal.GetComponent<UnitLevelupModal>();
        _ulm.Init(unitDocument);
        _ulm.Show();
    }

    /// <summary>
    /// Starts the long-press timer by string name so MonsterButtonRelease can stop it by the same
    /// name.
    /// </summary>
    private void MonsterButtonPress()
    {
        waitingForReleaseMonster = true;
        StartCoroutine("WaitForLongPressMonster");
    }

    /// <summary>
    /// Runs only if no release came within 0.5 seconds; clearing the flag first makes a later
    /// release do nothing.
    /// </summary>
    private IEnumerator WaitForLongPressMonster()
    {
        yield return new WaitForSeconds(0.5f);
        waitingForReleaseMonster = false;
        MonsterButtonLongPress();
    }

    /// <summary>
    /// A release before the timer fires finds the flag still set and counts as a tap.
    /// </summary>
    private void MonsterButtonRelease()
    {
        StopCoroutine("WaitForLongPressMonster");
        if (waitingForReleaseMonster)
        {
            waitingForReleaseMonster = false;
            MonsterButtonClick();
        }
    }

    private void MonsterButtonClick()
    {
        // Opens the monster list in single-select mode; a null page means it could not be shown,
        // so no callback is attached.
        var _nextMessage = new PageMessage("name=UserMonsters&method=Stack&mode=select&count=1");
        PageBase _page = common.ShowPage(_nextMessage);
        if (_page == null)
        {
            return;
        }
        bool _selected = false;
        // The _selected guard ignores a second selection while this callback body is still
        // running; it is reset at the end.
        _page.SetCallback("select", (_object) =>
        {
            if (_selected)
            {
                return;
            }
            _selected = true;
            ListRowBase _row = (ListRowBase)_object;
            Modal _modal = common.modal;
            // Picking the monster already attached to this unit offers to take it off; picking any
            // other monster offers to equip it.
            if (_row.document.s("unit_id") == unitDocument.s("id"))
            {
                _modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
                _modal.SetBody(string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_TAKE_OFF_MONSTER_CONF"),
                    unitDocument.s("name"),
                    _row.document.s("name"),
                    unitDocument.s("name"),
                    _row.document.s("name")
                ));
                string _OffPath = string.Format("/user_monsters/off?uuid={0}&unit_id={1}",
                    _row.document.s("uuid"),
                    unitDocument.s("id")
                );
                _modal.SetCallback(_OffPath, (JSONObject _json) =>
                {
                    common.CurrentPageCloseAndBack();
                });
                _modal.ShowYesNoModal();
            }
            else
            {
                _modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
                // A monster that already has unit_id belongs to some unit, so the overwrite
                // confirmation text is used instead of the plain set text.
                if (_row.document.has("unit_id"))
                {                    
                    _modal.SetBody(string.Format(Localization.instance.Get("COMMON_INFO_OVERWITE_CONF"), unitDocument.s("name"), _row.document.s("name")));
                }
                else
                {
                    _modal.SetBody(string.Format(Localization.instance.Get("COMMON_INFO_SET_CONF"), unitDocument.s("name"), _row.document.s("name")));
                }
                string onPath = string.Format("/user_monsters/on?uuid={0}&unit_id={1}",
                    _row.document.s("uuid"),
                    unitDocument.s("id"));
                _modal.SetCallback(onPath, (JSONObject _json) =>
                {
                    common.CurrentPageCloseAndBack();
                });
                _modal.ShowYesNoModal();
            }
            // Reset after the modal is shown, so a later selection is handled again.
            _selected = false;
        });
    }

    /// <summary>
    /// Long press removes the current monster without opening the list; with no monster attached it
    /// does nothing.
    /// </summary>
    private void MonsterButtonLongPress()
    {
        if (monsterDocument.Count > 0)
        {
            Modal _modal = common.modal;
            _modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
            _modal.SetBody(string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_TAKE_OFF_MONSTER_CONF_2"),
                unitDocument.s("name"),
                monsterDocument.s("name")
            ));
            string _OffPath = string.Format("/user_monsters/off?uuid={0}&unit_id={1}",
                monsterDocument.s("uuid"),
                unitDocument.s("id")
            );
            // No success callback is passed here, unlike the tap path, so the page stays open and
            // the unit is not left.
            _modal.SetCallback(_OffPath);
            _modal.ShowYesNoModal();
        }
    }

    private void SkillButtonPress()
    {
        waitingForReleaseSkill = true;
        StartCoroutine("WaitForLongPressSkill");
    }

    private IEnumerator WaitForLongPressSkill()
    {
        yield return new WaitForSeconds(0.5f);
        waitingForReleaseSkill = false;
        SkillButtonLongPress();
    }

    private void SkillButtonRelease()
    {
        StopCoroutine("WaitForLongPressSkill");
        if (waitingForReleaseSkill)
        {
            waitingForReleaseSkill = false;
            SkillButtonClick();
        }
    }

    private void SkillButtonClick()
    {
        // Passes this unit's numeric id to the skill page.
        var _nextMessage = new PageMessage("name=UserSkillsWithUnit2&method=Stack&unit_id=" + unitDocument.i("id"));
        common.ShowPage(_nextMessage);
    }

    private void SkillButtonLongPress()
    {
        // Only offers to remove all skills when at least one is equipped; the request is sent with
        // all=true for this unit.
        if (unitDocument.docs("skills").Count > 0)
        {
            Modal _modal = common.modal;
            _modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
            _modal.SetBody(string.Format(Localization.instance.Get("C_USERUNITDETAIL_INFO_TAKE_OFF_ALL_SKILL_CONF"),unitDocument.s("name")));
            string _path = "/user_skills/off?all=true";
            _path += "&unit_id=" + unitDocument.s("id");
            _modal.SetCallback(_path);
            _modal.ShowYesNoModal();
        }
    }

    private void OnStoryButton()
    {
        if (unitDocument.s("story_id") == string.Empty)
        {
            return;
        }
        // Resets the time scale to 1 before the story page opens, in case the guts preview changed
        // it.
        SetTimeScale(1f);
        var _nextMessage = new PageMessage("name=Story&base=Common/Pages/Story&method=Stack&autoDestroy=true&id=" + unitDocument.s("story_id") +
            "&title=" + unitDocument.s("name"));
        common.ShowPage(_nextMessage);
    }

    private void OnProtectButton()
    {
        Modal _modal = common.modal;
        _modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
        string _msg = string.Empty;
        if (unitDocument.b("protected"))
        {
            _msg = string.Format(Localization.instance.Get("COMMON_UNLOCK_CONF"), unitDocument.s("name"));
        }
        else
        {
            _msg = string.Format(Localization.instance.Get("COMMON_LOCK_CONF"), unitDocument.s("name"));
        }
        _modal.SetBody(_msg);
        // Sends the opposite of the current protected flag, so each confirmed press switches lock
        // to unlock or back.
        string _path = (unitDocument.b("protected") ? "false" : "true");
        string _conf = string.Format("/user_units/protect?unit_id={0}&protected={1}", unitDocument.s("id"), _path);
        _modal.SetCallback(_conf);
        _modal.ShowYesNoModal();
    }
    void SetGuts(int val)
    {
        // Clamps to 1..11; the speed-up uses guts-1, at most 10 steps. At guts 5 there are 4
        // steps: with attack_ms as 2.0 seconds, attackSec is 2.0 * 0.84 = 1.68, and attackSpeed is
        // quick (default 1) + 0.4 = 1.4.
        guts = Mathf.Min(Mathf.Max(val, 1) ,11);
        attackBtnLabel.text = guts.ToString();

        attackSec = unitDocument.sec("attack_ms") * (1.0f - (Mathf.Min(guts-1,10)) * 0.04f);
        attackSpeed = unitDocument.f("quick", 1f) + (Mathf.Min(guts-1,10)) * 0.1f;
    }

    private void OnSliderChange(float stepValue)
    {
        // Maps the slider's 0..1 value onto 1..11; a value of 0.3 gives Round(3) + 1 = 4.
        SetGuts((int)Mathf.Round(stepValue * 10) + 1);

        if (sprite != null && sprite.Root != null)
        {
            // If the attack animation ("a") is already playing, it restarts so the new timing
            // shows at once; the sound plays whenever a sprite is loaded.
            if (sprite.Root.AnimationNo == sprite.Root.AnimationGetIndexNo("a"))
            {
                ResetMotionCoroutine();
                motionCoroutine.StartCoroutine(ShowAttack());
            }
            SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 0.333f);
        }
    }
    /// <summary>
    /// Acts only when the toggle turns on; turning it off leaves the current motion running.
    /// </summary>
    protected override void AttackButton(bool isChecked)
    {
        if (isChecked == false)
        {
            return;
        }
        ResetMotionCoroutine();
        motionCoroutine.StartCoroutine(ShowAttack());
        
        // Called after the attack coroutine starts; the true argument goes to InitMotionObject.
        InitMotionObject(true);
    }
}
