/// <summary>
/// WolfRun's own pay data, for play without the server: the total bets the player steps through,
/// the 40 pay lines and the points each symbol pays. A win is its points times the bet per line.
/// </summary>
public static class PayData
{
	/// <summary>
	/// Total bets, lowest first; each is spread over the 40 lines, 1 to 500 per line.
	/// </summary>
	public static readonly int[] betting = { 40, 80, 200, 400, 800, 2000, 4000, 8000, 20000 };

	/// <summary>
	/// For each pay line, the row it takes on each of the 5 reels, 0 being the bottom visible row.
	/// </summary>
	public static readonly int[,] line =
	{
		{ 1, 1, 1, 1, 1 }, { 2, 2, 2, 2, 2 }, { 0, 0, 0, 0, 0 }, { 3, 3, 3, 3, 3 },
		{ 0, 1, 2, 1, 0 }, { 3, 2, 1, 2, 3 }, { 1, 2, 3, 2, 1 }, { 2, 1, 0, 1, 2 },
		{ 0, 1, 0, 1, 0 }, { 1, 0, 1, 0, 1 }, { 2, 3, 2, 3, 2 }, { 3, 2, 3, 2, 3 },
		{ 1, 2, 1, 2, 1 }, { 2, 1, 2, 1, 2 }, { 0, 0, 1, 0, 0 }, { 3, 3, 2, 3, 3 },
		{ 1, 1, 0, 1, 1 }, { 2, 2, 3, 2, 2 }, { 1, 1, 2, 1, 1 }, { 2, 2, 1, 2, 2 },
		{ 0, 1, 1, 1, 0 }, { 3, 2, 2, 2, 3 }, { 1, 0, 0, 0, 1 }, { 2, 3, 3, 3, 2 },
		{ 0, 0, 2, 0, 0 }, { 3, 3, 1, 3, 3 }, { 1, 2, 2, 2, 1 }, { 2, 1, 1, 1, 2 },
		{ 0, 0, 0, 1, 2 }, { 3, 3, 3, 2, 1 }, { 0, 1, 2, 2, 2 }, { 3, 2, 1, 1, 1 },
		{ 1, 0, 0, 0, 0 }, { 2, 3, 3, 3, 3 }, { 2, 2, 2, 1, 0 }, { 1, 1, 2, 2, 2 },
		{ 0, 0, 1, 2, 3 }, { 3, 3, 2, 1, 0 }, { 2, 1, 0, 0, 0 }, { 1, 2, 3, 3, 3 },
	};

	/// <summary>
	/// Points by symbol and by run length minus one (a single symbol pays nothing), for the 12
	/// symbols: 0 to 9 plain, the highest last, 10 the wild, 11 the scatter, which pays no line.
	/// </summary>
	public static readonly int[,] table =
	{
		{ 0, 0, 5, 20, 100 },
		{ 0, 0, 5, 20, 100 },
		{ 0, 0, 5, 25, 100 },
		{ 0, 0, 10, 25, 125 },
		{ 0, 0, 10, 30, 150 },
		{ 0, 0, 10, 40, 150 },
		{ 0, 0, 15, 50, 200 },
		{ 0, 0, 20, 75, 250 },
		{ 0, 2, 25, 100, 400 },
		{ 0, 5, 50, 200, 1000 },
		{ 0, 5, 50, 250, 2000 },
		{ 0, 0, 0, 0, 0 },
	};
}
