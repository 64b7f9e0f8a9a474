/*
 * A menu page with no behaviour of its own, listed in the PagesUI component menu.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("PagesUI/Empty Page")]
public class EmptyPage : AbstractMenuPage
{

}
