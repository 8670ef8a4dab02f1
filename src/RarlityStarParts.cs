/*
 * Places a row of star copies under this object, either running right from x = 0 or spreading out
 * around the centre, 15 units apart. UpdateDisplay reads the "align" option; any value other than
 * "Left" or "Center", or no value, creates no stars.
 */
using UnityEngine;

public class RarlityStarParts : PagePartsBase
{
	public GameObject starPrefab = null;
	public UISprite star = null;
	
	public void UpdateDisplay(Document option, int count)
	{
		this.option = option;

		if (option.has("align"))
		{
			var _alignType = option.s("align");
			switch (_alignType)
			{
				case "Left":
					star.pivot = UIWidget.Pivot.Left;
					CreateRareStarAlignLeft(count);
				break;
				case "Center":
					star.pivot = UIWidget.Pivot.Center;
					CreateRareStarCentered(count);
				break;
			}
		}
	}

	void CreateRareStarAlignLeft(int count)
	{
		var _offsetPos = 15.0f;
		var _basePos = 0.0f;
	
		for(int i =0; i<count; i++)
		{
			var _star = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(
				starPrefab, 
				Vector3.zero, 
				Quaternion.identity);
			_star.transform.parent = transform;
			var _currentPos  = _basePos + i * _offsetPos;
			_star.transform.localPosition = new Vector3(_currentPos, 0, 0);
			_star.transform.localScale = starPrefab.transform.localScale;
			_star.SetActive(true);
		}
	}

	void CreateRareStarCentered(int count)
	{
		var _offsetPos = 15.0f;
		// An odd count keeps the centre star at 0; an even count shifts the base by half a step to
		// -7.5.
		var _basePos = count % 2 != 0 ? 0.0f : _offsetPos / 2 * -1;
		
		for(int i=0; i<count; i++)
		{
			var _star = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(
				starPrefab, 
				Vector3.zero, 
				Quaternion.identity);
			_star.transform.parent = transform;
			var _currentPos = _basePos;
			if(i != 0)
			{
				// Stars alternate right and left, one step further out each pair. With count 3 the
				// positions are 0, 15, -15, and with count 4 they are -7.5, 7.5, -22.5, 22.5.
				_currentPos = _basePos + _offsetPos * Mathf.Ceil(i / 2.0f) * (i % 2 != 0 ? 1 : -1);
			}
			_star.transform.localPosition = new Vector3(_currentPos,0, 0);
			_star.transform.localScale = starPrefab.transform.localScale;
			_star.SetActive(true);
		}
	}

	
}
