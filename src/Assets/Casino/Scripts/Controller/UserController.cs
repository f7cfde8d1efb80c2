/*
 * Keeps the signed-in player's session and applies the rules that depend on that player. Awake
 * makes the component a scene-persistent singleton and records the device id. Start restores the
 * Facebook credentials and session token from Storage. RegisterUser loads the server's user
 * record, saves the credentials again and, for Facebook players, fetches the profile picture and
 * first name in coroutines. The ad and rating checks read that user record together with
 * EconomyController's ad settings and locally stored build and cancel markers.
 */
using System;
using System.Collections;
using System.Globalization;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Facebook.Unity;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.Controller {
  public class UserController : MonoBehaviour {
  	/// <summary>
  	/// These are the Storage keys. Save and load must use the same key for each value.
  	/// </summary>
  	private const string _FacebookAccessTokenString = "User_FacebookAccessToken";
    private const string _FacebookAccessTokenExpireTimeString = "User_FacebookAccessTokenExpireTime";
    private const string _FacebookIdString = "User_FacebookId";
    private const string _TokenString = "User_Token";
    private const string _buildVersionString = "Build_Version";
    private const string _lastCancelRating = "Last_Cancel_Rating";

    public string                   DeviceId;
    public String                   FacebookAccessToken;
    public String                   FacebookAccessTokenExpireTime;
    public String                   FacebookId;
    public Sprite                   facebookUserSprite;
    public string                   FirstName = string.Empty;
    public string                   Token;
    /// <summary>
    /// Stays null until RegisterUser runs. UpdateUser, CanUserSeeAds, GetFirstNDays and CanRateApp
    /// all dereference it.
    /// </summary>
    public User                     User { get; private set; }
    public static UserController    Instance { get; private set; }

    public int    EnterSlotCount;

    private void Awake() {
      Instance = this;
      DontDestroyOnLoad(this);
      Instance.DeviceId = SystemInfo.deviceUniqueIdentifier;
    }

    void Start () {
      EnterSlotCount = 2;
      bool isLoadSuccess = LoadFromStorage();
      Debug.Log("Facebook id:" + FacebookId);
      if (isLoadSuccess) {
        Debug.Log("Login data from storage success");
      }
    }

    void Update () {

		}

    /// <summary>
    /// The writes are queued through the Dispatcher, so the fields are read when the delegate runs,
    /// not when this method is called. Persist comes after all four saves so they are committed
    /// together.
    /// </summary>
    public void SaveToStorage(){
      Debug.Log("Save user data to storage");
      Dispatcher.Instance.Invoke(() =>{
        Storage.Instance.Save(_FacebookIdString, FacebookId);
    		Storage.Instance.Save(_FacebookAccessTokenString, FacebookAccessToken);
    		Storage.Instance.Save(_FacebookAccessTokenExpireTimeString, FacebookAccessTokenExpireTime);
    		Storage.Instance.Save(_TokenString, Token);
        Storage.Instance.Persist();
        Debug.Log("Complete!");
      });
    }

    /// <summary>
    /// The Facebook fields are loaded even when the token is missing. Only a non-empty token counts
    /// as a successful restore.
    /// </summary>
    public bool LoadFromStorage(){
      FacebookId = Storage.Instance.Get(_FacebookIdString);
      FacebookAccessToken = Storage.Instance.Get(_FacebookAccessTokenString);
      FacebookAccessTokenExpireTime = Storage.Instance.Get(_FacebookAccessTokenExpireTimeString);
      Token = Storage.Instance.Get(_TokenString);
      if (string.IsNullOrEmpty(Token)){
        return false;
      }
      return true;
    }

    /// <summary>
    /// Copies only the award timestamps and the player's level, exp, chips, vip and spent into the
    /// existing User. All other fields keep their current values.
    /// </summary>
    public void UpdateUser(User newUser)
    {
      User.awardTimeStamps.lastDailyAwardTimeStamp = newUser.awardTimeStamps.lastDailyAwardTimeStamp;
      User.awardTimeStamps.lastHourlyAwardTimeStamp = newUser.awardTimeStamps.lastHourlyAwardTimeStamp;
      User.awardTimeStamps.lastStoreAwardTimeStamp = newUser.awardTimeStamps.lastStoreAwardTimeStamp;
      User.awardTimeStamps.lastRatingAwardTimeStamp = newUser.awardTimeStamps.lastRatingAwardTimeStamp;
      User.player.level = newUser.player.level;
      User.player.exp = newUser.player.exp;
      User.player.chips = newUser.player.chips;
      User.player.vip = newUser.player.vip;
      User.player.spent = newUser.player.spent;
    }

    /// <summary>
    /// The token is stored and saved before the Facebook requests start. The profile requests are
    /// made only when a Facebook id was restored or set earlier.
    /// </summary>
    public void RegisterUser(JsonObject data) {
      User = JsonHelper.DeserializeObject<User>(data["user"]);
      Token = data["token"].ToString();
      SaveToStorage();
      //Check FB
      if (!string.IsNullOrEmpty(FacebookId)){
        StartCoroutine(LoadFacebookProfilePic());
        StartCoroutine(LoadFacebookProfile());
      }
    }

    /// <summary>
    /// LoadImageIntoTexture resizes the placeholder 128×128 texture to the downloaded image's size,
    /// so the sprite's rect is taken after loading. A pivot of Vector2.zero places the pivot at the
    /// bottom-left corner.
    /// </summary>
    private IEnumerator LoadFacebookProfilePic(){
      Debug.Log("Start getting profile pic");
      string facebookProfileImageUri = string.Format(AppClient.FacebookProfilePicApi, Instance.FacebookId);
      WWW request = new WWW(facebookProfileImageUri);
      Texture2D profileTexture = new Texture2D(128 , 128, TextureFormat.RGB24, false);
      yield return request;
      request.LoadImageIntoTexture(profileTexture);
      request.Dispose();
      facebookUserSprite = Sprite.Create(profileTexture, new Rect(0 , 0 , profileTexture.width , profileTexture.height), Vector2.zero);
    }

    /// <summary>
    /// The first name is the text before the first space, so "Ann Lee" gives "Ann". A name without
    /// a space is used whole.
    /// </summary>
    private IEnumerator LoadFacebookProfile()
    {
      string facebookProfileUri = string.Format(AppClient.FacebookProfileApi, Instance.FacebookId, Instance.FacebookAccessToken);
      WWW request = new WWW(facebookProfileUri);
      yield return request;
      string returnData = request.text;
      request.Dispose();
      Debug.Log(returnData);
      var facebookProfile = JsonConvert.DeserializeObject<FacebookProfileObj>(returnData);
      int spaceIndex = facebookProfile.Name.IndexOf(" ");
      FirstName = spaceIndex >= 0 ? facebookProfile.Name.Substring(0, spaceIndex) : facebookProfile.Name;
    }

    /// <summary>
    /// Blanks the saved credentials but leaves the User object and the sprite unchanged.
    /// </summary>
    public void ClearUser() {
      Token = string.Empty;
      FacebookAccessToken = string.Empty;
      FacebookId = string.Empty;
      FacebookAccessTokenExpireTime = string.Empty;
      SaveToStorage();
    }

    /// <summary>
    /// The checks run in this order. Any recorded spending hides ads. Missing settings show ads.
    /// Google Play settings are the default, and they are replaced only when StoreType equals the
    /// amazon value exactly. Days 0, 1 and 2 after registration check their own disable flags, and
    /// the lobby flag applies only when firstTimeOnThatDay is set. Every other day count shows ads.
    /// </summary>
    public bool CanUserSeeAds(bool firstTimeOnThatDay = false)
    {
      if (User.player.spent > 0)
      {
        return false;
      }
      
      // For example, a user registered 30 hours ago gets 1 here, so the day-2 flags apply.
      int firstNDay = GetFirstNDays();

      if (EconomyController.Instance.Economy.adsSettings == null)
      {
        return true;
      }
      
      DailyAdsSettings adsSetting = EconomyController.Instance.Economy.adsSettings.googleplayAds;
      
      if (AppClient.StoreType == AppClient.amazon)
      {
        adsSetting = EconomyController.Instance.Economy.adsSettings.amazonAds;
      }

      if (adsSetting == null)
      {
        return true;
      }
      
      if (firstNDay == 0)
      {
        if (adsSetting.disableDay1Ads)
        {
          return false;
        }
        if (firstTimeOnThatDay && adsSetting.disableDay1LobbyAds)
        {
          return false;
        }
      }
      else if (firstNDay == 1)
      {
        if (adsSetting.disableDay2Ads)
        {
          return false;
        }
        if (firstTimeOnThatDay && adsSetting.disableDay2LobbyAds)
        {
          return false;
        }
      }
      else if (firstNDay == 2)
      {
        if (adsSetting.disableDay3Ads)
        {
          return false;
        }
        if (firstTimeOnThatDay && adsSetting.disableDay3LobbyAds)
        {
          return false;
        }
      }
      return true;
    }
    
    /// <summary>
    /// TimeSpan.Days truncates, so only whole elapsed days are counted.
    /// </summary>
    public int GetFirstNDays()
    {
      DateTime registerDayClient = JsonHelper.ConvertJsonStringToDateTime(User.createdDateTime);
      DateTime currentDayClient = DateTime.UtcNow;

      return (currentDayClient - registerDayClient).Days;
    }

    public bool CanRateApp()
    {
      Debug.Log("************************************I am evaluated***************************");
      DateTime lastRatingTimeStamp = JsonHelper.ConvertJsonStringToDateTime(User.awardTimeStamps.lastRatingAwardTimeStamp);
      Debug.Log("Last rating is:"+lastRatingTimeStamp);
      Debug.Log("Utc Now is:" + DateTime.UtcNow);
      string storedBuild = Storage.Instance.Get(_buildVersionString);
      Debug.Log("Stored Build Version:" + storedBuild + ".");
      Debug.Log("Build Version:" + Application.version + ".");
      var lastCancelRatingString = Storage.Instance.Get(_lastCancelRating);
      // No stored cancel means nothing blocks the prompt on that account.
      var IsPromptRating = string.IsNullOrEmpty(lastCancelRatingString);
      if (!IsPromptRating){
        
        DateTime lastCancelRate;
        // A cancel blocks the prompt for 24 days. The time is stored in the invariant round-trip
        // form; one saved earlier in the device's culture is read in that culture, and one that
        // neither reads blocks nothing.
        if (!DateTime.TryParseExact(lastCancelRatingString, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out lastCancelRate))
        {
          DateTime.TryParse(lastCancelRatingString, out lastCancelRate);
        }
        Debug.Log("Last cancel rate time:"+lastCancelRate);
        IsPromptRating = (DateTime.UtcNow - lastCancelRate >= TimeSpan.FromDays(24));
      }
     
      // All three conditions must hold: at least 24 hours since the last rating award, a build
      // version other than the one RateAppComplete stored, and no blocking cancel.
      return (DateTime.UtcNow - lastRatingTimeStamp >= TimeSpan.FromHours(24)&&(!Application.version.Equals(storedBuild) && IsPromptRating));
    }

    public void RateAppComplete()
    {
      // Storing the current version suppresses the prompt until the app version changes.
      Storage.Instance.Save(_buildVersionString, Application.version);
    }

    public void CancelRate()
    {
      // Writes the same invariant "o" format that CanRateApp parses first.
      Storage.Instance.Save(_lastCancelRating, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
    }
  }
}
