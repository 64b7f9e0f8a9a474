/*
 * Trigger that lifts every Rigidbody constraint from the vehicle that enters it, acting on the
 * root object of the entering collider. The player's vehicle is reported to TrafficManager as
 * losing control. AI and plain NPC vehicles are moved, with all their children, to the
 * dead-suspect layer, and AI ones are also reported as defeated.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoseCarControl : MonoBehaviour
{
	/// <summary>
	/// Walks the hierarchy with an explicit stack instead of recursion, setting the layer on the
	/// root and every descendant.
	/// </summary>
	public static void ChangeLayer(GameObject gameObject, int targetLayer)
	{
		Transform rootTransform = gameObject.transform;
		var list = new Stack<Transform>();
		list.Push(rootTransform);

		while (list.Count > 0)
		{
			Transform current = list.Pop();
			current.gameObject.layer = targetLayer;

			foreach (Transform child in current)
			{
				list.Push(child);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		GameObject vehicle = other.transform.root.gameObject;
		// The entering collider's own layer picks the branch, while the changes apply to its root;
		// colliders on any other layer are ignored.
		if (other.gameObject.layer == GameConstants.s_LayerPlayer)
		{
			MonoSingleton<TrafficManager>.Instance.PlayerLoseControl();
			vehicle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		}
		else if (other.gameObject.layer ==  GameConstants.s_LayerNPCAI)
		{
			ChangeLayer(vehicle, GameConstants.s_LayerSuspectDead);
			vehicle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			MonoSingleton<TrafficManager>.Instance.VehicleDefeated (vehicle.GetComponent<TrafficGameObject>().GetInfoId() , true);
		}
		else if (other.gameObject.layer == GameConstants.s_LayerNPC)
		{
			ChangeLayer(vehicle, GameConstants.s_LayerSuspectDead);
			vehicle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		}
	}
}
