/*
 * Navigator character built on ActressBase. SetPosition or SetPositionForTips places the object,
 * loads the body and face atlases from Resources, and gives each atlas a new material holding the
 * blank texture, which SetBodySprite and SetFaceSprite later fill. It supplies fixed left, center
 * and right positions 120 units apart, a name position that cancels the xy offset, and face
 * placement derived from the face_xy entry.
 */
using System.Collections;
using UnityEngine;

public class Navi : ActressBase
{
    private Hashtable localPositions = new Hashtable(){
        {Position.Left, new Vector3(-120, 0, 0)},
        {Position.Center, new Vector3(0, 0, 0)},
        {Position.Right, new Vector3(120, 0, 0)}
    };

    private const float faceXOffset = -50f;
    private const float faceYOffset = 75f;

    /// <summary>
    /// Reads the position field set by SetPosition or SetPositionForTips rather than the argument.
    /// </summary>
    protected override Vector3 ActresslocalPosition(Position _position)
    {
        return (Vector3)this.localPositions[this.position];
    }

    /// <summary>
    /// Negates the xy offset that Appearance adds to this object's position, then moves 40 units
    /// down and to z -6; for xy (10, -5) this gives (-10, -35, -6).
    /// </summary>
    protected override Vector3 NamePosition()
    {
        return new Vector3(-1*this.xyDocument.doc("xy").f("x", 0), -1*this.xyDocument.doc("xy").f("y", 0) - 40, -6f);
    }

    public override void SetPosition(Position _position)
    {
        this.position = _position;
        this.transform.localPosition = (Vector3)this.localPositions[this.position];

        // Atlas prefabs are named after the position, such as Story/Actress/RightNavi and
        // Story/Actress/RightNaviFace.
        string _filename = _position.ToString() + "Navi";
        string _path = "Story/Actress/" + _filename;
        GameObject _object = (GameObject)Resources.Load(_path);

        _filename = _position.ToString() + "NaviFace";
        _path = "Story/Actress/" + _filename;
        GameObject _objectFace = (GameObject)Resources.Load(_path);

        this.bodySprite.atlas = _object.GetComponent<UIAtlas>();
        this.faceSprite.atlas = _objectFace.GetComponent<UIAtlas>();

        // Each call makes fresh materials holding the blank texture; OnDestroy in ActressBase
        // destroys them.
        Shader _shader = Shader.Find ("Unlit/Transparent Colored");
        Material _material = new Material (_shader);
        _material.mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        this.bodySprite.atlas.spriteMaterial = _material;

        _shader = Shader.Find ("Unlit/Transparent Colored");
        _material = new Material (_shader);
        _material.mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        this.faceSprite.atlas.spriteMaterial = _material;
    }

    public void SetPositionForTips()
    {
        this.position = Position.Left;
        this.transform.localPosition = (Vector3)this.localPositions[this.position];

        string _path = "Story/Actress/TipsNavi";
        GameObject _object = (GameObject)Resources.Load(_path);

        this.bodySprite.atlas = _object.GetComponent<UIAtlas>();
        this.faceSprite.atlas = _object.GetComponent<UIAtlas>();

        Shader _shader = Shader.Find ("Unlit/Transparent Colored");
        Material _material = new Material (_shader);
        _material.mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        this.bodySprite.atlas.spriteMaterial = _material;

        _shader = Shader.Find ("Unlit/Transparent Colored");
        _material = new Material (_shader);
        _material.mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
        this.faceSprite.atlas.spriteMaterial = _material;
    }

    protected override void SetFaceSprite(Texture _texture, string _expression)
    {
        // Flips face_xy's y, halves both values and adds the fixed offsets; face_xy (40, 20) gives
        // x 40/2 - 50 = -30 and y -20/2 + 75 = 65. SetMaskAndName later sets the z of -1 again.
        float faceX = this.xyDocument.doc("face_xy").f("x", 0);
        float faceY = this.xyDocument.doc("face_xy").f("y", 0);
        faceY *= -1; 
        faceX /= 2;
        faceY /= 2;
        faceX += Navi.faceXOffset;
        faceY += Navi.faceYOffset;

        this.faceSprite.transform.localPosition = new Vector3(
            faceX, faceY, -1f
        );

        // The tujo expression hides the face sprite and leaves its texture unchanged.
        if(_expression == "tujo") {
            this.faceSprite.gameObject.SetActive(false);
        }
        else {
            this.faceSprite.gameObject.SetActive(true);
            this.faceSprite.atlas.spriteMaterial.mainTexture = _texture;
            this.faceSprite.spriteName = _expression;
        }
    }
}
