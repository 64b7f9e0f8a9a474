/*
 * Popup part base: configures from shared context, reports extra height.
 */
using UnityEngine;

public abstract class AbstractPopupPartConfig : MonoBehaviour
{
  public abstract void Setup(FTUEPopupConfig.PopupConfigContext pcc);
  public abstract float GetHeightContribution();
}
