/*
 * Serializable data for one level's spawn schedule. A day holds gold and waves, a wave holds a
 * start time and groups, a group names a region and its monster list, and each unit gives an id
 * and a count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Spawns;

namespace Cores
{
    [Serializable]
    public class DayConfig
    {
        public int day;
        public int gold  = 10;
        
        public List<SpawnWave> waves = new List<SpawnWave>();
    }
    
    [Serializable]
    public class SpawnWave
    {
        /// <summary>
        /// Seconds from StartSpawn until this wave begins. Waves run in parallel, so this is not a
        /// gap after the previous wave.
        /// </summary>
        public float                           time;
        public List<SpawnGroup>                groups = new();
    }

    [Serializable]
    public class SpawnGroup
    {
        public RegionID             region;
        public List<SpawnUnit> monsters;
    }
    [Serializable]
    public class SpawnUnit
    {
        public string id;
        public int    amount = 1;
    }
}
