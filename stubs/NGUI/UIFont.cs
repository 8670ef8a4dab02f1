// NGUI stand-in: UIFont, a bitmap font (nothing is drawn here).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
