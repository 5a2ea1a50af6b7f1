/*
 * Loads the known gesture names and the dunking gesture patterns from Resources, then checks that
 * every gesture each pattern uses is a known name. It also keeps a pool chosen by name and the
 * current pattern. Loading runs once from Start, after Awake has created any missing lists and a
 * default current pattern. LoadFromPool must come after loading, and the random getters draw from
 * the whole pool with no loaded filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Common.Extensions;
using Common.Utils;

namespace Garrovio {
  public class DunkingLevel : MonoBehaviour {
    #region Constant Variables
    public const string GESTURE_PATTERNS_PATH = "GesturePatterns";
    #endregion

    #region Private member variables
    [SerializeField]
    private List<string> gestureNames;

    [SerializeField]
    private DunkingGestureDataSF currentPattern;

    [HideInInspector]
    public List<DunkingGestureDataSF> dunkingGesturePatterns;

    [SerializeField]
    private List<DunkingGestureDataSF> Pool;
    #endregion

    #region Public properties
    public List<string> Gestures {
      get {
        return gestureNames;
      }
    }

    public DunkingGestureDataSF Pattern {
      get {
        return currentPattern;
      }
    }

    public List<DunkingGestureDataSF> Patterns {
      get {
        return dunkingGesturePatterns;
      }
    }

    public bool HasPool {
      get {
        return Pool.Count > 0;
      }
    }
    #endregion

    #region Protected methods
    private void Awake() {
      gestureNames = gestureNames ?? new List<string>();
      currentPattern = currentPattern ?? new DunkingGestureDataSF();
      dunkingGesturePatterns = dunkingGesturePatterns ?? new List<DunkingGestureDataSF>();
      Pool = Pool ?? new List<DunkingGestureDataSF>();
    }

    private void Start() {
      LoadDunkingPatterns();
    }

    private void OnEnable() {
      Factory.Register(this);
    }

    private void OnDisable() {
      Factory.Clean<DunkingLevel>();
    }
    #endregion

    #region Private methods
    private void LoadDunkingPatterns() {
      // Gesture names are taken from the asset names under Gestures/, not from their text.
      TextAsset[] gestures = Resources.LoadAll<TextAsset>("Gestures/");
      try {
        foreach(TextAsset gName in gestures) {
          gestureNames.Add(gName.name);
        }
      } catch(IndexOutOfRangeException e) {
      } catch(DirectoryNotFoundException e) {
      }

      TextAsset[] levels = Resources.LoadAll<TextAsset>(GESTURE_PATTERNS_PATH);
      try {
        foreach(TextAsset l in levels) {
          // Patterns are appended without a name check, so a second call here would add
          // duplicates.
          dunkingGesturePatterns.Add(DunkingGestureDataSF.Create(l.text));
        }
      } catch(IndexOutOfRangeException e) {
      } catch(DirectoryNotFoundException e) {
      }

      // Validation runs after both loads because it needs the complete name list. A pattern that
      // uses an unknown gesture is reported through Assertion.Assert, with the gesture and pattern
      // names in the message.
      foreach(DunkingGestureDataSF pattern in dunkingGesturePatterns) {
        pattern.ValidateGestures(g => {
          Assertion.Assert(gestureNames.Contains(g), String.Concat("DunkingLevel::LoadDunkingPatterns Invalid Gesture:", g, " in Pattern:", pattern.Name));
        });
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Rebuilds Pool from the requested names, skipping unknown ones; each entry is the same object
    /// as in dunkingGesturePatterns.
    /// </summary>
    public void LoadFromPool(List<PoolItem> pool) {
      Pool.Clear();
      pool.ForEach(p => {
        if(dunkingGesturePatterns.Exists(l => l.Name.Equals(p.Name))) {
          Pool.Add(dunkingGesturePatterns.Find(l => l.Name.Equals(p.Name)));
        }
      });
    }

    public DunkingGestureDataSF GetRandomDunkingPattern() {
      return Pool.Random();
    }

    public DunkingGestureDataSF GetRandomDunkingPattern(Difficulty difficulty) {
      List<DunkingGestureDataSF> levels = Pool.FindAll(p => p.Difficulty.Equals(difficulty));
      // Falls back to the whole pool when no entry has the requested difficulty.
      return levels.Count > 0 ? levels.Random() : GetRandomDunkingPattern();
    }

    public DunkingGestureDataSF GetAndSetRandomDunkingPattern() {
      // The current pattern becomes the pool object itself, while SetCurrentPattern stores a
      // clone.
      currentPattern = GetRandomDunkingPattern();
      return currentPattern;
    }

    public DunkingGestureDataSF GetAndSetRandomDunkingPattern(Difficulty difficulty) {
      currentPattern = GetRandomDunkingPattern(difficulty);
      return currentPattern;
    }

    public void SetCurrentPattern(DunkingGestureDataSF currentPattern) {
      if(currentPattern == null) {
        this.currentPattern = null;
      } else {
        this.currentPattern = currentPattern.Clone();
      }
    }
    #endregion
  }
}
