using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
	/// <summary>
	/// A tournament period as the tournament routes send it, with the ranks around the player.
	/// </summary>
	public class TournamentResult
	{
		public string id { get; set; }
		public int user_Id { get; set; }
		public string startTime { get; set; }
		public string endTime { get; set; }
		public float tournamentLeftTime { get; set; }
		public long chips { get; set; }
		public long betTotal { get; set; }
		public long totalPrize { get; set; }
		public bool complete { get; set; }
		public List<TournamentRank> ranks { get; set; }
	}

	/// <summary>
	/// One row of a tournament's ranking.
	/// </summary>
	public class TournamentRank
	{
		public int rank { get; set; }
		public int user_id { get; set; }
		public string facebookId { get; set; }
		public long chips { get; set; }
		public long award { get; set; }
	}
}
