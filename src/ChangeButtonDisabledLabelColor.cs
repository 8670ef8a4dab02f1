/*
 * On Start, copies the inspector-set disabled label and outline colors onto the UIImageButton on
 * the same object, and the normal colors too when useNormal is set. It then asks the button to
 * reapply its label color; without a UIImageButton nothing happens.
 */
using UnityEngine;

public class ChangeButtonDisabledLabelColor : MonoBehaviour
{
    UIImageButton button;

    public bool useNormal = false;
    public Color disableColor = new Color(0x46 / 255f, 0x38 / 255f, 0x2f / 255f, 1f);
    public Color disableOutlineColor = new Color(0x71 / 255f, 0x6f / 255f, 0x68 / 255f, 1f);
    public Color normalColor = new Color(0x46 / 255f, 0x38 / 255f, 0x2f / 255f, 1f);
    public Color normalOutlineColor = new Color(0x71 / 255f, 0x6f / 255f, 0x68 / 255f, 1f);

    void Start()
    {
        button = gameObject.GetComponent<UIImageButton>();
        if (button != null)
        {
            button.disableColor = disableColor;
            button.disableOutlineColor = disableOutlineColor;
            if (useNormal)
            {
                button.normalColor = normalColor;
                button.normalOutlineColor = normalOutlineColor;
            }
            button.UpdateTargetLabelColor();
        }
    }
}
