using UnityEngine;

/// <summary>
/// A piece's marker on the field map: it follows the piece's progress from the start to the flag
/// along the map, and goes away with the piece.
/// </summary>
public class PiecePosition : MonoBehaviour
{
    public UISprite sprite;

    Piece piece;
    FieldMap map;

    public void Init(Piece _piece, FieldMap _map)
    {
        piece = _piece;
        map = _map;
        transform.localPosition = map.START_POSITION;
    }

    public void SetSprite(string _spriteName)
    {
        sprite.spriteName = _spriteName;
    }

    void Update()
    {
        if (piece == null)
        {
            Destroy(gameObject);
            return;
        }
        // The map measures progress only after FieldMap.SetQuest has found the scroll panel.
        if (map.scrollPanel == null)
        {
            return;
        }
        Vector3 _pos = transform.localPosition;
        _pos.x = map.START_POSITION.x + map.mapLocalLength * map.GetUnitProgress(piece);
        transform.localPosition = _pos;
    }
}
