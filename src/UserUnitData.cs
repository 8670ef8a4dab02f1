/*
 * Shows a floating label above a helper unit: the seconds it has left, then the user's name,
 * optionally wrapped in an NGUI color tag. Init must be called first: it finds the owning Piece,
 * builds the label from a prefab under the piece's base transform, and starts the redraws that
 * Update repeats every frame. Destroying the component also destroys the label container.
 */
using UnityEngine;
using System;

using IcoCommand;

public class UserUnitData : MonoBehaviour
{
    public bool isDestroy;
    Piece owner;
    public GameObject container;
    public UILabel label;
    public int offsetX;
    public int offsetY;
    private bool hasTimeLimit = true;
    private string userName;
    private string colorStr;

    int leftTime
    {
        get {
            // Seconds left = createdAt + helpAvailableTime − questSec, clamped at 0 and truncated:
            // 10 + 30 − 25.5 gives 14.
            return (int)Mathf.Max( 0f, (float)( owner.createdAt + ( (Unit)owner ).helpAvailableTime - owner.quest.questSec ) );
        }
    }

    public void Init( string userName, string _color, bool _hasTimeLimit = true )
    {
        this.userName = userName;
        this.colorStr = _color;
        this.hasTimeLimit = _hasTimeLimit;

        owner = GetComponent<Piece>();

        GameObject prefabObj = Resources.Load ("Quest/UserUnitData") as GameObject;
        container = GameObject.Instantiate( prefabObj, this.gameObject.transform.position, Quaternion.identity ) as GameObject;
        label = container.transform.Find( "Label" ).GetComponent<UILabel>();

        // The container is parented under the owner's base and offset by the document's bar
        // offsets (defaults 0 and 30), with z -1.
        container.transform.parent = owner.baseTr;

        offsetX = owner.document.i( "bar_offset_x", 0 );
        offsetY = owner.document.i( "bar_offset_y", 30 );

        container.transform.localPosition += new Vector3((float)offsetX, (float)offsetY ,-1f);
        container.transform.localScale = new Vector3( 1f, 1f, 1f );

        container.SetActive(true);

        UpdateDisplay();
    }

    void OnDestroy()
    {
        isDestroy = true;

        if( container == null ){
            return;
        }

        GameObject.Destroy( container.gameObject );
    }

    void Update()
    {
        if( owner == null ){
            return;
        }

        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        // The guards keep redraws from running after destruction or before Init has created the
        // owner and container.
        if ( isDestroy ) { return; }
        if( owner == null ){
            return;
        }

        if ( container == null ) { return; }

        string _addString = string.Empty;
        if ( hasTimeLimit )
        {
            _addString = string.Format ("{0}{1}{2}", leftTime, Environment.NewLine, userName);
        }
        else {
            _addString = string.Format("{0}", userName);
        }

        if ( !string.IsNullOrEmpty( colorStr ) )
        {
            // The text is wrapped in NGUI color markup, e.g. "[ff0000]text[-]".
            label.text = string.Format( "[{0}]{1}[-]", colorStr, _addString );
        }
        else
        {
            label.text = _addString;
        }
    }
}
