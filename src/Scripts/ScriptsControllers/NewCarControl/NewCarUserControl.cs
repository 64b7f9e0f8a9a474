/*
 * Turns touch or left-mouse input into car steering and handbrake control. Each frame DoUpdate
 * runs CircleInput, which reads the first touch or the mouse and measures that point against a
 * virtual circle. The circle's center sits half the reference width in from the bottom-left
 * corner. When the point lies beyond the inner limit, CircleInput passes its raw pixel position to
 * the car's Rotate. CircleInput also sets m_activeInputHandbrake, which FixedUpdate applies every
 * physics step, so the car brakes while nothing is pressed.
 */
using UnityEngine;

[RequireComponent(typeof(NewCarControl))]
public class NewCarUserControl : UpdateManagerBehaviour
{
	private NewCarControl m_carController;		// the car controller we want to use

	private float m_activeInputHandbrake;

	float m_inputX;
	float m_inputY;

	float m_circleDeadzoneFactor;
	public float m_circleCenterX { get; private set; }
	public float m_circleCenterY { get; private set; }
	public float m_pixelX { get; private set; }
	public float m_pixelY { get; private set; }
	float m_circleMaxRadius;
	float m_circleMinLimit;
	float m_circleMaxLimit;
	float m_circleInputMagnitude;
	float m_circleLimitFactor = 0.9f;
	Vector2 m_circleInputDirection;

	private void Awake()
	{
		// The car holds full brake until CircleInput first sees a press.
		m_activeInputHandbrake = 1;

		float radiusRefWidth;
		if(Input.touchSupported)
			radiusRefWidth = Screen.currentResolution.width;
		else
			radiusRefWidth = Screen.width;
		// On touch devices the device resolution width is used instead of the window width. A
		// 1080-pixel width gives radius 540, a center at (540, 540) and an outer limit of 486
		// pixels with the 0.9 factor.
		m_circleMaxRadius = radiusRefWidth * 0.5f;
		m_circleCenterX = m_circleMaxRadius;
		m_circleCenterY = m_circleMaxRadius;
		m_circleMinLimit = m_circleMaxRadius * m_circleDeadzoneFactor;
		m_circleMaxLimit = m_circleMaxRadius * m_circleLimitFactor;


		m_carController = GetComponent<NewCarControl>();
	}

	public override void DoUpdate (float deltaTime)
	{
		SmoothFollowcam.CarInputIsActive = CircleInput ();
	}

	// Fixed update is called in sync with physics
	private void FixedUpdate()
	{
		m_carController.Brake(m_activeInputHandbrake);
	}

	private bool CircleInput()
	{
		bool inputActive = false;

		// With no main camera nothing is read, and the handbrake value from the previous call
		// stays in force.
		if (Camera.main == null)
			return inputActive;

		// Cleared on every call so that the Rotate check below stays false when nothing is
		// pressed.
		m_circleInputDirection = Vector2.zero;
		m_circleInputMagnitude = 0.0f;

		// && binds tighter than ||, so this reads as (touch supported and touching) or left mouse
		// held; a touch takes priority over the mouse below.
		if (Input.touchSupported
			&& Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			inputActive = true;

			if (Input.touchSupported && Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);
				m_inputX = touch.position.x;
				m_inputY = touch.position.y;
			}
			else
			{
				m_inputX = Input.mousePosition.x;
				m_inputY = Input.mousePosition.y;
			}

			m_pixelX = m_inputX;
			m_pixelY = m_inputY;

			m_circleInputDirection.x = m_circleCenterX - m_inputX;
			m_circleInputDirection.y = m_circleCenterY - m_inputY;
			m_circleInputMagnitude = m_circleInputDirection.magnitude;
			// Inside the inner limit the input counts as a deadzone: no direction and zero
			// strength.
			if (m_circleInputMagnitude < m_circleMinLimit)
			{
				m_circleInputMagnitude = 0.0f;
				m_circleInputDirection = Vector2.zero;
			}
			else
			{
				m_circleInputDirection /= m_circleInputMagnitude;
				// Rescales the distance so the inner limit maps to 0 and the outer limit to 1,
				// then clamps; in the 1080 example any touch 486 pixels or more from center gives
				// full strength.
				m_circleInputMagnitude = (m_circleInputMagnitude - m_circleMinLimit) / (m_circleMaxLimit - m_circleMinLimit);
				m_circleInputMagnitude = Mathf.Clamp01(m_circleInputMagnitude);
			}
			m_inputX = m_circleInputDirection.x * m_circleInputMagnitude;
			m_inputY = m_circleInputDirection.y * m_circleInputMagnitude;

			// Any press releases the handbrake, including one inside the deadzone.
			m_activeInputHandbrake = 0.0f;
		}
		else
		{
			m_activeInputHandbrake = 1.0f;
		}

		// Steering happens only beyond the inner limit, and Rotate receives the screen pixel
		// position rather than the scaled vector.
		if (m_circleInputMagnitude > 0.0f)
		{
			m_carController.Rotate(m_pixelX, m_pixelY);
		}

		return inputActive;
	}
}
