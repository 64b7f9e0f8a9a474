/*
 * Destroys its GameObject in Awake, so the object is removed as soon as it loads.
 */
using UnityEngine;

public class DestroyInMaster : MonoBehaviour
{
	void Awake()
	{
		Destroy(gameObject);
	}
}
