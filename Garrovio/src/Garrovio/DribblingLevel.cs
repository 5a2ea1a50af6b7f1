/*
 * Keeps dribbling patterns read from JSON text assets, a pool chosen from them by name, and the
 * current pattern. Awake guarantees a current pattern object and both lists, and Start loads every
 * asset under DribblingPatterns/. LoadFromPool then picks the pool. The random getters draw from
 * pool entries whose Load flag is set, and the GetAndSet variants also make the result current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Common.Utils;

using Garneto;
using Common.Extensions;

namespace Garrovio {
  public class DribblingLevel : MonoBehaviour {
    #region Constant variables
    public const string DRIBBLING_PATTERN_LOCATION = "DribblingPatterns/";
    public const string DRIBBLING_PATTERN_EXTENSION = ".json";
    #endregion

    #region Private variables
    [SerializeField]
    private DribblingLevelData currentPattern;

    public List<DribblingLevelData> dribblingPattens;

    [SerializeField]
    private List<DribblingLevelData> Pool;
    #endregion

    #region Public Properties
    public DribblingLevelData PatternData {
      get {
        return currentPattern;
      }
    }

    public List<DribblingLevelData> DribblingPatterns {
      get {
        return dribblingPattens;
      }

      set {
        dribblingPattens = value;
      }
    }

    public bool HasPool {
      get {
        return Pool.Count > 0;
      }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// A serialized current pattern is kept and only a null one is replaced. This gives the
    /// field-by-field LoadLevelData overload an object to write into.
    /// </summary>
    private void Awake() {
      currentPattern = currentPattern ?? new DribblingLevelData();
      dribblingPattens = dribblingPattens ?? new List<DribblingLevelData>();
      Pool = Pool ?? new List<DribblingLevelData>();
    }

    private void Start() {
      LoadDribblingPatterns();
    }

    private void OnEnable() {
      Factory.Register(this);
    }

    private void OnDisable() {
      Factory.Clean<DribblingLevel>();
    }
    #endregion

    #region Public Methods
    public void LoadLevelData(DribblingLevelData levelData) {
      currentPattern = levelData;
    }

    /// <summary>
    /// Overwrites the existing current pattern object in place rather than creating a new one, so
    /// anything holding that object sees the change. levels needs at least six values, copied to
    /// RowNodes slots 0 to 5; any further values are ignored.
    /// </summary>
    public void LoadLevelData(string levelName, Difficulty levelDifficulty, int[] levels) {
      currentPattern.Name = levelName;
      currentPattern.Difficulty = levelDifficulty;
      currentPattern.RowNodes[0] = levels[0];
      currentPattern.RowNodes[1] = levels[1];
      currentPattern.RowNodes[2] = levels[2];
      currentPattern.RowNodes[3] = levels[3];
      currentPattern.RowNodes[4] = levels[4];
      currentPattern.RowNodes[5] = levels[5];
    }

    /// <summary>
    /// Rebuilds Pool from the requested names. Names not found among dribblingPattens are skipped,
    /// and a repeated name adds the same pattern object again.
    /// </summary>
    public void LoadFromPool(List<PoolItem> pool) {
      Pool.Clear();
      pool.ForEach(p => {
        if(dribblingPattens.Exists(l => {
          return l.Name.Equals(p.Name);
        })) {
          Pool.Add(dribblingPattens.Find(l => l.Name.Equals(p.Name)));
        }
      });
    }

    public DribblingLevelData GetRandomDribblingPattern() {
      return Pool.FindAll(p => p.Load).Random();
    }

    /// <summary>
    /// There is no fallback to other difficulties: the draw uses only loaded pool patterns of the
    /// given difficulty.
    /// </summary>
    public DribblingLevelData GetRandomDribblingPattern(Difficulty difficulty) {
      List<DribblingLevelData> levels = Pool.FindAll(p => p.Load && p.Difficulty.Equals(difficulty));
      return levels.Random();
    }

    public DribblingLevelData GetAndSetRandomDribblingPattern() {
      // The current pattern becomes the pool object itself, not a copy.
      currentPattern = GetRandomDribblingPattern();
      return currentPattern;
    }

    public DribblingLevelData GetAndSetRandomDribblingPattern(Difficulty difficulty) {
      currentPattern = GetRandomDribblingPattern(difficulty);
      return currentPattern;
    }

    /// <summary>
    /// Stores the reference directly, with no null check or clone.
    /// </summary>
    public void SetCurrentPattern(DribblingLevelData currentPattern) {
      this.currentPattern = currentPattern;
    }

    public void LoadDribblingPatterns() {
      // Either caught exception type ends loading silently and keeps what was read before it.
      try {
        TextAsset[] levelDatas = Resources.LoadAll<TextAsset>(DRIBBLING_PATTERN_LOCATION);

        foreach(TextAsset level in levelDatas) {
          DribblingLevelData newLevel = DribblingLevelData.Create(level.text);

          // A matching name replaces the earlier entry at the same index, so repeated loads keep
          // one pattern per name.
          if(!dribblingPattens.Exists(p => p.Name.Equals(newLevel.Name))) {
            dribblingPattens.Add(newLevel);
          } else {
            dribblingPattens[dribblingPattens.FindIndex(p => p.Name.Equals(newLevel.Name))] = newLevel;
          }
        }
      } catch(IndexOutOfRangeException e) {
        
      } catch(DirectoryNotFoundException e) {
        
      }
    }
    #endregion
  }
}
