/*
 * Positions four child colliders named top, bottom, right and left around a width × height
 * opening, each 250 units beyond its edge. Size comes from the page option on load or from
 * Rescale/UpdateColliders, and each size change re-lays the children.
 */
using UnityEngine;

public class HoleCollider : PagePartsBase
{
    #region 定数・変数宣言
    public float width;
    public float height;

    #endregion 定数・変数宣言

    #region オーバーライドメソッド
    /// <summary>
    /// 開始処理
    /// </summary>
    public override void OnLoadOption()
    {
        // Missing option keys give 0, which places the colliders 250 units from the centre.
        width = option.f("width", 0f);
        height = option.f("height", 0f);
        RepositionColliders();
    }
    #endregion オーバーライドメソッド

    /// <summary>
    /// パーツ位置と大きさを変更する
    /// </summary>
    public void UpdateColliders(float _x, float _width, float _height)
    {
        // Resizes first, then moves only the x of this object; y and z are kept.
        Rescale(_width, _height);
        Reposition(_x);
    }

    /// <summary>
    /// パーツ位置を変更する
    /// </summary>
    public void Reposition(float _x)
    {
        var pos = transform.localPosition;
        pos.x = _x;
        transform.localPosition = pos;
    }

    /// <summary>
    /// Sets the size.
    /// </summary>
    public void Rescale(float _width, float _height)
    {
        width = _width;
        height = _height;
        RepositionColliders();
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        RepositionColliders();
    }

    /// <summary>
    /// Find returns null if a child is missing, which throws here. With width 400, right sits at x
    /// 450 and left at -450.
    /// </summary>
    private void RepositionColliders()
    {
        //TopCollider
        this.transform.Find("top").localPosition = new Vector3(0f, height / 2 + 250, 0f);

        //BottomCollider
        this.transform.Find("bottom").localPosition = new Vector3(0f, -1 * height / 2 - 250, 0f);

        //RightCollider
        this.transform.Find("right").localPosition = new Vector3(width / 2 + 250, 0f, 0f);

        //LeftCollider
        this.transform.Find("left").localPosition = new Vector3(-1 * width / 2 - 250, 0f, 0f);
    }

}
