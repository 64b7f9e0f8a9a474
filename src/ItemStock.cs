/*
 * Singleton stock of amounts keyed by string id. m_items is the saved list and m_id2Item is a
 * lookup table over it. Start creates both empty and waits for SaveDataManager setup, after which
 * Init filters out deprecated ids and indexes the list. New ids go into both, so they are saved
 * and can be found.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemStock<T> : MonoSingleton<T> where T : ItemStock<T>
{
	[SaveData] 
	protected List<Item>	m_items;

	private Hashtable		m_id2Item;
	
	protected void Start()
	{
		m_items    = new List<Item>();
		m_id2Item = new Hashtable();
		PersistentSingletonComponent<SaveDataManager>.InstanceLazy.OnSetupFinished += Init;
	}

	protected void FilterDeprecatedItems( string[] itemIdStrings )
	{
		// The index advances only when nothing is removed, because RemoveAt shifts the next item
		// into the current slot.
		for ( int cItem = 0; cItem < m_items.Count; )
		{
			// Only add valid items (based on enhancer itemIds)
			if ( Array.IndexOf( itemIdStrings, m_items[cItem].GetId() ) == -1 )
			{
				m_items.RemoveAt( cItem );
			}
			else
			{
				cItem++;
			}
		}
	}
	
	protected virtual void FilterDeprecatedItems()
	{
	}
	
	/// <summary>
	/// A duplicate id overwrites the earlier entry, so lookups find the last such item in the list.
	/// </summary>
	protected void Put( Item item )
	{
		m_id2Item[item.GetId()] = item;
	}
	
	protected void PutAll()
	{
		FilterDeprecatedItems();
		
		for ( int cItem = 0; cItem < m_items.Count; cItem++ )
		{
			Put( m_items[cItem] );
		}
	}
	
	protected void Init()
	{
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.OnSetupFinished -= Init;
		PutAll();
	}
	
	public Hashtable GetId2Item()
	{
		return m_id2Item;
	}
	
	/// <summary>
	/// Existing totals go through Item.SetAmount and clamp at zero, so 3 plus -5 gives 0. A new
	/// item keeps addAmount as given.
	/// </summary>
	public void Add( string itemIdString, float addAmount )
	{
		float amount = addAmount;
		if ( GetId2Item().ContainsKey( itemIdString ) )
		{
			Item item = (Item)GetId2Item()[itemIdString];
			amount += item.GetAmount();
			item.SetAmount( amount );
		}
		else
		{
			Item item = new Item( itemIdString, amount );
			m_items.Add( item );
			Put( item );
		}
	}
	
	/// <summary>
	/// Unknown ids read as 0 without creating an item.
	/// </summary>
	public float GetAmount( string itemIdString  )
	{
		return GetId2Item().ContainsKey( itemIdString ) ? ((Item)GetId2Item()[itemIdString]).GetAmount() : 0f;
	}
	
	public void SetAmount( string itemIdString, float newAmount )
	{
		if ( GetId2Item().ContainsKey( itemIdString ) )
		{
			((Item)GetId2Item()[itemIdString]).SetAmount( newAmount );
		}
		else
		{
			Item item = new Item( itemIdString, newAmount );
			m_items.Add( item );
			Put( item );
		}
	}
	
	public void ConsumeOne( string itemIdString )
	{
		if ( !GetId2Item().ContainsKey( itemIdString ) )
		{
			return;
		}
		Item item    = (Item)GetId2Item()[itemIdString];
		item.ConsumeOne();
	}
	
	public void Collect( string itemIdString, float amount )
	{
		if ( !GetId2Item().ContainsKey( itemIdString ) )
		{
			Item newItem = new Item( itemIdString, amount );
			m_items.Add( newItem );
			Put( newItem );
			return;
		}
		Item item    = (Item)GetId2Item()[itemIdString];
		item.Collect( amount );
	}
}
