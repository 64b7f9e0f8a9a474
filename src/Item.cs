/*
 * Serializable pair of id and amount. SetAmount, ConsumeOne and Collect each clamp the result at
 * zero, so ConsumeOne on 0.5 gives 0. The constructor stores its amount unclamped.
 */
using System;

[Serializable]
public class Item
{
	public Item( string id, float amount )
	{
		m_id 	 = id;
		m_amount = amount; 
	}

	public string GetId()
	{
		return m_id;
	}
	
	public float GetAmount()
	{
		return m_amount;
	}
	
	public void SetAmount( float newAmount )
	{
		m_amount = newAmount;
		if ( m_amount < 0.0f ) m_amount = 0.0f;
	}

	public void ConsumeOne()
	{
		m_amount--;
		if ( m_amount < 0.0f ) m_amount = 0.0f;
	}
	
	public void Collect( float amount )
	{
		m_amount += amount;
		if ( m_amount < 0.0f ) m_amount = 0.0f;
	}

	protected string	m_id;
	protected float	m_amount;
}
