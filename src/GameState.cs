/// <summary>
/// 游戏状态
/// </summary>
public class GameState
{
	// true until ResLoadControl finds the texture packs missing
	public static bool isComplete = true;
}
