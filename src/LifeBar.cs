using UnityEngine;

/// <summary>
/// HP gauge of a piece, added to the piece's object by its ShowLifeBar. Over the piece (monsters,
/// the main character, help units) the gauge is a bar of its own above the piece's body; a unit of
/// the player's own (overPiece false) shows its HP in the gauge of its UnitControllerPanel
/// (lifeBarGo) instead. The bar's width follows hp / maxHp.
/// </summary>
public class LifeBar : MonoBehaviour
{
    const float WIDTH = 40f;

    public GameObject container;
    public UISprite bar;

    Piece piece;
    Vector3 fullScale;
    bool ownContainer;

    /// <summary>
    /// _height is the bar's thickness; _attr picks the bar's colour (0: the plain bar, 1-5 the
    /// attribute colours).
    /// </summary>
    public void Init(bool _overPiece, float _height, int _attr)
    {
        piece = GetComponent<Piece>();
        if (_overPiece)
        {
            ownContainer = true;
            container = new GameObject("LifeBar");
            container.transform.parent = piece.baseTr;
            container.transform.localScale = Vector3.one;
            // Just above the body; the z keeps it in front of the piece.
            container.transform.localPosition = new Vector3(0f, piece.largeness + 8f, -0.01f);

            UISprite _background = new GameObject("Background").AddComponent<UISprite>();
            _background.transform.parent = container.transform;
            _background.spriteName = "gauge-base";
            _background.pivot = UIWidget.Pivot.Left;
            _background.transform.localPosition = new Vector3(-WIDTH / 2f, 0f, 0f);
            _background.transform.localScale = new Vector3(WIDTH, _height, 1f);

            bar = new GameObject("Bar").AddComponent<UISprite>();
            bar.transform.parent = container.transform;
            bar.spriteName = 0 < _attr ? "gauge-hp_" + _attr : "gauge-hp";
            bar.pivot = UIWidget.Pivot.Left;
            bar.transform.localPosition = new Vector3(-WIDTH / 2f, 0f, -0.001f);
            bar.transform.localScale = new Vector3(WIDTH, _height, 1f);
        }
        else
        {
            Unit _unit = piece as Unit;
            if (_unit != null && _unit.unitControllerPanel != null && _unit.unitControllerPanel.lifeBarGo != null)
            {
                container = _unit.unitControllerPanel.lifeBarGo;
                bar = container.GetComponentInChildren<UISprite>();
            }
        }
        if (bar != null)
        {
            fullScale = bar.transform.localScale;
        }
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        if (bar == null || piece == null)
        {
            return;
        }
        float _rate = 0 < piece.maxHp ? Mathf.Clamp01(piece.HpRate()) : 0f;
        bar.transform.localScale = new Vector3(fullScale.x * _rate, fullScale.y, fullScale.z);
    }

    void OnDestroy()
    {
        // The panel's gauge stays with the panel; a bar of its own goes with the piece.
        if (ownContainer && container != null)
        {
            Destroy(container);
        }
    }
}
