/*
 * Requests an interstitial ad once the saved flag isShowFullAdmob is 1 and a saved ad unit id
 * exists, and shows it when another script calls ShowInterstitial or show2 on the static showPopup
 * instance.
 */
using UnityEngine;

public class showAdMobFull : MonoBehaviour {

	public static showAdMobFull showPopup;
	bool ischeck; 
	public void ShowInterstitial(){

			if (AdMobAndroid.isInterstitalReady ()) {
				AdMobAndroid.displayInterstital ();
			}
			ischeck = false;

	}
	public void show2(){
			
			if (AdMobAndroid.isInterstitalReady ()) {
				AdMobAndroid.displayInterstital ();
			}
			ischeck = false;
		
	}
	void Awake(){
		showPopup = this;
	}
	void Update(){
		int ischeckScene = PlayerPrefs.GetInt ("isShowFullAdmob", 0);
		// ischeck stops repeated requests each frame; both show methods clear it so a new request
		// follows.
		if (ischeckScene == 1 && !ischeck) {
			if (PlayerPrefs.GetString ("admob_popup") != null && PlayerPrefs.GetString ("admob_popup") != string.Empty) {
				if (!AdMobAndroid.isInterstitalReady ()) {
					AdMobAndroid.requestInterstital (PlayerPrefs.GetString ("admob_popup"));
				}
				ischeck = true;
			} else
				ischeck = true;
		}
	}
}
