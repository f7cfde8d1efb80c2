using UnityEngine;


/// <summary>
/// 集中处理数字系统转换成文字
/// </summary>
public static class StringTable  {
	public static string[] Fanti;

	/// <summary>
	/// Fills indices 1 to 10 so a digit can index the table directly; index 0 stays null.
	/// </summary>
	static StringTable(){
		Fanti  = new string [11];
		Fanti [1] = "壹";
		Fanti [2] = "贰";
		Fanti [3] = "叁";
		Fanti [4] = "肆";
		Fanti [5] = "伍";
		Fanti [6] = "陆";
		Fanti [7] = "柒";
		Fanti [8] = "捌";
		Fanti [9] = "玖";
		Fanti [10] = "拾";
	}
}
