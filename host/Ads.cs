// The host's part of the ads: AdsManager among the first level's persistent objects, and what the lobby does with ads.
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using UnityEngine;

namespace Host
{
    public static partial class Game
    {
        /// <summary>AdsManager on its own persistent object; AppLovin's events find it by this object's name.</summary>
        private static void BuildAds(Transform unused)
        {
            Ui.Root("AdsManager", t => t.gameObject.AddComponent<AdsManager>());
        }

        /// <summary>The lobby readies the rewarded videos, so its video button has one to show.</summary>
        private static void PreloadLobbyAds(Transform lobby)
        {
            AdsManager.Instance.PreloadRewardedAds();
        }

        /// <summary>
        /// The lobby's interstitial: shown only where the economy's day rules let this player see ads;
        /// firstTimeOnThatDay marks the player's first visit to the lobby that day.
        /// </summary>
        public static bool ShowInterstitial(bool firstTimeOnThatDay)
        {
            return UserController.Instance.CanUserSeeAds(firstTimeOnThatDay) && AdsManager.Instance.ShowInterstitials(AdsManager.LobbyScreen);
        }
    }
}
