using UnityEngine;

/// <summary>
/// The number of monsters left in the wave, shown on the quest's title bar. Quest sets it at the
/// start of each wave (and on a continue), and each monster that falls or flees lowers it by one.
/// </summary>
public class RestMonster : MonoBehaviour
{
    public UILabel label;
    public int count;

    public void UpdateCount(int _count)
    {
        count = _count;
        UpdateDisplay();
    }

    public void IncrCount(int _diff)
    {
        count += _diff;
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        label.text = Mathf.Max(count, 0).ToString();
    }
}
