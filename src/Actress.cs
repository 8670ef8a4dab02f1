/*
 * Places a story character at one of three fixed spots and builds its body and face sprites from
 * atlases loaded for that spot. SetPosition must run first: it binds both sprites to fresh atlases
 * and materials that start with the blank texture. Face placement and expression changes come
 * later through SetFaceSprite, which also swaps the face material's texture. Name and face
 * coordinates come from xyDocument.
 */
using System.Collections.Generic;
using UnityEngine;

public class Actress : ActressBase {
    /// <summary>
    /// Panel-local offsets for each Position; all three share the same y, and SetPosition uses them
    /// to place the whole character.
    /// </summary>
    Dictionary<Position, Vector3> localPositions = new Dictionary<Position, Vector3>()
    {
        { Position.Left, new Vector3( -120f, -40f, 0f ) },
        { Position.Center, new Vector3( 0f, -40f, 0f ) },
        { Position.Right, new Vector3( 120f, -40f, 0f ) },
    };
    /// <summary>
    /// Added to the halved, y-flipped face coordinates in SetFaceSprite to line the face up with
    /// the body.
    /// </summary>
    const float faceXOffset = -137.5f;
    const float faceYOffset = 159.5f;

    protected override Vector3 ActresslocalPosition( Position _position )
    {
        return localPositions[position];
    }
    protected override Vector3 NamePosition()
    {
        // Both "xy" coordinates are negated, and z -6 is used for the name.
        return new Vector3( -1 * xyDocument.doc( "xy" ).f( "x" ),
                    -1 * xyDocument.doc( "xy" ).f( "y" ),
                    -6f
                );
    }

    public override void SetPosition( Position _position )
    {
        position = _position;
        transform.localPosition = localPositions[ position ];

        // Atlas prefabs are looked up by position name; for Position.Left this loads
        // "Story/Actress/LeftActress" and "Story/Actress/LeftFace".
        GameObject _bodyPrefab = Resources.Load( "Story/Actress/" + position.ToString() + "Actress" ) as GameObject;
        GameObject _facePrefab = Resources.Load( "Story/Actress/" + position.ToString() + "Face" ) as GameObject;

        bodySprite.atlas = _bodyPrefab.GetComponent<UIAtlas>();
        faceSprite.atlas = _facePrefab.GetComponent<UIAtlas>();

        // Each atlas gets its own new material on the blank texture, so the face's texture can be
        // swapped later without touching the body's.
        Shader shader = Shader.Find( "Unlit/Transparent Colored" );
        Material mat = new Material( shader );
        mat.mainTexture = Common.instance.blankTexture;
        bodySprite.atlas.spriteMaterial = mat;

        shader = Shader.Find( "Unlit/Transparent Colored" );
        mat = new Material( shader );
        mat.mainTexture = Common.instance.blankTexture;
        faceSprite.atlas.spriteMaterial = mat;
    }

    protected override void SetFaceSprite( Texture _texture, string _expression )
    {
        // Worked example: face_xy (100, 40) becomes y -40, is halved to (50, -20), then the
        // offsets give (-87.5, 139.5).
        float xPosition = xyDocument.doc( "face_xy" ).f( "x", 0f );
        float yPosition = xyDocument.doc( "face_xy" ).f( "y", 0f );

        yPosition *= -1;

        xPosition = xPosition / 2f;
        yPosition = yPosition / 2f;

        xPosition = xPosition + faceXOffset;
        yPosition = yPosition + faceYOffset;

        faceSprite.transform.localPosition = new Vector3( xPosition, yPosition, -1f );

        // "tujo" hides the face and returns early, so the texture and sprite name are left as they
        // were.
        if ( _expression == "tujo" )
        {
            faceSprite.gameObject.SetActive( false );
            return;
        }
        else
        {
            faceSprite.gameObject.SetActive( true );
        }

        faceSprite.atlas.spriteMaterial.mainTexture = _texture;
        faceSprite.spriteName = _expression;
    }
}
