using UnityEngine;

/// <summary>
/// Fits the 1136x640 layout to the screen: the UIRoot's manual height is 640 on screens at least
/// as wide as 16:9, and grows on narrower ones so the full 1136 width stays visible.
/// </summary>
public class UIRootScale : MonoBehaviour {

    private const float DesignWidth = 1136f;
    private const float DesignHeight = 640f;

    public void AdjustUIRootScale() {
        UIRoot _root = SingletonAppMonoBehaviour<Common>.instance.uiRoot;
        if (_root == null || Screen.width <= 0 || Screen.height <= 0) {
            return;
        }
        float _screenAspect = (float)Screen.width / (float)Screen.height;
        if (_screenAspect >= DesignWidth / DesignHeight) {
            _root.manualHeight = (int)DesignHeight;
        } else {
            _root.manualHeight = Mathf.RoundToInt(DesignWidth / _screenAspect);
        }
    }
}
