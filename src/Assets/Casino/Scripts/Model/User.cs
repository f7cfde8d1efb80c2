namespace Assets.Casino.Scripts.Model
{
	/// <summary>
	/// The player's account as the login, token login and spin replies send it.
	/// </summary>
	public class User
	{
		public int id { get; set; }
		public string createdDateTime { get; set; }
		public Player player { get; set; }
		public AwardTimeStamps awardTimeStamps { get; set; }
	}

	/// <summary>
	/// The player's progress: chips, level and experience, vip points and money spent.
	/// </summary>
	public class Player
	{
		public long chips { get; set; }
		public int level { get; set; }
		public long exp { get; set; }
		public long vip { get; set; }
		public double spent { get; set; }
	}

	/// <summary>
	/// When each award was last collected, as yyyy-MM-ddTHH:mm:ss.fffZ strings.
	/// </summary>
	public class AwardTimeStamps
	{
		public string lastDailyAwardTimeStamp { get; set; }
		public string lastHourlyAwardTimeStamp { get; set; }
		public string lastStoreAwardTimeStamp { get; set; }
		public string lastRatingAwardTimeStamp { get; set; }
	}

	/// <summary>
	/// The Facebook profile fields the game reads.
	/// </summary>
	public class FacebookProfileObj
	{
		public string Name { get; set; }
	}
}
