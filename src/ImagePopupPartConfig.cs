/*
 * Popup part that puts the context sprite on its child named "Image" and reports its own height
 * plus an offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImagePopupPartConfig : AbstractPopupPartConfig
{
  [SerializeField] private float m_heightOffset = 0.0f;

  public override void Setup(FTUEPopupConfig.PopupConfigContext pcc)
  {
    // Set image content
    Image image = transform.FindChild("Image").GetComponent<Image>();
    image.sprite = pcc.imageSprite;
  }

  public override float GetHeightContribution()
  {
    // Calculate height based on the RectTransform size
    RectTransform rt = (RectTransform)transform;
    // For example, a height of 120 with an offset of 10 contributes 130.
    return rt.sizeDelta.y + m_heightOffset;
  }
}
