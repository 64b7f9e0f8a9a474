using UnityEngine;

// Dirties a car's material by blending its damage colour toward the dirt colour.
public class CarDirtController : MonoBehaviour
{
	[SerializeField] private Color m_dirtColor = new Color(0.3f, 0.2f, 0.05f, 1f);

	public void ApplyDirt(float amount, Material material)
	{
		string property = HealthController.s_damagePropertyColorName;
		material.SetColor(property, Color.Lerp(material.GetColor(property), m_dirtColor, amount));
	}
}
