/*
 * Declares an empty component that adds no fields or behavior.
 */
using UnityEngine;

public class ShadowDeactivator : MonoBehaviour
{
}
