/*
 * A single-choice filter driven by the option's "SelectModal" document, whose "options" list
 * supplies the choices. Selecting an index sets validOption, splits its comma-separated "value"
 * into displayValues and relabels the button. ShouldShow then keeps only rows whose field named by
 * the option's "key" is one of those values. The index can be kept in PlayerPrefs; fixedIndex
 * holds the last confirmed index for RevertIndex. With filterAndSorter set, the modal shows a
 * match count for each option.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FilterButtonListComponent : ListComponentBase
{
    public Document selectModalOption;
    public Document validOption;
    public UILabel buttonLabel;

    /// <summary>
    /// null means the current option has no "value", and every row passes.
    /// </summary>
    string[] displayValues;

    int fixedIndex;
    int currentIndex;
    /// <summary>
    /// Set from "multi_modal"; when true the modal is rebuilt on every click, otherwise once when
    /// the option is applied.
    /// </summary>
    bool updateModal;

    string playerprefsKey;

    public System.Action OnClickCallback;

    /// <summary>
    /// フィルターレイアウトがソートと混じっている場合、ソートコンポーネントを登録
    /// （レイアウトの反映はフィルターを先に）
    /// </summary>
    public MultiFilterAndSorterButtonListComponent filterAndSorter;
    /// <summary>
    /// 即時更新するか
    /// </summary>
    public bool loadImmediate = true;

    public void ButtonClick()
    {
        if (updateModal)
        {
            InitModal();
        }

        list.common.selectModal.Show();
        UpdateListColor();
    }

    public override void OnPrepareReshow()
    {
        SetSelectModalOption();
    }

    public override void OnLoadOption()
    {
        selectModalOption = option.doc("SelectModal");

        SetSelectModalOption();
    }

    private void SetSelectModalOption()
    {
        currentIndex = selectModalOption.i("default_index");
        updateModal = selectModalOption.b("multi_modal");

        if (selectModalOption.has("playerprefs_key"))
        {
            playerprefsKey = selectModalOption.s("playerprefs_key");
            // The stored index replaces default_index; an index past the end is clamped to the
            // last option and saved back, so 5 with three options becomes 2.
            currentIndex = PlayerPrefs.GetInt(playerprefsKey);
            if (selectModalOption.docs("options").Count <= currentIndex)
            {
                currentIndex = selectModalOption.docs("options").Count - 1;
                PlayerPrefs.SetInt(playerprefsKey, currentIndex);
                PlayerPrefs.Save();
            }
        }
        fixedIndex = currentIndex;

        // options[currentIndex] is taken only while validOption is still null; an already chosen
        // option stays on reshow.
        validOption = validOption ?? selectModalOption.docs("options")[currentIndex];

        displayValues = !validOption.has("value") ?
            null : validOption.s("value").Split(',');

        SetButtonLabel();

        if (!updateModal)
        {
            InitModal();
        }
    }

    private void InitModal()
    {
        bool updatePlayerPrefs = true;
        // ソートコンポーネントがある場合はデータ数を表示させる
        if (filterAndSorter != null)
        {
            // Counting selects each option in turn, so these selections and the later modal pick
            // leave PlayerPrefs and fixedIndex untouched.
            updatePlayerPrefs = false;
            var docsIn = list.LoadListDocs();
            int defaultIndex = currentIndex;
            // フィルタをかけた上でソートをかけたカウント数を取得する
            int i = 0;
            foreach (var option in selectModalOption.docs("options"))
            {
                SelectOptionByIndex(i, updatePlayerPrefs);
                // Each option document gets a "count" field: the number of loaded documents that
                // pass the filters and sorting while that option is active.
                option.AddField("count", filterAndSorter.FilterAndSort(docsIn, filterAndSorter.filters).Count);
                i++;
            }
            // オプション選択状態を戻しておく
            SelectOptionByIndex(defaultIndex, updatePlayerPrefs);
        }

        list.common.selectModal.Init(selectModalOption, (_doc) =>
        {
            // The tapped modal row's "index" field chooses the option.
            SelectOptionByIndex(_doc.i("index"), updatePlayerPrefs);

            if (loadImmediate)
            {
                list.LoadListRows();
                list.ChangeRowsFadeInPanels(1f, true);
                // The scroll position is reset one frame later, after the reloaded rows are in
                // place.
                StartCoroutine("WaitAndResetPosition");
            }
            list.common.selectModal.Hide();

            // クリック時に実行するアクションを登録
            if (OnClickCallback != null)
            {
                OnClickCallback();
            }
        });
    }

    /// <summary>
    /// RevertIndex and FixIndex act only when a PlayerPrefs key is set: Revert reselects the last
    /// confirmed index, and Fix confirms and stores the current one.
    /// </summary>
    public void RevertIndex()
    {
        if (!string.IsNullOrEmpty(playerprefsKey))
        {
            SelectOptionByIndex(fixedIndex);
        }
    }

    public void FixIndex()
    {
        if (!string.IsNullOrEmpty(playerprefsKey))
        {
            SelectOptionByIndex(currentIndex);
        }
    }

    public void SelectOptionByIndex(int _index, bool _updatePlayerPrefs = true)
    {
        // The index is clamped to the options, so -1 becomes 0 and 7 with three options becomes 2.
        _index = Mathf.Max(0, _index);
        if (selectModalOption.docs("options").Count <= _index)
        {
            _index = selectModalOption.docs("options").Count - 1;
        }

        currentIndex = _index;
        validOption = selectModalOption.docs("options")[currentIndex];

        if (_updatePlayerPrefs)
        {
            if (!string.IsNullOrEmpty(playerprefsKey))
            {
                // 確定保存
                PlayerPrefs.SetInt(playerprefsKey, currentIndex);
            }
            // いじらない場合のindex保存
            fixedIndex = currentIndex;
        }

        displayValues = !validOption.has("value") ?
            null : validOption.s("value").Split(',');

        SetButtonLabel();
    }

    private void SetButtonLabel()
    {
        var text = validOption.s("title");
        // Titles longer than 8 characters get a label scale of 16 instead of 20.
        if (text.Length > 8)
        {
            buttonLabel.transform.localScale = new Vector3(16f, 16f, 0f);
        }
        else
        {
            buttonLabel.transform.localScale = new Vector3(20f, 20f, 0f);
        }
        buttonLabel.text = text;
    }

    IEnumerator WaitAndResetPosition()
    {
        yield return 0;
        list.draggablePanel.ResetPosition();
    }

    public bool IsDefault()
    {
        // Compares with 0, not with "default_index".
        return currentIndex == 0;
    }

    public bool ShouldShow(Document _row)
    {
        if (displayValues == null)
            return true;

        string key = validOption.s("key");

        // The row field is read as a string; for example, value "1,3" lets a row whose field is
        // "3" pass and rejects one with "13".
        return 0 <= System.Array.IndexOf(displayValues, _row.s(key));
    }

    /// <summary>
    /// 選択状態の文言カラーを表示する
    /// </summary>
    private void UpdateListColor()
    {
        int rowIndex = 0;
        foreach(var row in selectModalOption.docs("options"))
        {
            // 黄色はシャイニングストーリー
            if(row.i("index") == currentIndex)
            {
                list.common.selectModal.rows[rowIndex].transform.Find("SortImageSprite").GetComponent<UISlicedSprite>().color
                    = new Color(0.996f, 0.996f, 0.631f, 1.0f);
            }
            else
            {
                list.common.selectModal.rows[rowIndex].transform.Find("SortImageSprite").GetComponent<UISlicedSprite>().color
                    = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            rowIndex++;
        }
    }
}
