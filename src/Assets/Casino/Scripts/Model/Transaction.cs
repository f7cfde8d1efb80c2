namespace Assets.Casino.Scripts.Model
{
	/// <summary>
	/// One store purchase kept until the server has credited it.
	/// </summary>
	public class Transaction
	{
		public string receiptToken { get; set; }
		public bool complete { get; set; }
		public string goodType { get; set; }
	}
}
