/*
 * Plays an evolution animation from unitEvol.swf using three unit textures. ShowAnimation starts
 * the texture loads and the SWF load side by side, and each sets its own flag. WaitAndPlay waits
 * for both flags, then builds the root clip. It jumps to frames 19, 26, 40 and 51 to paint the
 * textures and switch off looping in child clips, then rewinds and plays. Frame 50 calls
 * flashCallback, and frame 80 stops the clip and, after 1.5 s, destroys the object and calls
 * Finish.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using System.Collections.Generic;
using System;
using pumpkin.events;

public class SWFEvolution : SWFBase {

	public bool			swfLoaded  = false;
	public bool			imageLoaded = false;
	public string		beforeId;
	public string		afterId;

	public Action		flashCallback = null;

	/// <summary>
	/// Keys are bundle names. Add throws on a repeated key, so beforeId and afterId must differ and
	/// ImageLoad must run only once per object.
	/// </summary>
	public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

	public void ShowAnimation( string _beforeId, string _afterId )
	{
		swfLoaded   = false;
		imageLoaded = false;
		beforeId  = _beforeId;
		afterId   = _afterId;

		StartCoroutine( "ImageLoad" );
		// swfのロード
		LoadMovieClips( new string[] { "uniSWF/SWF/unitEvol.swf" }, delegate() {
			swfLoaded = true;
			StartCoroutine("WaitAndPlay");
		});
	}

	IEnumerator ImageLoad ()
	{
		string[] _names = new string[] {
			"unit/unit_large_ns_" + beforeId,
			"unit/unit_large_ns_" + afterId,
			"unit/unit_large_"    + afterId
		};
		// All three requests are issued before any wait so they load together, and the waits then
		// go in order.
		foreach( string _name in _names )
		{
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName ( _name );
		}

		foreach( string _name in _names )
		{
			while( ! SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone( _name ) )
			{
				yield return new WaitForSeconds(0.1f);
			}
			textures.Add( _name, SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>( _name ) );
		}
		imageLoaded = true;
	}

	IEnumerator WaitAndPlay ()
	{
		while( ! swfLoaded || ! imageLoaded)
		{
			yield return new WaitForSeconds(0.1f);
		}

		root = new MovieClip("uniSWF/SWF/unitEvol.swf:root");

		Texture _texture = textures[ "unit/unit_large_" + afterId ];
		// The draw size is fixed at 570×640 whatever the texture's own size.
		int width  = 570;
		int height = 640;

		// Each setFrame moves to a frame where the target child exists so its sprite can be
		// painted. Child 1 gets the before image at frame 19 and is repainted with the after image
		// at frame 40.
		root.setFrame(19);
		_texture = textures[ "unit/unit_large_ns_" + beforeId ];
		Sprite _sprite = root.getChildAt<MovieClip>(1).getChildAt<Sprite>(0);
		_sprite.graphics.clear();
		Material material = new Material( Shader.Find( "Custom/ChromaPack/TransParentBlack") );
		material.mainTexture = _texture;
		_sprite.graphics.drawRectUV( material, new Rect(0,0,1,1), new Rect(0,0, width, height) );

		root.setFrame(26);
		_texture = textures[ "unit/unit_large_ns_" + afterId ];
		_sprite = root.getChildAt<MovieClip>(2).getChildAt<Sprite>(0);
		_sprite.graphics.clear();
		// The after image at frame 26 is offset by 3 pixels on each axis.
		_sprite.x = 3;
		_sprite.y = 3;
		
		material = new Material( Shader.Find( "Custom/ChromaPack/TransParentBlack") );
		material.mainTexture = _texture;
		_sprite.graphics.drawRectUV( material, new Rect(0,0,1,1), new Rect(0,0, width, height) );

		root.setFrame(40);
		_texture = textures[ "unit/unit_large_" + afterId ];
		_sprite = root.getChildAt<MovieClip>(1).getChildAt<Sprite>(0);
		_sprite.graphics.clear();
		material = new Material( Shader.Find( "Custom/ChromaPack/TransParent") );
		material.mainTexture = _texture;
		_sprite.graphics.drawRectUV( material, new Rect(0,0,1,1), new Rect(0,0, width, height) );

		root.setFrame(51);
		MovieClip _evol = root.getChildAt<MovieClip>(3);
		SetChildrenLooping( _evol, false);
		_evol.looping = false;
		SetChildrenLooping( _evol.getChildAt<MovieClip>(0), false);
		_evol.getChildAt<MovieClip>(0).looping = false;

		// Frames 3 and 9 of the nested clip are visited to reach children that exist only there,
		// then it is reset to frame 1.
		_evol.setFrame(3);
		_evol.getChildAt<MovieClip>(1).looping = false;
		_evol.getChildAt<MovieClip>(1).getChildAt<MovieClip>(0).looping = false;
		_evol.getChildAt<MovieClip>(2).looping = false;

		_evol.setFrame(9);
		_evol.getChildAt<MovieClip>(0).looping = false;
		_evol.getChildAt<MovieClip>(1).looping = false;
		_evol.getChildAt<MovieClip>(2).looping = false;

		_evol.setFrame(1);

		// The script replaces itself with an empty one so the callback fires once. flashCallback
		// is null by default and must be set before frame 50.
		root.addFrameScript( 50, delegate( CEvent e ) {

			root.addFrameScript( 50, delegate( CEvent _e ) {});

			flashCallback();
		});

		// Uses the same one-shot pattern, stopping the clip before it can pass frame 80 again.
		root.addFrameScript( 80, delegate( CEvent e ) {

			root.addFrameScript( 80, delegate( CEvent _e ) {});
			root.stop();
			StartCoroutine("WaitAndDestroy");
		});



		// Rewinds from frame 51 so playback starts at the beginning.
		root.setFrame(1);
		canvas.stage.addChild(root);
		root.play();
	}

	IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(1.5f);
		Destroy(gameObject);
		Finish();
	}
}
