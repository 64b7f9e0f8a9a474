using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Long-press tooltip. The static m_activeTooltip keeps at most one tooltip on screen across
/// instances.
/// </summary>
public class Tooltip : MonoBehaviour
{
		// Path to the shared tlooltip prefab
		private const string m_cTooltipGOPrefabPath = "TooltipMessage";
		// Height of the tooltip on the screen (0.0f - 1.0f)
		// Used since with help this tooltip moves a lot
		private const float m_cTooltipScreenHeightFactor = 0.91f;
		[SerializeField] private string m_textKey;
		[SerializeField] private float m_delay;

		private GameObject m_tooltipGO;
		private bool m_isTooltipVisible = false;
		// In case the tooltip is visible, we need to wait for the first
		// touch lift before we dismiss the tooltip on new touch
		private bool m_isWaitingForLongClick = false;
		// Current active tooltip
		private static Tooltip m_activeTooltip;

		private void Awake ()
		{
				// Add a Touch Listener (listens to a long press)
				TouchListener touchListener = gameObject.AddComponent<TouchListener> ();
				// A delay of 0 or less keeps the TouchListener's own trigger time.
				if (m_delay > 0) {
						touchListener.SetTimeToTrigger (m_delay);
				}
				touchListener.OnHold = (go) => {
						OnTouchHold ();
				};
		}

		private GameObject GetTooltipGO ()
		{
				// Create the tooltip from asset path
				GameObject tooltipGOPrefab = (GameObject)Resources.Load (m_cTooltipGOPrefabPath);
				// Each call instantiates a new tooltip, and OnTooltipDismiss destroys it.
				m_activeTooltip = this;
				m_tooltipGO = Instantiate (tooltipGOPrefab);
				// Move background to the input position
				Transform bg = m_tooltipGO.transform.GetChild (0);
				float yPos = GetInputYPosition ();
				bg.position = new Vector2 (bg.position.x, yPos);
				return m_tooltipGO;
		}

		private float GetInputYPosition ()
		{
				float yPos = 0f;
				if (Input.touchSupported && Input.touchCount > 0) {
						// Uses the newest touch. Heights above 0.91 of the screen are clamped,
						// e.g. on a 1000-pixel screen, y 950 becomes 910.
						yPos = Input.GetTouch (Input.touchCount - 1).position.y;
				} else {
						yPos = Input.mousePosition.y;
				}
				return yPos > Screen.height * m_cTooltipScreenHeightFactor
						? Screen.height * m_cTooltipScreenHeightFactor
						: yPos;
		}

		// Listen to a touch release to destroy the tooltip
		private void Update ()
		{
				if (!m_isTooltipVisible) {
						return;
				} else if (m_isWaitingForLongClick) {
						// Stays put while the press that opened the tooltip is held. After
						// release, the next press dismisses it.
						if (!(Input.touchSupported && Input.touchCount == 1 || Input.GetMouseButton (0))) {
								m_isWaitingForLongClick = false;
						} else {
								return;
						}
				} 
				if ((Input.touchSupported && Input.touchCount > 0) || Input.GetMouseButton (0)) {
						OnTooltipDismiss ();
				}
		}
		// Function triggered by the long press event
		private void OnTouchHold ()
		{
				// Ignore if the tooltip is already visible
				if (m_isTooltipVisible) {
						return;
				}
				// Set tooltip as visible
				m_isTooltipVisible = true;
				// Closes another instance's tooltip before this one is created.
				if (m_activeTooltip != null && m_activeTooltip != this) {
						m_activeTooltip.OnTooltipDismiss ();
				}
				// Create tooltip dialog and set text
				GameObject tooltipGO = GetTooltipGO ();
				tooltipGO.GetComponentInChildren<Text> ().text = I2.Loc.ScriptLocalization.Get (m_textKey);
				// The tooltip will be visible until the player stops pressing,
				// for now, just wait until the touch phase is ended
				m_isWaitingForLongClick = true;
				// Disable own button
				Button button = GetComponent<Button> ();
				// The button is disabled so releasing the long press does not also register as a
				// click.
				if (button != null) {
						button.enabled = false;
				}
		}

		private void OnTooltipDismiss ()
		{
				// If the tooltip exists, dismiss it
				if (m_tooltipGO != null) {
						m_isTooltipVisible = false;
						m_activeTooltip = null;
						// Enable main button
						Button button = GetComponent<Button> ();
						if (button != null) {
								button.enabled = true;
						}
						// Destroy the tooltip
						Destroy (m_tooltipGO);
						m_tooltipGO = null;
				}
		}
}
