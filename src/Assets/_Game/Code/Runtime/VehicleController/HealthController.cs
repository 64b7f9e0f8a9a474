using UnityEngine;

// The player car's health: damage (none while invincible), healing, the HUD health bar, and death, which
// fails the mission.
public class HealthController : MonoBehaviour
{
	public static string s_damagePropertyColorName = "_DamageColor";

	[SerializeField] private int m_maxHealth = 100;
	[SerializeField] private Renderer m_renderer;

	private int m_currentHealth;
	private bool m_invincible;
	private GameObject m_invincibleFX;

	private void Awake()
	{
		m_currentHealth = m_maxHealth;
	}

	public static int GetDamageReceived(int baseDamage, Vector3 velocity, Vector3 otherVelocity)
	{
		return baseDamage;
	}

	public Renderer GetRenderer()
	{
		return m_renderer;
	}

	public int GetCurrentHealth()
	{
		return m_currentHealth;
	}

	public float GetHealthRatio()
	{
		return m_maxHealth > 0 ? (float)m_currentHealth / m_maxHealth : 0f;
	}

	public void SetMaxHealth(int maxHealth)
	{
		m_maxHealth = maxHealth;
		m_currentHealth = maxHealth;
	}

	public void SetCurrentHealth(int health)
	{
		m_currentHealth = Mathf.Clamp(health, 0, m_maxHealth);
	}

	public void SetInvincible(bool invincible)
	{
		m_invincible = invincible;
	}

	public void SetInvincible(bool invincible, bool showFX)
	{
		m_invincible = invincible;
		if (!showFX)
		{
			return;
		}
		if (invincible && m_invincibleFX == null)
		{
			m_invincibleFX = Instantiate(MonoSingleton<HUDManager>.Instance.m_invinsibleFXPrefab, transform);
		}
		else if (!invincible && m_invincibleFX != null)
		{
			Destroy(m_invincibleFX);
			m_invincibleFX = null;
		}
	}

	public void ApplyDamage(int damage)
	{
		if (m_currentHealth <= 0 || (m_invincible && damage > 0))
		{
			return;
		}
		SetHealth(m_currentHealth - damage);
	}

	public void AddHealth(int health)
	{
		if (m_currentHealth > 0)
		{
			SetHealth(m_currentHealth + health);
		}
	}

	public void AddHealthFactor(float factor)
	{
		AddHealth(Mathf.RoundToInt(m_maxHealth * factor));
	}

	public void KillPlayer()
	{
		if (m_currentHealth > 0)
		{
			SetHealth(0);
		}
	}

	private void SetHealth(int health)
	{
		m_currentHealth = Mathf.Clamp(health, 0, m_maxHealth);
		MonoSingleton<HUDManager>.Instance.UpdateHealthBar(GetHealthRatio());
		if (m_currentHealth > 0)
		{
			return;
		}
		gameObject.layer = GameConstants.s_LayerPlayerDead;
		Instantiate(MonoSingleton<GameManager>.Instance.m_playerDefeatedFXPrefab, transform.position, Quaternion.identity);
		MonoSingleton<MissionHandler>.Instance.MissionFailed();
	}
}
