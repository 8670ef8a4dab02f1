/*
 * Preloads cutin.swf in the background, then loops forever, playing an even cutin clip and then an
 * odd one. Each cutin loads a unit texture and a monster texture by id and draws them into child
 * sprites at the configured positions and scales. It then swaps the previous clip off the stage
 * and waits for the new clip's frame 15. The prepared, playing and stop flags decide when the loop
 * may start the next pair.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.events;

public class SWFCutinTest : SWFBase
{
	bool				prepared = false;
	bool				playing  = false;
	public bool			stop     = false;
	MovieClip			currentMc;

	public string		unitId    = "1";
	public string		monsterId = "1";
	public float        unitX     = -200;
	public float        unitY     = -200;
	public float        unitScale = 1;
	public float        monsterX  = -200;
	public float        monsterY  = -200;
	public float        monsterScale = 1;

	public string       unitParam = string.Empty;
	public string       monsterParam = string.Empty;

	void Start ()
	{
		prepared = false;
		SwfBackgroundPreloader loader = SwfBackgroundPreloader.backgroundLoadSwf( "uniSWF/SWF/cutin.swf" ); // SWF preloading
		loader.swfStreampreloadDelay = 0.0f;
		loader.texturePreloadDelay = 0.0f;
		loader.dataChunksPerStep = 2048;
		StartCoroutine( loader.Start() );
		// The completion handler is the only place that sets prepared and starts UpdateMovie, so
		// no cutin plays until the SWF has loaded.
		loader.onComplete = delegate(SwfBackgroundPreloader _loader) {
			prepared = true;
			StartCoroutine( "UpdateMovie" );
		};
	}


	IEnumerator UpdateMovie()
	{
		while(true)
		{
			// Yielding first means every check below runs at most once per frame, and each
			// continue waits one frame.
			yield return 0;
			if( ! SingletonAppMonoBehaviour<Common>.instance.IsPrepared() ) { continue; }
			if( ! prepared ) { continue; }
			// ShowCutin is public, so playing also holds the loop while a cutin started elsewhere
			// is still running.
			if(   playing  ) { continue; }
			if(   stop     ) { continue; }
			// The stop field is read only before a pair, so setting it mid-pair still lets the odd
			// clip play.
			yield return StartCoroutine( ShowCutin(true)  );
			yield return StartCoroutine( ShowCutin(false) );
		}
	}

	public IEnumerator ShowCutin(bool _isEven)
	{
		playing = true;

		MovieClip _mc;
		if(_isEven)
		{
			_mc = new MovieClip("uniSWF/SWF/cutin.swf:even_mc");
			_mc.looping = false;
		}
		else
		{
			_mc = new MovieClip("uniSWF/SWF/cutin.swf:odd_mc");
			_mc.looping = false;
		}

		string _name  = "unit/unit_large_" + unitId;
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName ( _name );
		// Polls every 0.1 s; the texture is read only after the loader reports done.
		while( ! SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone( null ) )
		{
			yield return new WaitForSeconds(0.1f);
		}
		Texture _unitTexture    = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>( _name );

		_name  = "monster/monster_large_ns_" + monsterId;
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName ( _name );
		while( ! SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone( null ) )
		{
			yield return new WaitForSeconds(0.1f);
		}
		Texture _monsterTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>( _name );

		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-39", 1.0f, 0, 1);

		// 今出ているカットインを破棄
		if( currentMc != null )
		{
			// The old clip is removed only after both textures have loaded, so the stage is not
			// left empty while loading.
			canvas.stage.removeChild(currentMc);
		}

		// Child 1 of the clip holds the unit sprite and child 2 the monster sprite. UV rect
		// (0,0,1,1) uses the whole texture, and the draw size is the texture size times the scale,
		// so a 512×512 texture at scale 1.5 is drawn at 768×768.
		Sprite _sprite = _mc.getChildAt<MovieClip>(1).getChildAt<Sprite>(0);
		_sprite.graphics.clear();
		_sprite.x = unitX;
		_sprite.y = unitY;
		_sprite.graphics.drawRectUV(_unitTexture, new Rect(0,0,1,1), new Rect(0,0, _unitTexture.width * unitScale, _unitTexture.height * unitScale) );
		// These strings record the id and position used, without the scale.
		unitParam  = "unit  : " + unitId + " => {:x => " + unitX + ", :y => " + unitY + "}";
		monsterParam = "monster: " + monsterId + " => {:x => " + monsterX + ", :y => " + monsterY + "}";

		_sprite = _mc.getChildAt<MovieClip>(2).getChildAt<Sprite>(0);
		_sprite.graphics.clear();
		_sprite.x = monsterX;
		_sprite.y = monsterY;
		_sprite.graphics.drawRectUV(_monsterTexture, new Rect(0,0,1,1), new Rect(0,0, _monsterTexture.width * monsterScale, _monsterTexture.height * monsterScale) );

		canvas.stage.addChild(_mc);

		currentMc = _mc;

		bool finished = false;
		// playing is cleared only once frame 15's script has run.
		_mc.addFrameScript( 15, delegate( CEvent e ) {
			finished = true;
		}); 

		while( ! finished )
		{
			yield return 0;
		}
		playing  = false;
	}


}
