/*
 * Plays the gacha reveal presentation for a list of draw results, showing one reveal per entry.
 * Create builds a host object under Common's HUD3 child and calls Init, which expands each result
 * into choiced_count entries and starts StartAnimation. That coroutine loads the needed images,
 * builds the tappable background and three SpriteStudio players, and plays the opening scene. Each
 * background tap is routed by name through a UIButtonMessage whose functionName changes per stage
 * (ClickTicket, GotoNextRow, LevelUp, or empty while busy). m_Index counts reveals started, and
 * GotoNextRow calls onFinish and destroys the host once m_Index reaches the list length.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 引数で渡された抽選情報に基づいて動的にパーツスロットを表示するコントローラクラス
/// </summary>
public class GachaAnimation : MonoBehaviour {

    /// <summary>
    /// Private working list after expansion, with one entry per reveal, indexed by m_Index.
    /// </summary>
    private List<Document> m_GachaResult;
    private string m_BackgroundTextureName;
    private SSHelper m_Scout;
    private SSHelper m_Lottery;
    private SSHelper part_txtSet_monster;
    private UITexture m_Background;
    private GameObject m_SkipButton;
    private UILabel m_CountLabel;

	/// <summary>
	/// Sparkle spawner coroutine. GetImageList creates it, each reveal replaces it, and the old one
	/// is stopped before it is replaced or the next step runs.
	/// </summary>
	private System.Collections.IEnumerator m_TwincleEnumerator;
    /// <summary>
    /// Count of reveals started so far. The entry currently on screen is m_Index - 1, which the
    /// user-data callback reads.
    /// </summary>
    private int m_Index = 0;
    public System.Action onPlay;
    public System.Action onFinish;
    /// <summary>
    /// Read from the cache in Init; its scene1 value chooses the opening animation.
    /// </summary>
    public Document m_GachaAnimDoc;

    #region Init

    /// <summary>
    /// 生成メソッド
    /// </summary>
    public static GachaAnimation Create(List<Document> gachaResult)
    {
        var displayObj = new GameObject();
        displayObj.name = "GachaAnimation";
        // Half scale and z of -5 under HUD3; the background and players are later parented to this
        // object.
        displayObj.transform.SetParent(SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD3"));
        displayObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        displayObj.transform.localPosition = new Vector3(0, 0, -5);

        var animation = displayObj.AddComponent<GachaAnimation>();
        animation.Init(gachaResult);

        return animation;
    }

    public void Init(List<Document> gachaResult) {
        // ToList copies the list, so the insertions below leave the caller's list unchanged.
        m_GachaResult = gachaResult.ToList();
        for (int i = 0; i < m_GachaResult.Count; i++) {
            Document obj = m_GachaResult[i];
            // A missing choiced_count defaults to 1 here, so the entry is left as a single reveal.
            if (obj.i("choiced_count", 1) == 1) {
                // 当たる数が１なだけなので処理を行わない
                continue;
            }
            // Inserts choiced_count - 1 copies right after the original, and i++ steps past each
            // copy so it is not expanded again. For example, [A(3), B(1)] becomes [A, A', A', B].
            for (int j = 0; j < obj.i("choiced_count", 0) - 1; j++) {
                Document copyObj = new Document(obj.json);
                // 最初の１つのみ召喚された演出を行う。それ以下はTypeに関わらずレベルアップ演出を行う。召喚演出を行わない。newcomerフラグを全てfalse、duplicated_count_diffを全て1にする。
                if (copyObj.s("type", string.Empty) == "unit") {
                    copyObj.AddField("newcomer", false);
                    copyObj.AddField("duplicated_count_diff", 1);
                }
                m_GachaResult.Insert(i + 1, copyObj);
                i++;
            }
        }
        // Must be loaded before StartAnimation reads scene1 from it.
        m_GachaAnimDoc = SingletonAppMonoBehaviour<Common>.instance.cache.Get("temp_gacha_animation");
        StartCoroutine(StartAnimation());
    }

    private System.Collections.IEnumerator StartAnimation()
    {

        // The skip button calls Finish on this object. It stays hidden until a reveal animation
        // ends.
        m_SkipButton = Instantiate(Resources.Load("Common/App/SkipButton")) as GameObject;
        m_SkipButton.transform.SetParent(this.transform);
        m_SkipButton.transform.localPosition = new Vector3(0, 0, 3);
        var bm = m_SkipButton.GetComponentInChildren<UIImageButton>().gameObject.AddComponent<UIButtonMessage>();
        bm.target = gameObject;
        bm.functionName = "Finish";

        m_CountLabel = m_SkipButton.GetComponentInChildren<UILabel>();

        m_SkipButton.SetActive(false);

        // GetImageList also picks the background texture and the first sparkle rate. Everything is
        // loaded before SetBackground and the reveals pull textures from AssetResources.
        List<string> images = GetImageList();
        yield return StartCoroutine(LoadImages(images));

        UITexture background = SetBackground();

        // Scout plays the unit and monster reveals, lottery plays the ticket and medal opening and
        // the item reveals, and part_txtSet_monster is a text overlay kept hidden until
        // WaitAndPlayTxtSetMonster.
        m_Scout = SSHelper.InitAssetBundle(Resources.Load<GameObject>("SS/scout/Prefab/scout"), this.transform);
        m_Scout.Root.SpriteStudioDataReferenced.DisableCache = true;
        m_Lottery = SSHelper.InitAssetBundle(Resources.Load<GameObject>("SS/lottery/Prefab/scout"), this.transform);
        m_Lottery.Root.SpriteStudioDataReferenced.DisableCache = true;
        part_txtSet_monster = SSHelper.InitAssetBundle(Resources.Load<GameObject>("SS/lottery/Prefab/part_txtSet_monster"), this.transform);
        part_txtSet_monster.Root.SpriteStudioDataReferenced.DisableCache = true;
        part_txtSet_monster.Root.FlagHideForce = true;
        part_txtSet_monster.transform.localPosition = new Vector3(0, 0, -1);

        // medal, ticket1 and ticket2 hide scout and play scene1_<pattern> on lottery. Any other
        // value hides lottery and plays scout. When the single play ends, the end callback
        // switches to the matching lastFrame animation so the final pose holds.
        string pattern = m_GachaAnimDoc.s("scene1", string.Empty);
        if(pattern != null) {
            switch(pattern) {
                case "medal":
                case "ticket1":
                case "ticket2":
                    m_Scout.Root.FlagHideForce = true;
                    m_Lottery.Root.PlayTimes = 1;
                    m_Lottery.Root.AnimationPlay(m_Lottery.Root.AnimationGetIndexNo("scene1_" + m_GachaAnimDoc.s("scene1", string.Empty)));
                    m_Lottery.Root.FunctionPlayEnd = delegate(GameObject _sprite)
                    {
                        m_Lottery.Root.AnimationPlay(m_Lottery.Root.AnimationGetIndexNo("scene1_" + m_GachaAnimDoc.s("scene1", string.Empty) + "_lastFrame"));
                        return true;
                    };
                    break;
                default:
                    m_Lottery.Root.FlagHideForce = true;
                    m_Scout.Root.PlayTimes = 1;
                    m_Scout.Root.FunctionPlayEnd = delegate (GameObject _sprite)
                    {
                        m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene1_lastFrame"));
                        return true;
                    };
                    break;
            }
        } else {
            m_Lottery.Root.FlagHideForce = true;
            m_Scout.Root.PlayTimes = 1;
            m_Scout.Root.FunctionPlayEnd = delegate (GameObject _sprite)
            {
                m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene1_lastFrame"));
                return true;
            };
        }

        // onPlay fires after the players exist, before the zoom starts.
        if (onPlay != null) onPlay();

        yield return null;
        //基礎背景のズーム
        while (m_Scout.Root.FrameNoNow < 12)
        {
            // While scout is before frame 12, the blurred background is rebuilt each frame with
            // _VD rising linearly from 0. At frame 6 it is 6/12 × 0.0027 = 0.00135.
            background.panel.MarkMaterialAsChanged(background.material, false);
            background.material = new Material(Shader.Find("Custom/Blur"));
            background.material.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(m_BackgroundTextureName);
            background.material.SetFloat("_VM1", 0f);
            background.material.SetFloat("_VM2", 0.7f);
            background.material.SetFloat("_VD", (m_Scout.Root.FrameNoNow / 12f) * 0.0027f);
            yield return null;
        }

        //キラキラ発生
        if (m_TwincleEnumerator != null) {
            // Sparkles begin only after the zoom, using the rate chosen in GetImageList.
            StartCoroutine(m_TwincleEnumerator);
        }

        #region ユーザーデータコール[se,new演出でタッチでもう一度召喚するかスキップか結果表示の分岐作成]

        // Handles text keys embedded in the animations. Both players share it, so keys fired by
        // either one land here.
        Library_SpriteStudio.FunctionCallBackUserData functionUserData = delegate(
            GameObject g, string n, Library_SpriteStudio.AnimationData animdata,
            int no, int fno, int framenokeydata, Library_SpriteStudio.KeyFrame.ValueUser.Data data, bool wayback )
        {
            string usertext = data.Text;

            UIButtonMessage click;

            switch (usertext) {
                case "play_se_s35":
                    SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-35");
                    break;
                case "play_se_s36-37":
                    // Uses m_Index - 1, so this relies on NextUnitOrMonster or NextItem having
                    // already advanced m_Index. rare_type_id above 30 plays S-37, and anything
                    // else plays S-36.
                    if (m_GachaResult[m_Index - 1].i("rare_type_id", 0) > 30) {
                        SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-37");
                    } else {
                        SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-36");
                    }
                    break;
                case "play_se_s39":
                    SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-39");
                    break;
                case "play_anim_new":
                    // Re-enables the background tap. A unit that is not a newcomer goes to
                    // LevelUp, while newcomers and non-units go to GotoNextRow.
                    click = m_Background.gameObject.GetComponent<UIButtonMessage>();
                    if (m_GachaResult[m_Index - 1].s("type", string.Empty) == "unit") {
                        click.functionName = (m_GachaResult[m_Index - 1].b("newcomer", false) == false) ? "LevelUp" : "GotoNextRow";
                    } else {
                        click.functionName = "GotoNextRow";
                    }
                    break;
            }
        };

        m_Scout.Root.FunctionUserData = functionUserData;
        m_Lottery.Root.FunctionUserData = functionUserData;

        #endregion ユーザーデータコール[se,new演出でタッチでもう一度召喚するかスキップか結果表示の分岐作成]

        yield return null;
    }

    /// <summary>
    /// Jumps m_Index to the end so GotoNextRow takes its finish branch.
    /// </summary>
    private void Finish()
    {
        m_Index = m_GachaResult.Count;
        GotoNextRow();
    }

    #endregion Init

    #region ガチャチケットの召喚演出
    /// <summary>
    /// First background tap, set in SetBackground. Clearing functionName ignores further taps while
    /// scene2 plays, and the scout end callback then starts the first reveal.
    /// </summary>
    public void ClickTicket()
    {
        var bm = m_Background.gameObject.GetComponent<UIButtonMessage>();
        bm.functionName = string.Empty;
        if (m_TwincleEnumerator != null) {
            StopCoroutine(m_TwincleEnumerator);
        }

        m_Lottery.Root.AnimationPlay(m_Lottery.Root.AnimationGetIndexNo("scene2"));
        m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene2"));

        m_Scout.Root.FunctionPlayEnd = delegate (GameObject _sprite)
        {
            GotoNextRow();
            return true;
        };
    }
    #endregion ガチャチケットの召喚演出

    #region ガチャの召喚演出
    private void GotoNextRow()
    {
        // Hidden again here and shown only after the next reveal animation ends.
        m_SkipButton.SetActive(false);
        if (m_TwincleEnumerator != null) {
            StopCoroutine(m_TwincleEnumerator);
        }
        // m_Index only moves by one per reveal or is set to Count by Finish, so equality marks the
        // end.
        if (m_GachaResult.Count == m_Index) {
            if (onFinish != null) onFinish();
            // Destroying the host also removes the background, players and sparkles parented to
            // it.
            Destroy(gameObject);
            Destroy(this);
            return;
        }
        // Entries typed "item" use the lottery player; every other type uses scout.
        if (m_GachaResult[m_Index].s("type", string.Empty) == "item")
        {
            NextItem();
        } else {
            NextUnitOrMonster();
        }
    }

    private void NextUnitOrMonster()
    {
        Document curentObj = m_GachaResult[m_Index];
        var bm = m_Background.gameObject.GetComponent<UIButtonMessage>();
        // Taps are disabled until the reveal animation ends.
        bm.functionName = string.Empty;

        m_Lottery.Root.FlagHideForce = true;
        m_Scout.Root.FlagHideForce = false;
        m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene3"));
        // chromapack switches to ChromaPack shader variants. Scout material slots 12 and 13 get
        // the large image, and slot 8 gets the shadow image.
        if (curentObj.b("chromapack", false)) {
            m_Scout.Root.TableMaterial[12] = new Material(Shader.Find("Custom/ChromaPack/SS/TransParent/Mix"));
            m_Scout.Root.TableMaterial[8] = new Material(Shader.Find("Custom/ChromaPack/SS/TransParentBlack/Mix"));
            m_Scout.Root.TableMaterial[13] = new Material(Shader.Find("Custom/ChromaPack/SS/TransParent/Add"));
        } else {
            m_Scout.Root.TableMaterial[12] = new Material(Shader.Find("Custom/SpriteStudio5/Mix"));
            m_Scout.Root.TableMaterial[8] = new Material(Shader.Find("Custom/BlackMix"));
            m_Scout.Root.TableMaterial[13] = new Material(Shader.Find("Custom/SpriteStudio5/Add"));
        }
        m_Scout.Root.TableMaterial[12].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_large", string.Empty));
        m_Scout.Root.TableMaterial[8].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_shadow", string.Empty));
        m_Scout.Root.TableMaterial[13].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_large", string.Empty));

        // Rarity index from rare_type_id, for example 40 → 3 and 30 → 2. It selects the part
        // animations and sets the sparkle rate.
        int rare = (curentObj.i("rare_type_id", 0) / 10) - 1;

        // First throws InvalidOperationException if scout has no part with the requested ID.
        var obj = m_Scout.transform.GetComponentsInChildren<Script_SpriteStudio_PartsInstance>();
        var s_1 = obj.First(s => s.ID == 23);
        var s_2 = obj.First(s => s.ID == 22);
        var s_3 = obj.First(s => s.ID == 21);
        switch (curentObj.s("type", string.Empty)) {
            case "unit":
                // The newcomer mark part is hidden when newcomer is false.
                s_1.HideSetForce(curentObj.b("newcomer", false) == false, false, false);
                s_2.AnimationChangeInstance(rare);
                s_3.FlagHideForce = false;
                s_3.AnimationChangeInstance(rare);
                part_txtSet_monster.Root.FlagHideForce = true;
                break;
            case "monster":
                s_1.HideSetForce(curentObj.b("newcomer", false) == false, false, false);
                s_2.AnimationChangeInstance(rare);
                s_3.FlagHideForce = true;
                // Picks the overlay animation by rarity tier, for example 50 → "s5", and plays it
                // after 0.5 s.
                StartCoroutine(WaitAndPlayTxtSetMonster("s" + (curentObj.i("rare_type_id", 0)/10).ToString()));
                break;
            default:
                break;
        }

        // The new sparkle interval is 0.2 - rare × 0.025 seconds. rare 3 gives 0.125 s and rare 4
        // gives 0.1 s, so higher rarity sparkles faster.
        if (m_TwincleEnumerator != null) {
            StopCoroutine(m_TwincleEnumerator);
        }
        //ランクごとに召喚時レインボールの生成頻度を変化を変える
        m_TwincleEnumerator = ShowTwincleCoroutine((0.2f - ((rare) * 0.025f)));
        // Read before m_Index++ while curentObj still refers to this entry. A positive diff sends
        // the tap to LevelUp.
        bool levelup = 0 < curentObj.i("duplicated_count_diff", 0);
        m_Index++;
        // Shows progress, for example "2/5" after the second reveal.
        m_CountLabel.text = string.Format("{0}/{1}", m_Index, m_GachaResult.Count);
        // When the reveal ends, it holds the last frame, shows skip, re-enables the tap and
        // resumes sparkles.
        m_Scout.Root.FunctionPlayEnd = delegate (GameObject _sprite)
        {
            m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene3_lastFrame"), 0);

            m_SkipButton.SetActive(true);
            if (levelup) {
                bm.functionName = "LevelUp";
            } else {
                bm.functionName = "GotoNextRow";
            }
            StartCoroutine(m_TwincleEnumerator);

            return true;
        };
    }

    private void NextItem()
    {
        Document curentObj = m_GachaResult[m_Index];
        var bm = m_Background.gameObject.GetComponent<UIButtonMessage>();
        bm.functionName = string.Empty;
        m_Scout.Root.FlagHideForce = true;
        part_txtSet_monster.Root.FlagHideForce = true;
        m_Lottery.Root.FlagHideForce = false;
        // Item reveal. Slot 12 gets the shadow image, and slots 0 and 1 get the large image.
        m_Lottery.Root.AnimationPlay(m_Lottery.Root.AnimationGetIndexNo("scene3_item"));
        m_Lottery.Root.TableMaterial[12].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_shadow", string.Empty));
        m_Lottery.Root.TableMaterial[0].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_large", string.Empty));
        m_Lottery.Root.TableMaterial[1].mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture2D>(curentObj.s("image_for_large", string.Empty));

        if (m_TwincleEnumerator != null) {
            StopCoroutine(m_TwincleEnumerator);
        }
        // Items use a fixed sparkle interval instead of one derived from rarity.
        m_TwincleEnumerator = ShowTwincleCoroutine(0.0050000004f);
        m_Index++;
        m_CountLabel.text = string.Format("{0}/{1}", m_Index, m_GachaResult.Count);
        m_Lottery.Root.FunctionPlayEnd = delegate (GameObject _sprite)
        {
            // Pauses on the final frame instead of switching to a lastFrame animation.
            m_Lottery.Root.AnimationPause(true);

            m_SkipButton.SetActive(true);
            bm.functionName = "GotoNextRow";
            StartCoroutine(m_TwincleEnumerator);

            return true;
        };
    }
    #endregion ガチャの召喚演出

    private System.Collections.IEnumerator WaitAndPlayTxtSetMonster(string name)
    {
        // The overlay appears half a second after the monster reveal starts.
        yield return new WaitForSeconds(0.5f);
        part_txtSet_monster.Root.FlagHideForce = false;
        part_txtSet_monster.Root.AnimationPlay(part_txtSet_monster.Root.AnimationGetIndexNo(name));
    }

    #region twincle
    /// <summary>
    /// 召喚演出中のキラキラを生成
    /// </summary>
    /// <returns></returns>
    protected System.Collections.IEnumerator ShowTwincleCoroutine(float rate)
    {
		// Loops until stopped or the host is destroyed. Each interval it spawns a twinkle at a
		// random spot in a 960×640 area, slightly in front.
		while (true) {
			SSHelper s = SSHelper.InitAssetBundle(Resources.Load<GameObject>("SS/twinkle/Prefab/twinkle"), this.transform);
			s.transform.localPosition = new Vector3(Random.Range(-480f, 480f), Random.Range(-320f, 320f), -1f);
			s.DestroyAtEnd(1);
			yield return new WaitForSeconds(rate);
		}
    }
    #endregion twincle

    #region 最後に画面のタップＵＩ
    /// <summary>
    /// Sets the tap to GotoNextRow immediately, so tapping during scene4 moves on. The end callback
    /// only shows the skip button.
    /// </summary>
    private void LevelUp()
    {
        var bm = m_Background.gameObject.GetComponent<UIButtonMessage>();
        bm.functionName = "GotoNextRow";
        m_Scout.Root.AnimationPlay(m_Scout.Root.AnimationGetIndexNo("scene4"), 1);
        m_Scout.Root.FunctionPlayEnd = delegate (GameObject _sprite)
        {
            m_SkipButton.SetActive(true);
            bm.functionName = "GotoNextRow";
            return true;
        };
    }
    #endregion 最後に画面のタップＵＩ

    #region 召喚演出の時の背景を設定しタップＵＩを作成
    /// <summary>
    /// 背景をセットしクリックイベントを追加する　クリックイベントはインスタンス側で制御
    /// </summary>
    /// <returns>The background.</returns>
    private UITexture SetBackground()
    {
        // Full-screen 1136×640 quad. The unit-size BoxCollider scales with the transform, so the
        // whole quad takes taps.
        var obj = new GameObject();
        m_Background = obj.AddComponent<UITexture>();
        m_Background.material = new Material(Shader.Find("Custom/Blur"));
        m_Background.material.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(m_BackgroundTextureName);
        m_Background.material.SetFloat("_VM1", 0f);
        m_Background.material.SetFloat("_VM2", 0.7f);
        m_Background.material.SetFloat("_VD", 0);
        obj.transform.SetParent(this.transform);
        obj.transform.localScale = new Vector3(1136f, 640f, 1f);
        obj.transform.localPosition = new Vector3(0, 0, 1);
        var boxcollider = obj.AddComponent<BoxCollider>();
        boxcollider.size = Vector3.one;
        var bm = obj.AddComponent<UIButtonMessage>();
        // The first tap starts ClickTicket; later stages overwrite this name.
        bm.functionName = "ClickTicket";
        bm.target = gameObject;
        return m_Background;
    }
    #endregion 召喚演出の時の背景を設定しタップＵＩを作成

    #region 召喚演出の IEnumerator リスト
    /// <summary>
    /// 表示対象の配列を取得する
    /// </summary>
    private List<string> GetImageList()
    {
        //召喚のフラグメントのアセットバンドル郡
        List<string> list = new List<string>();
        // Adds a name only if it is non-empty and not yet listed.
        System.Action <List<string>, string> AddResult = delegate(List<string> strList, string str) {
            if (str != string.Empty && !strList.Contains(str)) {
                strList.Add(str);
            }
        };
        m_BackgroundTextureName = string.Empty;
        foreach (Document obj in m_GachaResult)
        {
            AddResult(list, obj.s("image_for_large", string.Empty));
            AddResult(list, obj.s("image_for_shadow", string.Empty));
            // Any entry carrying force_bg_image overwrites the name, so the last such entry wins.
            // Once a name is set, the random picks below are skipped.
            if (obj.has("force_bg_image")) {
                m_BackgroundTextureName = obj.s("force_bg_image", string.Empty);
            }
			if (!string.IsNullOrEmpty(m_BackgroundTextureName)) continue;
			// Random.Range(0, 100) returns 0–99, so <= 50 is a 51% chance. For 40 that means 51%
			// evening. For 50 it means 51% night, or else a 76% second roll for evening, about 37%
			// overall. Otherwise the next entry decides.
			if (obj.i("rare_type_id", 0) == 40 && Random.Range(0, 100) <= 50) {
                m_TwincleEnumerator = ShowTwincleCoroutine(0.15f);
                m_BackgroundTextureName = "common/bg-scout_evening_fs_128";
			} else if (obj.i("rare_type_id", 0) == 50) {
                if (Random.Range(0, 100) <= 50) {
                    m_TwincleEnumerator = ShowTwincleCoroutine(0.1f);
                    m_BackgroundTextureName = "common/bg-scout_night_fs_128";
				} else if (Random.Range(0, 100) <= 75) {
                    m_TwincleEnumerator = ShowTwincleCoroutine(0.15f);
                    m_BackgroundTextureName = "common/bg-scout_evening_fs_128";
                }
            }
        }
		// Fallback when no entry chose a background: morning with 0.2 s sparkles.
		if (string.IsNullOrEmpty(m_BackgroundTextureName)) {
            m_TwincleEnumerator = ShowTwincleCoroutine(0.2f);
            m_BackgroundTextureName = "common/bg-scout_moring_fs_128";
        }
        // The background is added last, so the list is never empty.
        list.Add(m_BackgroundTextureName);
        return list;
    }
    #endregion 召喚演出の IEnumerator リスト

    #region 召喚演出の IEnumerator ロード

    /// <summary>
    /// Requests every bundle first, then checks them in list order. The loop advances only when the
    /// current name is loaded and otherwise waits one frame.
    /// </summary>
    private System.Collections.IEnumerator LoadImages(List<string> images)
    {
        foreach (string assetName in images)
        {
            SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(assetName);
        }
        int loadedCount = 0;
        while (loadedCount != images.Count)
        {
            if (SingletonAppMonoBehaviour<AssetResources>.instance.IsLoaded(images[loadedCount]))
            {
                loadedCount++;
            }
            else
            {
                yield return null;
            }
        }
    }
    #endregion 召喚演出の IEnumerator ロード

}
