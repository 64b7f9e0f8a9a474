/*
 * Destroys its own GameObject in Start, so nothing here outlives its first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour
{
	[SerializeField] private TextAsset m_versionFile;

	void Start () 
	{
		Destroy(this.gameObject);
	}
}
