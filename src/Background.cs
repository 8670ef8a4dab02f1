/*
 * Builds a quest's background from the quest's background document and the loaded objects for the
 * current background id and timezone. It keeps the resulting ParallaxBackground components so
 * scroll deltas and image checks can be passed on to each layer. Init reads background_id and
 * calls Change. Change destroys any previous background, looks up the objects under a key built
 * from id and timezoneId, and calls InitAndInstanciate. It then parents the result under the
 * quest's "Scroll/L9_2" transform and collects the layers. CheckImages and NoticeScroll do nothing
 * while no layers have been collected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Miscs;

public class Background : MonoBehaviour {
  public ParallaxBackground[] parallaxBackgrounds;
  private GameObject currentBackgroundObject;
  public Quest quest;
  public int id;
  public int timezoneId;

  /// <summary>
  /// Each document entry becomes parallax layers. An entry with "assets" gets one cloned "prefab"
  /// child per asset. Any other entry fills the existing child named after the object stored in
  /// _objs under the same key. On any exception the half-built root is destroyed and the exception
  /// rethrown, so the caller gets no partial background.
  /// </summary>
  public GameObject InitAndInstanciate(Dictionary<string, UnityEngine.Object> _objs) {
    Dictionary<string, Document> doc = this.quest.document.Background();

    UnityEngine.GameObject ret = (GameObject)Resources.Load("Quest/Background");
    GameObject backgroundObj = (GameObject)Common.instance.InstantiateByRatio(ret);
    try {
    foreach (var pair in doc) {
      // An entry that lists timezones is skipped unless the current timezoneId is among them. An
      // entry without the key applies to every timezone.
      if (pair.Value.has("timezones") && !pair.Value.ints("timezones").Contains(this.timezoneId)) {
        continue;
      }
      if (pair.Value.has("assets")) {
        foreach (Document bgAssetDoc in pair.Value.docs("assets")) {
          Asset asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName (bgAssetDoc.s ("asset", string.Empty));
          GameObject bgObj = null;
          switch(asset.type) {
          case "common":
            bgObj = (GameObject)Common.instance.InstantiateByRatio (Common.instance.commonTexturePrefab);
            bgObj.name = bgAssetDoc.s ("asset", string.Empty);
            UITexture common = bgObj.GetComponent<UITexture>();
            common.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (asset.name, string.Empty);
            break;
          case "unit":
          case "monster":
          case "effect":
            Dictionary<string, UnityEngine.Object> objs = SingletonAppMonoBehaviour<AssetResources>.instance.GetAllContents(asset.name);
            // The animation object is picked from the asset's contents by "ss_name". A fresh empty
            // GameObject becomes its parent, and the animation named by "anim" is set to play
            // "play_times" times.
            UnityEngine.Object instance = (GameObject)objs[bgAssetDoc.s("ss_name", string.Empty)];
            bgObj = new GameObject();
            SSHelper root = SSHelper.InitAssetBundle((GameObject)instance, bgObj.transform);
            root.gameObject.SetActive(true);
            root.ChangeAnimation(bgAssetDoc.s("anim", string.Empty));
            root.Root.PlayTimes = bgAssetDoc.i("play_times", 0);
            break;
          }

          // Each asset gets its own copy of the template "prefab" child, activated and parented
          // under the root with identity local position and scale. The asset object then sits
          // under that copy's "Part" child.
          GameObject parallaxInstance = (GameObject)Instantiate(backgroundObj.transform.Find("prefab").gameObject);
          parallaxInstance.transform.parent = backgroundObj.transform;
          parallaxInstance.transform.localPosition = Vector3.zero;
          parallaxInstance.transform.localScale = Vector3.one;
          parallaxInstance.SetActive(true);
          bgObj.transform.parent = parallaxInstance.transform.Find("Part");
          // Missing position components default to 0 and missing scale components to 1.
          bgObj.transform.localPosition = new Vector3(bgAssetDoc.doc("position").f("x", 0f), bgAssetDoc.doc("position").f("y", 0f), bgAssetDoc.doc("position").f("z", 0f));
          bgObj.transform.localScale = new Vector3(bgAssetDoc.doc("scale").f("x", 1f), bgAssetDoc.doc("scale").f("y", 1f), bgAssetDoc.doc("scale").f("z", 1f));
          ParallaxBackground parallaxBackground = parallaxInstance.GetComponent<ParallaxBackground>();
          // Every layer cloned from one entry shares that entry's document. isTexture false marks
          // it as built from an asset rather than a plain texture.
          parallaxBackground.SetDocument(pair.Value);
          parallaxBackground.isTexture = false;
        }
      } else if (_objs.ContainsKey(pair.Key)) {
        var prefab = _objs[pair.Key];
        // The object's name selects both the child to fill and the draw depth. For example, an
        // object named "3" fills child "3" with depth 3. A name that is not an integer makes
        // int.Parse throw.
        Transform parallaxTr = backgroundObj.transform.Find(prefab.name);
        GameObject partObj = parallaxTr.Find("Part").gameObject;
        UITexture tex = partObj.GetComponent<UITexture>();
        tex.mainTexture = (Texture)prefab;
        tex.shader = Shader.Find("Unlit/Transparent Colored");
        tex.depth = int.Parse(prefab.name);
        ParallaxBackground parallaxBackground = parallaxTr.gameObject.GetComponent<ParallaxBackground>();
        parallaxBackground.SetDocument(pair.Value);
        parallaxBackground.isTexture = true;
      }
    }
    } catch {
      UnityEngine.Object.Destroy(backgroundObj);
      throw;
    }
    return backgroundObj;
  }

  public void Init() {
    // With no background_id the id defaults to 0.
    id = this.quest.document.i("background_id", 0);

    Change();
  }

  public void Change() {
    // The old background is removed first, so at most one background object is held at a time.
    if (this.currentBackgroundObject != null) {
      UnityEngine.Object.Destroy(this.currentBackgroundObject);
      this.currentBackgroundObject = null;
    }

    try {
      var sm = this.quest.transform.Find("Scroll/L9_2");
      // For example, id 2 and timezoneId 1 give "background/background2_1". A missing key throws,
      // which the catch below logs.
      string prefabName = "background/background" + this.id + "_" + this.timezoneId;
      this.currentBackgroundObject = InitAndInstanciate(this.quest.bundleObjects[prefabName]);
      // The x coordinate is forced to 0, while y and z are taken from the scroll layer. This is
      // set as a world position before parenting.
      var pos = new Vector3(0, sm.position.y, sm.position.z);
      this.currentBackgroundObject.transform.position = pos;
      this.currentBackgroundObject.transform.parent = sm;
      this.currentBackgroundObject.SetActive(true);
      this.parallaxBackgrounds = this.currentBackgroundObject.GetComponentsInChildren<ParallaxBackground>();
    } catch (System.Exception e) {
      Debug.LogWarning("Exception : \n" + e.Message + ":\n" + e.ToString());
      if (this.currentBackgroundObject != null) {
        UnityEngine.Object.Destroy(this.currentBackgroundObject);
      }
    }
  }

  public void CheckImages() {
    if (this.parallaxBackgrounds == null) {
      return;
    }
    foreach (var pb in this.parallaxBackgrounds) {
      pb.CheckImage();
    }
  }

  /// <summary>
  /// The horizontal scroll delta is handed to every layer in the order they were collected.
  /// </summary>
  public void NoticeScroll(float _diff) {
    if (this.parallaxBackgrounds == null) {
      return;
    }
    foreach (var pb in this.parallaxBackgrounds) {
      pb.NoticeScroll(_diff);
    }
  }
}
