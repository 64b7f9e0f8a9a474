/*
 * Stores a position in a root transform's local space and a rotation as Euler angles. Positions
 * convert to world space through the root, including its scale; the rotation is kept and returned
 * as given, not relative to the root.
 */
using UnityEngine;

[System.Serializable]
public class HandleCoordinates
{
	[SerializeField]
	private Vector3 m_handlePosition;
	[SerializeField]
	private Vector3 m_handleRotation;
	GameObject		m_objectPrefab;

	public Vector3 GetWorldPosition(Transform root)
	{
		return root.TransformPoint(m_handlePosition);
	}

	public Quaternion GetRotation()
	{
		return Quaternion.Euler(m_handleRotation);
	}

	public void SetPosition(Transform root, Vector3 objectPos)
	{
		m_handlePosition = root.InverseTransformPoint(objectPos);
	}

	public void SetRotation(Quaternion objectRot)
	{
		m_handleRotation = objectRot.eulerAngles;
	}

	public Vector3 HandlePosition
	{
		get{return m_handlePosition;}
		set{m_handlePosition = value;}
	}

	public Quaternion HandleRotation
	{
		get {return Quaternion.Euler(m_handleRotation);}
		set {m_handleRotation = value.eulerAngles;}
	}
}
