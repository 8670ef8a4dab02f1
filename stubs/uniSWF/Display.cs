// uniSWF stand-in: pumpkin.display, display lists and movie clips whose frames advance; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.swf;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public bool visible = true;
		public float x;
		public float y;
		internal DisplayObjectContainer parent;

		// One frame of the player: the stage of a MovieClipBehaviour calls this on everything it shows.
		internal virtual void advance()
		{
		}
	}

	public class DisplayObjectContainer : DisplayObject
	{
		protected List<DisplayObject> children = new List<DisplayObject>();

		public int numChildren {
			get { return children.Count; }
		}

		public DisplayObject addChild(DisplayObject _child)
		{
			if (_child.parent != null) {
				_child.parent.removeChild(_child);
			}
			children.Add(_child);
			_child.parent = this;
			return _child;
		}

		public DisplayObject removeChild(DisplayObject _child)
		{
			if (_child != null && children.Remove(_child)) {
				_child.parent = null;
			}
			return _child;
		}

		public void removeAllChildren()
		{
			foreach (var _child in children) {
				_child.parent = null;
			}
			children.Clear();
		}

		public virtual DisplayObject getChildAt(int _index)
		{
			return children[_index];
		}

		public T getChildAt<T>(int _index) where T : DisplayObject
		{
			return getChildAt(_index) as T;
		}

		internal override void advance()
		{
			// Frame scripts may add or remove children while the list is walked.
			foreach (var _child in children.ToArray()) {
				if (_child.parent == this) {
					_child.advance();
				}
			}
		}
	}

	public class Stage : DisplayObjectContainer
	{
	}

	public class Graphics
	{
		public void clear()
		{
		}

		public void drawRectUV(Material _material, Rect _uv, Rect _rect)
		{
		}

		public void drawRectUV(Texture _texture, Rect _uv, Rect _rect)
		{
		}
	}

	public class Sprite : DisplayObjectContainer
	{
		public Graphics graphics = new Graphics();
	}

	/// <summary>
	/// Frames run from 1 to getTotalFrames(). A playing clip on a stage moves one frame each time
	/// the stage advances and runs the script added for the frame it enters; at the end it starts
	/// again from 1 when looping, otherwise it stops on the last frame.
	/// </summary>
	public class MovieClip : Sprite
	{
		// With no art the length is unknown: a clip is this long, or longer when a caller names a later frame.
		const int DefaultTotalFrames = 30;

		public bool looping = true;

		string symbolName;
		int frame = 1;
		int lastNamedFrame;
		bool playing = true;
		Dictionary<int, MovieClipPlayer.FrameCallback> frameScripts = new Dictionary<int, MovieClipPlayer.FrameCallback>();

		public MovieClip()
		{
		}

		// "file.swf:symbol"
		public MovieClip(string _symbolName)
		{
			symbolName = _symbolName;
		}

		public int currentFrame {
			get { return frame; }
		}

		public string getSymbolName()
		{
			return symbolName;
		}

		public int getTotalFrames()
		{
			return Math.Max(DefaultTotalFrames, lastNamedFrame + 1);
		}

		public void addFrameScript(int _frame, MovieClipPlayer.FrameCallback _callback)
		{
			Name(_frame);
			frameScripts[_frame] = _callback;
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		public void gotoAndPlay(int _frame)
		{
			playing = true;
			Enter(Name(_frame));
		}

		public void gotoAndStop(int _frame)
		{
			playing = false;
			Enter(Name(_frame));
		}

		// Moves to the frame without running its script.
		public void setFrame(int _frame)
		{
			frame = Name(_frame);
		}

		// A clip made from a symbol holds the children its art would hold: here blank clips, made
		// when first asked for.
		public override DisplayObject getChildAt(int _index)
		{
			while (symbolName != null && numChildren <= _index) {
				addChild(new MovieClip(symbolName + "/" + numChildren));
			}
			return base.getChildAt(_index);
		}

		internal override void advance()
		{
			if (playing) {
				int _next = frame + 1;
				if (_next > getTotalFrames()) {
					if (looping) {
						_next = 1;
					} else {
						playing = false;
						_next = frame;
					}
				}
				if (playing) {
					Enter(_next);
				}
			}
			base.advance();
		}

		int Name(int _frame)
		{
			_frame = Math.Max(1, _frame);
			lastNamedFrame = Math.Max(lastNamedFrame, _frame);
			return _frame;
		}

		void Enter(int _frame)
		{
			frame = _frame;
			MovieClipPlayer.FrameCallback _callback;
			if (frameScripts.TryGetValue(_frame, out _callback) && _callback != null) {
				_callback(new CEvent(this));
			}
		}
	}
}
