/*
 * Holds the settings for one cursor display. The Document constructor reads type, time, direction,
 * the x and y of position, touch_position and touch_scale, and maps the "image" flag to showIcon,
 * while the empty constructor leaves everything at defaults.
 */
using UnityEngine;

public class CursorParams
{
    public string type;
    public float time;
    public Vector2 position;
    public string direction;
    public Vector2 touchPosition;
    public Vector2 touchScale;
    public bool showIcon;

    public CursorParams()
    {
    }

    public CursorParams(Document _doc)
    {
        type = _doc.s("type");
        time = _doc.f("time");
        var _position = _doc.doc("position");
        position = new Vector2(_position.f("x"), _position.f("y"));
        direction = _doc.s("direction");
        var _touchPosition = _doc.doc("touch_position");
        touchPosition = new Vector2(_touchPosition.f("x"), _touchPosition.f("y"));
        var _touchScale = _doc.doc("touch_scale");
        touchScale = new Vector2(_touchScale.f("x"), _touchScale.f("y"));
        showIcon = _doc.b("image");
    }
}
