using System;
using PoolSystem;
using UnityEngine;

/// <summary>
/// Component which represents any of the training objects.
/// </summary>
public class TrainingElement : MonoBehaviour
{
    /// <summary>
    /// Receives the element and its id, and returns true when the touch counts.
    /// </summary>
    public Func<TrainingElement, int, bool> m_touchedFunction;
    public TrainingElementType m_elementType;

    public bool m_restartElement;
    public int m_hitPoints;
    public float m_actionRadius;
    public float m_actionRadiusTime;
    public Animation m_animationComponent;

    [SerializeField]
    private GameObject m_touchedEffect;

    private bool m_touched;
    private Collider m_collider;
    private Rigidbody m_rigidbody;

    /// <summary>
    /// Stays -1 until SetElementId is called, and all touches are ignored until then.
    /// </summary>
    private int m_elementId = -1;

    void Start()
    {
        m_collider = GetComponent<Collider>();
        m_rigidbody = GetComponent<Rigidbody>();
    }

    public void SetElementId (int elementId) { m_elementId = elementId; }

    /// <summary>
    /// Checks if the player entered the trigger area to call the touched function.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // After a counted touch, further contacts are ignored until DoRestart.
        if (m_touched || m_elementId < 0) return;

        if (other.gameObject.layer == GameConstants.s_LayerPlayer)
        {
            bool touched = DoTouch();
            if (touched && m_collider != null)
            {
                // Only the trigger path disables the collider. After a hit through
                // OnCollisionEnter, the collider stays enabled.
                m_collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Checks if the player hit the element to call the touched function.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (m_touched || m_elementId < 0) return;

        if (collision.gameObject.layer == GameConstants.s_LayerPlayer)
        {
            DoTouch();
        }
    }

    /// <summary>
    /// Calls the touched function, and changes the element in that case.
    /// </summary>
    bool DoTouch()
    {
        bool touched = false;
        if (m_touchedFunction != null)
        {            
            touched = m_touchedFunction(this, m_elementId);
            if (touched)
            {
                m_touched = true;
                if (m_touchedEffect != null)
                {
                    GameObject change = PoolManager.Instance.GetInstance(m_touchedEffect);
                    change.SetActive(true);
                    change.transform.position = gameObject.transform.position;
                    change.GetComponent<PoolInstanceListener>().ReleaseAfterTime(3, false);
                }
            }
        }
        return touched;
    }

    /// <summary>
    /// Sets back  all the props that may be needed for restarting the element.
    /// </summary>
    public void DoRestart()
    {
        // Elements without m_restartElement stay touched permanently.
        if (m_restartElement)
        {
            m_touched = false;
            if (m_collider != null)
            {
                m_collider.enabled = true;
            }

            if (m_rigidbody != null)
            {
                // Only linear velocity is reset. Position and angular velocity are kept.
                m_rigidbody.velocity = Vector3.zero;
            }
        }
    }
}
