/*
 * Asset base type that supplies an operation's menu position and district.
 */
using UnityEngine;

public abstract class OperationConfig : ScriptableObject {

    public abstract Vector3 GetPositionInMenu();
    public abstract void SetPositionInMenu(Vector3 position);
    public abstract int GetDistrict();
}
