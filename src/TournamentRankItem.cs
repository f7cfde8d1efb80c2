/*
 * Fills one ranking row: points with thousands separators, the rank as "#" plus its number, and an
 * avatar, with extra handling for the current user.
 */
using Assets.Casino.Scripts.Controller;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRankItem : MonoBehaviour
{

    public Text PointText;

    public Text RankText;

    public Image ProfileImg;

    public Image FacebookImg;

    public Text WinToRankText;

    /// <summary>
    /// Only the current user with zero points sees WinToRankText in place of the rank. The current
    /// user's avatar comes from UserController or the "defaultUser" resource; other avatars come
    /// from a resource named after their Facebook id. ProfileImg is shown only for the current
    /// user.
    /// </summary>
    public void SetRank(int rank, long point, int userId, string facebookId, bool isCurrentUser = false) {
        if (point == 0 && isCurrentUser) {
            WinToRankText.gameObject.SetActive (true);
            RankText.gameObject.SetActive (false);
        } else {
            WinToRankText.gameObject.SetActive (false);
            RankText.gameObject.SetActive (true);
        }

        PointText.text = point.ToString ("#,##0");

        RankText.text = "#" + rank.ToString ();

        if (isCurrentUser) {
            Debug.Log ("I am called");
            if (UserController.Instance.facebookUserSprite != null) {
                FacebookImg.sprite = UserController.Instance.facebookUserSprite;
            } else {
                FacebookImg.sprite = Resources.Load<Sprite> ("defaultUser");
            }
        } else {
            FacebookImg.sprite = Resources.Load<Sprite>("fbIcons/" + facebookId);
        }


        if (isCurrentUser) {
            ProfileImg.gameObject.SetActive (true);
        } else {
            ProfileImg.gameObject.SetActive (false);
        }
    }

	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	}
}
