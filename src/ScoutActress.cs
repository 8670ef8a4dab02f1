/*
 * Shows a scout-screen actress on one of three fixed slots, drawing the body as a UITexture and
 * leaving face and emotion updates empty. An inactive actress (document flag "active" false) is
 * tinted grey, pushed back in z and has her name hidden. An active one stays white, comes forward
 * and shows her name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoutActress : ActressBase
{
	public UITexture bodyTexture;
	
	private Dictionary<Position, Vector3> localPositions;

	public ScoutActress()
	{
		// Slot offsets: left x = -120, center x = 0, right x = 120, all at y = -40.
		var pos = new Dictionary<Position, Vector3>();
		pos.Add(Position.Left,   new Vector3(-120, -40, 0));
		pos.Add(Position.Center, new Vector3(0,    -40, 0));
		pos.Add(Position.Right,  new Vector3(120,  -40, 0));
		localPositions = pos;
	}

	protected override Vector3 ActresslocalPosition(Position _position)
	{
		return localPositions[position];
	}

	protected override Vector3 NamePosition()
	{
		// Places the name at the negated x and y of the "xy" document (0 when absent), at z = -6
		// so it draws in front of the body.
		return new Vector3(-1 * xyDocument.doc("xy").f("x", 0), -1 * xyDocument.doc("xy").f("y", 0), -6);
	}

	public override void SetPosition(Position _position)
	{
		position = _position;
		transform.localPosition = localPositions[position];
	}

	protected override void SetBodySprite(Texture _texture)
	{
		// The old material is reported to its panel before being replaced, so the panel rebuilds
		// with the new one.
		if (bodyTexture.material != null && bodyTexture.panel != null)
		{
			bodyTexture.panel.MarkMaterialAsChanged(bodyTexture.material, false);
		}
		bodyTexture.material = new Material(Shader.Find("Custom/ChromaPack/TransParent"));
		bodyTexture.mainTexture = _texture;
		bodyTexture.gameObject.SetActive(true);
	}

	protected override void SetFaceSprite(Texture _texture, string _expression)
	{
		// 何もしない
	}

	protected override void SetEmotion(string _emotion)
	{
		// 何もしない
	}

	protected override void SetMaskAndName()
	{
		var _color = Color.white;
		var z = 0f;
		if (currentActressDocument.b("active", false))
		{
			_color = Color.white;
			// An active actress moves to z = -1 and an inactive one to z = 0, keeping active
			// actresses in front.
			z = -1;
			ShowName();
		}
		else
		{
			_color = Color.grey;
			z = 0;
			HideName();
		}
		bodyTexture.color = _color;
		bodyTexture.transform.localPosition = new Vector3(bodyTexture.transform.localPosition.x, bodyTexture.transform.localPosition.y, z);
	}

	protected override IEnumerator Jump()
	{
		// A hop raises the body by 3 units for 0.05 seconds and then restores the saved position.
		var _upPos = 3;
		var _originalPos = bodyTexture.transform.localPosition;
		var _pos = bodyTexture.transform.localPosition;
		_pos.y += _upPos;
		bodyTexture.transform.localPosition = _pos;
		yield return new WaitForSeconds(0.05f);
		bodyTexture.transform.localPosition = _originalPos;
	}
}
