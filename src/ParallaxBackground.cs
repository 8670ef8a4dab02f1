/*
 * Endless scrolling background built from a hidden template child named Part, cloned into left,
 * current and right copies spaced one image width apart. CheckImage shifts the trio when the right
 * or left copy crosses a world-x threshold, then recreates any missing copy. Scrolling either runs
 * every frame through AutoScroll or follows external scroll through NoticeScroll. Start chooses
 * between them, so SetDocument must run before Start.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ParallaxBackground : MonoBehaviour {
  public bool scrollAuto = true;
  public float scrollAutoSpeed = 0.04f;
  public float scrollRate = 1f;

  private GameObject image;
  private GameObject currentImage;
  private GameObject rightImage;
  private GameObject leftImage;
  private int bufferWidth = 1;
  public float imageWidth;
  public float imageHeight;
  public float imageY;
  private int rightImageLocalX;
  public float imageZ = 0.06f;
  private int destroyPositionX;
  public bool isTexture;

  public ParallaxBackground.DirectionType directionType;
  public enum DirectionType {
    Right, Left
  }

  private Document document;

  void Start() {
    image = transform.Find("Part").gameObject;
    if (isTexture) {
      // Texture images scale by size over 160, so a width of 568 gives 3.55; sprites use a flat
      // 1/160.
      image.transform.localScale = new Vector3(imageWidth / 160, imageHeight / 160, 0.00625f);
    } else {
      image.transform.localScale = new Vector3(0.00625f, 0.00625f, 0.00625f);
    }
    
    // The template stays inactive; only its clones are shown.
    image.SetActive(false);

    if (this.scrollAuto) {
      StartCoroutine("AutoScroll");
    } else {
      CheckImage();
    }
  }

  public void SetDocument(Document document) {
    if (document.s("direction_type", "left") == "left") {
      this.directionType = ParallaxBackground.DirectionType.Left;
    } else {
      this.directionType = ParallaxBackground.DirectionType.Right;
    }
    
    this.imageY = document.f("image_y", 0);
    this.imageWidth = document.f("width", 568);
    this.imageHeight = document.f("height", 320);
    this.imageZ = document.f("image_z", 0);
    this.scrollAuto = document.b("scroll_auto", false);
    this.scrollAutoSpeed = document.f("scroll_auto_speed", 0);
    this.scrollRate = document.f("scroll_rate", 0);
  }

  IEnumerator AutoScroll() {
    while (true) {
      CheckImage();

      float _diff = Time.deltaTime * scrollAutoSpeed;
      if (directionType == DirectionType.Left) {
        _diff *= -1;
      }
      transform.position += new Vector3(_diff, 0, 0);

      // Yielding resumes on the next frame, so the group moves by frame time times speed each
      // frame, negated for Left.
      yield return true;
    }
  }
  
  public void CheckImage() {
    if (currentImage != null) {
      Vector3 rightPos = rightImage.transform.position;
      // With width 568 this fires once the right copy's world x is 2.55 or less: the trio shifts
      // left and a new right copy is built below.
      if (rightPos.x <= imageWidth / 160 - bufferWidth) {
        Destroy(leftImage);
        leftImage = currentImage;
        currentImage = rightImage;
        rightImage = null;
      }

      // Mirror case: once the left copy reaches world x -1, the trio shifts right and a new left
      // copy is built.
      if (-bufferWidth <= leftImage.transform.position.x) {
        Destroy(rightImage);
        rightImage = currentImage;
        currentImage = leftImage;
        leftImage = null;
      }
    }
    
    if (currentImage == null) {
      Vector3 localPos = new Vector3(0, this.imageY, this.imageZ);
      currentImage = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(image, localPos, Quaternion.identity, true);
      currentImage.transform.parent = transform;
      currentImage.transform.localPosition = localPos;
      currentImage.SetActive(true);
    }

    if (rightImage == null) {
      Vector3 localPos = currentImage.transform.localPosition;
      // New copies sit exactly one image width from the current copy in local space.
      Vector3 nextImagePos = new Vector3(localPos.x + this.imageWidth, this.imageY, this.imageZ);
      rightImage = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(image, nextImagePos, Quaternion.identity, true);
      rightImage.transform.parent = transform;
      rightImage.transform.localPosition = nextImagePos;
      rightImage.SetActive(true);
    }

    if (leftImage == null) {
      Vector3 prevImagePos = new Vector3(currentImage.transform.localPosition.x - this.imageWidth, this.imageY, this.imageZ);
      leftImage = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(image, prevImagePos, Quaternion.identity, true);
      leftImage.transform.parent = transform;
      leftImage.transform.localPosition = prevImagePos;
      leftImage.SetActive(true);
    }
  }

  public void NoticeScroll(float _diff) {
    // Moves only by the difference from the main scroll: a rate of 0.5 with diff 10 gives -5, and
    // a rate of 1 gives no move.
    float actualDiff = (scrollRate - 1f) * _diff;
    if (actualDiff == 0) {
      return;
    }

    transform.localPosition += new Vector3(actualDiff, 0f, 0f);
  }
}
