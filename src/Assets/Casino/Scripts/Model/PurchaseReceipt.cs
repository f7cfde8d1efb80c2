/*
 * PurchaseReceipt holds a store name, transaction id and payload; PurchasedItem describes a bought
 * item by id, chips, price and VIP points.
 */
using UnityEngine.Purchasing;
namespace Assets.Casino.Scripts.Model
{
	public class PurchaseReceipt
	{
		public PurchaseReceipt ()
		{
		}
		public string Store { set; get;}
		public string TransactionID  { set; get;}
		public string Payload { set; get;}
	}

    public class PurchasedItem
    {
        public PurchasedItem()
        {
        }
        public string id { get; set; }
        public long chips { get; set; }
        public float price { get; set; }
        public long vipPoint { get; set; }
    }
}
