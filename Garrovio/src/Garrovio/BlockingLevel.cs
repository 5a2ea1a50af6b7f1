/*
 * Holds blocking patterns parsed from JSON text assets, a pool of them picked by name, and the
 * pattern currently in play. Awake makes sure the lists exist. Start fills blockingPatterns from
 * Resources, and LoadFromPool has to run after that so names can be matched. The RandomPattern
 * overloads then draw only from the pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Common.Extensions;
using Common.Utils;

namespace Garrovio {
  public class BlockingLevel : MonoBehaviour {
    #region Constant variables
    public const string BLOCKING_PATTERNS_PATH = "BlockingPatterns";
    public const string BLOCKING_PATTERNS_EXTENSION = ".json";
    #endregion

    #region Public member variables
    [HideInInspector]
    public List<BlockingLevelData> blockingPatterns;
    #endregion

    #region Private member variables
    [SerializeField]
    private BlockingLevelData currentPattern;

    [SerializeField]
    private List<BlockingLevelData> Pool;
    #endregion

    #region Public properties
    public BlockingLevelData Pattern {
      get {
        return currentPattern;
      }
    }

    public List<BlockingLevelData> Patterns {
      get {
        return blockingPatterns;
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
    /// Any serialized current pattern is cleared. Serialized lists are kept, and an empty one is
    /// created only when a list is null, so Start always has a list to add to.
    /// </summary>
    private void Awake() {
      currentPattern = null;
      blockingPatterns = blockingPatterns ?? new List<BlockingLevelData>();
      Pool = Pool ?? new List<BlockingLevelData>();
    }

    private void Start() {
      LoadBlockingPatterns();
    }

    /// <summary>
    /// Registered with Factory only while enabled; other code reaches it through Factory.Get.
    /// </summary>
    private void OnEnable() {
      Factory.Register(this);
    }

    private void OnDisable() {
      Factory.Clean<BlockingLevel>();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Stores the reference as given, unlike SetCurrentPattern, which stores a clone.
    /// </summary>
    public void LoadLevelData(BlockingLevelData levelData) {
      currentPattern = levelData;
    }

    public void LoadLeveLData(string levelName, Difficulty difficulty, params BlockingActionData[] actions) {
      currentPattern = new BlockingLevelData(levelName, difficulty, actions);
    }

    /// <summary>
    /// Rebuilds Pool from the names in pool. Names with no loaded pattern are skipped, and a name
    /// listed twice is added twice. Each entry is the same object held in blockingPatterns.
    /// </summary>
    public void LoadFromPool(List<PoolItem> pool) {
      Pool.Clear();
      pool.ForEach(p => {
        if(blockingPatterns.Exists(l => l.Name.Equals(p.Name))) {
          Pool.Add(blockingPatterns.Find(l => l.Name.Equals(p.Name)));
        }
      });
    }

    public void LoadBlockingPatterns() {
      LevelReader reader = Factory.Get<LevelReader>();

      // Either caught exception type ends the loop quietly and keeps the patterns read before it.
      try {
        TextAsset[] allLevels = Resources.LoadAll<TextAsset>(BLOCKING_PATTERNS_PATH);
        foreach(TextAsset b in allLevels) {
          BlockingLevelData newLevel = reader.ReadBlockingPattern(b.text);

          // An asset whose name matches an existing pattern replaces that entry in place, so
          // calling this again keeps one pattern per name.
          if(!blockingPatterns.Exists(p => p.Name.Equals(newLevel.Name))) {
            blockingPatterns.Add(newLevel);
          } else {
            blockingPatterns[blockingPatterns.FindIndex(p => p.Name.Equals(newLevel.Name))] = newLevel;
          }
        }
      } catch(IndexOutOfRangeException e) {
      } catch(DirectoryNotFoundException e) {
      }
    }

    /// <summary>
    /// Only pool entries with Loaded set are candidates.
    /// </summary>
    public BlockingLevelData RandomPattern() {
      return Pool.FindAll(p => p.Loaded).Random();
    }

    public BlockingLevelData RandomPattern(Difficulty difficulty) {
      List<BlockingLevelData> patterns = Pool.FindAll(p => p.Loaded && p.Difficulty.Equals(difficulty));
      // Falls back to any loaded pool pattern when none matches the difficulty; for example, a
      // pool holding only Easy patterns asked for Hard returns one of the Easy ones.
      return patterns.Count > 0 ? patterns.Random() : RandomPattern();
    }

    public void SetCurrentPattern(BlockingLevelData currentPattern) {
      if(currentPattern == null) {
        this.currentPattern = null;
      } else {
        // Stores the clone rather than the passed object.
        this.currentPattern = currentPattern.Clone();
      }
    }
    #endregion
  }
}
