/*
 * Holds the client's configuration as public static string fields: economy and app version labels,
 * platform and store identifiers, server route names grouped by feature, gateway endpoints, Graph
 * API URL templates and asset base URIs. No logic runs here. Other code reads these fields
 * directly. Because none of them is readonly or const, any code can reassign one at runtime, and
 * every later reader then sees the new value.
 */
using AudienceNetwork;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System.Net.Sockets;

namespace Assets.Casino.Scripts.Common
{
    public class AppClient
    {
        //Economy
        public static string EconomyVersion = "1.0.0";
        //App
        public static string AppVersion = "1.0.3";
        /// <summary>
        /// Platform is a plain literal and not one of the three store names below, so changing
        /// StoreType does not change it.
        /// </summary>
        public static string Platform = "android";
        public static string ios = "ios";
        public static string googleplay = "googleplay";
        public static string amazon = "amazon";
        /// <summary>
        /// Takes the value googleplay holds when the class is initialized. Reassigning googleplay
        /// afterwards leaves StoreType unchanged, because the field stores the string itself and
        /// not a link to the other field.
        /// </summary>
        public static string StoreType = googleplay;

        #region Server API

        /// <summary>
        /// Every route constant in this region is a three-part dotted name of the same form.
        /// </summary>
        public static string GatewayRoute = "gate.gateHandler.queryEntry";
        public static string ConnectorLoginRoute = "connector.entryHandler.login";
        public static string ConnectorTokenLoginRoute = "connector.entryHandler.tokenLogin";
        // Game API
        public static string GatewayEndpoint = "127.0.0.1:3014";
        /// <summary>
        /// GatewayEndpoint is only host and port with no scheme, while this is a full HTTP URL that
        /// includes a path.
        /// </summary>
        public static string HttpGatewayEndpoint = "http://203.0.113.10:5001/gateway";

        //Notification api
        public static string GetNotificationRoute = "user.notificationHandler.getServerNotes";

        // Economy api
        public static string GetEconomyRoute = "slot.economyHandler.getEconomy";

        // Award (Daily + Hourly) api
        public static string GetUserDailyAwardRoute = "user.awardHandler.getUserDailyAward";
        public static string GetUserHourlyAwardRoute = "user.awardHandler.getUserHourlyAward";
        public static string GetUserStoreAwardRoute = "user.awardHandler.getUserStoreAward";
        public static string GetUserAdsAwardRoute = "user.awardHandler.getUserAdsAward";
        public static string GetUserLevelAwardRoute = "user.awardHandler.getUserLevelAward";
        public static string GetUserRatingAwardRoute = "user.awardHandler.getUserRatingAward";
        // Vip api
        public static string VipOverview = "user.purchaseHandler.vipOverview";

        // Leaderboard api
        public static string GetLeaderboardRoute = "user.leaderboardHandler.getLeaderboard";
        //Store api
        public static string ListShopGoods = "user.purchaseHandler.listShopGoods";
        public static string PurchaseRoute = "user.purchaseHandler.purchase";
        public static string ListFestivalShop = "user.purchaseHandler.listFestivalShop";
        public static string FestivalPurchaseRoute = "user.purchaseHandler.festivalPurchase";
        public static string ListTimelyOfferV2 = "user.purchaseHandler.listTimelyOfferV2";
        public static string TimelyOfferV2Route = "user.purchaseHandler.timelyOfferV2";
        public static string BigWinWHeelPurchaseRoute = "user.purchaseHandler.bigWinPurchase";
        public static string PbwPurchaseRoute = "user.purchaseHandler.pbwPurchase";
        public static string TestPbwPurchaseRoute = "user.purchaseHandler.testpbwPurchase";
        public static string GetClientPbwWheelRoute = "user.purchaseHandler.getClientPbwWheel";

        // Slot api
        public static string SlotSpinRoute = "slot.slotHandler.spin";
        public static string SlotGetProgressiveBonus = "slot.slotHandler.getProgressiveBonus";
        public static string SlotGetChallengeRoute = "slot.slotHandler.getChallenge";

        // Tournament
        public static string TournamentStartRoute = "user.tournamentHandler.startPeriod";
        public static string TournamentCurrentRankByIdRoute = "user.tournamentHandler.currentRankById";
        public static string TournamentCompleteRoute = "user.tournamentHandler.completedRank";

        // Social API
        public static string FacebookProfilePicApi = "https://graph.facebook.com/{0}/picture?type=small";
        /// <summary>
        /// Format templates: {0} takes the Graph object id and {1} the access token, in that order.
        /// The picture template above needs only {0}.
        /// </summary>
        public static string FacebookProfileApi = "https://graph.facebook.com/{0}?access_token={1}";
        /// <summary>
        /// The share template also fills {0} and {1}, and already carries a fixed link query
        /// parameter in the string.
        /// </summary>
        public static string FacebookShareApi = "https://graph.facebook.com/{0}/feed?access_token={1}&link=support.example";

        // AssetBundle API
        public static string AssetBundleURI = "https://assets.example/assetbundle/v3/";

        //URI
        public static string PlayTableURI = "https://assets.example/playtable/v1/";

        #endregion

    }
}
