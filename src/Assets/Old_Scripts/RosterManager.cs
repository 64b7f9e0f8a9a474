/*
 * Keeps the saved list of the player's patrols and the id of the last selected one, and answers
 * lookups over that list. Lookups by card definition walk the fusion chain, so a patrol at any
 * later evolution counts as owning the base definition. GetLockedPatrolDefs relies on this to
 * report base definitions with no owned patrol at any step. Appending a patrol credits three
 * achievement counters, but inserting at an index does not; DiscardPatrol returns the removed
 * index, which can be passed back to AddPatrol.
 */
using System;
using System.Collections.Generic;
using CardSystem;
using UnityEngine;

public class RosterManager : PersistentSingletonComponent<RosterManager> {
	[Export("InjuryRecoveryTime")]
	public static float s_injuryRecoveryTime = 3;

	[SaveData]
	List<Patrol> m_patrolRoster = new List<Patrol>();

	[SaveData]
	static Guid s_lastUsedPatrolID = Guid.Empty;
	public Patrol LastSelectedPatrol 
	{
		get
		{ 
			// Returns null when no patrol has the stored id, which includes the Guid.Empty stored
			// after assigning null.
			return GetPatrol(s_lastUsedPatrolID);
		}
		set
		{
			s_lastUsedPatrolID = value == null ? Guid.Empty : value.ID;
		}
	}

	public Patrol GetPatrol(Guid ID)
	{
		return m_patrolRoster.Find(p=>p.ID == ID);
	}

	// The idea is to look for an an evolution until an instance is found (or no instance is found at all)
	public Patrol GetPatrol(PatrolCardDef basePatrolCardDef)
	{		
		PatrolCardDef patrolDefCandidate = basePatrolCardDef;
		Patrol patrolCandidate = null;
		do 
		{
			// Example: base def A fuses into B, and the roster holds only a B patrol; the first
			// pass finds nothing for A, the candidate becomes B, and the B patrol is returned. The
			// loop ends once FusionResult is null.
			patrolCandidate = m_patrolRoster.Find(p=>p.GetDefinition().ID == patrolDefCandidate.ID);
			if (patrolCandidate != null) 
				return patrolCandidate;
			patrolDefCandidate = ((PatrolCardDef)patrolDefCandidate.FusionResult);
		} while(patrolDefCandidate != null);

		return null;
	}

	private static Predicate<Patrol> mp;

	public List<Patrol> GetAvailablePatrols()
	{
		// Patrols already chosen in the current call context are left out; without that list,
		// every ready patrol is returned.
		List<Patrol> selected  = MonoSingleton<CGManager>.Instance.CurrentCallContext[ECallContextData.eSelectedPatrols] as List<Patrol>;
		if (selected != null)
		{
			return m_patrolRoster.FindAll((Patrol p) => p.IsReadyForDuty() && !selected.Contains(p));
		}
		return m_patrolRoster.FindAll((Patrol p) => p.IsReadyForDuty() );
		
	}

	public List<Patrol> GetAllPatrols()
	{
		// Returns the roster list itself, so callers that change it change the saved roster.
		return m_patrolRoster;
	}

	public List<PatrolCardDef> GetLockedPatrolDefs()
	{
		var basePatrolList = PatrolCardDef.GetAllBasePatrolDefs();
		List<PatrolCardDef> ret = new List<PatrolCardDef>();

		for (int i = 0; i < basePatrolList.Count; i++)
		{
			if (GetPatrol((PatrolCardDef)basePatrolList[i]) == null)
				ret.Add((PatrolCardDef)basePatrolList[i]);
		}

		return ret;
	}

	public Patrol AddPatrol(Patrol patrol, int idx = -1)
	{
		// -1 appends and counts as a new vehicle for the achievements; any other index inserts
		// there with no achievement progress.
		if (idx == -1) 
		{
			m_patrolRoster.Add (patrol);

			MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eGetAll20DifferetsVehicles, 1);
			MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eGet15DifferetsVehicles, 1);
			MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eGet10DifferetsVehicles, 1);
		} 
		else 
		{
			m_patrolRoster.Insert (idx, patrol);
		}

		return patrol;
	}



	public int DiscardPatrol(Patrol discardedPatrol)
	{
		// OnDiscard runs before removal; IndexOf yields -1 when the patrol is not in the roster.
		discardedPatrol.OnDiscard();

		int ret = m_patrolRoster.IndexOf(discardedPatrol);
		m_patrolRoster.Remove(discardedPatrol);

		return ret;
	}

	public bool ExistsUpgradablePatrol()
	{
		for (int i=0; i<m_patrolRoster.Count; i++)
		{
			if (((PatrolCardDef)m_patrolRoster[i].GetDefinition()).CanUpgrade())
				return true;
		}
		return false;
	}

	public void Dump()
	{
		string msg = "Officers:\n";
		foreach (Patrol pat in m_patrolRoster)
		{
			msg += ("- " + pat + "\n");
		}
	}
}
