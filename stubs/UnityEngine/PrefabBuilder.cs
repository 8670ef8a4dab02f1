// Engine stand-in: builds the objects that prefabs and the scene would have held, from the game's
// component classes (no prefab or scene files exist here).
//
// Rules for a component the builder makes (and for [Serializable] plain classes inside it):
// - Serialized fields (public, or [SerializeField] non-public; not static, readonly or
//   [NonSerialized]) that are empty are filled:
//   * arrays, List<T> and strings become empty (Unity keeps no null string);
//   * GameObject / Transform / component fields get a new blank child object named after the
//     field, carrying that component (a concrete subclass for an abstract type), built the same
//     way down to MaxDepth levels;
//   * a component field whose type an enclosing object already carries (the object itself or an
//     ancestor, e.g. a part's `common` of type Common) points at that component instead, never
//     at the component whose field it is (a modal's list component is the list it sits in);
//   * asset fields (Texture, Material, AudioClip, TextAsset, Shader, ScriptableObject ...) get a
//     blank asset; [Serializable] class fields get a new instance, filled the same way.
// - Runtime state stays null (the code sets it while running):
//   * fields whose name starts with the word "current" or "parent" (currentPage, parentPage,
//     currentStoryViewer, currentPopup ...), except NGUI widgets (a UIWidget subclass such as
//     currentLabel, which are wired labels);
//   * GameObject fields named "target", "eventReceiver" or ending in "Target" (message receivers:
//     the library falls back to its own object when they are empty);
//   * fields typed as a battle piece (a Piece subclass: Quest.mainCharacter, a panel's unit_)
//     or an SWF effect (an SWFBase subclass, which Common.CreateSWF / ShowSWF make), except
//     SWFPrologue, which IntroduceText's prefab holds;
//   * a row's or list component's `list` (ListRowBase.list, ListComponentBase.list): the list
//     that makes the row sets it; a row placed by other code (a TabList table) has none;
//   * an actress's `storyViewer` (ActressBase.storyViewer): the story viewer that shows her
//     sets it; the loading screen's navi has none;
//   * a field typed as a singleton (a SingletonAppMonoBehaviour<T> subclass, e.g. `common`) is
//     never built: it points at an enclosing one or the live one in the scene, else stays null;
//   * a field typed as a page (a PageBase subclass, e.g. Background.quest, PagePartsBase.page)
//     points at an enclosing page or stays null; it is built only on a singleton, i.e. a scene
//     root object (Common.top, the title page placed in the scene).
// - A Modal's labels and buttons are moved into its panelGo (all but the panel and the overlay), a
//   row's overlayLabel into its overlayBaseGo (TypeParts).
// - On built objects Transform.Find of a missing path makes blank built children (or moves there
//   the object a serialized field of the same name holds, see MakeMissingChild), and
//   GetComponent / GetComponentInChildren of a missing component add a blank built one (Collider
//   gives a BoxCollider). Objects the code makes with `new GameObject` stay strict.
// - Awake (then OnEnable) runs only once the whole built object graph is filled; prefab assets
//   (Resources.Load) get no callbacks until they are instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PrefabBuilder
    {
        // Resources path -> component class name where the path's last part names no class. A key
        // ending in '/' applies to every path under it.
        public static Dictionary<string, string> PathTable = new Dictionary<string, string>
        {
            { "Common/Pages/Basic", "BasicPage" },
            { "Common/Pages/Lobi", "LobiPage" },
            { "Common/Pages/GuildCreate", "GuildNotJoinedPageBase" },
            { "Common/Pages/GuildSearchNotJoined", "GuildNotJoinedPageBase" },
            { "Common/Pages/GuildWaitForInvitation", "GuildNotJoinedPageBase" },
            { "Common/App/UuidRequester", "UuidRequesterAndroid" },
            { "Common/App/DropIcon", "DroppedIcon" },
            { "Common/App/SkipButton", "UIImageButton" },
            { "Common/Piece/UserUnitLargeRow", "UnitListRow" },
            { "Common/Piece/UserUnitListRow", "UnitListRow" },
            { "Common/Piece/UserUnitRectangleRow", "UnitListRow" },
            { "Common/Piece/UserUnitIconRow", "UnitListRow" },
            { "Common/Piece/UserMonsterGuildDeckSharedRow", "MonsterListRow" },
            { "Common/Piece/UserMonsterRectangleRow", "MonsterListRow" },
            { "Common/Piece/GuildMonsterListRow", "MonsterListRow" },
            { "Common/Piece/UserSkillListRow", "ListRowBase" },
            { "Common/Piece/UserDeckPartyRow", "UIPanel" },
            { "Common/Piece/UserDeckSelectRow", "UIPanel" },
            { "Common/PageParts/MessageModal", "UserMessageParts" },
            { "Common/PageParts/List/PurchaseListRow", "ListRowBase" },
            { "Common/PageParts/List/IndicatorIcon", "UISprite" },
            { "Common/PageParts/List/QuestAreaButtonListRow", "AreaListButton" },
            { "Common/PageParts/List/StageListRow", "ListRowBase" },
            { "Common/PageParts/List/StoryChapterListRow", "ListRowBase" },
            { "Common/PageParts/List/GuildListRow", "ListRowBase" },
            { "Common/PageParts/List/ExchangeItemListRow", "ListRowBase" },
            { "Common/PageParts/ModalScrollableLabel", "UILabel" },
            { "Common/PageParts/ModalScrollableInput", "UIInput" },
            { "Common/ModalContents/List", "ListModalContents" },
            { "Quest/Flag", "UITexture" },
            { "StampPopup", "MessageStampPopup" },
            { "Story/Actress/NaviActressPanel", "Navi" },
            { "Story/Actress/Actress", "Actress" },
            { "Story/Actress/ScoutActress", "ScoutActress" },
            { "Story/Actress/", "UIAtlas" },
            { "SS/", "Script_SpriteStudio_PartsRoot" },
            { "IcoParticle/", "EffectBase" },
        };

        // Asset name (a Resources path's last part) -> what its prefab holds beyond the blank
        // fields: lists wired by hand in the editor, children the code looks up by type.
        public static Dictionary<string, Action<GameObject>> AssetParts = new Dictionary<string, Action<GameObject>>
        {
            // Mission: a cleared-count badge and a summary label per category (six).
            { "Mission", go => {
                var m = (Mission)go.FindComponent(typeof(Mission));
                for (int i = 0; i < 6; i++)
                {
                    m.clearedMissionGOs.Add(BuildObject("cleared" + i, null, go.m_transform, 1, true));
                    m.summaryLabels.Add((UILabel)BuildObject("summary" + i, typeof(UILabel), go.m_transform, 1, true).FindComponent(typeof(UILabel)));
                }
            } },
            // The scout animation: the part instances GachaAnimation switches by ID.
            { "scout", go => {
                foreach (int id in new[] { 21, 22, 23 })
                    ((Script_SpriteStudio_PartsInstance)BuildObject("part" + id, typeof(Script_SpriteStudio_PartsInstance), go.m_transform, 1, true)
                        .FindComponent(typeof(Script_SpriteStudio_PartsInstance))).ID = id;
            } },
            // The battle page: five unit panels, each with its seed panel, in both lists (the seed
            // effect in a holder of its own), the drop icon prefab; the pause menu starts hidden, with
            // its escape and close buttons; the flag, story viewer and heal effect are made by the
            // code while it runs.
            { "Quest", go => {
                var q = (Quest)go.FindComponent(typeof(Quest));
                if (q == null) return;
                q.unitControllerPanel = new UnitControllerPanel[5];
                q.seedControllerPanel = new SeedControllerPanel[5];
                for (int i = 0; i < 5; i++)
                {
                    q.unitControllerPanel[i] = (UnitControllerPanel)BuildObject("UnitControllerPanel" + (i + 1), typeof(UnitControllerPanel), go.m_transform.Find("L4"), 2, true).FindComponent(typeof(UnitControllerPanel));
                    q.seedControllerPanel[i] = q.unitControllerPanel[i].seedControllerPanel;
                    // The panel shows and hides its seed effect through the effect's own parent.
                    q.unitControllerPanel[i].effectMc.transform.parent = BuildObject("effectMcBase", null, q.unitControllerPanel[i].transform, 3, true).m_transform;
                }
                q.droppedIconPrefab = (GameObject)Resources.Load("Common/App/DropIcon");
                q.flag = null;
                q.storyViewer = null;
                q.IyashiEffectPrefab = null;
                BuildObject("EscapeButton", typeof(EscapeButton), q.menuPopup.transform, 2, true);
                BuildObject("CloseButton", typeof(MenuPopupCloseButton), q.menuPopup.transform, 2, true);
                q.menuPopup.gameObject.SetActive(false);
            } },
            // The skills-with-unit list: six rune slots (a unit holds up to six skills) and its
            // "remove" row.
            { "SkillWithUnitListComponent", go => {
                var c = (SkillWithUnitListComponent)go.FindComponent(typeof(SkillWithUnitListComponent));
                for (int i = 0; i < 6; i++) c.skillGoList.Add(BuildObject("skill" + (i + 1), null, go.m_transform, 1, true));
                AddMissing(c.removeDeckListRowPrefab, typeof(RemoveDeckListRow));
            } },
            // The unit list picks a unit for a party slot, with a "remove" row; its skill modal
            // has six rune slots, as the skills-with-unit list.
            { "UnitButtonsListComponent", go => {
                var c = (UnitButtonsListComponent)go.FindComponent(typeof(UnitButtonsListComponent));
                AddMissing(c.removeDeckListRowPrefab, typeof(RemoveDeckListRow));
                for (int i = 0; i < 6; i++) c.skillWithUnitModal.skillGoList.Add(BuildObject("skill" + (i + 1), null, c.skillWithUnitModal.transform, 2, true));
            } },
            // The skill list's power-up modal waits hidden until a skill is chosen.
            { "SkillButtonsListComponent", go => ((SkillButtonsListComponent)go.FindComponent(typeof(SkillButtonsListComponent))).skillPowerupModal.gameObject.SetActive(false) },
            // The lose screen's continue and shop buttons sit in its buttons holder; the continue
            // without diamonds waits hidden until a guild battle's loss shows it.
            { "SWFQuestLose", go => {
                var l = (SWFQuestLose)go.FindComponent(typeof(SWFQuestLose));
                foreach (GameObject b in new[] { l.continueButtonGo, l.continueNoDiaButtonGo, l.buyButtonGo })
                {
                    b.transform.SetParent(l.buttonsGo.transform, false);
                    AddMissing(b, typeof(UIImageButton));
                }
                l.continueNoDiaButtonGo.SetActive(false);
            } },
            // The guild monster picker: its "remove from the deck" row.
            { "GuildMonsterButtonsListComponent", go => AddMissing(((ButtonsListComponentBase)go.FindComponent(typeof(GuildMonsterButtonsListComponent))).removeDeckListRowPrefab, typeof(RemoveDeckListRow)) },
            // The user page: its modals start hidden, the change-name modal holds its request
            // address, the search modal sits on its own object.
            { "UserPage", go => {
                var p = (UserPage)go.FindComponent(typeof(UserPage));
                if (p == null) return;
                p.changeNameModal.url = "/users/update?user_name=";
                AddMissing(p.searchUserGo, typeof(SearchUserModal));
                foreach (Component m in new Component[] { p.passwordModal, p.changeNameModal, p.notificationParts, p.messageParts }) m.gameObject.SetActive(false);
                p.searchUserGo.SetActive(false);
            } },
            // Guild settings: the change-name modal holds its request address, the shift modal a
            // checkbox and label per weekday; both modals start hidden.
            { "GuildSettings", go => {
                var p = (GuildSettings)go.FindComponent(typeof(GuildSettings));
                if (p == null) return;
                p.changeNameModal.url = "/guilds/update?name=";
                var days = new UICheckbox[7];
                var labels = new UILabel[7];
                for (int i = 0; i < 7; i++)
                {
                    days[i] = (UICheckbox)BuildObject("day" + i, typeof(UICheckbox), p.changeBattleSettingModal.transform, 2, true).FindComponent(typeof(UICheckbox));
                    labels[i] = (UILabel)BuildObject("dayLabel" + i, typeof(UILabel), p.changeBattleSettingModal.transform, 2, true).FindComponent(typeof(UILabel));
                }
                typeof(ChangeBattleSettingModal).GetField("checkboxes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p.changeBattleSettingModal, days);
                typeof(ChangeBattleSettingModal).GetField("labels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p.changeBattleSettingModal, labels);
                p.changeNameModal.gameObject.SetActive(false);
                p.changeBattleSettingModal.gameObject.SetActive(false);
            } },
            // The guild deck: its practice modal holds the help and pray choice lists and starts hidden.
            { "GuildDeck", go => {
                var p = (GuildDeck)go.FindComponent(typeof(GuildDeck));
                if (p == null) return;
                foreach (Component c in new Component[] { p.helpList, p.prayList, p.helpTitle, p.prayTitle }) c.transform.parent = p.modalGo.transform;
                p.modalGo.SetActive(false);
                p.overlayGo.SetActive(false);
            } },
            // The guild deck's shared monster row: the row itself is the button that shares a monster.
            { "UserMonsterGuildDeckSharedRow", go => Sends(go.m_transform, go.FindComponent(typeof(MonsterListRow)), "ShareMonsterClick") },
            // The guild deck list: its page dots sit in a holder of their own, which the list hides;
            // the deck it clears on a reload is the one in its grid.
            { "GuildDeckListParts", go => {
                var l = (GuildDeckListParts)go.FindComponent(typeof(GuildDeckListParts));
                l.indicatorsTransform.parent = BuildObject("indicatorsBase", null, go.m_transform, 1, true).m_transform;
                GridTr(go);
            } },
            // The party and campaign lists: the rows they clear on a reload are the ones in their grid.
            { "UserDeckListParts", GridTr }, { "UserDeckSelectParts", GridTr }, { "CampaignSelectListParts", GridTr },
            // A row of guild equipment: four cells side by side, each with its labels, ribbon,
            // background and texture, every cell knowing its row; a touch on a cell reaches the row.
            { "GuildEquipmentListRows", go => {
                var r = (GuildEquipmentListRows)go.FindComponent(typeof(GuildEquipmentListRows));
                for (int i = 0; i < GuildEquipmentListRows.EQUIPMENT_COUNT; i++)
                {
                    var cell = BuildObject("equipment" + i, typeof(GuildEquipmentListRow), go.m_transform, 1, true);
                    ((GuildEquipmentListRow)cell.FindComponent(typeof(GuildEquipmentListRow))).rowbase = r;
                    cell.m_transform.localPosition = new Vector3((i - 1.5f) * 140f, 0f, 0f);
                    ((BoxCollider)AddMissing(cell, typeof(BoxCollider))).size = new Vector3(130f, 200f, 1f);
                    Sends(cell.m_transform, r, "OnClick");
                    r.equipments.Add(cell);
                    foreach (var kv in new[] { ("descriptionLabel", r.descriptionLabels), ("pointLabel", r.pointLabels), ("effectLabel", r.effectLabels), ("nameLabel", r.nameLabels), ("restPointLabel", r.restPointLabels) })
                        kv.Item2.Add((UILabel)BuildObject(kv.Item1, typeof(UILabel), cell.m_transform, 2, true).FindComponent(typeof(UILabel)));
                    r.equipmentRibbons.Add(BuildObject("ribbon" + i, null, go.m_transform, 1, true));
                    r.equipmentBackgrounds.Add(BuildObject("background" + i, null, go.m_transform, 1, true));
                    r.bgTextures.Add((UITexture)BuildObject("bgTexture" + i, typeof(UITexture), cell.m_transform, 2, true).FindComponent(typeof(UITexture)));
                }
            } },
            { "GuildEquipmentListParts", go => ((GuildEquipmentListParts)go.FindComponent(typeof(GuildEquipmentListParts))).assetModal.baseGo.SetActive(false) },
            // The header's status popup: its collider spans the status row (name, gauges, coin); the
            // popup's labels and background sit in popupGo, hidden until a press over the row.
            { "StatusPopupForHeader", go => {
                var p = (StatusPopup)go.FindComponent(typeof(StatusPopup));
                ((BoxCollider)AddMissing(go, typeof(BoxCollider))).size = new Vector3(480f, 40f, 1f);
                foreach (Component c in new Component[] { p.expLabel, p.apLabel, p.expLabelTitle, p.apLabelTitle, p.bgSprite }) c.transform.parent = p.popupGo.transform;
                p.popupGo.SetActive(false);
            } },
            // The stamp popup: each stamp made from its template answers a tap with its name; the
            // templates themselves are not shown.
            { "StampPopup", go => {
                var popup = (MessageStampPopup)go.FindComponent(typeof(MessageStampPopup));
                var f = typeof(MessageStampPopup).GetField("m_Prefab", BindingFlags.Instance | BindingFlags.NonPublic);
                var template = (GameObject)f.GetValue(popup);
                typeof(StampClick).GetField("m_StampPopup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(template.AddComponent<StampClick>(), popup);
                template.SetActive(false);
                ((GameObject)typeof(MessageStampPopup).GetField("m_StampBackgroundPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup)).SetActive(false);
            } },
            // The present icon: its count sits in the badge that hides when nothing is left.
            { "IconPresentParts", go => {
                var p = (IconPresentParts)go.FindComponent(typeof(IconPresentParts));
                p.countLabel.transform.SetParent(p.noticeGo.transform, false);
            } },
            // Guild page parts whose button or modal only shows when the code says so.
            { "RejectAllButtonParts", go => ((RejectAllButtonParts)go.FindComponent(typeof(RejectAllButtonParts))).rejectButton.gameObject.SetActive(false) },
            // The notify modal: the text label the code reads is its input field's label; its yes and
            // no buttons sit in it.
            { "PushNotifyParts", go => {
                var p = (PushNotifyParts)go.FindComponent(typeof(PushNotifyParts));
                foreach (Component b in new Component[] { p.yesButton, p.noButton }) b.transform.SetParent(p.modal.transform, false);
                var input = BuildObject("input", null, p.modal.transform, 2, true);
                p.inputText.transform.SetParent(input.m_transform, false);
                ((UIInput)Engine.AddComponent(input, typeof(UIInput))).label = p.inputText;
                p.modal.SetActive(false);
            } },
            // The age question: a select modal whose age buttons are its own children (no grid).
            { "AgeConfirmOpenParts", go => {
                var a = (AgeConfirmOpenParts)go.FindComponent(typeof(AgeConfirmOpenParts));
                ((SelectModal)AddMissing(a.selectModalPrefab, typeof(SelectModal))).grid = null;
                a.selectModalPrefab.SetActive(false);
            } },
            // An album page: twelve unit (or monster) pieces, one per album entry on the page.
            { "AlbumListRow", go => AlbumPieces(go, typeof(UnitListRow)) },
            { "StoryListRow", go => AlbumPieces(go, typeof(UnitListRow)) },
            { "MonsterAlbumListRow", go => AlbumPieces(go, typeof(MonsterListRow)) },
            // A community topics page: twelve topic pieces, each with its congestion sprite.
            { "CommunityListRow", go => {
                AlbumPieces(go, typeof(UnitListRow));
                var row = (CommunityListRow)go.FindComponent(typeof(CommunityListRow));
                for (int i = 0; i < 12; i++)
                    row.congestionLists.Add((UISprite)BuildObject("congestion" + i, typeof(UISprite), go.m_transform, 1, true).FindComponent(typeof(UISprite)));
            } },
            // The filter and sort modal (its filter rows' grid, labels, background and buttons inside)
            // and its sort choices start hidden; a filter row is a filter.
            { "MultiFilterAndSorterButtonListComponent", go => {
                var f = (MultiFilterAndSorterButtonListComponent)go.FindComponent(typeof(MultiFilterAndSorterButtonListComponent));
                AddMissing(f.rowPrefab, typeof(FilterButtonListComponent));
                foreach (Component c in new Component[] { f.grid, f.countLabel, f.confirmLabel, f.backgroundTr, f.closeButtonTr, f.buttonsTr }) c.transform.parent = f.modalGo.transform;
                f.modalGo.transform.parent = f.modalBaseGo.transform;
                f.modalBaseGo.SetActive(false);
                f.sortSelectModal.gameObject.SetActive(false);
            } },
            // A party of the quest's deck selector: its "change party" button.
            { "UserDeckSelectRow", go => ((UIButtonMessage)BuildObject("changeButton", typeof(UIButtonMessage), go.m_transform, 1, true).FindComponent(typeof(UIButtonMessage))).functionName = "ChangePartyClick" },
            // Quest select: the four quest limit labels (a raid fills the first three); the limit
            // detail sits in its modal, hidden until shown.
            { "QuestSelectParts", go => {
                var q = QuestSelectBase(go);
                Labels(q.questLimitLabels, "questLimitLabel", 4, go.m_transform);
                q.questLimitModal.transform.parent = q.questLimitModalGo.transform;
                q.questLimitModalGo.SetActive(false);
                q.questLimitModalOverlay.SetActive(false);
            } },
            { "DailyQuestSelectParts", go => QuestSelectBase(go) },
            { "BattleQuestSelectParts", go => QuestSelectBase(go) },
            // Guild top: the weapon rate labels; each home's modal holds its remaining time, and the
            // modals and their overlay start hidden.
            { "GuildTop", go => {
                var p = (GuildTop)go.FindComponent(typeof(GuildTop));
                if (p == null) return;
                Labels(p.weaponRateLabels, "weaponRateLabel", 7, go.m_transform);
                p.myModalTimeLabel.transform.parent = p.myGuildModal.transform;
                p.enemyModalTimeLabel.transform.parent = p.enemyGuildModal.transform;
                foreach (GameObject g in new[] { p.myGuildModal, p.enemyGuildModal, p.overlayGo }) g.SetActive(false);
            } },
            // News: the list window holds the draggable panel with the table and the show-more
            // button, the detail window (HUD1/InfoDetail, where the code finds its back button) the
            // draggable panel with the labels and eye-catch, and that back button; each window
            // fades by its panel, the detail starts hidden.
            { "Infos", go => {
                var p = (Infos)go.FindComponent(typeof(Infos));
                if (p == null) return;
                p.table.transform.parent = p.draggablePanel.transform;
                foreach (Component c in new Component[] { p.draggablePanel, p.showMoreButton }) c.transform.parent = p.ListWindow.transform;
                foreach (Component c in new Component[] { p.titleLabel, p.bodyLabel, p.richBodyLabel, p.eyeCatchImage }) c.transform.parent = p.detailDraggablePanel.transform;
                p.detailDraggablePanel.transform.parent = p.DetailWindow.transform;
                p.DetailWindow.transform.parent = BuildObject("HUD1", null, go.m_transform, 1, true).m_transform;
                p.DetailWindow.name = "InfoDetail";
                Sends(BuildObject("BackButton", null, p.DetailWindow.transform, 2, true).m_transform, p, "BackClick");
                AddMissing(p.ListWindow, typeof(UIPanel));
                AddMissing(p.DetailWindow, typeof(UIPanel));
                p.DetailWindow.SetActive(false);
            } },
            // Gacha: the multi-draw button holds its count and price labels.
            { "GachaIndexParts", go => {
                var g = (GachaIndexParts)go.FindComponent(typeof(GachaIndexParts));
                foreach (Component c in new Component[] { g.multiButtonLabel, g.multiPriceLabel }) c.transform.parent = g.multiExecuteButton.transform;
            } },
            // The count picker: its execute button's label.
            { "NumberSelectModal", go => BuildObject("Label", typeof(UILabel), ((NumberSelectModal)go.FindComponent(typeof(NumberSelectModal))).executeButton.transform, 2, true) },
            // The gallery: its row template holds a gallery row and starts hidden.
            { "GalleryParts", go => {
                var g = (GalleryParts)go.FindComponent(typeof(GalleryParts));
                AddMissing(g.rowPrefab, typeof(GalleryListRow));
                g.rowPrefab.SetActive(false);
            } },
            // The raid page: its own raid's buttons, and the help modal's, which starts hidden.
            { "Raid", go => {
                var page = (Raid)go.FindComponent(typeof(Raid));
                foreach (var b in new[] { ("ButtonAttack", "BattleClick"), ("ButtonHelpCall", "HelpCallClick"), ("ButtonMembers", "HelpMemberClick") })
                    Sends(go.m_transform.Find("L5/MyRaid/Has/Buttons/" + b.Item1).GetComponent<UIImageButton>(), page, b.Item2);
                var help = go.m_transform.Find("HUD0/RaidHelpModal").GetComponent<RaidHelpModal>();
                foreach (var b in new[] { ("GuildButton", "OnGuildButtonClicked"), ("CommunityButton", "OnCommunityButtonClicked") })
                    Sends(help.transform.Find("Panel/ButtonPanel/" + b.Item1).GetComponent<UIImageButton>(), help, b.Item2);
                help.gameObject.SetActive(false);
            } },
            // The raid monster's appearance animation: the button whose target the battle sets.
            { "AnimBase", go => ((UIButtonMessage)AddMissing(go, typeof(UIButtonMessage))).functionName = "RaidAppearClick" },
            // Pages with a settings popup (SettingParts).
            { "Menu", SettingRows }, { "Messages", SettingRows }, { "BattleMessages", SettingRows },
            { "CommunityMessages", SettingRows }, { "Lobi", SettingRows },
        };

        // Component class -> how every object built with it holds its parts, wherever it is built.
        static readonly Dictionary<Type, Action<Component>> TypeParts = new Dictionary<Type, Action<Component>>
        {
            // A modal's labels and buttons sit in its panel, which showing zooms in and hiding zooms out.
            { typeof(Modal), c => {
                var modal = (Modal)c;
                foreach (Transform child in new List<Transform>(modal.transform.m_children))
                    if (child != modal.panelGo.transform && child != modal.overlay.transform) child.SetParent(modal.panelGo.transform, false);
                // Yes and No sit in the yes/no panel, OK in the OK panel, which show by the dialog's kind.
                modal.yesButton.transform.SetParent(modal.yesNoPanelGo.transform, false);
                modal.noButton.transform.SetParent(modal.yesNoPanelGo.transform, false);
                modal.okButton.transform.SetParent(modal.okPanelGo.transform, false);
            } },
            // A row's overlay text sits in its overlay, which hides with it.
            { typeof(ListRowBase), c => ((ListRowBase)c).overlayLabel.transform.SetParent(((ListRowBase)c).overlayBaseGo.transform, false) },
            // The tutorial cursor's touch panel waits hidden until a cursor step shows it.
            { typeof(Cursor), c => ((Cursor)c).touchPanelGO.SetActive(false) },
            // A unit row's buttons send the function the row sets to the row.
            { typeof(UnitListRow), c => { Sends(((UnitListRow)c).button1, c, string.Empty); Sends(((UnitListRow)c).button2, c, string.Empty); } },
        };

        // Buttons the code holds, as the scene wires them: the button in the component's field (or
        // at that path under it) sends the handler to the component, or to the button's own object
        // where the handler is the button's (the prologue movie); "Press|Release" names the
        // handlers of a button that acts while held.
        static readonly (Type type, string button, string handler)[] Buttons =
        {
            // Every page: the modal's buttons, the tips' touch, the Menu's settings, the header's help,
            // the tutorial cursor's touch panel (held), the out-of-AP modal's choices.
            (typeof(Modal), "okButton", "OkClicked"), (typeof(Modal), "yesButton", "YesClicked"), (typeof(Modal), "noButton", "NoClicked"),
                (typeof(Modal), "closeButton", "OnCloseClicked"),
            (typeof(Loading), "touchGo", "TipsClicked"),
            (typeof(Menu), "settingButton", "ShowSetting"),
            (typeof(HeaderParts), "helpButton", "PageTutorialClick"),
            (typeof(Cursor), "touchPanelGO", "Press|Release"),
            (typeof(NoApModal), "itemButton", "UseItemClick"), (typeof(NoApModal), "coinButton", "UseCoinClick"),
            // Forms sent by their submit button, which sends the click on to the form; a config image
            // button sends Click to itself.
            (typeof(TakeOverParts), "submitButton", "OnClick"), (typeof(Password), "submitButton", "OnClick"),
            (typeof(CommonImageButton), "", "Click"),
            // Title (the cloud save modal, whose buttons the code finds by name, and the app state test
            // page), tutorial.
            (typeof(Top), "takeoverButton", "TakeoverClick"), (typeof(Top), "termButton", "TermClick"), (typeof(Top), "googlePlusButton", "GooglePlusClick"),
            (typeof(Top), "openingButton", "ShowOpening"), (typeof(Top), "cancelAdvanceLoadButton", "CancelAssestLoading"),
            (typeof(TermParts), "yesButton", "TermYesClick"), (typeof(TermParts), "noButton", "TermNoClick"), (typeof(TermParts), "backButton", "BackButtonClick"),
            (typeof(IntroduceText), "swfPrologue", "ScreenClick"),
            (typeof(GooglePlusModal), "LoadButton", "LoadButtonClick"), (typeof(GooglePlusModal), "SaveButton", "SaveButtonClick"),
                (typeof(GooglePlusModal), "BackButton", "BackButtonClick"),
            (typeof(DummyUiForAppState), "connectButton", "OnConnect"), (typeof(DummyUiForAppState), "disconnectButton", "OnDisconnect"),
                (typeof(DummyUiForAppState), "appStateLoadButton", "OnAppStateLoad"),
                (typeof(DummyUiForAppState), "appStateSaveButton", "OnAppStateSave"),
                (typeof(DummyUiForAppState), "appStateDeleteButton", "OnAppStateDelete"),
                (typeof(DummyUiForAppState), "savedGameLoadButton", "OnSavedGameLoad"),
                (typeof(DummyUiForAppState), "savedGameSaveButton", "OnSavedGameSave"),
                (typeof(DummyUiForAppState), "savedGameDeleteButton", "OnSavedGameDelete"),
            // Home's leader image, its collider sized for the tap.
            (typeof(LeaderUnitImageParts), "boxCollider", "UnitClick"),
            // News and presents.
            (typeof(Infos), "rowPrefab/InfoDetailButton", "InfoClick"), (typeof(Infos), "showMoreButton", "ShowMoreButtonClick"),
            (typeof(UserPresentReceiveAllImageButton), "", "ReceiveAllClick"),
            // Story and gacha.
            (typeof(StoryButtonsListComponent), "questButton", "QuestButton"), (typeof(StoryButtonsListComponent), "unitButton", "UnitButton"),
                (typeof(StoryButtonsListComponent), "eventButton", "EventButton"), (typeof(StoryButtonsListComponent), "backButton", "BackButton"),
            (typeof(GachaIndexParts), "pageButton_1", "ClickPageButton1"), (typeof(GachaIndexParts), "pageButton_2", "ClickPageButton2"),
                (typeof(GachaIndexParts), "pageButton_3", "ClickPageButton3"), (typeof(GachaIndexParts), "pageButton_4", "ClickPageButton4"),
                (typeof(GachaIndexParts), "singleExecuteButton", "ClickSingleExecute"),
                (typeof(GachaIndexParts), "multiExecuteButton", "ClickMultiExecute"), (typeof(GachaIndexParts), "detailButton", "OnDetailClick"),
                (typeof(GachaIndexParts), "specialButton", "OnSpecialClick"), (typeof(GachaIndexParts), "unitListButton", "ClickUnitList"),
            // Units.
            (typeof(UnitButtonsListComponent), "indexButton", "IndexButton"), (typeof(UnitButtonsListComponent), "sellButton", "SellButton"),
                (typeof(UnitButtonsListComponent), "trainingButton", "TrainingButton"),
                (typeof(UnitButtonsListComponent), "evolutionButton", "EvolutionButton"),
                (typeof(UnitButtonsListComponent), "decidedButton", "DecidedButton"),
            (typeof(UnitLevelupModal), "upButton", "UpButtonPress|UpButtonRelease"),
                (typeof(UnitLevelupModal), "downButton", "DownButtonPress|DownButtonRelease"),
                (typeof(UnitLevelupModal), "levelupButton", "ExecuteButton"),
            (typeof(UnitEvolutionModal), "executeButton", "ExecuteButton"),
            (typeof(UserUnitDetail), "compositeButton", "OnCompositeButton"), (typeof(UserUnitDetail), "setLeaderButton", "OnSetLeaderButton"),
                (typeof(UserUnitDetail), "setHelperButton", "OnSetHelperButton"), (typeof(UserUnitDetail), "storyButton", "OnStoryButton"),
                (typeof(UserUnitDetail), "protectButton", "OnProtectButton"),
                (typeof(UserUnitDetail), "monsterInfoButton", "MonsterButtonPress|MonsterButtonRelease"),
                (typeof(UserUnitDetail), "skillInfoButton", "SkillButtonPress|SkillButtonRelease"),
            // Monsters and skills.
            (typeof(MonsterButtonsListComponent), "indexButton", "IndexButton"), (typeof(MonsterButtonsListComponent), "sellButton", "SellButton"),
                (typeof(MonsterButtonsListComponent), "offButton", "OffButton"),
                (typeof(MonsterButtonsListComponent), "powerupButton", "PowerupButton"),
                (typeof(MonsterButtonsListComponent), "decidedButton", "DecidedButton"),
            (typeof(SkillButtonsListComponent), "indexButton", "IndexButton"), (typeof(SkillButtonsListComponent), "sellButton", "SellButton"),
                (typeof(SkillButtonsListComponent), "offButton", "OffButton"), (typeof(SkillButtonsListComponent), "powerupButton", "PowerupButton"),
                (typeof(SkillButtonsListComponent), "decidedButton", "DecidedButton"),
            (typeof(PowerupModal), "upButton", "UpButtonPress|UpButtonRelease"),
                (typeof(PowerupModal), "downButton", "DownButtonPress|DownButtonRelease"), (typeof(PowerupModal), "powerupButton", "ExecuteButton"),
            (typeof(UserMonsterDetail), "setProtectButton", "OnProtectButton"), (typeof(UserMonsterDetail), "protectButton", "OnProtectButton"),
                (typeof(UserMonsterDetail), "sellButton", "OnSellButton"), (typeof(UserMonsterDetail), "powerupButton", "OnPowerupButton"),
                (typeof(UserMonsterDetail), "unitInfoButton", "UnitButtonPress|UnitButtonRelease"),
            // Items, missions, campaigns, album (its filter and sort button).
            (typeof(UserItemsListRow), "useButton", "UseClick"),
            (typeof(UserItemsButtonsListComponent), "list1Button", "List1Button"),
                (typeof(UserItemsButtonsListComponent), "list2Button", "List2Button"),
                (typeof(UserItemsButtonsListComponent), "list3Button", "List3Button"),
                (typeof(UserItemsButtonsListComponent), "list4Button", "List4Button"),
                (typeof(UserItemsButtonsListComponent), "list5Button", "List5Button"),
            (typeof(NumberSelectModal), "upButton", "UpButton"), (typeof(NumberSelectModal), "downButton", "DownButton"),
                (typeof(NumberSelectModal), "executeButton", "ExecuteButton"),
            (typeof(ItemExchangeModal), "upButton", "UpButton"), (typeof(ItemExchangeModal), "downButton", "DownButton"),
                (typeof(ItemExchangeModal), "executeButton", "ExecuteButton"),
            (typeof(BgmSettingRow), "Select", "ButtonClick"),
            (typeof(SelectModal), "closeBtnGo", "Hide"),
            (typeof(SelectModalRow), "", "RowClick"), // the row's own object is its button
            (typeof(TabList), "Tab/IconSprite", "ClickTab"), (typeof(TabList), "Tab/IconTexture", "ClickTab"), // the medal shop's tab templates, cloned per tab
            (typeof(MissionsListRow), "receiveButton", "ReceiveButtonClick"),
            (typeof(CampaignListRow2), "buttonReceive", "OnClickReceive"),
            (typeof(AlbumButtonsListComponent), "indexButton", "IndexButton"), (typeof(AlbumButtonsListComponent), "galleryButton", "GalleryButton"),
                (typeof(AlbumButtonsListComponent), "waitButton", "WaitButton"), (typeof(AlbumButtonsListComponent), "backButton", "BackButton"),
                (typeof(AlbumButtonsListComponent), "decidedButton", "DecidedButton"),
            (typeof(MonsterAlbumButtonsListComponent), "indexButton", "IndexButton"), (typeof(MonsterAlbumButtonsListComponent), "galleryButton", "GalleryButton"),
            (typeof(MultiFilterAndSorterButtonListComponent), "filterButton", "ButtonClick"),
                (typeof(MultiFilterAndSorterButtonListComponent), "resetButton", "ResetAndUpdateRows"),
            (typeof(AlbumUnitDetail), "waitingButton", "WaitingButton"), (typeof(AlbumUnitDetail), "backButton", "BackButton"),
                (typeof(AlbumUnitDetail), "storyButton", "StoryButton"),
            (typeof(GalleryParts), "rightArrowGo", "GalleryRightArrow"), (typeof(GalleryParts), "leftArrowGo", "GalleryLeftArrow"),
                (typeof(GalleryParts), "PartsBase/CloseButton", "GalleryCloseButton"),
                (typeof(GalleryParts), "PartsBase/SwitchButton", "GallerySwitchViewButton"),
                (typeof(GalleryParts), "PartsBase/ChangeBgButton", "ChangeBgSelectClick"),
            // Quests, battle, raid, events.
            (typeof(AreaListButton), "", "RowClick"),
            (typeof(AreaSelectParts), "backButton", "CloseClick"),
            (typeof(QuestSelectPartsBase), "normalButton", "DifficultyClick"), (typeof(QuestSelectPartsBase), "hardButton", "DifficultyClick"),
                (typeof(QuestSelectPartsBase), "veryHardButton", "DifficultyClick"), (typeof(QuestSelectPartsBase), "startButton", "StartClick"),
            (typeof(QuestSelectPartsV2), "impossibleButton", "DifficultyClick"),
            (typeof(DailyQuestSelectParts), "impossibleButton", "DifficultyClick"),
            (typeof(DailyQuestBannerParts), "", "BannerClick"),
            (typeof(SWFQuestLose), "continueButtonGo", "Continue"), (typeof(SWFQuestLose), "continueNoDiaButtonGo", "ContinueNoDia"),
                (typeof(SWFQuestLose), "buyButtonGo", "GoShop"),
            (typeof(RaidAppearModal), "leftButton", "LeftClick"), (typeof(RaidAppearModal), "rightButton", "RightClick"),
            (typeof(Raid), "reloadButton", "ReloadClick"),
            (typeof(RaidRow), "battle_button", "BattleClick"),
            (typeof(EventStageListRow), "", "BannerClick"),
            // Guilds.
            (typeof(GuildTopNotJoined), "createButton", "CreateButtonClick"), (typeof(GuildTopNotJoined), "searchButton", "SearchButtonClick"),
            (typeof(GuildTop), "memberButton", "MemberButtonClick"), (typeof(GuildTop), "recruitButton", "RecruitButtonClick"),
                (typeof(GuildTop), "settingButton", "SettingButtonClick"), (typeof(GuildTop), "assetButton", "AssetButtonClick"),
                (typeof(GuildTop), "seedButton", "SeedButtonClick"), (typeof(GuildTop), "searchButton", "SearchButtonClick"),
                (typeof(GuildTop), "rankingButton", "RankingButtonClick"), (typeof(GuildTop), "battleMessageButton", "BattleMessageButtonClick"),
                (typeof(GuildTop), "myGuildModal/ButtonHelp", "HelpButtonClick"), (typeof(GuildTop), "myGuildModal/ButtonPray", "PrayButtonClick"),
                (typeof(GuildTop), "overlayGo", "CloseAllModal"),
            (typeof(GuildSettings), "changeNameButtonGO", "ChangeNameClick"), (typeof(GuildSettings), "changePlaytypeButtonGO", "ChangePlayTypeClick"),
                (typeof(GuildSettings), "changeRecruitButtonGO", "ChangeRecruitClick"),
                (typeof(GuildSettings), "changeRecruitableButtonGO", "ToggleRecruitSettingClick"),
                (typeof(GuildSettings), "changeApprovalButtonGO", "ChangeApprovalClick"),
                (typeof(GuildSettings), "changeBattleShiftButtonGO", "ChangeBattleSettingClick"),
                (typeof(GuildSettings), "changeMemoButtonGO", "ChangeMemoClick"), (typeof(GuildSettings), "showRecruitButtonGO", "ShowRecruitClick"),
                (typeof(GuildSettings), "showMemoButtonGO", "ShowMemoClick"),
            (typeof(RejectAllButtonParts), "rejectButton", "OnClick"),
            (typeof(GuildMemberListRow), "ChangeMasterButtonsGO", "ChangeMaster"), (typeof(GuildMemberListRow), "ChangeSubMasterButtonsGO", "ChangeSubMaster"),
                (typeof(GuildMemberListRow), "FireSubMasterButtonsGO", "FireSubMaster"), (typeof(GuildMemberListRow), "DropoutButtonsGO", "Dropout"),
            (typeof(GuildRankingListParts), "button1", "ButtonRanking1Click"), (typeof(GuildRankingListParts), "button2", "ButtonRanking2Click"),
                (typeof(GuildRankingListParts), "button3", "ButtonRanking3Click"), (typeof(GuildRankingListParts), "button4", "ButtonRanking4Click"),
                (typeof(GuildRankingListParts), "button5", "ButtonRanking5Click"), (typeof(GuildRankingListParts), "button6", "ButtonRanking6Click"),
                (typeof(GuildRankingListParts), "prev", "ButtonPrevClick"), (typeof(GuildRankingListParts), "next", "ButtonNextClick"),
            (typeof(TemporaryEquipmentsListRow), "updateButton", "UpdateClick"),
            (typeof(TemporaryEquipmentModal), "diaExecuteButton", "ExecuteDiaButton"),
                (typeof(TemporaryEquipmentModal), "goldExecuteButton", "ExecuteGoldButton"),
            (typeof(GuildAssetModal), "investButton", "InvestClick"), (typeof(GuildAssetModal), "resetButton", "ResetClick"),
                (typeof(GuildAssetModal), "swfCollider", "ClickSWF"),
            (typeof(GuildDeck), "changePartyButton", "ChangePartyClick"),
            (typeof(SelectList), "rowPrefab", "RowClick"),
            (typeof(PushNotifyParts), "sendButton", "OnClick"), (typeof(PushNotifyParts), "yesButton", "YesClicked"),
                (typeof(PushNotifyParts), "noButton", "NoClicked"),
            // Messages, the user page and Lobi.
            (typeof(global::Messages), "submitButton", "SubmitButton"), (typeof(global::Messages), "stampButton", "ShowStamp"),
                (typeof(global::Messages), "apHealButton", "ApHealButton"), (typeof(global::Messages), "settingButton", "ShowSetting"),
                (typeof(global::Messages), "noGuildGo", "NoGuildButtonClick"), (typeof(global::Messages), "button1", "GuildCommentClick"),
                (typeof(global::Messages), "button2", "GuildHelpClick"), (typeof(global::Messages), "button3", "GuildBattleClick"),
                (typeof(global::Messages), "button3_2", "CommunityRaidCallClick"), (typeof(global::Messages), "button4", "CommunityCommentClick"),
                (typeof(global::Messages), "button5", "CommunityHelpClick"), (typeof(global::Messages), "button6", "UserCommentClick"),
            (typeof(CommunityMessages), "followButton", "FollowClick"),
            (typeof(MessageRow), "helpButton", "HelpButtonClick"), (typeof(MessageRow), "texture", "TextureClick"),
            (typeof(UserPage), "followButton", "FollowClick"), (typeof(UserPage), "notificationButton", "NotificationButtonClick"),
                (typeof(UserPage), "invitationButton", "InvitationButtonClick"), (typeof(UserPage), "guildDetailButton", "ShowGuildDescription"),
            (typeof(NotificationParts), "submitButton", "SubmitButtonClick"),
            (typeof(LobiPage), "LobiPlayButton", "OpenLobiPlay"), (typeof(LobiPage), "LobiPostButton", "OpenLobiPost"),
                (typeof(LobiPage), "LobiSettingButton", "OpenLobiSetting"),
        };

        static void WireButtons(Component c)
        {
            foreach (var b in Buttons)
            {
                if (!b.type.IsInstanceOfType(c)) continue;
                FieldInfo f = c.GetType().GetField(b.button, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object v = f != null ? f.GetValue(c) : c.transform.Find(b.button);
                Component button = v as Component ?? (v as GameObject)?.m_transform;
                if (button == null) continue;
                string[] handlers = b.handler.Split('|');
                Component target = Messages.Find(c.GetType(), handlers[0]).Length > 0 ? c : button;
                Sends(button, target, handlers[0], handlers.Length > 1 ? UIButtonMessage.Trigger.OnPress : UIButtonMessage.Trigger.OnClick);
                if (handlers.Length > 1) Sends(button, target, handlers[1], UIButtonMessage.Trigger.OnRelease);
            }
        }

        // The button's UIButtonMessage, sending function to the target's object.
        public static void Sends(Component button, Component target, string function, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
        {
            var message = (UIButtonMessage)Engine.AddComponent(button.gameObject, typeof(UIButtonMessage));
            message.target = target.gameObject;
            message.functionName = function;
            message.trigger = trigger;
        }

        // A settings row template holds its Title and Description labels, its checkbox (Button),
        // slider, the Dummy backing and the RedButton with its ButtonText; the row, title and line
        // templates start hidden.
        static void SettingRows(GameObject go)
        {
            foreach (SettingParts s in go.GetComponentsInChildren<SettingParts>(true))
            {
                Func<string, GameObject> template = n => (GameObject)typeof(SettingParts).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s);
                Transform row = template("mainPrefab").m_transform;
                BuildObject("Title", typeof(UILabel), row, 2, true);
                BuildObject("Description", typeof(UILabel), row, 2, true);
                BuildObject("Button", typeof(UICheckbox), row, 2, true);
                BuildObject("Slider", typeof(UISlider), row, 2, true);
                BuildObject("Dummy", null, row, 2, true);
                BuildObject("ButtonText", typeof(UILabel), BuildObject("RedButton", typeof(UIButtonMessage), row, 2, true).m_transform, 3, true);
                foreach (string n in new[] { "labelPrefab", "mainPrefab", "linePrefab" }) template(n).SetActive(false);
            }
        }

        // A list's gridTr is its grid's own transform.
        static void GridTr(GameObject go)
        {
            var l = (SelectListParts)go.FindComponent(typeof(SelectListParts));
            l.GetType().GetField("gridTr").SetValue(l, l.grid.transform);
        }

        // Quest select parts: the seven weapon rate labels, one per weapon.
        static QuestSelectPartsBase QuestSelectBase(GameObject go)
        {
            var q = (QuestSelectPartsBase)go.FindComponent(typeof(QuestSelectPartsBase));
            Labels(q.weaponRateLabels, "weaponRateLabel", 7, go.m_transform);
            return q;
        }

        // Labels wired by hand into a list: name0, name1 ... under parent.
        static void Labels(List<UILabel> list, string name, int count, Transform parent)
        {
            for (int i = 0; i < count; i++)
                list.Add((UILabel)BuildObject(name + i, typeof(UILabel), parent, 1, true).FindComponent(typeof(UILabel)));
        }

        static void AlbumPieces(GameObject go, Type piece)
        {
            var row = (AlbumListRow)go.FindComponent(typeof(AlbumListRow));
            for (int i = 0; i < 12; i++)
                row.pieceLists.Add((PieceListRowBase)BuildObject("piece" + i, piece, go.m_transform, 1, true).FindComponent(piece));
        }

        public static int MaxDepth = 6;

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>();

        // Inside `using (PrefabBuilder.DeferAwake()) { ... }` Awake and OnEnable of everything made
        // wait until the end; then every Awake runs, then every OnEnable, in creation order.
        public static IDisposable DeferAwake()
        {
            return Engine.Defer(false);
        }

        // A built scene object carrying componentType (may be null), its fields filled.
        public static GameObject Build(string name, Type componentType)
        {
            return Build(name, componentType, null);
        }

        public static GameObject Build(string name, Type componentType, Transform parent)
        {
            using (Engine.Defer(false))
            {
                return BuildObject(name, componentType, parent, 0, false);
            }
        }

        // A component type of the game (or a library) by class name, from all loaded assemblies.
        public static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            found = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.Name != name || !typeof(Component).IsAssignableFrom(t)) continue;
                    if (found == null || (found.Namespace != null && t.Namespace == null)) found = t;
                }
            }
            s_types[name] = found;
            return found;
        }

        internal static Type TypeForPath(string path)
        {
            string name;
            if (PathTable.TryGetValue(path, out name)) return FindType(name);
            string best = null;
            foreach (KeyValuePair<string, string> kv in PathTable)
                if (kv.Key.EndsWith("/") && path.StartsWith(kv.Key) && (best == null || kv.Key.Length > best.Length))
                    best = kv.Key;
            if (best != null) return FindType(PathTable[best]);
            return FindType(LastPart(path));
        }

        internal static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        // A prefab asset for a Resources path: not in the scene, no callbacks until instantiated.
        internal static GameObject BuildAsset(string name, Type componentType)
        {
            GameObject go = BuildObject(name, componentType, null, 0, true);
            Action<GameObject> parts;
            if (AssetParts.TryGetValue(name, out parts)) parts(go);
            return go;
        }

        internal static Component AddMissing(GameObject go, Type type)
        {
            Type ct = Concrete(type);
            if (ct == null || !typeof(Component).IsAssignableFrom(ct)) return null;
            using (Engine.Defer(true))
            {
                Component c = Engine.AddComponent(go, ct);
                if (c != null)
                {
                    FillFields(c, go, MaxDepth - 2);
                    AddTypeParts(c);
                }
                return c;
            }
        }

        // A missing child of a path looked up from root. Where a serialized field of root's
        // components names an object of that name (letter case aside) that the builder made beside
        // it, that object moves there: a field and the object at the path it names are one object.
        internal static Transform MakeMissingChild(Transform parent, string name, Transform root)
        {
            Transform named = FieldObject(root, name);
            bool inside = false;
            for (Transform t = parent; t != null; t = t.m_parent) inside |= t == named;
            if (named != null && !inside)
            {
                named.SetParent(parent, false);
                named.m_gameObject.name = name;
                return named;
            }
            using (Engine.Defer(true))
            {
                return BuildObject(name, null, parent, 0, parent.m_gameObject.m_asset).m_transform;
            }
        }

        static Transform FieldObject(Transform root, string name)
        {
            foreach (Component c in root.m_gameObject.m_components)
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    if (!IsSerialized(f) || !string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                    object v = f.GetValue(c);
                    GameObject go = v as GameObject ?? (v is Component ? ((Component)v).gameObject : null);
                    if (go != null && go.m_transform.m_parent == root && go.name == f.Name) return go.m_transform;
                }
            return null;
        }

        internal static void ClearCache()
        {
            s_types.Clear();
        }

        // ---- building ----

        static GameObject BuildObject(string name, Type componentType, Transform parent, int depth, bool asset)
        {
            GameObject go = new GameObject(name, asset);
            go.m_built = true;
            if (parent != null)
            {
                go.m_transform.m_parent = parent;
                parent.m_children.Add(go.m_transform);
            }
            if (componentType != null && typeof(Component).IsAssignableFrom(componentType) && componentType != typeof(Transform))
            {
                Type ct = Concrete(componentType);
                Component c = ct == null ? null : Engine.AddComponent(go, ct);
                if (c != null && depth < MaxDepth)
                {
                    FillFields(c, go, depth);
                    AddTypeParts(c);
                }
            }
            return go;
        }

        static void AddTypeParts(Component c)
        {
            foreach (KeyValuePair<Type, Action<Component>> kv in TypeParts)
                if (kv.Key.IsInstanceOfType(c)) kv.Value(c);
            WireButtons(c);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t == typeof(string) || t.IsArray || t.IsGenericType) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void FillFields(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!IsSerialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                Object uo = v as Object;
                if (v != null && (uo == null || !uo.m_destroyed))
                {
                    if (uo == null && IsSerializableClass(v.GetType()) && depth < MaxDepth) FillFields(v, owner, depth + 1);
                    continue;
                }
                try
                {
                    object nv = MakeValue(f, ft, target, owner, depth);
                    if (nv != null) f.SetValue(target, nv);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PrefabBuilder: " + target.GetType().Name + "." + f.Name + ": " + e.Message);
                }
            }
        }

        static object MakeValue(FieldInfo f, Type ft, object target, GameObject owner, int depth)
        {
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft == typeof(string)) return string.Empty;
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                bool isGo = ft == typeof(GameObject), isTr = ft == typeof(Transform);
                if (isGo || isTr || typeof(Component).IsAssignableFrom(ft))
                {
                    if (IsRuntimeState(f)) return null;
                    if (!isGo && !isTr)
                    {
                        Component anc = FindEnclosing(owner, ft, target);
                        if (anc != null) return anc;
                        if (IsSingleton(ft))
                        {
                            foreach (Object o in Engine.FindObjects(ft, false)) return o;
                            return null;
                        }
                        if (HasBaseNamed(ft, "PageBase") && !IsSingleton(target.GetType())) return null;
                    }
                    Type ct = isGo || isTr ? null : Concrete(ft);
                    if (!isGo && !isTr && ct == null) return null;
                    // Names stay unique among siblings, as in a prefab (e.g. status1.statusBaseGo and
                    // status2.statusBaseGo become statusBaseGo and statusBaseGo2).
                    string name = f.Name;
                    for (int n = 2; owner.m_transform.m_children.Exists(c => c.m_gameObject.name == name); n++) name = f.Name + n;
                    GameObject child = BuildObject(name, ct, owner.m_transform, depth + 1, owner.m_asset);
                    if (isGo) return child;
                    if (isTr) return child.m_transform;
                    return child.FindComponent(ct);
                }
                return BlankAsset(ft, f.Name);
            }
            if (IsSerializableClass(ft) && depth < MaxDepth)
            {
                object inst = Activator.CreateInstance(ft, true);
                FillFields(inst, owner, depth + 1);
                return inst;
            }
            return null;
        }

        static bool StartsWithWord(string name, string word)
        {
            if (!name.StartsWith(word, StringComparison.Ordinal)) return false;
            if (name.Length == word.Length) return true;
            char c = name[word.Length];
            return char.IsUpper(c) || c == '_' || char.IsDigit(c);
        }

        static bool HasBaseNamed(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                string n = t.IsGenericType ? t.GetGenericTypeDefinition().Name : t.Name;
                if (n == name) return true;
            }
            return false;
        }

        static bool IsRuntimeState(FieldInfo f)
        {
            string n = f.Name;
            if ((StartsWithWord(n, "current") || StartsWithWord(n, "parent")) && !HasBaseNamed(f.FieldType, "UIWidget")) return true;
            if (f.FieldType == typeof(GameObject) && (n == "target" || n == "eventReceiver" || n.EndsWith("Target", StringComparison.Ordinal))) return true;
            if (HasBaseNamed(f.FieldType, "Piece") || (HasBaseNamed(f.FieldType, "SWFBase") && f.FieldType.Name != "SWFPrologue")) return true;
            if (n == "list" && (f.DeclaringType.Name == "ListRowBase" || f.DeclaringType.Name == "ListComponentBase" || f.DeclaringType.Name == "GuildEquipmentListRow")) return true;
            if (n == "storyViewer" && f.DeclaringType.Name == "ActressBase") return true;
            return false;
        }

        static bool IsSingleton(Type t)
        {
            return HasBaseNamed(t, "SingletonAppMonoBehaviour`1");
        }

        // The nearest component of that type on the object or up its parents, other than the
        // one whose field is filled (a field never names its own component).
        static Component FindEnclosing(GameObject owner, Type type, object self)
        {
            for (Transform t = owner.m_transform; t != null; t = t.m_parent)
                foreach (Component c in t.m_gameObject.m_components)
                    if (c != self && !c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        static Object BlankAsset(Type ft, string name)
        {
            if (ft == typeof(Object)) return null;
            Type ct = Concrete(ft);
            if (ct == null) return null;
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(ct)) o = ScriptableObject.CreateInstance(ct);
            else if (ct.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                o = (Object)Activator.CreateInstance(ct, true);
            else return null;
            if (o != null) o.name = name;
            return o;
        }

        // A type that can be made for t: t itself, or for an abstract base its usual (or first
        // by name) concrete subclass.
        internal static Type Concrete(Type t)
        {
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Texture)) return typeof(Texture2D);
            if (t.IsInterface) return null;
            if (!t.IsAbstract) return t;
            Type found;
            if (s_concrete.TryGetValue(t, out found)) return found;
            found = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type c in types)
                {
                    if (c == null || c.IsAbstract || c.IsGenericTypeDefinition || !t.IsAssignableFrom(c)) continue;
                    if (found == null || string.CompareOrdinal(c.FullName, found.FullName) < 0) found = c;
                }
            }
            s_concrete[t] = found;
            return found;
        }
    }

    // Field copying for Instantiate. Serialized fields are copied as Unity deserializes them
    // (arrays and lists duplicated, [Serializable] classes deep-copied); other fields are copied
    // shallowly too, except collections and other objects held in non-serialized fields, which
    // keep the copy's own value from its constructor so that copies never share mutable state.
    // References to objects inside the cloned hierarchy point at the copy's counterparts.
    internal static class Cloner
    {
        static readonly object Keep = new object();

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in PrefabBuilder.Fields(src.GetType()))
            {
                if (f.IsStatic || f.IsLiteral) continue;
                object v = f.GetValue(src);
                object nv = CopyValue(v, PrefabBuilder.IsSerialized(f), map, 0);
                if (nv != Keep) f.SetValue(dst, nv);
            }
        }

        static object CopyValue(object v, bool serialized, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (uo != null)
            {
                object m;
                return map.TryGetValue(uo, out m) ? m : uo;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (!serialized || depth > 8) return serialized ? v : Keep;
            Array a = v as Array;
            if (a != null)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), true, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, true, map, depth + 1));
                return list;
            }
            if (PrefabBuilder.IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral) continue;
                    object nv = CopyValue(f.GetValue(v), PrefabBuilder.IsSerialized(f), map, depth + 1);
                    if (nv != Keep) f.SetValue(copy, nv);
                }
                return copy;
            }
            // Unity serializes no other generic collection (a Dictionary, HashSet ...): the copy
            // keeps its own, as a non-serialized field does.
            if (t.IsGenericType) return Keep;
            return v;
        }
    }
}
