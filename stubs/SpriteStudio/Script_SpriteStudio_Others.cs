// SpriteStudio 5 player stand-in: a part holding another animation, the shared animation data, and the draw manager.
using UnityEngine;

public class Script_SpriteStudio_PartsInstance : MonoBehaviour
{
	public int ID;
	public bool FlagHideForce;

	// The instanced animation has no data here, so any index is taken.
	public bool AnimationChangeInstance(int _no)
	{
		return true;
	}

	public void HideSetForce(bool _flagSwitch, bool _flagSetChild, bool _flagSetInstance)
	{
		FlagHideForce = _flagSwitch;
	}
}

public class Script_SpriteStudio_AnimationReferenced : ScriptableObject
{
	public bool DisableCache;

	// Releases the cached animation data; there is none here.
	public void Terminate()
	{
	}
}

public class Script_SpriteStudio_DrawManagerView : MonoBehaviour
{
}
