/*
 * Picks the block prefabs available for placement, widening the set as the current drive mission
 * district's crime rate rises. GetBlockInfoPerCrimeRate starts from the base prefab list, then
 * appends every crime-rate group up to and including the one GroupSelected picks, so a higher rate
 * also brings in the lower groups' prefabs. The working list is reused between calls and returned
 * as a new array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlockPrefabInfo
{
    public GameObject blockPrefab;
    public bool blockTrafficPath;
    public float sideOffset;
    public float maxRotationAngle;
    public int randomWeight;
}

public class CrimeRateBlockPrefabConfig : ScriptableObject
{
    
    public BlockPrefabInfo[] m_blockPrefabs;
    public BlockGroups[] m_blockPrefabListPerCrimeRate;
    
    [Range(0, 100)]
    public int m_minSoftBlocks;
    [Range(0, 100)]
    public int m_maxSoftBlocks;
    [Range(0, 100)]
    public float m_crimeRateForMinBlocks;
    [Range(0, 100)]
    public float m_crimeRateForMaxBlocks = 100;
    [NonSerialized]
    public int m_groupSelectect ;

    List<BlockPrefabInfo> listOfBlockers = new List<BlockPrefabInfo>();

	[Serializable]
    public struct BlockGroups{
        [Tooltip("Included the prefabs of the prefab in  the lowers levels")]
        public string m_idName;
        public BlockPrefabInfo[] m_blockPrefabList;
    }

    /// <summary>
    /// Base entries go in once each through a reference Contains check, but group entries are
    /// appended without it, so a prefab listed in several groups appears once per group.
    /// </summary>
    public BlockPrefabInfo[] GetBlockInfoPerCrimeRate()
    {
        listOfBlockers.Clear();
        foreach (var blockInfo in m_blockPrefabs){
            if(!listOfBlockers.Contains(blockInfo)){
                listOfBlockers.Add(blockInfo);
            }
        }
        // -1 when there are no groups, which skips the loop and returns only the base prefabs.
        int selectGroup = GroupSelected();
        for (int i = 0; i <= selectGroup; ++i)
        {
            foreach (var blockInfo in m_blockPrefabListPerCrimeRate[i].m_blockPrefabList){
                listOfBlockers.Add(blockInfo);
            }
        }
        return listOfBlockers.ToArray();
    }

    int GroupSelected(){
        if (m_blockPrefabListPerCrimeRate.Length == 0){
            m_groupSelectect = -1;   
            return m_groupSelectect;                   
        }
        // m_groupSelectect first holds an integer bucket width, then the group index. With 3
        // groups the width is 100/3 = 33, so a crime rate of 70 gives 70/33 → 2, and 100 gives 3,
        // clamped to the last index 2.
        m_groupSelectect= 100/ m_blockPrefabListPerCrimeRate.Length;
        m_groupSelectect = (int) (MonoSingleton<PlayerStatsManager>.Instance.GetCrimeRate( MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict()) /m_groupSelectect);
        m_groupSelectect = Mathf.Clamp(m_groupSelectect , 0 , m_blockPrefabListPerCrimeRate.Length -1);
        return m_groupSelectect;
    }


}
