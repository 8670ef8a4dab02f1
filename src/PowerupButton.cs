using UnityEngine;

/// <summary>
/// The battle's power (SP) gauge. Units and seeds are bought with power. While the quest plays and
/// the gauge is not paused, power grows by powerPerSec × rate each second, up to maxPower; power
/// dropped by monsters and the continue bonus (the icons flying to quest.powerIconTarget) is added
/// as it lands. bonusRate multiplies the power rewards dropped (a seed skill raises it).
/// Main character document keys: "initial_power" (0), "help_power" (guild battle help, 0),
/// "max_power" (9999), "power_per_sec" (10), "power_rate" (1).
/// </summary>
public class PowerupButton : MonoBehaviour
{
    public UILabel label;
    public UISprite powerEffect;

    public int power;
    public float rate = 1f;
    public float bonusRate = 1f;
    public EncryptInt initialPower;
    public int maxPower = 9999;
    public float powerPerSec = 10f;

    Document document;
    Quest quest;
    bool paused;
    float growth;
    int landedDropValue;

    public void SetDocument(Document _document)
    {
        document = _document;
        initialPower = document.i("initial_power");
        maxPower = document.i("max_power", 9999);
        powerPerSec = document.f("power_per_sec", 10f);
        rate = document.f("power_rate", 1f);
        bonusRate = 1f;
        growth = 0f;
        InitHelpData();
        UpdateDisplay();
    }

    /// <summary>
    /// Power back to the start: the initial power plus the power guild members gave with their
    /// help (guild battles).
    /// </summary>
    public void InitHelpData()
    {
        power = Mathf.Min(initialPower + document.i("help_power"), maxPower);
    }

    public bool IsEnoughPower(int _cost)
    {
        return _cost <= power;
    }

    public void UsePower(int _cost)
    {
        power = Mathf.Max(power - _cost, 0);
        UpdateDisplay();
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    public void UpdateDisplay()
    {
        label.text = power.ToString("N0");
        powerEffect.fillAmount = 0 < maxPower ? Mathf.Clamp01((float)power / maxPower) : 0f;
    }

    /// <summary>
    /// Hides the gauge's effect, so nothing shown on it runs on while the quest is held.
    /// </summary>
    public void ClearEffect()
    {
        powerEffect.gameObject.SetActive(false);
    }

    void Update()
    {
        if (document == null)
        {
            return;
        }
        if (quest == null)
        {
            // The gauge belongs to the quest page it sits in.
            quest = GetComponentInParent<Quest>() ?? (Quest)Object.FindObjectOfType(typeof(Quest));
            if (quest == null)
            {
                return;
            }
            landedDropValue = quest.powerIconTarget.value;
        }

        int _before = power;
        // Dropped power counts once it has landed on the power panel.
        int _landed = quest.powerIconTarget.value;
        if (landedDropValue < _landed)
        {
            power = Mathf.Min(power + _landed - landedDropValue, maxPower);
        }
        landedDropValue = _landed;

        if (!paused && quest.IsPlaying() && quest.IsUserPlayPlaying())
        {
            growth += powerPerSec * rate * Time.deltaTime;
            if (1f <= growth)
            {
                power = Mathf.Min(power + (int)growth, maxPower);
                growth -= (int)growth;
            }
        }

        if (power != _before)
        {
            UpdateDisplay();
        }
    }
}
