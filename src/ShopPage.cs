/*
 * A shop menu page with no behaviour beyond the base menu page, listed in the PagesUI component
 * menu.
 */
using UnityEngine;
using CardSystem;

[AddComponentMenu("PagesUI/Shop")]
public class ShopPage : AbstractMenuPage
{
}
