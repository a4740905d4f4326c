/*
 * Spawns a blood splat where an object tagged Head hits this wall faster than 2 units per second.
 */
using UnityEngine;

public class WallCollisionController: MonoBehaviour {
	public GameObject bloodSprayPrefab;

	void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.CompareTag("Head")) {
			if(Mathf.Abs(coll.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude) > 2) {
				float magnitude = Mathf.Abs(coll.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude);
				ContactPoint2D contact = coll.contacts[0];
				Quaternion rotation = Quaternion.FromToRotation(Vector3.down, contact.normal);
				Vector2 position = contact.point;
				GameObject splat = Instantiate(bloodSprayPrefab, position, rotation);
				// The splat grows with impact speed; at speed 10 it is scaled 0.8 by 0.7.
				splat.transform.localScale = new Vector3(0.3f + (magnitude/20),0.2f + (magnitude/20),1);
			}
		}
	}
}
