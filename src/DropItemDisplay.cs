/*
 * Shows one dropped item using a texture, a sprite and a count label, with each Update method
 * choosing which of these widgets are active and filling them in. UpdateTexture starts a coroutine
 * through Common's page coroutine runner; it requests an asset bundle, polls until the request is
 * done, then sets the texture and the count label. UpdateForAutoSell chains tweens through
 * onFinished callbacks, swapping the item for a gold sprite and a price partway through, and ends
 * at the starting local position. UpdateLabelCount writes "×N" only when the count is positive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DropItemDisplay : MonoBehaviour
{
	public UITexture texture;
	public UISprite sprite;
	public UILabel label;
	/// <summary>
	/// Updates the texture.
	/// </summary>
	/// <param name='_assetName'>Item assetname.</param>
	/// <param name='_count'>Count.</param>
	public void UpdateTexture(string _assetName, int _count = 0)
	{
		// The coroutine runs on Common's page coroutine runner, not on this component.
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(UpdateTextureCoroutine(_assetName, _count));
	}
	public IEnumerator UpdateTextureCoroutine( string _assetName, int _count )
	{
		// 入手報酬金表示をテクスチャで
		this.texture.gameObject.SetActive(true);
		this.sprite.gameObject.SetActive(false);
		
		// ダウンロード
		AssetResources.instance.LoadAssetBundleByName(_assetName);
		
		// ちゃんとダウンロードされるまで待つ
		while (!AssetResources.instance.IsRequestDone(_assetName)) yield return new WaitForSeconds( 0.1f );
		
		this.texture.mainTexture = AssetResources.instance.GetContents<Texture>( _assetName, string.Empty );
		this.UpdateLabelCount( _count );
	}
	public void UpdateForAutoSell( int _price)
	{
		// Captured once, before any tween starts. Every later position is an offset from it, and
		// the last tween returns exactly here.
		Vector3 orgPos = gameObject.transform.localPosition;
		
		TweenScale _tween = TweenScale.Begin(gameObject, 0.07f/3f, new Vector3(1.2f, 0.8f, 1f));
		TweenPosition.Begin(gameObject, 0.07f/3f, new Vector3(orgPos.x, orgPos.y-7f, orgPos.z));
		// Each step starts the next from the previous scale or position tween's onFinished. The
		// order is squash, narrow jump up, swap to gold, squash down, then back to scale 1 with a
		// small bounce.
		_tween.onFinished = delegate(UITweener _tween1){	//ミギミギっとジャンプする
			
			_tween1 = TweenScale.Begin(gameObject, 0.09f, new Vector3(0.1f, 1f, 1f));
			TweenPosition.Begin(gameObject, 0.09f, new Vector3(orgPos.x, orgPos.y+20f, orgPos.z));
			_tween1.onFinished = delegate(UITweener _tween2){
				
				//上で　0.1Xでびよーんと広がった（縮んだ）後上へジャンプし終わったタイミングで素材を消してコインを出す
				texture.gameObject.SetActive(false);
				sprite.gameObject.SetActive(true);
				this.sprite.spriteName = "questdrop_gold";
				label.gameObject.SetActive(true);
				this.label.text = _price.ToString("N0");
				// With "N0" grouping, 12345 becomes "12,345" (6 characters) and gets scale 8,
				// while 9999 becomes "9,999" and keeps scale 10.
				if (label.text.Length>5)
					label.transform.localScale = new Vector3(8f, 8f,1f);
				else
					label.transform.localScale = new Vector3(10f, 10f,1f);
				//ゴールド表示へ
				_tween1 = TweenScale.Begin(gameObject, 0.07f/3f, new Vector3(0.1f, 1f, 1f));
				TweenPosition.Begin(gameObject, 0.09f, new Vector3(orgPos.x, orgPos.y+20f, orgPos.z));
				_tween1.onFinished = delegate(UITweener _tween3){
					
					_tween1 = TweenScale.Begin(gameObject, 0.17f/3f, new Vector3(1.2f, 0.8f, 1f));
					TweenPosition.Begin(gameObject, 0.09f, new Vector3(orgPos.x, orgPos.y-7f, orgPos.z));
					_tween1.onFinished = delegate(UITweener _tween4){
						
						_tween1 = TweenScale.Begin(gameObject, 0.07f/3f, new Vector3(1f, 1f, 1f));
						TweenPosition.Begin(gameObject, 0.07f/3f, new Vector3(orgPos.x, orgPos.y+4f, orgPos.z));
						_tween1.onFinished = delegate(UITweener _tween5){
							
							// Scale is back to 1 here, so only position moves remain: down 2, up
							// 4, then back to orgPos.
							TweenPosition _tweenPos = TweenPosition.Begin(gameObject, 0.07f/3f, new Vector3(orgPos.x, orgPos.y-2f, orgPos.z));
							_tweenPos.onFinished = delegate(UITweener _tween6) {
								_tweenPos = TweenPosition.Begin(gameObject, 0.07f/3f, new Vector3(orgPos.x, orgPos.y+4f, orgPos.z));
								_tweenPos.onFinished = delegate(UITweener _tween7) {
									TweenPosition.Begin(gameObject, 0.07f/3f, orgPos);
								};
							};
						};
					};
				};
			};
		};
	}
	public void UpdateSprite(string _spriteName, int _count = 0)
	{
		this.texture.gameObject.SetActive(false);
		this.sprite.gameObject.SetActive(true);
		this.sprite.spriteName = _spriteName;
		this.UpdateLabelCount( _count );
		
		// Material counts of 100 or more shift the sprite 14 left, and 1000 or more shift it a
		// further 22 (36 in all). The shifts add to the current position, so repeated calls keep
		// moving it.
		if ( _spriteName == "questdrop_material" && 100 <= _count )
		{
			this.sprite.transform.localPosition = this.sprite.transform.localPosition + new Vector3(-14.0f, 0.0f, 0.0f );
			if ( 1000 <= _count ) this.sprite.transform.localPosition = this.sprite.transform.localPosition + new Vector3(-22.0f, 0.0f, 0.0f );
		}
	}
	public void UpdateLabelCount( Int32 _count )
	{
		// A zero or negative count clears and hides the label.
		if ( _count > 0 )
		{
			this.label.gameObject.SetActive(true);
			this.label.text = string.Format("×{0}", _count.ToString("N0"));
		}
		else
		{
			
			this.label.text = string.Empty;
			this.label.gameObject.SetActive(false);
		}
	}
	public void UpdateLabel( string _text )
	{
		// Hides both images so that only the text shows.
		this.texture.gameObject.SetActive(false);
		this.sprite.gameObject.SetActive(false);
		
		this.label.gameObject.SetActive(true);
		this.label.text = _text;
	}
}
