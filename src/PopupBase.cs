using UnityEngine;
using System.Collections;

/// <summary>
/// ポップアップの基本（クエスト中のメニューなど）。
/// Show activates the popup, lets it Prepare, and calls OnShowFinish after a short show. The wait is
/// on real time, because the popup usually opens while the game is paused (Time.timeScale = 0).
/// </summary>
public class PopupBase : MonoBehaviour
{
    /// <summary>
    /// 表示演出の秒数
    /// </summary>
    public float showDuration = 0.2f;

    public virtual void Prepare()
    {
    }

    public virtual void OnShowFinish()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Prepare();
        StopCoroutine("WaitAndFinishShow");
        StartCoroutine("WaitAndFinishShow");
    }

    public void Hide()
    {
        // 非表示にすると表示演出のコルーチンも止まる
        gameObject.SetActive(false);
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    private IEnumerator WaitAndFinishShow()
    {
        float _endAt = Time.realtimeSinceStartup + showDuration;
        while (Time.realtimeSinceStartup < _endAt)
        {
            yield return null;
        }
        OnShowFinish();
    }
}
