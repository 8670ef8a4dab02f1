/*
 * Cycles a list between display sets. Each entry in the option's "set" names widget keys to show,
 * and the option's "always" keys are added to every set. ButtonClick advances the set, rebuilds
 * keys and switches each row's widgets on or off. With a "set_id", it also stores the index under
 * "DisplayButtonSetId_"+set_id and pushes it to other components of this type on open pages.
 * OnLoadOption restores that stored index.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplayButtonListComponent : ListComponentBase
{
    public int validOptionIndex = 0;
    public Document validOption;
    public List<Document> setOptions;
    public string[] keys;

    public override void OnLoadOption()
    {
        setOptions = option.docs("set");
        if (option.has("set_id"))
        {
            string key = "DisplayButtonSetId_" + option.s("set_id");
            if (PlayerPrefs.HasKey(key))
            {
                validOptionIndex = PlayerPrefs.GetInt(key);
            }
            // A stored index past the end falls back to the first set; for example 3 with two sets
            // becomes 0.
            if (setOptions.Count <= validOptionIndex)
            {
                validOptionIndex = 0;
            }
        }
        validOption = setOptions[validOptionIndex];

        UpdateValidKeys();
    }

    void UpdateValidKeys()
    {
        var validKeys = validOption.j("keys").list;
        if (option.has("always"))
        {
            validKeys.AddRange(option.j("always").list);
        }

        // keys is rebuilt from scratch each time, holding the string value of each JSON node.
        keys = new string[validKeys.Count];
        int index = 0;
        foreach (var key in validKeys)
        {
            keys[index++] = key.str;
        }
    }

    public void UpdateValidOptionIndex(string _setId, int _index)
    {
        if (_setId == option.s("set_id"))
        {
            validOptionIndex = _index;
            // The modulo wraps an out-of-range index; for example 5 with three sets becomes 2.
            validOptionIndex %= setOptions.Count;
            validOption = setOptions[validOptionIndex];

            UpdateValidKeys();
            UpdateDisplayAll();
        }
    }

    public void ButtonClick()
    {
        // With three sets, the index steps 0, 1, 2 and then back to 0.
        validOptionIndex++;
        validOptionIndex %= setOptions.Count;
        validOption = setOptions[validOptionIndex];

        UpdateValidKeys();
        UpdateDisplayAll();

        if (option.has("set_id"))
        {
            string key = "DisplayButtonSetId_" + option.s("set_id");
            PlayerPrefs.SetInt(key, validOptionIndex);

            foreach (var item in SingletonAppMonoBehaviour<Common>.instance.pages)
            {
                foreach (var part in item.Value.pagePartsList)
                {
                    if (part is ListParts)
                    {
                        foreach (ListComponentBase component in ((ListParts)part).components)
                        {
                            // Only other components are told; each one applies the index only if
                            // its own set_id matches.
                            if (component is DisplayButtonListComponent && component != this)
                            {
                                ((DisplayButtonListComponent)component).UpdateValidOptionIndex(option.s("set_id"), validOptionIndex);
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Rows outside list.rows that UpdateDisplayAll should also refresh; destroyed entries are
    /// pruned before each pass.
    /// </summary>
    public List<ListRowBase> rows = new List<ListRowBase>();

    public override void AfterLoadListRow(ListRowBase _row)
    {
        UpdateDisplay(_row);
    }

    public void UpdateDisplay(ListRowBase _row)
    {
        if(_row.hasBeenDestroyed)
        {
            return;
        }
        // Rows without a widget map are left as they are.
        if (_row.widgetGoArr == null)
        {
            return;
        };
        foreach (var item in _row.widgetGoArr)
        {
            // A widget stays visible only if its key is in the current keys array; every other
            // widget in the map is deactivated.
            if (0 <= System.Array.IndexOf(keys, item.Key))
            {
                item.Value.SetActive(true);
            }
            else
            {
                item.Value.SetActive(false);
            }
        }
    }

    public void UpdateDisplayAll()
    {
        foreach (var row in list.rows)
        {
            UpdateDisplay(row);
        }
        if (0 < rows.Count)
        {
            rows.RemoveAll(row => { return row.hasBeenDestroyed; });
            foreach (var row in rows)
            {
                UpdateDisplay(row);
            }
        }
    }
}
