/*
 * When something tagged HeavyCar, or LightCar while LightCar is enabled, enters the trigger, every
 * child rigidbody stops being kinematic.
 */
using UnityEngine;

public class TriggerBoxes : MonoBehaviour 
{	
	Rigidbody [] bodys;
	
	public bool HeavyCar =true;
	public bool LightCar = false;
	
	void Start () 
	{
		bodys = GetComponentsInChildren<Rigidbody>();						
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if(collider.GetComponent <Collider>().tag == "HeavyCar" || (collider.GetComponent <Collider>().tag == "LightCar" && LightCar)  )
		{
			for(int i=0;i<bodys.Length;i++)
			{
				bodys[i].isKinematic=false;	
			}
		}
	}
}
