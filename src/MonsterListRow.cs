/*
 * Fills one list row from a monster record held in document. UpdateContents hides the row's record
 * objects when there is no record, or the record is flagged "hide". Otherwise it shows them, then
 * loads the monster textures, writes the name, rarity and skill labels, rebuilds the alignment
 * sprites and builds the text of up to four status blocks. The widgets live in serialized groups
 * set in the Inspector (Monster, Images, Buttons, AlignSprite, Option), and the row's public
 * properties forward to those groups. Label shrinking keeps a write-once original scale, so
 * repeated updates on the same row scale from the first captured value and do not compound. Other
 * methods set overlays for each list mode, share a monster through the server and open a detail
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterListRow : PieceListRowBase
{
    /// <summary>
    /// Unity serializes these [Serializable] group fields and creates their instances. The
    /// forwarding properties below read them without null checks, so each group is assumed to
    /// exist.
    /// </summary>
    [SerializeField] private Monster monster;
    [SerializeField] private Images image;
    [SerializeField] private Buttons button;
    [SerializeField] private AlignSprite alignSprite;
    [SerializeField] private Option option;

    public GameObject hasRecordGo { get { return monster.hasRecordGo; } }
    public GameObject noRecordGo { get { return monster.noRecordGo; } }
    public UILabel nameLabel { get { return monster.nameLabel; } }
    public bool changeNameLabelSizeByLength { get { return monster.changeNameLabelSizeByLength; } }
    /// <summary>
    /// The setter goes through Monster.nameLabelOriginalScaleX, so only the first assignment on
    /// this row takes effect. Later assignments are ignored.
    /// </summary>
    public float nameLabelOriginalScaleX { get { return monster.nameLabelOriginalScaleX; } set { monster.nameLabelOriginalScaleX = value; } }
    public UILabel rareTypeLabel { get { return monster.rareTypeLabel; } }
    public UILabel additionalLabel { get { return monster.additionalLabel; } }
    public UILabel additionalLabel2 { get { return monster.additionalLabel2; } }
    public UILabel skillNameLabel { get { return monster.skillNameLabel; } }
    public UILabel skillDescriptionLabel { get { return monster.skillDescriptionLabel; } }
    public GameObject additionalGo { get { return monster.additionalGo; } }
    public MonsterStatus status1 { get { return monster.status1; } }
    public MonsterStatus status2 { get { return monster.status2; } }
    public MonsterStatus status3 { get { return monster.status3; } }
    public MonsterStatus status4 { get { return monster.status4; } }
    /// <summary>
    /// Builds a new array on each access, in the order status1 to status4. Entries may be null, and
    /// SetStatusUI skips null entries.
    /// </summary>
    private MonsterStatus[] allStatus { get { return new MonsterStatus[]{ monster.status1, monster.status2, monster.status3, monster.status4 }; } }
    public GameObject backgroundGo { get { return image.backgroundGo; } }
    public UITexture largeMonsterTexture { get { return image.largeMonsterTexture; } }
    public UITexture rectangleMonsterTexture { get { return image.rectangleMonsterTexture; } }
    public UITexture squareMonsterTexture { get { return image.squareMonsterTexture; } }
    public UITexture listMonsterTexture { get { return image.listMonsterTexture; } }
    public UITexture monsterButtonTexture { get { return image.monsterButtonTexture; } }
    /// <summary>
    /// Falls back to the shared blank texture when no default texture is assigned. InitImages
    /// resets every present texture to this value.
    /// </summary>
    public Texture defaultTexture { get { return image.defaultTexture ?? Common.instance.blankTexture; } }
    public UISprite batchSprite1 { get { return image.batchSprite1; } }
    public UISprite batchSprite2 { get { return image.batchSprite2; } }
    public bool delayLoad { get { return image.delayLoad; } }
    public UIImageButton button1 { get { return button.button1; } }
    public UILabel button1Label { get { return button.button1Label; } }
    public UIImageButton button2 { get { return button.button2; } }
    public UILabel button2Label { get { return button.button2Label; } }
    public Transform alignSpriteBaseTr { get { return alignSprite.alignSpriteBaseTr; } }
    public GameObject alignSpritePrefab { get { return alignSprite.alignSpritePrefab; } }
    public AlignPosition alignPosition { get { return alignSprite.alignPosition; } }
    /// <summary>
    /// Names the integer field in document that sets how many alignment sprites are created. The
    /// default is "rare_type_count".
    /// </summary>
    public string alignDocumentKey { get { return alignSprite.documentKey; } }
    public bool changeButtonToSetChange { get { return option.changeButtonToSetChange; } }
    /// <summary>
    /// Sent as the num query parameter by ShareMonster.
    /// </summary>
    public string shareMonsterNumber { get { return option.shareMonsterNumber; } set { option.shareMonsterNumber = value; } }

    /// <summary>
    /// Selects the alignment string passed to CreateAlignSprites. None turns SetAlignSprite off
    /// completely.
    /// </summary>
    public enum AlignPosition
    {
        None = 0,
        Center = 1,
        Right = 2,
        Left = 3,
    }

    [Serializable] public class Monster
    {
        public GameObject hasRecordGo;
        public GameObject noRecordGo;
        public UILabel nameLabel;
        public bool changeNameLabelSizeByLength = true;
        public UILabel rareTypeLabel;
        public UILabel additionalLabel;
        public UILabel additionalLabel2;
        public UILabel skillNameLabel;
        public UILabel skillDescriptionLabel;
        public GameObject additionalGo;
        [SerializeField] public MonsterStatus status1;
        [SerializeField] public MonsterStatus status2;
        [SerializeField] public MonsterStatus status3;
        [SerializeField] public MonsterStatus status4;

        private float nameLabelOriginalScaleX_;
        private bool nameLabelOriginalScaleXHasChanged_;
        /// <summary>
        /// Write-once value. The first set stores the scale and raises the flag, and every later
        /// set is ignored. Example: the first set is 1.0, later sets of 0.8 are dropped, so
        /// SetCommonLabels always scales from 1.0.
        /// </summary>
        public float nameLabelOriginalScaleX
        {
            get
            {
                return nameLabelOriginalScaleX_;
            }
            set
            {
                if (!nameLabelOriginalScaleXHasChanged_)
                {
                    nameLabelOriginalScaleX_ = value;
                    nameLabelOriginalScaleXHasChanged_ = true;
                }
            }
        }
    }

    [Serializable] public class MonsterStatus
    {
        public GameObject statusBaseGo;
        public GameObject hasRecordGo;
        public GameObject noRecordGo;
        [SerializeField] public MonsterStatusParts parts1;
        [SerializeField] public MonsterStatusParts parts2;
        [SerializeField] public MonsterStatusParts parts3;

        /// <summary>
        /// Builds a new array on each access, in the order parts1 to parts3. SetStatusUI visits the
        /// parts in this order.
        /// </summary>
        public MonsterStatusParts[] allStatusParts { get { return new MonsterStatusParts[]{ parts1, parts2, parts3 }; } }
    }

    /// <summary>
    /// Each value picks one document field appended by GetMonsterStatusText. The WithBracket
    /// variants wrap the same field in parentheses.
    /// </summary>
    public enum StatusType
    {
        Name = 0,
        OwnerName = 1,
        Hp = 2,
        At = 3,
        AttrName = 4,
        Scale = 5,
        CategoryStr = 6,
        Cost = 7,
        CallIntervalMs = 8,
        RareTypeName = 9,
        OwnerNameWithBracket = 10,
        AttackableCount = 11,
        Hardness = 12,
        ScaleWithBracket = 13,
    }
    /// <summary>
    /// Each value picks one field of the user_units cache row that GetUnitStatusText appends.
    /// </summary>
    public enum UnitStatusType
    {
        MainName = 0,
        Level = 1,
        RareTypeName = 2,
    }

    [Serializable] public class MonsterStatusParts
    {
        public UILabel showStatusLabel;
        /// <summary>
        /// Entries are joined by line breaks in list order. The status label shows the monster text
        /// first, followed directly by the unit text from showUnitStatusList, with no separator
        /// between the two.
        /// </summary>
        public List<StatusType> showStatusList;
        public List<UnitStatusType> showUnitStatusList;
        /// <summary>
        /// A value of zero or below turns off shrinking for this part. Otherwise a text at least
        /// this long has its label's x scale multiplied by changeSizeRate.
        /// </summary>
        public int changeSizeLength;
        public float changeSizeRate;
        private float originalScaleX_;
        private bool hasChanged_;
        /// <summary>
        /// Write-once, the same as Monster.nameLabelOriginalScaleX. The first captured x scale
        /// stays the base for every later shrink of this label.
        /// </summary>
        public float originalScaleX
        {
            get
            {
                return originalScaleX_;
            }
            set
            {
                if (!hasChanged_)
                {
                    originalScaleX_ = value;
                    hasChanged_ = true;
                }
            }
        }
    }

    [Serializable] public class Images
    {
        public GameObject backgroundGo;
        public UITexture largeMonsterTexture;
        public UITexture rectangleMonsterTexture;
        public UITexture squareMonsterTexture;
        public UITexture listMonsterTexture;
        public UITexture monsterButtonTexture;
        public Texture defaultTexture;
        public UISprite batchSprite1;
        public UISprite batchSprite2;
        public bool delayLoad;
    }

    [Serializable] public class Buttons
    {
        public UIImageButton button1;
        public UILabel button1Label;
        public UIImageButton button2;
        public UILabel button2Label;
    }

    [Serializable] public class AlignSprite
    {
        public Transform alignSpriteBaseTr;
        public GameObject alignSpritePrefab;
        public AlignPosition alignPosition;
        /// <summary>
        /// Default key read by SetAlignSprite to get the sprite count from document.
        /// </summary>
        public string documentKey = "rare_type_count";
    }

    [Serializable] public class Option
    {
        public bool changeButtonToSetChange;
        public string shareMonsterNumber;
    }

    /// <summary>
    /// A row counts as present when document is non-null, non-empty and its "hide" flag is false.
    /// widgetGoArr is rebuilt here before SetStatusUI adds to it, so the status base objects from a
    /// previous update do not carry over.
    /// </summary>
    public override void UpdateContents ()
    {
        if (document != null && document.Count > 0 && !document.b("hide"))
        {
            widgetGoArr = new Dictionary<string, GameObject>();
            ShowRecordGo();
            SetImages();
            SetCommonLabels();
            SetAlignSprite();
            SetStatusUI();
        }
        else
        {
            HideRecordGo();
        }
    }
    /// <summary>
    /// When changeButtonToSetChange is on, button1Label must be assigned, because its text is set
    /// here without a null check.
    /// </summary>
    private void ShowRecordGo()
    {
        if (hasRecordGo != null)
        {
            hasRecordGo.SetActive(true);
        }
        if (noRecordGo != null)
        {
            noRecordGo.SetActive(false);
        }
        if (changeButtonToSetChange)
        {
            button1Label.text = Localization.instance.Get("COMMON_BTN_CHANGE_2");
        }
    }
    /// <summary>
    /// Mirror of ShowRecordGo. It shows noRecordGo and, when changeButtonToSetChange is on, gives
    /// button1 the localized "set" text in place of the "change" text.
    /// </summary>
    private void HideRecordGo()
    {
        if (hasRecordGo != null)
        {
            hasRecordGo.SetActive(false);
        }
        if (noRecordGo != null)
        {
            noRecordGo.SetActive(true);
        }
        if (changeButtonToSetChange)
        {
            button1Label.text = Localization.instance.Get("C_MONSTERLISTROW_BTN_SET");
        }
    }
    public override void InitImages()
    {
        if (largeMonsterTexture != null)
        {
            largeMonsterTexture.mainTexture = defaultTexture;
        }
        if (rectangleMonsterTexture != null)
        {
            rectangleMonsterTexture.mainTexture = defaultTexture;
        }
        if (squareMonsterTexture != null)
        {
            squareMonsterTexture.mainTexture = defaultTexture;
        }
        if (listMonsterTexture != null)
        {
            listMonsterTexture.mainTexture = defaultTexture;
        }
        if (monsterButtonTexture != null)
        {
            monsterButtonTexture.mainTexture = defaultTexture;
        }
    }
    /// <summary>
    /// Builds each path from a fixed prefix and document's "id", and starts one load for each
    /// assigned texture. delayLoad picks SetTextureLazy over SetTexture. Every load gets a callback
    /// that hides the background, so whichever callback runs first hides it and later calls change
    /// nothing.
    /// </summary>
    private void SetImages()
    {
        if (largeMonsterTexture != null)
        {
            var largeMonsterTexturePath = "monster/monster_large_ns_" + document.s("id");
            if (!delayLoad)
            {
                Common.instance.StartPageCoroutine(this.SetTexture(largeMonsterTexturePath, largeMonsterTexture, () => {
                    HideBackGround();
                }));
            }
            else
            {
                Common.instance.StartPageCoroutine(SetTextureLazy(largeMonsterTexturePath, largeMonsterTexture, () => {
                    HideBackGround();
                }));
            }
        }

        if (rectangleMonsterTexture != null)
        {
            var rectangleMonsterTexturePath = "monster/monster_rectangle_" + document.s("id");
            if (!delayLoad)
            {
                Common.instance.StartPageCoroutine(this.SetTexture(rectangleMonsterTexturePath, rectangleMonsterTexture, () => {
                    HideBackGround();
                }));
            }
            else
            {
                Common.instance.StartPageCoroutine(SetTextureLazy(rectangleMonsterTexturePath, rectangleMonsterTexture, () => {
                    HideBackGround();
                }));
            }
        }

        if (squareMonsterTexture != null)
        {
            var squareMonsterTexturePath = "monster/monster_square_" + document.s("id");
            if (!delayLoad)
            {
                Common.instance.StartPageCoroutine(this.SetTexture(squareMonsterTexturePath, squareMonsterTexture, () => {
                    HideBackGround();
                }));
            }
            else
            {
                Common.instance.StartPageCoroutine(SetTextureLazy(squareMonsterTexturePath, squareMonsterTexture, () => {
                    HideBackGround();
                }));
            }
        }

        if (listMonsterTexture != null)
        {
            var listMonsterTexturePath = "monster/monster_list_" + document.s("id");
            if (!delayLoad)
            {
                Common.instance.StartPageCoroutine(this.SetTexture(listMonsterTexturePath, listMonsterTexture, () => {
                    HideBackGround();
                }));
            }
            else
            {
                Common.instance.StartPageCoroutine(SetTextureLazy(listMonsterTexturePath, listMonsterTexture, () => {
                    HideBackGround();
                }));
            }
        }

        // Unlike the other four textures, this load runs on the row's own StartCoroutine. Unity
        // stops such coroutines when this object is deactivated or destroyed.
        if (monsterButtonTexture != null)
        {
            var buttonPath = "monster/monster_btn_" + document.s("id");
            if (!delayLoad)
            {
                StartCoroutine(this.SetTexture(buttonPath, monsterButtonTexture, () => {
                    HideBackGround();
                }));
            }
            else
            {
                StartCoroutine(SetTextureLazy(buttonPath, monsterButtonTexture, () => {
                    HideBackGround();
                }));
            }
        }
    }
    private void HideBackGround()
    {
        if (backgroundGo != null)
        {
            backgroundGo.SetActive(false);
        }
    }
    /// <summary>
    /// The name label shrinks horizontally only when changeNameLabelSizeByLength is on and the name
    /// is longer than 6 characters.
    /// </summary>
    private void SetCommonLabels()
    {
        if (nameLabel != null)
        {
            nameLabel.text = document.s("name");
            // Example: original x scale 1.0 with an 8-character name gives 0.8. A later
            // 7-character name gives 0.9 and not 0.72, because the stored original stays 1.0.
            // Names longer than 9 characters hit the default case and keep the current x scale.
            if (6 < nameLabel.text.Length && changeNameLabelSizeByLength)
            {
                var scale = nameLabel.transform.localScale;
                nameLabelOriginalScaleX = scale.x;
                switch (nameLabel.text.Length)
                {
                    case 7:
                        scale.x = nameLabelOriginalScaleX * 0.9f;
                        break;
                    case 8:
                        scale.x = nameLabelOriginalScaleX * 0.8f;
                        break;
                    case 9:
                        scale.x = nameLabelOriginalScaleX * 0.7f;
                        break;
                    default:
                        break;
                }
                nameLabel.transform.localScale = scale;
            }

            // For this rare_type_id value the label's effectDistance is set to 1.8 on both axes.
            if(document.i("rare_type_id") == 10)
            {  
                nameLabel.effectDistance = new Vector2(1.8f, 1.8f);
            }
        }
        if (rareTypeLabel != null)
        {
            rareTypeLabel.text = document.s("rare_type_name");
        }
        if (skillNameLabel != null)
        {
            // seed_skill_id is cast straight to SeedSkill.Type. The same id, together with the two
            // seed_skill_value fields, builds the short description below.
            skillNameLabel.text = SeedSkill.Name((SeedSkill.Type)document.i("seed_skill_id"));
        }
        if (skillDescriptionLabel != null)
        {
            skillDescriptionLabel.text = SeedSkill.ShortDescription((SeedSkill.Type)document.i("seed_skill_id"), document.f("seed_skill_value"), document.f("seed_skill_value2"));
        }
    }
    /// <summary>
    /// Runs only when a base transform, a prefab and an alignment other than None are all set. It
    /// removes the old sprites and then creates as many as the alignDocumentKey field in document
    /// gives.
    /// </summary>
    private void SetAlignSprite()
    {
        if (alignSpriteBaseTr != null && alignSpritePrefab != null)
        {
            if (alignPosition != AlignPosition.None)
            {
                // Only active children are destroyed, so inactive children under the base stay in
                // place. Object.Destroy takes effect at the end of the frame, so childCount and
                // the indexes stay stable during this loop.
                for (int i = 0; i < alignSpriteBaseTr.childCount; i++)
                {
                    GameObject childObj = alignSpriteBaseTr.GetChild(i).gameObject;

                    if (childObj.activeInHierarchy == true)
                    {
                        UnityEngine.Object.Destroy(childObj);
                    }
                }
                var positionStr = string.Empty;
                switch (alignPosition)
                {
                    case AlignPosition.Center:
                        positionStr = "center";
                        break;
                    case AlignPosition.Right:
                        positionStr = "right";
                        break;
                    case AlignPosition.Left:
                        positionStr = "left";
                        break;
                    default:
                        break;
                }
                // Reads the count with document.i, so the number of sprites comes from the record
                // and not from the Inspector.
                CreateAlignSprites(positionStr, document.i(alignDocumentKey), alignSpritePrefab, alignSpriteBaseTr);
            }
        }
    }
    /// <summary>
    /// For each non-null status block, registers its base object in widgetGoArr under the object's
    /// name. Dictionary.Add throws on a repeated key, so status base objects need distinct names.
    /// </summary>
    private void SetStatusUI()
    {
        foreach (var status in allStatus)
        {
            if (status == null) { continue; }
            {
                if (status.statusBaseGo != null)
                {
                    widgetGoArr.Add(status.statusBaseGo.name, status.statusBaseGo);
                }
                foreach (var parts in status.allStatusParts)
                {
                    if (parts == null) { continue; }
                    if (parts.showStatusLabel != null)
                    {
                        var text = string.Empty;
                        // GetUnitStatusText also switches the status block's hasRecordGo and
                        // noRecordGo. It runs once for each part, so the state set by the last
                        // part with a label is the one left in place.
                        text += GetMonsterStatusText(parts, document);
                        text += GetUnitStatusText(status, parts, document);
                        // Example: changeSizeLength 5, changeSizeRate 0.8, original x 1.0 and a
                        // 6-character text give x = 0.8. A shorter text leaves the current scale
                        // unchanged.
                        if (0 < parts.changeSizeLength && parts.changeSizeLength <= text.Length)
                        {
                            parts.originalScaleX = parts.showStatusLabel.transform.localScale.x;
                            var scale = parts.showStatusLabel.transform.localScale;
                            scale.x = parts.originalScaleX * parts.changeSizeRate;
                            parts.showStatusLabel.transform.localScale = scale;
                        }
                        parts.showStatusLabel.text = text;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Appends one value for each entry of showStatusList and puts a line break between entries,
    /// with none after the last. Unknown types add nothing but still get a separator. Example:
    /// [Name, Hp] gives the name, a line break, then hp in N0 form, such as "12,345" under a
    /// culture that groups with commas.
    /// </summary>
    private string GetMonsterStatusText(MonsterStatusParts parts, Document doc)
    {
        var s = string.Empty;
        var i = 0;
        foreach (var statusType in parts.showStatusList)
        {
            switch (statusType)
            {
                case StatusType.Name:
                    s += doc.s("name");
                    break;
                case StatusType.OwnerName:
                    s += document.s("owner_name");
                    break;
                case StatusType.OwnerNameWithBracket:
                    s += "(" + document.s("owner_name") + ")";
                    break;
                case StatusType.Hp:
                    s += document.i("hp").ToString("N0");
                    break;
                case StatusType.At:
                    s += document.i("seed_at").ToString("N0");
                    break;
                case StatusType.AttrName:
                    s += document.s("attr_name");
                    break;
                case StatusType.Scale:
                    // N3 always prints three decimals, so 1.5 becomes "1.500" (the decimal mark
                    // follows the current culture).
                    s += document.f("scale").ToString("N3");
                    break;
                case StatusType.ScaleWithBracket:
                        s += "(" + document.f("scale").ToString("N3") + ")";
                    break;
                case StatusType.CategoryStr:
                    s += document.s("category_str");
                    break;
                case StatusType.Cost:
                    s += document.i("cost").ToString("N0");
                    break;
                case StatusType.CallIntervalMs:
                    // Formats the value from sec with one decimal and adds the localized seconds
                    // suffix.
                    s += document.sec("call_interval_ms").ToString("N1") + Localization.instance.Get("C_MONSTERLISTROW_CONST_TIME_SEC");
                    break;
                case StatusType.RareTypeName:
                    s += document.s("rare_type_name");
                    break;
                case StatusType.AttackableCount:
                    s += document.i("attackable_count").ToString("N0") + "体";
                    break;
                case StatusType.Hardness:
                    // Looks up the "name" column of the cached "hardness" enum table for this
                    // record's hardness_id.
                    s += Common.instance.cache.Enum("hardness", document.s("hardness_id"), "name");
                    break;
                default:
                    break;
            }
            if (i < parts.showStatusList.Count - 1)
            {
                s += Environment.NewLine;
            }
            i++;
        }
        return s;
    }
    /// <summary>
    /// Adds unit text only when the record has a unit_id that matches a row in the cached
    /// user_units table. isOn is set inside the loop, so an empty showUnitStatusList leaves it
    /// false. The block is then switched back to noRecordGo even though a unit was found.
    /// </summary>
    private string GetUnitStatusText(MonsterStatus status, MonsterStatusParts parts, Document doc)
    {
        var s = string.Empty;
        var i = 0;
        var isOn = false;
        if (doc.has("unit_id"))
        {
            var unitId = document.s("unit_id");
            var unitDocument = Common.instance.cache.FindByKey("user_units", "id", unitId);
            if (0 < unitDocument.Count)
            {
                if (status.hasRecordGo != null)
                {
                    status.hasRecordGo.SetActive(true);
                }
                if (status.noRecordGo != null)
                {
                    status.noRecordGo.SetActive(false);
                }
                i = 0;
                foreach (var statusType in parts.showUnitStatusList)
                {
                    switch (statusType)
                    {
                        case UnitStatusType.MainName:
                            s += unitDocument.s("main_name");
                            break;
                        case UnitStatusType.Level:
                            s += unitDocument.s("level");
                            break;
                        case UnitStatusType.RareTypeName:
                            s += unitDocument.s("rare_type_name");
                            break;
                        default:
                            break;
                    }
                    // Uses the same separator rule as GetMonsterStatusText: a line break between
                    // entries, none after the last.
                    if (i < parts.showUnitStatusList.Count - 1)
                    {
                        s += Environment.NewLine;
                    }
                    i++;
                    isOn = true;
                }
            }
        }
        if (isOn == false)
        {
            if (status.hasRecordGo != null)
            {
                status.hasRecordGo.SetActive(false);
            }
            if (status.noRecordGo != null)
            {
                status.noRecordGo.SetActive(true);
            }
        }
        return s;
    }
    /// <summary>
    /// Shares the monster_id from the current page's message when there is one. Otherwise it opens
    /// the UserMonsters page in a single-selection share mode, and its "select" callback shares the
    /// chosen row's uuid.
    /// </summary>
    private void ShareMonsterClick()
    {
        if (Common.instance.currentPage.pageMessage.data.ContainsKey("monster_id"))
        {
            ShareMonster(Common.instance.currentPage.pageMessage.data["monster_id"]);
        }
        else
        {
            var pageMessage = new PageMessage("name=UserMonsters&method=Stack&mode=select_for_share&count=1");
            var page = Common.instance.ShowPage(pageMessage);

            if (page != null)
            {
                page.SetCallback("select", (_object)=>
                {
                    // The selected object is cast directly, so the select callback must pass a
                    // ListRowBase.
                    var row = (ListRowBase)_object;
                    ShareMonster(row.document.s("uuid"));
                });
            }
        }
    }
    /// <summary>
    /// Touch input is turned off before the request and turned back on in the response callback.
    /// After that the response is filtered and the current page is closed, in that order.
    /// </summary>
    private void ShareMonster(string _uuid)
    {
        var getParam = Setting.getBaseURL() + "/user_monsters/share?num=" + shareMonsterNumber + "&uuid=" + _uuid;
        Common.instance.TouchDisable();
        JSONRequester.GetFromServer(getParam, (_json) => {
            Common.instance.TouchEnable();
            Common.instance.ResponseFilter(_json, false, true);
            Common.instance.CurrentPageCloseAndBack();
        });
    }
    /// <summary>
    /// Plays the sound effect first, then stacks the detail page in info-only mode for this row's
    /// uuid.
    /// </summary>
    private void ShowDetailPage()
    {
        Common.instance.audioManager.PlaySE("sound/S-1");
        var message = new PageMessage("name=GuildMonsterDetail&base=Common/Pages/UserMonsterDetail&method=Stack&key=guild_monsters&onlyInfo=true&uuid=" + document.s("uuid"));
        Common.instance.ShowPage(message);
    }
    /// <summary>
    /// Sets the row overlay for a list mode. Modes not listed here, and select_guild_monster with a
    /// _case other than 0 or 1, leave the current overlay as it is.
    /// </summary>
    public void UpdateOverlayCondition(string _mode, int _case = 0)
    {
        switch (_mode)
        {
            case "index":
                SetOverlay(false, string.Empty, 1f);
                break;
            case "sell":
                // The unit_id check comes first, so a monster that is both assigned to a unit and
                // protected shows the assignment message.
                if (document.s("unit_id") != string.Empty)
                {
                    SetOverlay(true, Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELL_SETTING"), 1f);
                }
                else if (document.b("protected") == true)
                {
                    SetOverlay(true, Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELL_PROTECTED"), 1f);
                }
                else
                {
                    SetOverlay(false, string.Empty, 1f);
                }
                break;
            case "off":
                if (document.s("unit_id") == string.Empty)
                {
                    SetOverlay(true, Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SET"), 1f);
                }
                else
                {
                    SetOverlay(false, string.Empty, 1f);
                }
                break;
            case "powerup":
                // Rows already at the maximum scale category are covered with the "cannot power
                // up" text.
                if (global::Monster.GetScaleCategory(document).isMaxScale == true)
                {
                    SetOverlay(true, Localization.instance.Get("COMMON_STATE_NOT_POWERUP_MAX"), 1f);
                }
                else
                {
                    SetOverlay(false, string.Empty, 1f);
                }
                break;
            // An assigned monster shows which unit holds it. If the unit has a prefix_name, that
            // prefix goes on its own line above main_name before it is put into the localized
            // format. This overlay passes 0.8f as the third argument instead of 1f.
            case "select":
                if (document.s("unit_id") != string.Empty)
                {
                    var unitDocument = Common.instance.cache.FindByKey("user_units", "id", document.s("unit_id"));
                    var nameString = unitDocument.s("main_name");
                    if (unitDocument.s("prefix_name") != string.Empty)
                    {
                        nameString = string.Format("{0}\n{1}", unitDocument.s("prefix_name"), unitDocument.s("main_name"));
                    }

                    SetOverlay(true, string.Format(Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELECT_SETTING_OTHER"), nameString), 0.8f);
                }
                else
                {
                    SetOverlay(false, string.Empty, 1f);
                }
                break;
            case "select_guild_monster":
                switch(_case)
                {
                    case 0:
                        SetOverlay(true, Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELECT_SETTING_GUILD"), 0.8f);
                        break;
                    case 1:
                        SetOverlay(true, Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELECT_DUPLICATION"), 1f);
                        break;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Returns an English ordinal for 1 to 5, so 3 gives "3rd". Any other value, such as 0 or 6,
    /// gives an empty string.
    /// </summary>
    public string CountString(int _count)
    {
        switch (_count)
        {
            case 1: return "1st";
            case 2: return "2nd";
            case 3: return "3rd";
            case 4: return "4th";
            case 5: return "5th";
        }
        return string.Empty;
    }
}
