/*
 * Popup part that plays the context's named clip on its own Animation component, looped or once,
 * and adds no height to the popup.
 */
using UnityEngine;

public class AnimationPopupPartConfig : AbstractPopupPartConfig
{
  [SerializeField] private bool m_isLoopAnimation = false;

  public override void Setup(FTUEPopupConfig.PopupConfigContext pcc)
  {
    Animation anim = GetComponent<Animation>();
    // The flag only picks which GameManager real-time play call is used.
    if (m_isLoopAnimation)
    {
      MonoSingleton<GameManager>.Instance.PlayLoopAnimationWithRealTime(anim, anim[pcc.animationClipName]);
    }
    else
    {
      MonoSingleton<GameManager>.Instance.PlayAnimationWithRealTime(anim, anim[pcc.animationClipName]);
    }
  }

  public override float GetHeightContribution()
  {
    return 0.0f;
  }
}
