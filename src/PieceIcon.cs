using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Status icons over a piece (icon-atkdown, icon-paralysis, icon-drop, ...). One sprite shows them
/// in turn, each for SHOW_SEC seconds, with its count on the label when the count is above 0. With
/// showByManual the icons stay hidden until ShowByManual is called.
/// </summary>
public class PieceIcon : MonoBehaviour
{
    const float SHOW_SEC = 1.0f;

    public UISprite sprite;
    public UILabel label;
    public bool showByManual;

    List<string> spriteNames = new List<string>();
    Dictionary<string, int> counts = new Dictionary<string, int>();
    int showIndex;
    float shownSec;

    public void AddSprite(string _spriteName, int _count)
    {
        if (!spriteNames.Contains(_spriteName))
        {
            spriteNames.Add(_spriteName);
        }
        counts[_spriteName] = _count;
        UpdateDisplay();
    }

    public void RemoveSprite(string _spriteName)
    {
        spriteNames.Remove(_spriteName);
        counts.Remove(_spriteName);
        UpdateDisplay();
    }

    public void ShowByManual()
    {
        showByManual = false;
        UpdateDisplay();
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (spriteNames.Count <= 1)
        {
            return;
        }
        shownSec += Time.deltaTime;
        if (SHOW_SEC <= shownSec)
        {
            shownSec = 0f;
            showIndex++;
            UpdateDisplay();
        }
    }

    void UpdateDisplay()
    {
        bool _show = !showByManual && 0 < spriteNames.Count;
        sprite.enabled = _show;
        if (label != null)
        {
            label.enabled = false;
        }
        if (!_show)
        {
            return;
        }
        showIndex = showIndex % spriteNames.Count;
        string _name = spriteNames[showIndex];
        sprite.spriteName = _name;
        if (label != null && 0 < counts[_name])
        {
            label.enabled = true;
            label.text = counts[_name].ToString();
        }
    }
}
