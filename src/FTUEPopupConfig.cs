/*
 * Fills a tutorial popup's title, description, speaker image and button, and wires the button's
 * action. A normal popup adds the action as a Button click listener. A hand-tutorial popup instead
 * adds a PointerDown EventTrigger entry whose handler runs the action, stops GameManager's loop
 * animation and calls TrafficManager.RestarControllingCar. The context overload also grows the
 * additional-parts parent by the context's extra height.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FTUEPopupConfig : MonoBehaviour
{
    [SerializeField] private Text m_titleText = null;
    [SerializeField] private Text m_descriptionText = null;
    [SerializeField] private Image m_speakerImage = null;
    [SerializeField] private Text m_buttonLabelText = null;

    /// <summary>
    /// Data handed to popup parts; additionalHeight is the amount the context overload adds to the
    /// parts parent's height.
    /// </summary>
    public class PopupConfigContext
    {
        public float additionalHeight { get; set; }
        public Sprite imageSprite { get; set; }
        public string animationClipName { get; set; }
        public Transform additionalPartsParentT = null;
    }

    public void Setup(string title,
                      string description,
                      Sprite speakerSprite,
                      string buttonText,
                      UnityEngine.Events.UnityAction action,
                      bool handTutorial = false)
    {
        // Null arguments and unassigned text or image fields are skipped, except the description,
        // which is set unconditionally.
        if (title != null && m_titleText != null)
        {
            m_titleText.text = title.ToUpper();
        }

        m_descriptionText.text = description;

        if (speakerSprite != null && m_speakerImage != null)
        {
            m_speakerImage.sprite = speakerSprite;
        }

        if (buttonText != null && m_buttonLabelText != null)
        {
            m_buttonLabelText.text = buttonText;
        }

        if (!handTutorial)
        {
            if (action != null && m_buttonLabelText != null)
            {
                // The Button is searched on the label and its ancestors, so the label must sit
                // inside it.
                Button btn = m_buttonLabelText.GetComponentInParent<Button>();
                btn.onClick.AddListener(action);
            }
        }
        else
        {
            if (action != null && m_buttonLabelText != null)
            {
                // Kept in m_action so that OnPointerDownCallBack can run it; this fires on press
                // rather than on click release.
                m_action = new UnityEngine.Events.UnityAction(() => { action.Invoke(); MonoSingleton<GameManager>.Instance.StopLoopAnimationWithRealTime(); });
                // Needs an EventTrigger on the label or one of its ancestors.
                EventTrigger et = m_buttonLabelText.GetComponentInParent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                entry.callback = new EventTrigger.TriggerEvent();
                UnityAction<BaseEventData> callback = new UnityAction<BaseEventData>(OnPointerDownCallBack);
                entry.callback.AddListener(callback);
                et.triggers.Add(entry);
            }
        }
    }

    private void OnPointerDownCallBack(BaseEventData baseEvent)
    {
        m_action.Invoke();
        MonoSingleton<TrafficManager>.Instance.RestarControllingCar();
    }

    public void Setup(string title,
                     string description,
                     Sprite speakerSprite,
                     string buttonText,
                     UnityEngine.Events.UnityAction action,
                     PopupConfigContext popupConfigContext,
                     bool isHandTutorial)
    {
        Setup(title, description, speakerSprite, buttonText, action, isHandTutorial);

        if (popupConfigContext == null)
            return;

        // The parts parent must be a RectTransform, and only its height changes: for example, 200
        // plus an additionalHeight of 80 becomes 280.
        RectTransform rt = (RectTransform)popupConfigContext.additionalPartsParentT;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + popupConfigContext.additionalHeight);
    }

    UnityAction m_action = null;
}
