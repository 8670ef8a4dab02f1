/*
 * Binds one unit record, held in the inherited document, to a list row and keeps it refreshed.
 * UpdateContents either hides the row or fills it in order: images through loading coroutines,
 * name labels, alignment sprites, status labels, buttons, and the medal exchange button state.
 * Status text comes from StatusType and SeedMonsterStatusType lists set on serialized groups, with
 * entries joined by new lines. When the record has powerups and the page has a QuestSelectPartsV2,
 * a coroutine keeps rewriting those labels, and powerupGeneration, bumped on every refresh, ends
 * the older loops. Other entry points show the exchange confirmation modal, set per-mode overlays,
 * and open or close a zoom popup of the large texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widgets live in five serialized groups (unit, image, button, alignSprite, option), and most
/// public properties below only forward to a field of one group, so any of them can be null when
/// the group field is unassigned.
/// </summary>
public class UnitListRow : PieceListRowBase
{
	/// <summary>
	/// Name labels and the four status blocks. SetCommonLabels skips each label that is null, but
	/// exchangeModalPrefab reads nameLabel without a check.
	/// </summary>
	[Serializable]
	public class Unit
	{
		public GameObject hasRecordGo;
		public GameObject noRecordGo;
		public UILabel nameLabel;
		public UILabel prefixNameLabel;
		public UILabel namePrefixNameLabel;
		public UILabel namePrefixNameLabelSpace;
		public UILabel rareTypeLabel;
		public UILabel additionalLabel;
		/// <summary>
		/// The four status blocks are gathered in order status1 to status4 by allStatus. In
		/// scout-result mode only status1 and status2 are used.
		/// </summary>
		[SerializeField]
		public UnitListRow.UnitStatus status1;
		[SerializeField]
		public UnitListRow.UnitStatus status2;
		[SerializeField]
		public UnitListRow.UnitStatus status3;
		[SerializeField]
		public UnitListRow.UnitStatus status4;
	}

	[Serializable]
	public class UnitStatus
	{
		/// <summary>
		/// A new three-element array is built on every read, in order parts1, parts2, parts3.
		/// Unassigned parts stay as null entries, and SetStatusUI skips them.
		/// </summary>
		public UnitListRow.UnitStatusParts[] allStatusParts
		{
			get
			{
				return new UnitListRow.UnitStatusParts[]
				{
					this.parts1,
					this.parts2,
					this.parts3
				};
			}
		}
		public GameObject statusBaseGo;
		public GameObject hasRecordGo;
		public GameObject noRecordGo;
		[SerializeField]
		public UnitListRow.UnitStatusParts parts1;
		[SerializeField]
		public UnitListRow.UnitStatusParts parts2;
		public UnitListRow.UnitStatusParts parts3;
	}

	[Serializable]
	public class UnitStatusParts
	{
		/// <summary>
		/// Order in showStatusList sets the line order of the label. Rune sprite at index k is
		/// driven by document key rune_icon_name_{k+1}.
		/// </summary>
		public UILabel showStatusLabel;
		public List<UnitListRow.StatusType> showStatusList;
		public List<UnitListRow.SeedMonsterStatusType> showMonsterStatusList;
		public UISprite[] runeSprites;
	}

	/// <summary>
	/// GetStatusText turns each value into one text fragment. The Album* values and Attr read the
	/// row's own document, not the document passed in.
	/// </summary>
	public enum StatusType
	{
		Level,
		MaxLevel,
		ColoredLevel,
		FractionLevel,
		MainName,
		At,
		AtMax,
		Hp,
		HpMax,
		BonusSp,
		BonusSpBase,
		AttackableCount,
		RareTypeName,
		AttrName,
		Cost,
		Speed,
		SkillSlotCount,
		DuplicatedCount,
		WeaponType,
		CountryName,
		Reach,
		AlbumDuplicateCount,
		AlbumLevel,
		AlbumDuplicateCountLabel,
		AlbumLevelLabel,
		AlbumEvolutableLabel,
		Attr
	}

	/// <summary>
	/// Rendered by GetSeedMonsterStatusText from the user_monsters cache entry that matches the
	/// record's monster_uuid, not from the row record itself.
	/// </summary>
	public enum SeedMonsterStatusType
	{
		Name,
		Scale,
		CategoryStr,
		RareTypeName,
		ScaleAndCategoryStr,
		AttrName
	}

	[Serializable]
	public class Images
	{
		public GameObject backgroundGo;
		public UITexture largeUnitTexture;
		public UITexture rectangleUnitTexture;
		public UITexture squareUnitTexture;
		public UITexture listUnitTexture;
		public UITexture unitButtonTexture;
		public Texture defaultTexture;
		public UISprite batchSprite1;
		public UISprite batchSprite2;
		public UISprite batchSprite3;
		public UISprite batchSprite4;
		/// <summary>
		/// When set, SetImages uses the base class's lazy loaders (SetImageAssetLazy,
		/// SetTextureLazy) instead of the direct ones.
		/// </summary>
		public bool delayLoad;
	}

	[Serializable]
	public class Buttons
	{
		public UIImageButton button1;
		public UILabel button1Label;
		public UIImageButton button2;
		public UILabel button2Label;
	}

	public enum AlignPosition
	{
		None,
		Center,
		Right,
		Left
	}

	/// <summary>
	/// CreateAlignSprites places copies of the prefab under the base transform. The count is read
	/// as an integer from the document key named here, which defaults to rare_type_count.
	/// </summary>
	[Serializable]
	public class AlignSprite
	{
		public Transform alignSpriteBaseTr;
		public GameObject alignSpritePrefab;
		/// <summary>
		/// None turns off SetAlignSprite completely.
		/// </summary>
		public UnitListRow.AlignPosition alignPosition;
		public string documentKey = "rare_type_count";
	}

	/// <summary>
	/// isScoutResult switches SetStatusUI to a two-block before/after layout. isSingleUnit only
	/// moves the status1 block in that layout.
	/// </summary>
	[Serializable]
	public class Option
	{
		public UILabel loadingLabel;
		public bool isScoutResult;
		public bool isSingleUnit;
	}

	[SerializeField]
	private UnitListRow.Unit unit;
	[SerializeField]
	private UnitListRow.Images image;
	[SerializeField]
	private UnitListRow.Buttons button;
	[SerializeField]
	private UnitListRow.AlignSprite alignSprite;
	[SerializeField]
	private UnitListRow.Option option;
	/// <summary>
	/// When assigned, UpdateExchangeButtonDisplay compares its price with the user's medals, and
	/// ExchangeClick sends its id in the exchange request.
	/// </summary>
	public Document medalItemDocument;
	public GameObject newIconGo;
	public GameObject awakeIconGo;
	public UITexture powerupImage;
	/// <summary>
	/// Cache for the lazily built exchangeModalPrefab. It stays null until the first read.
	/// </summary>
	private GameObject exchangeModalPrefab_;
	/// <summary>
	/// Bumped at the start of every UpdateContents. Each UpdatePowerupLabel loop keeps the value it
	/// saw when it started and stops once the two differ.
	/// </summary>
	private int powerupGeneration;
	public GameObject hasRecordGo
	{
		get
		{
			return this.unit.hasRecordGo;
		}
	}
	public GameObject noRecordGo
	{
		get
		{
			return this.unit.noRecordGo;
		}
	}
	public UILabel nameLabel
	{
		get
		{
			return this.unit.nameLabel;
		}
	}
	public UILabel prefixNameLabel
	{
		get
		{
			return this.unit.prefixNameLabel;
		}
	}
	public UILabel namePrefixNameLabel
	{
		get
		{
			return this.unit.namePrefixNameLabel;
		}
	}
	public UILabel namePrefixNameLabelSpace
	{
		get
		{
			return this.unit.namePrefixNameLabelSpace;
		}
	}
	public UILabel rareTypeLabel
	{
		get
		{
			return this.unit.rareTypeLabel;
		}
	}
	public UILabel additionalLabel
	{
		get
		{
			return this.unit.additionalLabel;
		}
	}
	public UnitListRow.UnitStatus status1
	{
		get
		{
			return this.unit.status1;
		}
	}
	public UnitListRow.UnitStatus status2
	{
		get
		{
			return this.unit.status2;
		}
	}
	public UnitListRow.UnitStatus status3
	{
		get
		{
			return this.unit.status3;
		}
	}
	public UnitListRow.UnitStatus status4
	{
		get
		{
			return this.unit.status4;
		}
	}
	/// <summary>
	/// A new array is built on each read, in fixed order status1 to status4. Null blocks are kept
	/// as entries for the caller to skip.
	/// </summary>
	private UnitListRow.UnitStatus[] allStatus
	{
		get
		{
			return new UnitListRow.UnitStatus[]
			{
				this.unit.status1,
				this.unit.status2,
				this.unit.status3,
				this.unit.status4
			};
		}
	}
	public GameObject backgroundGo
	{
		get
		{
			return this.image.backgroundGo;
		}
	}
	public UITexture largeUnitTexture
	{
		get
		{
			return this.image.largeUnitTexture;
		}
	}
	public UITexture rectangleUnitTexture
	{
		get
		{
			return this.image.rectangleUnitTexture;
		}
	}
	public UITexture squareUnitTexture
	{
		get
		{
			return this.image.squareUnitTexture;
		}
	}
	public UITexture listUnitTexture
	{
		get
		{
			return this.image.listUnitTexture;
		}
	}
	public UITexture unitButtonTexture
	{
		get
		{
			return this.image.unitButtonTexture;
		}
	}
	public Texture defaultTexture
	{
		get
		{
			// Falls back to the shared blank texture of Common when no default texture is set on
			// the image group.
			return this.image.defaultTexture ?? SingletonAppMonoBehaviour<Common>.instance.blankTexture;
		}
	}
	public UISprite batchSprite1
	{
		get
		{
			return this.image.batchSprite1;
		}
	}
	public UISprite batchSprite2
	{
		get
		{
			return this.image.batchSprite2;
		}
	}
	public UISprite batchSprite3
	{
		get
		{
			return this.image.batchSprite3;
		}
	}
	public UISprite batchSprite4
	{
		get
		{
			return this.image.batchSprite4;
		}
	}
	public bool delayLoad
	{
		get
		{
			return this.image.delayLoad;
		}
	}
	public UIImageButton button1
	{
		get
		{
			return this.button.button1;
		}
	}
	public UILabel button1Label
	{
		get
		{
			return this.button.button1Label;
		}
	}
	public UIImageButton button2
	{
		get
		{
			return this.button.button2;
		}
	}
	public UILabel button2Label
	{
		get
		{
			return this.button.button2Label;
		}
	}
	public Transform alignSpriteBaseTr
	{
		get
		{
			return this.alignSprite.alignSpriteBaseTr;
		}
	}
	public GameObject alignSpritePrefab
	{
		get
		{
			return this.alignSprite.alignSpritePrefab;
		}
	}
	public UnitListRow.AlignPosition alignPosition
	{
		get
		{
			return this.alignSprite.alignPosition;
		}
	}
	public string alignDocumentKey
	{
		get
		{
			return this.alignSprite.documentKey;
		}
	}
	public bool isScoutResult
	{
		get
		{
			return this.option.isScoutResult;
		}
	}
	public bool isSingleUnit
	{
		get
		{
			return this.option.isSingleUnit;
		}
	}
	public UILabel loadingLabel
	{
		get
		{
			return this.option.loadingLabel;
		}
	}
	/// <summary>
	/// Setting hasBeenDestroyed makes any running UpdatePowerupLabel loop exit at its next check,
	/// so it stops writing to labels that are being destroyed.
	/// </summary>
	private void OnDestroy()
	{
		this.hasBeenDestroyed = true;
		if (this.unitButtonTexture != null)
		{
			UnityEngine.Object.Destroy(this.unitButtonTexture.material);
		}
	}
	/// <summary>
	/// Base state is applied first, so the check below uses the document as set by the base class.
	/// It uses the same visibility test as UpdateContents: a non-empty document without a true hide
	/// flag shows the loading text, and any other case clears it.
	/// </summary>
	public override void SetOption(Document _option)
	{
		base.SetOption(_option);
		if (this.document != null && this.document.Count > 0 && !this.document.b("hide"))
		{
			if (this.loadingLabel != null)
			{
				this.loadingLabel.text = "Now\nLoading";
			}
		}
		else if (this.loadingLabel != null)
		{
			this.loadingLabel.text = string.Empty;
		}
	}
	/// <summary>
	/// The generation bump must come first, so loops started by an earlier refresh stop before new
	/// ones start for the same labels.
	/// </summary>
	public override void UpdateContents()
	{
		this.powerupGeneration++;
		if (this.document != null && this.document.Count > 0 && !this.document.b("hide"))
		{
			// Reset on every refresh because SetStatusUI adds each statusBaseGo by name with
			// Dictionary.Add, which throws on a duplicate key. A second fill without this reset
			// would throw, and so would two status blocks whose base objects share a name.
			this.widgetGoArr = new Dictionary<string, GameObject>();
			this.ShowRecordGo();
			this.SetImages();
			this.SetCommonLabels();
			this.SetAlignSprite();
			this.SetStatusUI();
			this.SetButtons();
			// Runs after SetButtons, so when medalItemDocument is set, the enabled state and label
			// of button1 chosen here are the ones that remain.
			this.UpdateExchangeButtonDisplay();
		}
		else
		{
			this.HideRecordGo();
		}
	}
	private void ShowRecordGo()
	{
		if (this.hasRecordGo != null)
		{
			this.hasRecordGo.SetActive(true);
		}
		if (this.noRecordGo != null)
		{
			this.noRecordGo.SetActive(false);
		}
	}
	private void HideRecordGo()
	{
		if (this.hasRecordGo != null)
		{
			this.hasRecordGo.SetActive(false);
		}
		if (this.noRecordGo != null)
		{
			this.noRecordGo.SetActive(true);
		}
	}
	/// <summary>
	/// Gives each assigned texture slot a placeholder from its own unit/unit_* base path, ahead of
	/// the id-specific load in SetImages.
	/// </summary>
	public override void InitImages()
	{
		if (this.largeUnitTexture != null)
		{
			this.SetLoadingImage("unit/unit_large", this.largeUnitTexture);
		}
		if (this.rectangleUnitTexture != null)
		{
			this.SetLoadingImage("unit/unit_rectangle", this.rectangleUnitTexture);
		}
		if (this.squareUnitTexture != null)
		{
			this.SetLoadingImage("unit/unit_square", this.squareUnitTexture);
		}
		if (this.listUnitTexture != null)
		{
			this.SetLoadingImage("unit/unit_list", this.listUnitTexture);
		}
		if (this.unitButtonTexture != null)
		{
			this.SetLoadingImage("unit/unit_btn", this.unitButtonTexture);
		}
	}
	/// <summary>
	/// Each assigned texture slot loads the asset at its base path plus the record id. For example,
	/// id 123 gives unit/unit_large_123. The coroutines run through Common's StartPageCoroutine,
	/// not on this row, and most loads call HideBackGround when done.
	/// </summary>
	private void SetImages()
	{
		if (this.largeUnitTexture != null)
		{
			string text = "unit/unit_large_" + this.document.s("id");
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, this.largeUnitTexture, new Action(this.HideBackGround)));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.largeUnitTexture, new Action(this.HideBackGround)));
			}
		}
		if (this.rectangleUnitTexture != null)
		{
			string text = "unit/unit_rectangle_" + this.document.s("id");
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, this.rectangleUnitTexture, new Action(this.HideBackGround)));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.rectangleUnitTexture, new Action(this.HideBackGround)));
			}
		}
		if (this.squareUnitTexture != null)
		{
			string text = "unit/unit_square_" + this.document.s("id");
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, this.squareUnitTexture, new Action(this.HideBackGround)));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.squareUnitTexture, new Action(this.HideBackGround)));
			}
		}
		if (this.listUnitTexture != null)
		{
			string text = "unit/unit_list_" + this.document.s("id");
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, this.listUnitTexture, new Action(this.HideBackGround)));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.listUnitTexture, new Action(this.HideBackGround)));
			}
		}
		// The unit button texture has two paths, chosen by whether congestion_asset_name is
		// present. This path uses button_asset_name when it is set. Otherwise it builds the path
		// from unit_id, falling back to id, and decides between the colored and the gray mask.
		if (this.unitButtonTexture != null && !this.document.has("congestion_asset_name"))
		{
			string text = this.document.s("button_asset_name");
			bool is_UnitButton = false;
			if (text == string.Empty)
			{
				// Both flags default to the string "true" when the key is absent, so the button
				// stays colored unless both are present and false. Convert.ToBoolean throws
				// FormatException for text other than true or false.
				is_UnitButton = (Convert.ToBoolean(this.document.s("is_waiting", "true")) || Convert.ToBoolean(this.document.s("is_user_unit", "true")));
				text = "unit/unit_btn_" + this.document.s("unit_id", this.document.s("id"));
			}
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, string.Empty, this.unitButtonTexture, delegate
				{
					// Only when the loaded material already uses the Mask shader is the shader
					// swapped and the mask texture set. Otherwise the background stays visible.
					if (this.unitButtonTexture.material.shader == Shader.Find("Custom/ChromaPack/Mask"))
					{
						this.unitButtonTexture.material.shader = ((!is_UnitButton) ? Shader.Find("Custom/ChromaPack/GrayMask") : Shader.Find("Custom/ChromaPack/Mask"));
						this.unitButtonTexture.material.SetTexture("_MaskTex", Resources.Load<Texture>("Mask/Btn"));
						this.HideBackGround();
					}
				}));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.unitButtonTexture, delegate
				{
					// If the lazy load still leaves the blank texture in place, a generic
					// monster_btn texture with an unlit shader is shown instead, and the
					// background is not hidden.
					if (this.unitButtonTexture.material.mainTexture == SingletonAppMonoBehaviour<Common>.instance.blankTexture)
					{
						this.unitButtonTexture.material.shader = Shader.Find("Unlit/Transparent Colored");
						this.unitButtonTexture.material.mainTexture = Resources.Load<Texture>("Common/Textures/monster_btn");
					}
					else
					{
						this.unitButtonTexture.material.shader = ((!is_UnitButton) ? Shader.Find("Custom/ChromaPack/GrayMask") : Shader.Find("Custom/ChromaPack/Mask"));
						this.unitButtonTexture.material.SetTexture("_MaskTex", Resources.Load<Texture>("Mask/Btn"));
						this.HideBackGround();
					}
				}));
			}
		}
		// With congestion_asset_name present, button_asset_name is loaded as given, with no
		// callback, so no mask is applied and the background stays visible.
		if (this.unitButtonTexture != null && this.document.has("congestion_asset_name"))
		{
			string text = this.document.s("button_asset_name");
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(text, this.unitButtonTexture, (Action)null));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetImageAssetLazy(text, this.unitButtonTexture, null));
			}
		}
		// The powerup image settings come from the list's option. Its transform is set from the
		// powerup_image document before loading, and UpdatePowerupLabel later turns it on or off.
		if (this.powerupImage != null && this.list != null && this.list.option.has("powerup_image_name"))
		{
			string text = this.list.option.s("powerup_image_name");
			this.list.UpdateWidgetTransform<UITexture>(this.list.option.doc("powerup_image"), this.powerupImage);
			if (!this.delayLoad)
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetTexture(text, this.powerupImage, (Action)null));
			}
			else
			{
				SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(base.SetTextureLazy(text, this.powerupImage, null));
			}
		}
	}
	private void HideBackGround()
	{
		if (this.backgroundGo != null)
		{
			this.backgroundGo.SetActive(false);
		}
	}
	private void SetCommonLabels()
	{
		if (this.nameLabel != null)
		{
			this.nameLabel.text = this.document.s("main_name");
		}
		if (this.prefixNameLabel != null)
		{
			this.prefixNameLabel.text = this.document.s("prefix_name");
		}
		// Two lines, prefix then main name. With prefix A and main name B this gives "A\nB", and
		// the label below gives "A B".
		if (this.namePrefixNameLabel != null)
		{
			this.namePrefixNameLabel.text = string.Format("{0}\n{1}", this.document.s("prefix_name"), this.document.s("main_name"));
			// When rare_type_id is 10, the label effect offset is widened to 1.8 on both axes.
			// Other values leave the offset as it is.
			if (this.document.i("rare_type_id") == 10)
			{
				this.namePrefixNameLabel.effectDistance = new Vector2(1.8f, 1.8f);
			}
		}
		if (this.namePrefixNameLabelSpace != null)
		{
			this.namePrefixNameLabelSpace.text = string.Format("{0} {1}", this.document.s("prefix_name"), this.document.s("main_name"));
			if (this.document.i("rare_type_id") == 10)
			{
				this.namePrefixNameLabelSpace.effectDistance = new Vector2(1.8f, 1.8f);
			}
		}
		if (this.rareTypeLabel != null)
		{
			this.rareTypeLabel.text = this.document.s("rare_type_name");
		}
		// Shown only when choiced_count is above 1. For example, 3 gives "×3". The label is not
		// deactivated here for lower counts, so it keeps whatever active state it already had.
		if (this.additionalLabel != null && this.document.has("choiced_count") && this.document.i("choiced_count") > 1)
		{
			this.additionalLabel.gameObject.SetActive(true);
			this.additionalLabel.text = string.Format("×{0}", this.document.i("choiced_count"));
		}
	}
	private void SetAlignSprite()
	{
		if (this.alignSpriteBaseTr != null && this.alignSpritePrefab != null && this.alignPosition != UnitListRow.AlignPosition.None)
		{
			string text = string.Empty;
			// Each position maps to the lowercase name that CreateAlignSprites receives. None is
			// excluded by the guard above, so text is never left empty.
			switch (this.alignPosition)
			{
			case UnitListRow.AlignPosition.Center:
				text = "center";
				break;
			case UnitListRow.AlignPosition.Right:
				text = "right";
				break;
			case UnitListRow.AlignPosition.Left:
				text = "left";
				break;
			}
			base.CreateAlignSprites(text, this.document.i(this.alignDocumentKey), this.alignSpritePrefab, this.alignSpriteBaseTr);
		}
	}
	/// <summary>
	/// Both buttons get the same button_function, and their labels are not set here. Each button
	/// must carry a UIButtonMessage component, because GetComponent returns null otherwise and
	/// setting functionName would throw.
	/// </summary>
	private void SetButtons()
	{
		if (this.button1 != null && this.button1Label != null)
		{
			if (this.document.has("button_function"))
			{
				this.button1.gameObject.SetActive(true);
				UIButtonMessage component = this.button1.GetComponent<UIButtonMessage>();
				component.functionName = this.document.s("button_function");
			}
			else
			{
				this.button1.gameObject.SetActive(false);
			}
		}
		if (this.button2 != null && this.button2Label != null)
		{
			if (this.document.has("button_function"))
			{
				this.button2.gameObject.SetActive(true);
				UIButtonMessage component = this.button2.GetComponent<UIButtonMessage>();
				component.functionName = this.document.s("button_function");
			}
			else
			{
				this.button2.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Scout-result mode reads status1 and status2, their parts1 labels and their base objects
	/// without null checks, so those must be assigned in that mode.
	/// </summary>
	private void SetStatusUI()
	{
		if (this.isScoutResult)
		{
			UILabel showStatusLabel = this.status1.parts1.showStatusLabel;
			GameObject statusBaseGo = this.status1.statusBaseGo;
			UILabel showStatusLabel2 = this.status2.parts1.showStatusLabel;
			GameObject statusBaseGo2 = this.status2.statusBaseGo;
			if (this.document.b("newcomer"))
			{
				if (this.newIconGo != null)
				{
					this.newIconGo.SetActive(true);
				}
			}
			else if (this.newIconGo != null)
			{
				this.newIconGo.SetActive(false);
			}
			// For an awakened unit, status1 shows the before_state record and status2 shows the
			// current one, so both blocks are shown side by side. In single-unit mode the first
			// block is moved to x = 25.
			if (this.document.b("awake"))
			{
				if (this.awakeIconGo != null)
				{
					this.awakeIconGo.SetActive(true);
				}
				Document document = this.document.doc("before_state");
				showStatusLabel.text = this.GetUnitStatusText(this.status1.parts1, document);
				if (this.isSingleUnit)
				{
					Vector3 localPosition = statusBaseGo.transform.localPosition;
					localPosition.x = 25f;
					statusBaseGo.transform.localPosition = localPosition;
				}
				statusBaseGo.SetActive(true);
				statusBaseGo2.SetActive(true);
				showStatusLabel2.text = this.GetUnitStatusText(this.status2.parts1, this.document);
			}
			else
			{
				if (this.awakeIconGo != null)
				{
					this.awakeIconGo.SetActive(false);
				}
				showStatusLabel.text = this.GetUnitStatusText(this.status1.parts1, this.document);
				statusBaseGo.SetActive(true);
				statusBaseGo2.SetActive(false);
			}
		}
		else
		{
			// Normal mode visits up to 4 blocks times 3 parts. Each label gets the unit status
			// lines with the seed monster lines added directly after them, with no separator
			// between the two.
			UnitListRow.UnitStatus[] allStatus = this.allStatus;
			int i = 0;
			while (i < allStatus.Length)
			{
				UnitListRow.UnitStatus unitStatus = allStatus[i];
				if (unitStatus != null)
				{
					if (unitStatus.statusBaseGo != null)
					{
						this.widgetGoArr.Add(unitStatus.statusBaseGo.name, unitStatus.statusBaseGo);
					}
					UnitListRow.UnitStatusParts[] array = unitStatus.allStatusParts;
					for (int j = 0; j < array.Length; j++)
					{
						UnitListRow.UnitStatusParts unitStatusParts = array[j];
						if (unitStatusParts != null)
						{
							if (unitStatusParts.showStatusLabel != null)
							{
								string text = string.Empty;
								text += this.GetUnitStatusText(unitStatusParts, this.document);
								text += this.GetSeedMonsterStatusText(unitStatus, unitStatusParts, this.document);
								unitStatusParts.showStatusLabel.text = text;
								if (this.list != null)
								{
									// Started on the list, not on this row, with one loop per
									// label. That loop stops on the next refresh, through the
									// generation check, or when this row is destroyed.
									this.list.StartCoroutine(this.UpdatePowerupLabel(unitStatusParts, this.document));
								}
							}
							if (unitStatusParts.runeSprites != null && unitStatusParts.runeSprites.Length > 0)
							{
								// Rune keys are 1-based while the array index starts at 0, so
								// sprite 0 reads rune_icon_name_1. A sprite whose key is absent
								// keeps its current state and sprite.
								int num = 1;
								UISprite[] runeSprites = unitStatusParts.runeSprites;
								for (int k = 0; k < runeSprites.Length; k++)
								{
									UISprite uISprite = runeSprites[k];
									if (this.document.has("rune_icon_name_" + num))
									{
										uISprite.gameObject.SetActive(true);
										uISprite.spriteName = this.document.s("rune_icon_name_" + num);
										// The blank rune sprite is drawn smaller (14 by 14) than a
										// real rune icon (19 by 18.5).
										if (uISprite.spriteName == "icon-runen_blank")
										{
											uISprite.transform.localScale = new Vector3(14f, 14f, 1f);
										}
										else
										{
											uISprite.transform.localScale = new Vector3(19f, 18.5f, 1f);
										}
									}
									num++;
								}
							}
						}
					}
				}
				i++;
			}
		}
	}
	/// <summary>
	/// Loops only when a QuestSelectPartsV2 is on the page and the record has powerups. Otherwise
	/// it ends at once, and the label keeps the text set in SetStatusUI.
	/// </summary>
	private IEnumerator UpdatePowerupLabel(UnitListRow.UnitStatusParts statusParts, Document unitDoc)
	{
		if (this.list == null)
		{
			yield break;
		}
		int generation = this.powerupGeneration;
		foreach (PagePartsBase parts in this.list.page.pagePartsList)
		{
			if (parts is QuestSelectPartsV2 && unitDoc.has("powerups"))
			{
				// This loop re-renders the label every 0.1 seconds, so the shown boost follows
				// changes to the selected quest. It is started once per status part on each
				// UpdateContents and ends when the row is refreshed again or destroyed.
				while (generation == this.powerupGeneration && !this.hasBeenDestroyed)
				{
					int index = 0;
					bool powerup = false;
					// Base values come from the record. The powerups entry whose key matches the
					// current quest id as a string replaces them with colored text. For example,
					// quest 42 with powerups {"42": {"hp": 1500}} gives hp "[ff4848]1,500[-]",
					// because the color defaults to ff4848 when hp_color is absent.
					string at = unitDoc.i("at").ToString("N0");
					string hp = unitDoc.i("hp").ToString("N0");
					foreach (KeyValuePair<string, Document> kvp in unitDoc.docHash("powerups"))
					{
						if (kvp.Key == ((QuestSelectPartsV2)parts).currentQuestId.ToString())
						{
							string color = string.Empty;
							color = kvp.Value.s("hp_color", "ff4848");
							hp = string.Format("[{0}]{1}[-]", color, kvp.Value.i("hp").ToString("N0"));
							color = kvp.Value.s("at_color", "ff4848");
							at = string.Format("[{0}]{1}[-]", color, kvp.Value.i("at").ToString("N0"));
							powerup = true;
						}
					}
					string text = string.Empty;
					// Uses the same joining as GetUnitStatusText, but Hp and At take the values
					// computed above, which may be boosted.
					foreach (UnitListRow.StatusType type in statusParts.showStatusList)
					{
						switch (type)
						{
						case UnitListRow.StatusType.Hp:
							text += hp;
							break;
						case UnitListRow.StatusType.At:
							text += at;
							break;
						default:
							text += this.GetStatusText(type, unitDoc);
							break;
						}
						if (index < statusParts.showStatusList.Count - 1)
						{
							text += Environment.NewLine;
						}
						index++;
					}
					statusParts.showStatusLabel.text = text;
					if (this.powerupImage != null)
					{
						// The powerup image is shown only while a powerup entry matches the
						// current quest.
						this.powerupImage.gameObject.SetActive(powerup);
					}
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
		yield break;
	}
	/// <summary>
	/// Lines are joined with Environment.NewLine and have no trailing break. For example, [Level,
	/// Hp] with level 5 and hp 1200 gives "5", a new line, then "1,200". An empty list gives an
	/// empty string.
	/// </summary>
	private string GetUnitStatusText(UnitListRow.UnitStatusParts parts, Document doc)
	{
		string text = string.Empty;
		int num = 0;
		foreach (UnitListRow.StatusType type in parts.showStatusList)
		{
			text += this.GetStatusText(type, doc);
			if (num < parts.showStatusList.Count - 1)
			{
				text += Environment.NewLine;
			}
			num++;
		}
		return text;
	}
	/// <summary>
	/// Numeric fields are read as numbers and formatted with N0 group separators. Text fields are
	/// returned as stored, and unknown types give an empty string.
	/// </summary>
	private string GetStatusText(UnitListRow.StatusType _statusType, Document doc)
	{
		switch (_statusType)
		{
		case UnitListRow.StatusType.Level:
		{
			int num = doc.i("level");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.MaxLevel:
			return doc.s("max_level");
		// The level is wrapped in the ff4848 color tag once it has reached the cap. For example,
		// level 50 with max_level 50 gives "[ff4848]50[-]", while level 49 gives plain "49".
		case UnitListRow.StatusType.ColoredLevel:
		{
			string text = doc.s("level");
			if (doc.i("max_level") <= doc.i("level"))
			{
				text = "[ff4848]" + text + "[-]";
			}
			return text;
		}
		case UnitListRow.StatusType.FractionLevel:
		{
			if (doc.i("max_level") <= doc.i("level"))
			{
				return string.Format("[ff4848]{0}/{1}[-]", doc.s("level"), doc.s("max_level"));
			}
			return string.Format("{0}/{1}", doc.s("level"), doc.s("max_level"));
		}
		case UnitListRow.StatusType.MainName:
			return doc.s("main_name");
		case UnitListRow.StatusType.At:
		{
			int num = doc.i("at");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.AtMax:
		{
			int num = doc.i("at_max");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.Hp:
		{
			int num = doc.i("hp");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.HpMax:
		{
			int num = doc.i("hp_max");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.BonusSp:
		{
			int num = doc.i("bonus_sp");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.BonusSpBase:
		{
			int num = doc.i("bonus_sp_base");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.AttackableCount:
		{
			int num = doc.i("attackable_count");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.RareTypeName:
			return doc.s("rare_type_name");
		case UnitListRow.StatusType.AttrName:
			return doc.s("attr_name");
		case UnitListRow.StatusType.CountryName:
			return SingletonAppMonoBehaviour<Common>.instance.cache.Enum("country", doc.s("country_id"), "name");
		case UnitListRow.StatusType.Cost:
		{
			int num = doc.i("cost");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.Speed:
		{
			int num = doc.i("speed");
			return num.ToString("N0");
		}
		case UnitListRow.StatusType.SkillSlotCount:
			return doc.s("skill_slot_count");
		case UnitListRow.StatusType.DuplicatedCount:
			return doc.s("duplicated_count");
		// Weapon ids 1 to 7 map to localized names. Any other id, 0 included, gives an empty
		// string.
		case UnitListRow.StatusType.WeaponType:
		{
			string text = string.Empty;
			switch (doc.i("weapon_id"))
			{
			case 1:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_1");
				break;
			case 2:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_2");
				break;
			case 3:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_3");
				break;
			case 4:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_4");
				break;
			case 5:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_5");
				break;
			case 6:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_6");
				break;
			case 7:
				text = Localization.instance.Get("C_UNITLISTROW_CONST_WEAPON_TYPE_7");
				break;
			}
			return text;
		}
		case UnitListRow.StatusType.Reach:
		{
			// The float goes through N0, so it is rounded to a whole number. For example, 2.6 is
			// shown as "3".
			float num2 = doc.f("reach");
			return num2.ToString("N0");
		}
		case UnitListRow.StatusType.AlbumDuplicateCount:
			// Two lines, waiting count over own count, each right-aligned to width 2. A missing
			// value shows "-", so 3 and a missing value give " 3\n -".
			return string.Format("{0, 2}\n{1, 2}", this.document.s("waiting_unit_duplicated_count", "-"), this.document.s("user_unit_duplicated_count", "-"));
		case UnitListRow.StatusType.AlbumLevel:
			return string.Format("{0, 3}\n{1, 3}", this.document.s("waiting_unit_level", "-"), this.document.s("user_unit_level", "-"));
		case UnitListRow.StatusType.AlbumDuplicateCountLabel:
			return Localization.instance.Get("C_UNITLISTROW_CONST_WAIT_OWN_DUPLICATE_COUNT");
		case UnitListRow.StatusType.AlbumLevelLabel:
			return Localization.instance.Get("C_UNITLISTROW_CONST_WAIT_OWN_LV");
		case UnitListRow.StatusType.AlbumEvolutableLabel:
			// Besides returning text, this case toggles children under hasRecordGo at
			// AttrEvolution/LvTitle, Item1 and Item2. Those children must exist, because Find
			// returns null otherwise and the call throws.
			if (this.document.b("is_evolutable"))
			{
				if (this.document.has("evolution_str"))
				{
					this.hasRecordGo.transform.Find("AttrEvolution/LvTitle").gameObject.SetActive(false);
					this.hasRecordGo.transform.Find("AttrEvolution/Item1").gameObject.SetActive(false);
					this.hasRecordGo.transform.Find("AttrEvolution/Item2").gameObject.SetActive(false);
					return this.document.s("evolution_str");
				}
				this.hasRecordGo.transform.Find("AttrEvolution/LvTitle").gameObject.SetActive(true);
				int num3 = 1;
				string text2 = string.Empty;
				// Each need entry maps an item key to a required count, and the user's owned count
				// comes from powerup_items, defaulting to 0. Owning 2 of 5 adds "\n2/5", and item
				// slot N gets the matching questdrop_powerup_item_ sprite. There must be as many
				// ItemN children as there are needs.
				Dictionary<string, string> needs = this.document.doc("evolution_map").doc("need").docHash();
				foreach (KeyValuePair<string, string> item in needs)
				{
					string key = item.Key;
					string value = item.Value;
					long num4 = SingletonAppMonoBehaviour<Common>.instance.user.doc("powerup_items").l(key, 0L);
					text2 += string.Format("\n{0}/{1}", num4, value);
					this.hasRecordGo.transform.Find("AttrEvolution/Item" + num3).GetComponent<UISprite>().spriteName = "questdrop_powerup_item_" + key;
					this.hasRecordGo.transform.Find("AttrEvolution/Item" + num3).gameObject.SetActive(true);
					num3++;
				}
				// Arguments to the localized format are the current level, the level needed to
				// evolve, and the item lines built above.
				return string.Format(Localization.instance.Get("C_UNITLISTROW_CONST_EVOLUTABLE"), this.document.i("user_unit_level"), this.document.i("can_evolution_level"), text2);
			}
			this.hasRecordGo.transform.Find("AttrEvolution/LvTitle").gameObject.SetActive(false);
			this.hasRecordGo.transform.Find("AttrEvolution/Item1").gameObject.SetActive(false);
			this.hasRecordGo.transform.Find("AttrEvolution/Item2").gameObject.SetActive(false);
			return Localization.instance.Get("C_UNITLISTROW_CONST_UNEVOLUTABLE");
		case UnitListRow.StatusType.Attr:
			return this.document.s("attr_name");
		default:
			return string.Empty;
		}
	}
	/// <summary>
	/// Looks up the record's monster_uuid in the user_monsters cache. The status block shows its
	/// record object only when at least one line was produced, so a found monster with an empty
	/// type list still gets the no-record state.
	/// </summary>
	private string GetSeedMonsterStatusText(UnitListRow.UnitStatus status, UnitListRow.UnitStatusParts parts, Document doc)
	{
		string text = string.Empty;
		int num = 0;
		bool flag = false;
		if (doc.has("monster_uuid"))
		{
			string key = doc.s("monster_uuid");
			Document document = SingletonAppMonoBehaviour<Common>.instance.cache.FindByKey("user_monsters", "uuid", key);
			if (0 < document.Count)
			{
				if (status.hasRecordGo != null)
				{
					status.hasRecordGo.SetActive(true);
				}
				if (status.noRecordGo != null)
				{
					status.noRecordGo.SetActive(false);
				}
				num = 0;
				foreach (UnitListRow.SeedMonsterStatusType type in parts.showMonsterStatusList)
				{
					switch (type)
					{
					case UnitListRow.SeedMonsterStatusType.Name:
						text += document.s("name");
						break;
					case UnitListRow.SeedMonsterStatusType.Scale:
						// The scale uses two decimals followed by the localized multiple suffix,
						// so 1.5 gives "1.50" and then that suffix.
						text = text + document.f("scale").ToString("N2") + Localization.instance.Get("C_UNITLISTROW_CONST_MULTIPLE");
						break;
					case UnitListRow.SeedMonsterStatusType.CategoryStr:
						text += document.s("category_str");
						break;
					case UnitListRow.SeedMonsterStatusType.ScaleAndCategoryStr:
						text = text + document.f("scale").ToString("N2") + Localization.instance.Get("C_UNITLISTROW_CONST_MULTIPLE");
						text = text + " (" + document.s("category_str") + ")";
						break;
					case UnitListRow.SeedMonsterStatusType.AttrName:
						text = text + document.s("attr_name") + Localization.instance.Get("C_UNITLISTROW_CONST_ATTRIBUTE");
						break;
					case UnitListRow.SeedMonsterStatusType.RareTypeName:
						text += document.s("rare_type_name");
						break;
					}
					if (num < parts.showMonsterStatusList.Count - 1)
					{
						text += Environment.NewLine;
					}
					num++;
					flag = true;
				}
			}
		}
		if (!flag)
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
		return text;
	}
	/// <summary>
	/// Does nothing when story_read_message is absent. Otherwise it shows that message as a page
	/// through Common.
	/// </summary>
	private void StoryRead()
	{
		if (!this.document.has("story_read_message"))
		{
			return;
		}
		PageMessage message = new PageMessage(this.document.s("story_read_message"));
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(message);
	}
	/// <summary>
	/// Does nothing when unit_detail_message is absent. Otherwise it shows that message as a page.
	/// </summary>
	private void UserUnitDetail()
	{
		if (!this.document.has("unit_detail_message"))
		{
			return;
		}
		PageMessage message = new PageMessage(this.document.s("unit_detail_message"));
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(message);
	}
	/// <summary>
	/// A row without an id does nothing. Otherwise the temporary gacha result and reward caches are
	/// expired, and a yes/no modal is shown with the price and the current medal count. This method
	/// reads medalItemDocument without a check, so it must be set.
	/// </summary>
	public void ExchangeClick()
	{
		if (this.document.s("id") == string.Empty)
		{
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_result");
		SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_reward");
		string text = SingletonAppMonoBehaviour<Common>.instance.user.l("medal", 0L).ToString("N0");
		Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		modal.SetBody(string.Format(Localization.instance.Get("C_UNITLISTROW_INFO_EXCHANGE_MEDAL"), this.medalItemDocument.i("price").ToString("N0"), text));
		// Reading exchangeModalPrefab builds it on the first click, so the widgets it copies must
		// already be assigned at that point.
		modal.SetPrefab(this.exchangeModalPrefab);
		// On a response that ResponseFilter passes, the unit get animation plays and every
		// exchange button is refreshed. When ResponseFilter returns true, the callback stops
		// there.
		modal.SetCallback("/medal_items/exchange?id=" + this.medalItemDocument.s("id"), delegate (JSONObject json)
		{
			if (SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(json, false, true))
			{
				return;
			}
			SingletonAppMonoBehaviour<Common>.instance.ShowUnitGetAnimation(json);
			ExchangeImageButton.UpdateAllExchangeButtonDisplay();
		});
		modal.ShowYesNoModal();
	}
	/// <summary>
	/// The int price is compared with the long medal count. For example, price 300 with 250 medals
	/// disables button1 with the short-of-medals label, and an equal count enables it. The button
	/// and its label must be assigned when medalItemDocument is set.
	/// </summary>
	public void UpdateExchangeButtonDisplay()
	{
		if (this.medalItemDocument == null)
		{
			return;
		}
		if (this.medalItemDocument.i("price") > SingletonAppMonoBehaviour<Common>.instance.user.l("medal", 0L))
		{
			this.button1.isEnabled = false;
			this.button1Label.text = Localization.instance.Get("COMMON_BTN_SHORT_MEDAL");
		}
		else
		{
			this.button1.isEnabled = true;
			this.button1Label.text = Localization.instance.Get("COMMON_BTN_EXCHANGE");
		}
	}
	/// <summary>
	/// Built once and cached as an inactive child of this row that holds a UIPanel. It contains
	/// copies of the status1 base, the name label, the optional prefix label, the large texture
	/// (forced active) and the align sprite base, each at a fixed local position. status1,
	/// nameLabel, largeUnitTexture and alignSpriteBaseTr must all be assigned.
	/// </summary>
	public GameObject exchangeModalPrefab
	{
		get
		{
			if (this.exchangeModalPrefab_ != null)
			{
				return this.exchangeModalPrefab_;
			}
			this.exchangeModalPrefab_ = new GameObject();
			this.exchangeModalPrefab_.SetActive(false);
			this.exchangeModalPrefab_.transform.parent = base.transform;
			this.exchangeModalPrefab_.transform.localScale = new Vector3(1f, 1f, 1f);
			this.exchangeModalPrefab_.AddComponent<UIPanel>();
			GameObject gameObject = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.status1.statusBaseGo);
			gameObject.transform.parent = this.exchangeModalPrefab_.transform;
			gameObject.transform.localScale = this.status1.statusBaseGo.transform.localScale;
			gameObject.transform.localPosition = new Vector3(0f, 15f, -1f);
			GameObject gameObject2 = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.nameLabel.gameObject);
			gameObject2.transform.parent = this.exchangeModalPrefab_.transform;
			gameObject2.transform.localScale = new Vector3(10f, 10f, 1f);
			gameObject2.transform.localPosition = new Vector3(30f, 25f, -1f);
			if (this.prefixNameLabel != null)
			{
				GameObject gameObject3 = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.prefixNameLabel.gameObject);
				gameObject3.transform.parent = this.exchangeModalPrefab_.transform;
				gameObject3.transform.localScale = this.prefixNameLabel.transform.localScale;
				gameObject3.transform.localPosition = new Vector3(30f, 25f, -1f);
			}
			GameObject gameObject4 = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.largeUnitTexture.gameObject);
			gameObject4.transform.parent = this.exchangeModalPrefab_.transform;
			gameObject4.transform.localScale = new Vector3(80f, 90f, 1f);
			gameObject4.transform.localPosition = new Vector3(-70f, 0f, -1f);
			gameObject4.gameObject.SetActive(true);
			GameObject gameObject5 = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(this.alignSpriteBaseTr.gameObject);
			gameObject5.transform.parent = this.exchangeModalPrefab_.transform;
			gameObject5.transform.localScale = this.alignSpriteBaseTr.transform.localScale;
			gameObject5.transform.localPosition = new Vector3(-70f, -35f, -3f);
			return this.exchangeModalPrefab_;
		}
	}
	/// <summary>
	/// Picks an overlay for the list mode. A mode not listed here leaves the current overlay
	/// unchanged.
	/// </summary>
	public void UpdateOverlayCondition(string _mode)
	{
		switch (_mode)
		{
		case "index":
			this.SetOverlay(false, string.Empty, 1f);
			break;
		case "sell":
		{
			// In sell mode the checks run in order leader, then helper, then protected, so a unit
			// that is both leader and protected shows the leader message.
			int num2 = SingletonAppMonoBehaviour<Common>.instance.user.i("leader_unit_id");
			int num3 = SingletonAppMonoBehaviour<Common>.instance.user.i("helper_unit_id");
			if (this.document.i("id") == num2)
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_LEAVE_LEADER"), 1f);
			}
			else if (this.document.i("id") == num3)
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_LEAVE_HELPER"), 1f);
			}
			else if (this.document.b("protected"))
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_LEAVE_PROTECTED"), 1f);
			}
			else
			{
				this.SetOverlay(false, string.Empty, 1f);
			}
			break;
		}
		case "wait":
			if (this.document.i("id") == SingletonAppMonoBehaviour<Common>.instance.user.i("leader_unit_id"))
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_WAIT_LEADER"), 1f);
			}
			else if (this.document.i("id") == SingletonAppMonoBehaviour<Common>.instance.user.i("helper_unit_id"))
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_WAIT_HELPER"), 1f);
			}
			else
			{
				this.SetOverlay(false, string.Empty, 1f);
			}
			break;
		case "training":
			this.SetOverlay(false, string.Empty, 1f);
			break;
		case "evolution":
			// The unit stays selectable when either evolution_map or event_evolution has any
			// entries. Otherwise it gets the cannot-evolve overlay.
			if (0 < this.document.doc("evolution_map").Count || 0 < this.document.doc("event_evolution").Count)
			{
				this.SetOverlay(false, string.Empty, 1f);
			}
			else
			{
				this.SetOverlay(true, Localization.instance.Get("C_UNITLISTROW_STATE_NOT_EVOLUTION"), 1f);
			}
			break;
		}
	}
	/// <summary>
	/// Ignored while a modal is open. The popup's Texture child gets a new copy of the large
	/// texture's material and is placed 0.1 in front of the overlay on z. Then it zooms in and
	/// plays a sound. A child named PopupDetailBase with a Texture child must exist.
	/// </summary>
	private void MainTextureClicked()
	{
		if (SingletonAppMonoBehaviour<Common>.instance.modal.IsShow())
		{
			return;
		}
		Transform transform = base.transform.Find("PopupDetailBase");
		transform.Find("Texture").GetComponent<UITexture>().material = new Material(this.largeUnitTexture.material);
		Vector3 position = SingletonAppMonoBehaviour<Common>.instance.overlayGo.transform.position;
		position.z -= 0.1f;
		transform.position = position;
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(transform.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2", 1f, 0f, 1f);
	}
	/// <summary>
	/// Reverses MainTextureClicked by zooming the same popup back out against the overlay and
	/// playing the closing sound.
	/// </summary>
	private void PopupDetailClose()
	{
		Transform transform = base.transform.Find("PopupDetailBase");
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(transform.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-4", 1f, 0f, 1f);
	}
}
