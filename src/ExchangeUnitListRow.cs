/*
 * Shows a medal exchange item through an embedded UnitListRow. The item document becomes the unit
 * row's medalItemDocument, and its "content" document drives the unit display. The price is shown
 * with separators, and button1 is shown and set to send "ExchangeClick".
 */
using UnityEngine;

public class ExchangeUnitListRow : ListRowBase {

    public UnitListRow row;

    public override bool isLoadable
    {
        get
        {
            return isLoadable_;
        }
        // The setter mirrors the value into the inner row so both load flags stay equal.
        set
        {
            row.isLoadable_=value;
            isLoadable_=value;
        }
    }

    public override void UpdateContents()
    {
        row.gameObject.SetActive(true);

        row.medalItemDocument = document;
        row.document = row.medalItemDocument.doc("content");
        row.UpdateContents();
        row.additionalLabel.text = row.medalItemDocument.i("price").ToString("N0");
        row.button1.gameObject.SetActive(true);
        var message=row.button1.GetComponent<UIButtonMessage>();
        message.functionName="ExchangeClick";
    }
}
