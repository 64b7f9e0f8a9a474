/*
 * Describes a patrol offer and prices one unit after a fractional discount.
 */
using UnityEngine;
using CardSystem;
using UnityEngine.UI;

public class StoreOffer{
	public string PatrolID;
	public int PatrolAmount;
	public float PatrolDiscountPartsPerUnit;

	/// <summary>
	/// The discount is a fraction of the upgraded definition's later price: 0.25 on 200 gives 150.
	/// </summary>
	public float GetPatrolLaterUnitPrice(PatrolCardDef pcd){
		return pcd.GetAchievablePatrolDefByUpgrading().LaterPurchasePrice * (1.0f - PatrolDiscountPartsPerUnit);
	}
}
