using UnityEngine;

public class Item : MonoBehaviour {

	public int Row;
	public int Col;

	// A tap on a tile: the manager keeps it in ls_items under (Row, Col), marks it and takes the pick.
	void OnMouseDown () {
		ManagerControl manager = GameObject.Find ("ManagerControl").GetComponent<ManagerControl> ();
		if (manager.checkValue (Row, Col)) {
			manager.ls_items [new Vector2 (Row, Col)] = gameObject;
			Instantiate (manager.bgClick2, transform.position, Quaternion.identity);
			manager._tinhtoan (Row, Col);
		}
	}
}
