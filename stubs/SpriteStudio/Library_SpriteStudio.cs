// SpriteStudio 5 player stand-in: Library_SpriteStudio, the animation data types and the callbacks of a root.
using UnityEngine;

namespace Library_SpriteStudio
{
	public class AnimationData
	{
	}

	// One animation of a root: its name and its frame range.
	public class AnimationInformationPlay
	{
		public string Name;
		public int FrameStart;
		public int FrameEnd;
	}

	// Called when a root's play ends; returning false destroys the root's object.
	public delegate bool FunctionCallBackPlayEnd(GameObject ObjectControl);

	// Called for the user data keys of an animation; there are none without the animation data.
	public delegate void FunctionCallBackUserData(GameObject ObjectControl, string PartsName, AnimationData AnimationDataParts, int AnimationNo, int FrameNoDecode, int FrameNoKeyData, KeyFrame.ValueUser.Data Data, bool FlagWayBack);

	public static class KeyFrame
	{
		public class ValueUser
		{
			public class Data
			{
				public string Text;
			}
		}
	}
}
