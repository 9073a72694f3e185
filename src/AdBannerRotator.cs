/*
 * Downloads an XML ad list once at start, stores each ad's fields in parallel public lists, then
 * keeps swapping a randomly chosen ad image onto the attached sprite renderer and opens that ad's
 * link when the sprite is clicked. Start launches getData, and a successful parse sets isNetword,
 * which lets Update start Loadfromweb every rateOfTime seconds. Loadfromweb writes the index to
 * value and OnMouseDown reads it, so a click opens the link of the ad picked most recently, even
 * if its image did not load.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;


public class AdBannerRotator : MonoBehaviour {

	/// <summary>
	/// Index of the ad last picked by Loadfromweb, shared with OnMouseDown.
	/// </summary>
	private int value;
	SpriteRenderer ImageView;
	public SpriteRenderer backgroundRenderer;
	public String url;
	public List<String> datum;
	public List<String> description;
	public List<String> photo;
	public List<String> link_store;
	public bool isNetword;
	float nextSecond;
	/// <summary>
	/// Seconds between image changes, taken from the feed's message field; Update moves nextSecond
	/// forward by this amount.
	/// </summary>
	float rateOfTime;
	Sprite shown;
	public String fallbackImageUrl = "http://s3.adserver.example/uploads/media/game/icon-ball-crush1.png";

	void Start(){
		ImageView = GetComponent<SpriteRenderer>();

		StartCoroutine(getData());

	}
	void Update(){

		if (isNetword == true) {
			if (Time.time > nextSecond) {
				nextSecond = Time.time + rateOfTime;
				StartCoroutine (Loadfromweb ());

			}
		}
	}

	IEnumerator Loadfromweb(){
		yield return new WaitForSeconds (1);

		// The integer overload of Range excludes the upper bound, so with 4 links the index is 0
		// to 3; it is drawn from link_store but also indexes photo, so both lists need equal
		// length.
		value = UnityEngine.Random.Range (0, link_store.Count);

		string url1 = photo[value];
		WWW www = new WWW(url1);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			Texture2D texture = www.texture;
			this.ImageView.sprite = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new UnityEngine.Vector2(0.5f, 0.5f));
			// The previous sprite and its texture are destroyed only after the new one is
			// assigned, so one downloaded texture stays alive at a time.
			if (shown != null) {
				Destroy (shown.texture);
				Destroy (shown);
			}
			shown = this.ImageView.sprite;
		}
		www.Dispose ();
	}

	IEnumerator getData(){
		url =  "http://s3.adserver.example/api/ads/list?gstore_id=1&skey=YOUR_API_KEY";
		WWW www = new WWW(url);
		yield return www;

		// check for errors
		if (string.IsNullOrEmpty(www.error))
		{
			XmlDocument _doc = new XmlDocument();
			_doc.XmlResolver = null;
			_doc.LoadXml(www.text);
			// The root element's children are read by position: index 1 is the status, index 2 the
			// interval and index 3 the list of ad entries.
			XmlNodeList list = _doc.LastChild.ChildNodes;
			String status = list[1].ChildNodes[0].InnerText;
			print ("status "+status);
			PlayerPrefs.SetString("status",status);

			String message = list[2].ChildNodes[0].InnerText;
			PlayerPrefs.SetString("message",message);
			rateOfTime = int.Parse(message);
			print ("message "+message);


			XmlNode datanode = list[3];

			for(int u=0; u<list [3].ChildNodes.Count; u++){

				XmlNodeList data2 = datanode.ChildNodes[u].ChildNodes;
				print (data2.Count);

				for(int u2=0;u2<data2.Count; u2++){

					String text = datanode.ChildNodes[u].ChildNodes[u2].InnerText;

					// An entry's child position picks its list: 0 datum, 1 description, 2 photo, 3
					// link_store; any further children are ignored.
					switch(u2){
					case 0:
						datum.Add (text);
						break;
					case 1:
						description.Add (text);
						break;
					case 2:
						photo.Add (text);
						break;
					case 3:
						link_store.Add (text);
						break;
				
					}
				}
			}
			isNetword = true;
			www = new WWW(fallbackImageUrl);
			StartCoroutine(Loadfromweb());

		}
		else
		{
			print("Error downloading: " + www.error);
		}
	}
	void OnMouseDown()
	{
		if (isNetword == true) {
			String valueLink = link_store [value];
			Application.OpenURL (valueLink);
	
		}else{
			Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
		}
		
	}

}
