/*
 * Keeps one shared registry with three parts: integer grid cells with an occupancy state, every
 * terrain object keyed by its Guid, and a separate Guid-keyed set of towers. Terrain added with
 * bRecordPos marks its cell 1 (occupied), and removing it sets the cell back to 0.
 * GetRandomEmptyPos picks among the cells at 0. ResetTerrainPos builds the grid, so it needs to
 * run before cells are queried.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTerrainManager
{
    /// <summary>
    /// Maps cell coordinates to a state: 0 means free and 1 means taken by recorded terrain.
    /// </summary>
    public Dictionary<ST_TerrainPos, ST_TerrainState> m_dicTerrainPos = new Dictionary<ST_TerrainPos, ST_TerrainState>(posComparer);
    Dictionary<System.Guid, CTerrainBase> m_dicAllTerrain = new Dictionary<System.Guid, CTerrainBase>();
    Dictionary<System.Guid, CTerrainBase> m_dicTerrainTower = new Dictionary<System.Guid, CTerrainBase>();

    public class ST_TerrainPos
    {
        public int nX = -1;
        public int nY = -1;

        public ST_TerrainPos(int x, int y)
        {
            nX = x;
            nY = y;
        }
    }
    public class ST_TerrainState
    {
        public int nState = 0;
    }

    /// <summary>
    /// Builds a fresh dictionary and fills every cell in the inclusive ranges with state 0. The
    /// defaults give 13 by 13 = 169 cells, from (-6,-6) to (6,6).
    /// </summary>
    public void ResetTerrainPos(int nXStart = -6, int nXEnd = 6, int nYStart = -6, int nYEnd = 6)
    {
        m_dicTerrainPos.Clear();
        m_dicTerrainPos = new Dictionary<ST_TerrainPos, ST_TerrainState>(posComparer);
        for (int i = nYStart; i <= nYEnd; i++)
        {
            for (int j = nXStart; j <= nXEnd; j++)
            {
                SetTerrainPosState(new ST_TerrainPos(j, i), 0);
            }
        }
    }
    /// <summary>
    /// A cell missing from the dictionary counts as not empty, so positions outside the reset range
    /// are never reported free.
    /// </summary>
    public bool IsEmptyTerrain(int nX, int nY)
    {
        ST_TerrainState retState = null;
        if (m_dicTerrainPos.TryGetValue(new ST_TerrainPos(nX, nY), out retState)
            && retState.nState == 0)
        {
            return true;
        }
        return false;
    }
    public void SetTerrainPosState(ST_TerrainPos pos, int nState)
    {
        ST_TerrainState retState = null;
        
        if (m_dicTerrainPos.TryGetValue(pos, out retState))
        {
            retState.nState = nState;
        }
        else
        {
            retState = new ST_TerrainState();
            retState.nState = nState;

            m_dicTerrainPos.Add(new ST_TerrainPos(pos.nX, pos.nY), retState);
        }
    }

    public ST_TerrainPos GetRandomEmptyPos()
    {
        List<ST_TerrainPos> listEmptyPos = new List<ST_TerrainPos>();
        foreach (var curKey in m_dicTerrainPos.Keys)
        {
            if (IsEmptyTerrain(curKey.nX, curKey.nY))
            {
                listEmptyPos.Add(curKey);
            }
        }

        // Random.Range with int arguments excludes the upper bound, so nRandom is always a valid
        // index. With no free cells it is 0 and the null return below is taken.
        int nRandom = Random.Range(0, listEmptyPos.Count);
        if (listEmptyPos.Count > 0)
        {
            return listEmptyPos[nRandom];
        }
        return null;
    }

    public void AddTerrain(CTerrainBase pTerrain, bool bRecordPos = false)
    {
        // Dictionary.Add throws if a terrain with the same Guid is already registered.
        m_dicAllTerrain.Add(pTerrain.Guid, pTerrain);
        if (bRecordPos)
        {
            ST_TerrainPos pos = new ST_TerrainPos(pTerrain.nXIdx, pTerrain.nYIdx);
            SetTerrainPosState(pos, 1);
        }
    }
    public void RemoveTerrain(CTerrainBase pTerrain)
    {
        // Frees the cell even if the terrain was added without recording its position, and creates
        // the cell if it was missing.
        SetTerrainPosState(new ST_TerrainPos(pTerrain.nXIdx, pTerrain.nYIdx), 0);

        m_dicAllTerrain.Remove(pTerrain.Guid);
    }

    public Dictionary<System.Guid, CTerrainBase> AllTowers
    {
        // Returns the live dictionary of all terrain, not the towers, so changes made by callers
        // change the registry.
        get { return m_dicAllTerrain; }
    }

    public void AddTerrainTower(CTerrainBase pTower)
    {
        m_dicTerrainTower.Add(pTower.Guid, pTower);
    }

    public void RemoveTerrainTower(CTerrainBase pTower)
    {
        m_dicTerrainTower.Remove(pTower.Guid);
    }
    public int GetTerrainTowerCount()
    {
        return m_dicTerrainTower.Count;
    }
    public Dictionary<System.Guid, CTerrainBase> TerrainTowers
    {
        get { return m_dicTerrainTower; }
    }

    private CTerrainManager() { }

    private static CTerrainManager _instance = new CTerrainManager();

    public static CTerrainManager Instance
    {
        get { return CTerrainManager._instance; }
    }

    public void ClearAllTerrain()
    {
        // Afterwards the grid has no cells, so IsEmptyTerrain returns false everywhere until
        // ResetTerrainPos runs again.
        m_dicTerrainPos.Clear();
        m_dicAllTerrain.Clear();
        m_dicTerrainTower.Clear();
    }

    //this class defines the comparer to be used in Dictionary class
    public class TerrainPosCompare : IEqualityComparer<ST_TerrainPos>
    {
        public bool Equals(ST_TerrainPos t1,
            ST_TerrainPos t2)
        {
            if (t1 == null || t2 == null)
                return false;
            return (t1.nX == t2.nX && t1.nY == t2.nY);
        }

        public int GetHashCode(ST_TerrainPos info)
        {
            // Folds both coordinates into one int, e.g. (3, 2) gives 3 + 200 = 203. Different
            // cells such as (100, 0) and (0, 1) can share a hash, and Equals then tells them
            // apart.
            return (info.nX + info.nY * 100).GetHashCode();
        }
    }

    public static TerrainPosCompare posComparer = new TerrainPosCompare();
}
