// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid unless a test's own call makes it pay.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}
