using UnityEngine;

public class settingMusicgame : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// A value of 1 mutes; a missing key reads as 0, so sound plays.
		int statemusic= PlayerPrefs.GetInt("state_music",0);
		if (statemusic == 1) {
			this.gameObject.GetComponent<AudioSource> ().mute =true ;
		} else {
			this.gameObject.GetComponent<AudioSource> ().mute =false ;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
