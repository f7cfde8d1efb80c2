/*
 * Registers the consumable ids with Unity IAP, starts purchases once the store controller has
 * arrived, and takes each paid purchase through the server before finishing it. ProcessPurchase
 * records and persists the transaction, sends the receipt to the big-win wheel route or the
 * purchase bonus wheel route, and returns Pending. Only the server's reply callback updates the
 * user, marks the transaction complete and confirms the purchase to the store. The reply's result
 * then spins the big-win wheel, the lobby wheel if one is in the scene, or just refreshes the chip
 * text.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.SceneScripts.Lobby;
using SimpleJson;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Buys consumable goods from the store. A paid purchase is kept in Storage until the server
    /// has checked its receipt and credited it, and stays pending in the store until then. The
    /// lobby's purchase bonus wheel and the big-win wheel are the buyers: the server's reply spins
    /// the one whose good was bought.
    /// </summary>
    public class PurchaseManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Assigned in Awake, so it is null before this component has awoken.
        /// </summary>
        public static PurchaseManager Instance { get; private set; }

        /// <summary>
        /// The store ids of the consumable goods on sale.
        /// </summary>
        public string[] ConsumableProductIds;

        /// <summary>
        /// Null until OnInitialized; BuyConsumable and the reply callback depend on it.
        /// </summary>
        private IStoreController storeController;

        void Awake()
        {
            Instance = this;
            // Kept across scene loads so purchases and server replies that finish after a level
            // change still reach this object.
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string productId in ConsumableProductIds)
            {
                builder.AddProduct(productId, ProductType.Consumable);
            }
            // Initialization completes later, in OnInitialized, which hands over the controller.
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyConsumable(string productId)
        {
            // Before initialization, or for an id that Start did not add, there is no product, so
            // the purchase is only logged.
            Product product = storeController == null ? null : storeController.products.WithID(productId);
            if (product == null)
            {
                Debug.Log("BuyConsumable: " + productId + " is not on sale");
                return;
            }
            storeController.InitiatePurchase(product);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            PurchaseReceipt receipt = JsonHelper.DeserializeObject<PurchaseReceipt>(product.receipt);
            // Only the economy's big-win wheel good counts as a big win; every other id goes to
            // the purchase bonus wheel route.
            bool bigWin = product.definition.id == EconomyController.Instance.Economy.bigWinWheel.pricing.goodId;
            var transaction = new JsonObject();
            transaction["receiptToken"] = receipt.TransactionID;
            // The transaction is stored and persisted before the server is contacted, so a
            // purchase not yet credited stays on record.
            Storage.Instance.AddTransaction(transaction, bigWin ? "bigWin" : "pbw");
            Storage.Instance.Persist();

            var msg = new JsonObject();
            msg["receipt"] = product.receipt;
            msg["goodId"] = product.definition.id;
            if (bigWin)
            {
                // The server is sent the win the big-win wheel was opened for.
                msg["winChips"] = PlayerDataManager.Instance.bigWinWheelManager.WinChips;
            }
            PomeloConnector.Instance.Execute(bigWin ? AppClient.BigWinWHeelPurchaseRoute : AppClient.PbwPurchaseRoute, msg, data =>
            {
                // On an error code nothing is confirmed, so the purchase stays pending in the
                // store and incomplete in Storage.
                if (!Code.IsOK(data))
                {
                    Debug.Log("Purchase " + receipt.TransactionID + " not credited, code " + Code.GetCode(data));
                    return;
                }
                UserController.Instance.UpdateUser(JsonHelper.DeserializeObject<User>(data["user"]));
                Storage.Instance.MarkTransactionComplete(receipt.TransactionID);
                Storage.Instance.Persist();
                // Confirmation comes only after the credit has been stored and persisted.
                storeController.ConfirmPendingPurchase(product);

                LuckyWheelResult result = JsonHelper.DeserializeObject<LuckyWheelResult>(data["result"]);
                AnalyticsManager.LogCompletedPurchase(result.chips, product.definition.id, AppClient.StoreType);
                PbwWheelManager wheel = FindObjectOfType<PbwWheelManager>();
                if (bigWin)
                {
                    PlayerDataManager.Instance.bigWinWheelManager.SpinWheel(result);
                }
                else if (wheel != null)
                {
                    wheel.SpinWheel(result);
                }
                else
                {
                    // With no wheel in the scene, the credited chips are only shown in the player
                    // bar.
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true);
                }
            });
            // Pending keeps the store from finishing the purchase until ConfirmPendingPurchase
            // runs in the reply callback.
            return PurchaseProcessingResult.Pending;
        }
    }
}
