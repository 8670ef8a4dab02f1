// uniSWF stand-in: the components that show movie clips (their stage advances at fps in the player loop) and the swf preloader.
using System.Collections;
using UnityEngine;
using pumpkin.display;

public class MovieClipBehaviour : MonoBehaviour
{
	public int fps = 30;
	public MovieClip movieClip;
	public Stage stage;

	float timeElapsed;

	protected virtual void Awake()
	{
		// The clip the component was set up with in the editor; its art is not here.
		stage = new Stage();
		movieClip = new MovieClip(name);
		stage.addChild(movieClip);
	}

	protected virtual void Update()
	{
		float _frameTime = 1f / (fps > 0 ? fps : 30);
		timeElapsed += Time.deltaTime;
		while (timeElapsed >= _frameTime) {
			timeElapsed -= _frameTime;
			stage.advance();
		}
	}
}

public class InteractiveMovieClipBehaviour : MovieClipBehaviour
{
}

/// <summary>
/// Loads an swf step by step from the coroutine Start(), then calls onComplete. Nothing is read
/// here, so it completes after a frame (and the delays set).
/// </summary>
public class SwfBackgroundPreloader
{
	public delegate void SwfPreloadCompleteCallback(SwfBackgroundPreloader _loader);

	public SwfPreloadCompleteCallback onComplete;
	public float swfStreampreloadDelay;
	public float texturePreloadDelay;
	public int dataChunksPerStep;

	public static SwfBackgroundPreloader backgroundLoadSwf(string _swfName)
	{
		return new SwfBackgroundPreloader();
	}

	public IEnumerator Start()
	{
		// Callers set onComplete after starting this coroutine, so it always yields first.
		yield return null;
		if (swfStreampreloadDelay > 0f) {
			yield return new WaitForSeconds(swfStreampreloadDelay);
		}
		if (texturePreloadDelay > 0f) {
			yield return new WaitForSeconds(texturePreloadDelay);
		}
		if (onComplete != null) {
			onComplete(this);
		}
	}
}
