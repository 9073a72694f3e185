/*
 * Drains an image fill bar at IncreaseAmount per second and, when it empties, ends the round by
 * disabling item colliders and three named buttons, showing the game-over object and showing an
 * interstitial.
 */
using UnityEngine;
using UnityEngine.UI;

public class timebar : MonoBehaviour { 

	public Image DeathTimerBar;
	public float IncreaseAmount;
	public GameObject gameover;
	private bool isTimer = true;

	void Start () {
		isTimer = true;
	}
	
	// Update is called once per frame
	void Update () {
		DeathTimerBar.fillAmount -= IncreaseAmount * Time.deltaTime;
		// fillAmount is clamped at 0, so the exact comparison holds; isTimer keeps this block to
		// one run.
		if (isTimer && DeathTimerBar.fillAmount == 0) {

			GameObject[] obj = GameObject.FindGameObjectsWithTag ("item");
			foreach(GameObject entry in obj) {
				entry.GetComponent<BoxCollider2D> ().enabled = false;
			}

			gameover.SetActive (true);
				showAdMobFull.showPopup.ShowInterstitial ();
			GameObject btnReset = GameObject.Find ("btnReset");
			GameObject btnSearch4 = GameObject.Find ("btnSearch4");
			GameObject btnPause2 = GameObject.Find ("btnPause2");

			btnReset.GetComponent<Button> ().enabled = false;
			btnSearch4.GetComponent<Button> ().enabled = false;
			btnPause2.GetComponent<Button> ().enabled = false;
	
	

			isTimer = false;
		}
	}
}
