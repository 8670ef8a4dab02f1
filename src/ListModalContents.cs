/*
 * Builds a one-column list modal: Awake fixes the grid's layout and default cell size, and each
 * AddRow appends a row with an icon and a label placed from the cell width and the current pivot.
 * Rows are named by zero-padded index, so the sorted grid orders them by name in the order they
 * were added. AddRow only flags the grid to reposition later, while GridRepositionNow lays the
 * rows out at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リストモーダル（Common/ModalContents/List）の中身: a title and a grid of rows, each an icon and a
/// message label (rewards, login bonus contents).
/// </summary>
public class ListModalContents : MonoBehaviour
{
    private const float ICON_SIZE = 40f;
    private const float LABEL_SIZE = 18f;

    public UILabel titleLabel;
    public UIGrid grid;

    /// <summary>
    /// 行ラベルの寄せ方。Set before AddRow.
    /// </summary>
    public UIWidget.Pivot pivot = UIWidget.Pivot.Left;

    public List<GameObject> rows = new List<GameObject>();

    void Awake()
    {
        // 縦一列のリスト。A grid left without cell sizes gets the list's default row size.
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.sorted = true;
        // AddRow positions icons and labels from cellWidth, so it must be above zero before the
        // first row.
        if (grid.cellWidth <= 0f)
        {
            grid.cellWidth = 360f;
        }
        if (grid.cellHeight <= 0f)
        {
            grid.cellHeight = 48f;
        }
    }

    public void SetTitle(string _title)
    {
        titleLabel.text = _title;
    }

    /// <summary>
    /// 一行追加する。
    /// </summary>
    /// <param name="_iconAssetName">アイコンのアセット名（空ならアイコン無し）</param>
    /// <param name="_message">本文</param>
    /// <param name="_rareTypeId">レア度（10〜50）。Kept in the row's name after its index.</param>
    public void AddRow(string _iconAssetName, string _message, int _rareTypeId)
    {
        // The third row with rarity 30 is named "002_30"; the padding keeps name order equal to
        // add order up to 999 rows.
        GameObject _row = new GameObject(string.Format("{0:D3}_{1}", rows.Count, _rareTypeId));
        _row.transform.parent = grid.transform;
        _row.transform.localPosition = Vector3.zero;
        _row.transform.localScale = Vector3.one;

        GameObject _iconGo = new GameObject("Icon");
        _iconGo.transform.parent = _row.transform;
        // With a 360 cell the icon centre is at -180 + 20 = -160, so its left edge meets the row's
        // left edge.
        _iconGo.transform.localPosition = new Vector3(-grid.cellWidth / 2f + ICON_SIZE / 2f, 0f, 0f);
        _iconGo.transform.localScale = new Vector3(ICON_SIZE, ICON_SIZE, 1f);
        UITexture _icon = _iconGo.AddComponent<UITexture>();
        if (string.IsNullOrEmpty(_iconAssetName))
        {
            // A row without an icon still leaves the icon's space empty in left-aligned rows.
            _iconGo.SetActive(false);
        }
        else
        {
            StartCoroutine(((IPageComponent)null).SetImageAsset(_iconAssetName, _icon));
        }

        GameObject _labelGo = new GameObject("Label");
        _labelGo.transform.parent = _row.transform;
        _labelGo.transform.localScale = new Vector3(LABEL_SIZE, LABEL_SIZE, 1f);
        UILabel _label = _labelGo.AddComponent<UILabel>();
        if (titleLabel != null)
        {
            _label.font = titleLabel.font;
        }
        _label.pivot = pivot;
        _label.text = _message;
        // 左寄せはアイコンの右から、右寄せは行の右端まで、中央寄せは行の中央に置く
        float _x = 0f;
        string _pivotName = pivot.ToString();
        // Matches Left, TopLeft and BottomLeft; the centre pivots keep x at 0.
        if (_pivotName.EndsWith("Left"))
        {
            // With a 360 cell this gives -180 + 40 + 8 = -132, 8 units right of the icon.
            _x = -grid.cellWidth / 2f + ICON_SIZE + 8f;
        }
        else if (_pivotName.EndsWith("Right"))
        {
            _x = grid.cellWidth / 2f;
        }
        _labelGo.transform.localPosition = new Vector3(_x, 0f, 0f);

        rows.Add(_row);
        grid.repositionNow = true;
    }

    /// <summary>
    /// 行をすぐに並べ直す（次のフレームを待たない）。
    /// </summary>
    public void GridRepositionNow()
    {
        grid.Reposition();
    }
}
