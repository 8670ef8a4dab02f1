/*
 * Scales this object according to the length of the label's text, using a "scales" list read from
 * a document. Init stores the document and label, reads the list and applies ChangeScale. Only
 * Init calls ChangeScale, so the scale reflects the text at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScalableLabel : MonoBehaviour, IPageComponent {
    public UILabel label;
    public Document document;
    private List<Document> scaleDocuments;

    public void Init(Document document, UILabel label) {
        this.document = document;
        this.label = label;
        scaleDocuments = document.doc("scales").docList;
        ChangeScale();
    }

    private void ChangeScale() {
        var length = label.text.Length;
        var scale = this.gameObject.transform.localScale;
        // The first entry whose "length" equals the text length wins. It sets the x and y scale to
        // "scale", keeps z and, if "position_x" is present, moves the sibling "level_title" along
        // x. With no match the scale is left unchanged.
        foreach (Document scaleDocument in scaleDocuments) {
            if (length == scaleDocument.i("length")) {
                scale = new Vector3(scaleDocument.f("scale"), scaleDocument.f("scale"), scale.z);
                if (scaleDocument.has("position_x")) {
                    var levelTransform = this.gameObject.transform.parent.Find("level_title");
                    var localPosition = levelTransform.localPosition;
                    localPosition.x = scaleDocument.f("position_x");
                    levelTransform.localPosition = localPosition;
                }
                break;
            }
        }
        this.gameObject.transform.localScale = scale;
    }
}
