// NGUI stand-in: UISlicedSprite, a nine-sliced UISprite.
using UnityEngine;

public class UISlicedSprite : UISprite
{
}
