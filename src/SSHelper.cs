/*
 * Wraps a SpriteStudio player so callers can switch, play and time animations, mirror the
 * character, and remove it when playback ends. InitAssetBundle builds the object tree: an empty
 * "SSHelper" container under the given parent holds an instance of the bundle prefab, and its Root
 * field points at that instance's player. The container also gets the renderer and draw-manager
 * components. On destroy, the player's data goes back to the AssetResources entry named by
 * assetKey if one exists, and is terminated otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトスタジオのアニメーションを操作するヘルパー
/// </summary>
public class SSHelper : MonoBehaviour
{
    /// <summary>
    /// スプライトスタジオ プレーヤー
    /// </summary>
    public Script_SpriteStudio_PartsRoot Root;

    /// <summary>
    /// AssetBundleでのキャッシュキー名
    /// </summary>
    public string assetKey;

    public static bool DestroyAtEndFunction (GameObject obj)
    {
        return true;
    }

    /// <summary>
    /// 縦向きモードにしてflipするときはY軸反転で実装
    /// </summary>
    public bool hFlip {
        set {
            if (transform.localScale.x > 0 && value != false) {
                transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            } else if (transform.localScale.x < 0 && value != true) {
                transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
            }
        }
    }

    public void ChangeAnimation(string name)
    {
        // AnimationGetIndexNo yields -1 for an unknown name, in which case the current animation
        // keeps playing.
        int index = Root.AnimationGetIndexNo (name);
        if (index != -1) {
            Root.AnimationNo = index;
        }
    }

    /// <summary>
    /// 引数に指定されたアニメーションに切り替えて、SSAEを再生します。
    /// 省略可能な引数読込有り。
    /// </summary>
    /// <param name="name">再生するSSAEアニメーション名</param>
    /// <param name="playTimes">リピート回数</param>
    /// <param name="rateTimeAnimation">再生倍率</param>
    public IEnumerator ChangeAnimationAndPlay(string name, int playTimes = 0, float rateTimeAnimation = 1f)
    {
        Root.AnimationNo = Root.AnimationGetIndexNo(name);
        Root.PlayTimes = playTimes;
        Root.RateTimeAnimation = rateTimeAnimation;
        Root.AnimationPlay();
        yield break;
    }

    private void OnDestroy()
    {
        // A null assetKey skips both branches, so the data is neither returned nor terminated
        // here.
        if (assetKey != null) {
            if (SingletonAppMonoBehaviour<AssetResources>.instance.bundleFiles.ContainsKey(assetKey)) {
                SingletonAppMonoBehaviour<AssetResources>.instance.bundleFiles[assetKey].AddAnimation(Root.SpriteStudioDataReferenced);
            } else {
                // 開放
                Root.SpriteStudioDataReferenced.Terminate();
            }
        }
        Root = null;
    }

    /// <summary>
    /// 現在のアニメーションの長さを返す
    /// </summary>
	public int FrameTotalLength
	{
        get {
            // Counts frames as end minus start, so an animation running from frame 0 to 59 reports
            // 59.
            return Root.ListInformationPlay[Root.AnimationNo].FrameEnd - Root.ListInformationPlay[Root.AnimationNo].FrameStart;
        }
    }

    /// <summary>
    /// 生成時にFunctionPlayEndを設定することにより実行忘れを防止している。
    /// </summary>
    public void DestroyAtEnd(int playTimes = 1)
    {
        Root.PlayTimes = playTimes;
        // The callback destroys the container object, and with it the player instance parented
        // under it, once the requested number of plays has finished.
        Root.FunctionPlayEnd = (GameObject _sprite) =>
        {
            Destroy (gameObject);
            return false;
        };
    }

    /// <summary>
    /// AssetBundleからSSHelperを生成する
    /// </summary>
    public static SSHelper InitAssetBundle(GameObject go, Transform parent)
    {
        // Actress
        GameObject actressGo = new GameObject();
        // The container is zeroed in position and unit-scaled relative to the parent so the
        // instance inherits the parent's placement.
        actressGo.transform.parent = parent;
        actressGo.transform.localPosition = Vector3.zero;
        actressGo.transform.localScale = Vector3.one;
        actressGo.name = "SSHelper";

        // Root
        GameObject rootGo = Instantiate(go) as GameObject;
        rootGo.transform.parent = actressGo.transform;
        rootGo.transform.localPosition = Vector3.zero;
        rootGo.transform.localScale = Vector3.one;
        rootGo.name = go.name;

        var nomalChar = actressGo.AddComponent<SSHelper> ();
        // Root is assigned right after AddComponent, so it stays null until this line runs.
        nomalChar.Root = rootGo.GetComponent<Script_SpriteStudio_PartsRoot>();

        // AAのために必要
        actressGo.AddComponent<MeshRenderer>();
        actressGo.AddComponent<MeshFilter>();
        actressGo.AddComponent<Script_SpriteStudio_DrawManagerView>();
        return nomalChar;
    }
}
