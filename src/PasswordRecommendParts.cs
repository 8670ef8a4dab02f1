/*
 * A page part with no behaviour beyond its PagePartsBase base.
 */
using UnityEngine;

public class PasswordRecommendParts : PagePartsBase
{
}
