using UnityEngine;

/// <summary>
/// One guild's home on the guild battle field of GuildTop. A tap opens the page's own-guild
/// modal (help, pray) or the enemy modal (attack, select, cancel) for it while the field is
/// actable; units and monsters walk from and to its tempTr.
/// </summary>
public class GuildHomeIcon : MonoBehaviour
{
    const string SHINY_EFFECT_PREFAB = "SS/twinkle/Prefab/twinkle";

    public UILabel nameLabel;
    /// <summary>Shown while the guild is selected as an attack target.</summary>
    public GameObject selectedGo;
    /// <summary>Where the units walking to and from this home start and stop.</summary>
    public Transform tempTr;

    public Document document = new Document();
    private GuildTop guildTop;

    private bool _attackSelected;
    public bool attackSelected
    {
        get
        {
            return _attackSelected;
        }
        set
        {
            _attackSelected = value;
            if (selectedGo != null)
            {
                selectedGo.SetActive(value);
            }
        }
    }

    /// <summary>An empty document hides the icon (fewer than four guilds on the field).</summary>
    public void SetDocument(GuildTop _guildTop, Document _document)
    {
        guildTop = _guildTop;
        document = _document;
        gameObject.SetActive(0 < document.Count);
        if (nameLabel != null)
        {
            nameLabel.text = document.s("name", string.Empty);
        }
        attackSelected = _attackSelected;
    }

    /// <summary>The guild name in the colour of its label, as NGUI markup, e.g. "[ff0000]Name[-]".</summary>
    public string ColoredName()
    {
        Color _color = nameLabel != null ? nameLabel.color : Color.white;
        return string.Format("[{0}{1}{2}]{3}[-]",
            ((int)(Mathf.Clamp01(_color.r) * 255)).ToString("x2"),
            ((int)(Mathf.Clamp01(_color.g) * 255)).ToString("x2"),
            ((int)(Mathf.Clamp01(_color.b) * 255)).ToString("x2"),
            document.s("name", string.Empty));
    }

    /// <summary>A twinkle over the home, played once (another guild prayed or helped).</summary>
    public void ShowShinyEffect()
    {
        GameObject _prefab = Resources.Load<GameObject>(SHINY_EFFECT_PREFAB);
        if (_prefab == null)
        {
            return;
        }
        SSHelper _helper = SSHelper.InitAssetBundle(_prefab, transform);
        _helper.transform.localPosition = new Vector3(0f, 0f, -1f);
        _helper.DestroyAtEnd(1);
    }

    void OnClick()
    {
        if (guildTop == null || document.Count <= 0 || !guildTop.isBattleActable)
        {
            return;
        }
        guildTop.targetGuildHome = this;
        if (this == guildTop.myGuildHome)
        {
            guildTop.ShowMyGuildModal();
        }
        else
        {
            guildTop.ShowEnemyGuildModal();
        }
    }
}
