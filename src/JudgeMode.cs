/*
 * When the cached server constants set judge_mode, this hides the object at Start, or else
 * disables its image button, and can move it. IsJudgeMode answers the same question elsewhere and
 * treats missing constants as off.
 */
using UnityEngine;

public class JudgeMode : MonoBehaviour
{
	public bool shouldDisable;

	public Vector3 movePosition = Vector3.zero;

	public bool shouldHide = true;

	private void Start()
	{
		if (SingletonAppMonoBehaviour<Common>.instance.cache.consts != null && SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("judge_mode"))
		{
			if (shouldHide)
			{
				base.gameObject.SetActive(false);
			}
			else if (shouldDisable)
			{
				UIImageButton component = GetComponent<UIImageButton>();
				if (component != null)
				{
					component.isEnabled = false;
				}
			}
			// A zero movePosition means no move; the move also applies to a hidden object.
			if (movePosition != Vector3.zero)
			{
				base.transform.localPosition = movePosition;
			}
		}
	}

	public static bool IsJudgeMode()
	{
		if (SingletonAppMonoBehaviour<Common>.instance.cache.consts == null)
		{
			return false;
		}
		return SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("judge_mode");
	}
}
