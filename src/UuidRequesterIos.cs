using UnityEngine;

/// <summary>
/// UuidRequester
/// UUID取得・保存リクエスト
/// </summary>
public class UuidRequesterIos : MonoBehaviour
{

}
