using UnityEngine;

/// <summary>
/// 牛身上的碰撞组件
/// </summary>
public class CowImpact : MonoBehaviour
{
	/// <summary>
	/// 是否显示尘土
	/// </summary>
	public bool showSoil;
}
