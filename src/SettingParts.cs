/*
 * Builds and shows a settings dialog from groups of entries. CreateAndShow sets the localized
 * title, SetEntries rebuilds the rows under panel, and Show zooms the dialog in over the overlay.
 * Each entry becomes a copy of mainPrefab set up as a checkbox, slider or button, with unused
 * controls hidden by HideTarget. Hide runs OnHide and then Save, which writes each checkbox's
 * state to PlayerPrefs under the checkbox's name; CreateEntry set that name to the entry's
 * SaveKey. Rows get four-digit names built from their group and position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SettingParts : PagePartsBase, IPageComponent {
    [SerializeField]
    GameObject panel;
    [SerializeField]
    GameObject labelPrefab;
    [SerializeField]
    GameObject mainPrefab;
    [SerializeField]
    GameObject linePrefab;

    public GameObject overlayGo;

    public Action OnHide = null;

    /// <summary>
    /// The constructor used decides Type. Checkbox entries take their start state from Condition,
    /// or else from PlayerPrefs. Slider entries use SliderCondition, or else a saved float
    /// defaulting to 0.3. Button entries send ButtonCallbackFunction to ButtonReceiver. Translated
    /// means the texts are shown as they are, not looked up as localization keys.
    /// </summary>
    public class SettingEntry {
        public enum ControllerType {
            Checkbox,
            Slider,
            Button
        }

        public string Title;
        public string Description;
        public string SaveKey;
        public UICheckbox.OnStateChange Callback;
        public Func<bool> Condition;

        public UISlider.OnValueChange SliderCallback;
        public Func<float> SliderCondition;

        public GameObject ButtonReceiver;
        public string ButtonText;
        public string ButtonCallbackFunction;

        public bool Translated;
        public ControllerType Type;

        public SettingEntry(string title, string description, string savekey, Func<bool> condition = null, UICheckbox.OnStateChange callback = null, bool translated = false) {
            this.Title = title;
            this.Description = description;
            this.SaveKey = savekey;
            this.Callback = callback;
            this.Condition = condition;
            this.Translated = translated;
            this.Type = ControllerType.Checkbox;
        }

        public SettingEntry(string title, string description, string savekey, Func<float> condition, UISlider.OnValueChange callback) {
            this.Title = title;
            this.Description = description;
            this.SaveKey = savekey;
            this.SliderCallback = callback;
            this.SliderCondition = condition;
            this.Translated = false;
            this.Type = ControllerType.Slider;
        }

        public SettingEntry(string title, string description, string savekey, GameObject receiver, string buttonText, string buttonCallbackFunction, bool translated = false) {
            this.Title = title;
            this.Description = description;
            this.SaveKey = savekey;
            this.ButtonReceiver = receiver;
            this.ButtonText = buttonText;
            this.ButtonCallbackFunction = buttonCallbackFunction;
            this.Translated = translated;
            this.Type = ControllerType.Button;
        }
    }

    public void CreateAndShow(String title, Dictionary<String, List<SettingEntry>> entries) {
        if(overlayGo == null) {
            // Falls back to the shared overlay from Common when none is assigned.
            overlayGo = Common.instance.overlayGo;
        }

        this.gameObject.SetActive(true);
        // つねにPageの下にある前提
        this.transform.Find("TitleLabel").GetComponent<UILabel>().text = Localization.instance.Get(title);
        this.SetEntries(entries);
        Show();
    }

    public void SetEntries(Dictionary<String, List<SettingEntry>> entries) {
        foreach (Transform trans in panel.transform) {
            // Only active children are removed, so inactive children of the panel stay. Destroy
            // takes effect at the end of the frame, so the old rows still exist while the new ones
            // are named.
            if (trans.gameObject.activeSelf) {
                // 面倒くさいのでここではnameを退避する
                trans.gameObject.name = "destroying";
                Destroy(trans.gameObject);
            }
        }
        var index = 0;
        foreach (var entry in entries) {
            CreateTitle(entry.Key, index);
            index += 100;
            foreach (var se in entry.Value) {
                if (index % 100 != 0) {
                    CreateLine(index);
                    index++;
                }
                CreateEntry(se, index);
                index++;
            }
            // Rounds up to the next hundred: 103 becomes 200, and 100 (an empty group) becomes
            // 200.
            index = (index + 100) / 100 * 100;
        }

        this.RepositionEntry();
    }

    public void Show() {
        Common.instance.TweenZoomIn(this.gameObject, overlayGo);
    }

    public void Hide() {
        // OnHide runs before Save, so it sees the PlayerPrefs values from before the write.
        if(this.OnHide!=null) {
            this.OnHide();
        }

        this.Save();
        Common.instance.TweenZoomOut(this.gameObject, overlayGo);
    }

    private void RepositionEntry() {
        panel.GetComponent<UITable>().Reposition();
    }

    private GameObject CreateLine(int index) {
        var clone = Instantiate(linePrefab, this.transform.position, Quaternion.identity) as GameObject;
        clone.name = string.Format("{0:D4}", index);
        clone.transform.parent = panel.transform;
        // Assigning transform.parent keeps world scale, so the prefab's local scale is restored
        // afterwards. CreateTitle and CreateEntry do the same.
        clone.transform.localScale = linePrefab.transform.localScale;
        clone.SetActive(true);

        return clone;
    }

    private GameObject CreateTitle(string title, int index) {
        var clone = Instantiate(labelPrefab, this.transform.position, Quaternion.identity) as GameObject;
        clone.name = string.Format("{0:D4}", index);
        clone.transform.parent = panel.transform;
        clone.transform.localScale = labelPrefab.transform.localScale;
        clone.SetActive(true);

        clone.GetComponentInChildren<UILabel>().text = Localization.instance.Get(title);

        return clone;
    }

    private GameObject CreateEntry(SettingEntry se, int index) {
        var clone = Instantiate(mainPrefab, this.transform.position, Quaternion.identity) as GameObject;
        clone.name = string.Format("{0:D4}", index);
        clone.transform.parent = panel.transform;
        clone.transform.localScale = mainPrefab.transform.localScale;
        clone.SetActive(true);

        // コントローラコンポーネント以外はここ
        foreach (var label in clone.GetComponentsInChildren<UILabel>()) {
            // Labels are found by name. With Translated the text is used as given; otherwise it is
            // treated as a localization key. ButtonText is looked up only when it is set.
            switch (label.name) {
                case "Title":
                    if(se.Translated) {
                        label.text = se.Title;
                    } else {
                        label.text = Localization.instance.Get(se.Title);
                    }
                    break;
                case "Description":
                    if (se.Translated) {
                        label.text = se.Description;
                    } else {
                        label.text = Localization.instance.Get(se.Description);
                    }
                    break;
                case "ButtonText":
                    if (se.Translated) {
                        label.text = se.ButtonText;
                    } else {
                        if (se.ButtonText != null) {
                            label.text = Localization.instance.Get(se.ButtonText);
                        }
                    }
                    break;
            }
        }

        // Unused controls are hidden before the remaining controller is set up.
        this.HideTarget(se.Type, clone);

        // ここからはコントローラコンポーネント
        if (se.Type == SettingEntry.ControllerType.Slider) {
            if(se.SliderCondition != null) {
                // A SliderCondition overrides the saved value. With neither one, the prefab's
                // slider value stays.
                clone.GetComponentInChildren<UISlider>().sliderValue = se.SliderCondition();
            } else {
                if (se.SaveKey != null) {
                    clone.GetComponentInChildren<UISlider>().sliderValue = PlayerPrefs.GetFloat(se.SaveKey, 0.3f);
                }

            }
            clone.GetComponentInChildren<UISlider>().onValueChange = se.SliderCallback;

        } else if (se.Type == SettingEntry.ControllerType.Button) {
            clone.GetComponentInChildren<UIButtonMessage>().functionName = se.ButtonCallbackFunction;
            clone.GetComponentInChildren<UIButtonMessage>().target = se.ButtonReceiver;

        } else {

            // Renaming the checkbox to SaveKey is what lets Save find the key later.
            clone.GetComponentInChildren<UICheckbox>().name = se.SaveKey;
            if(se.Condition != null) {
                clone.GetComponentInChildren<UICheckbox>().isChecked = se.Condition();
            } else {
                if (se.SaveKey != null) {
                    // A key never saved reads as 0, so the box starts unchecked.
                    clone.GetComponentInChildren<UICheckbox>().isChecked = PlayerPrefs.GetInt(se.SaveKey) == 1;
                }
            }
            clone.GetComponentInChildren<UICheckbox>().onStateChange = se.Callback;
        }

        return clone;
    }

    /// <summary>
    /// Disables the prefab children that the given type does not use. For Slider and Button the
    /// "Dummy" child is rescaled and not null-checked, so the prefab needs one.
    /// </summary>
    private void HideTarget(SettingEntry.ControllerType type, GameObject go) {
        Transform trans;

        switch (type) {
            case SettingEntry.ControllerType.Checkbox:
                trans = go.transform.Find("Slider");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }

                trans = go.transform.Find("Dummy");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }
                trans = go.transform.Find("RedButton");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }
                break;
            case SettingEntry.ControllerType.Slider:
                trans = go.transform.Find("Button");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }

                trans = go.transform.Find("RedButton");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }

                trans = go.transform.Find("Dummy");
                trans.localScale = new Vector3(8f, 8f, 1f);
                break;
            case SettingEntry.ControllerType.Button:
                trans = go.transform.Find("Button");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }

                trans = go.transform.Find("Dummy");
                trans.localScale = new Vector3(8f, 7f, 1f);

                trans = go.transform.Find("Slider");
                if (trans != null) {
                    trans.gameObject.SetActive(false);
                }
                break;
        }
    }

    public void Save() {
        // Only active checkboxes are returned. The value is saved as 1 for checked and 0
        // otherwise.
        foreach (var checkbox in panel.transform.GetComponentsInChildren<UICheckbox>()) {
            var key = checkbox.name;
            if (key != null) {
                var flag = checkbox.isChecked;
                PlayerPrefs.SetInt(key, flag ? 1 : 0);
            }
        }
    }
}
