/*
 * Defines serializable level data for three minigames, each written to JSON through MiniJSON and
 * rebuilt by a static Create that reads the same string keys. BlockingLevelData holds a list of
 * BlockingActionData. DribblingLevelData packs each of six rows of five node types into one int,
 * three bits per column, keeps per-row and per-node timings, and also carries run-time row
 * progress (index, countdown, active flag) that its JSON leaves out. DunkingGestureData keeps
 * parallel gesture and duration lists that are consumed from the front. DunkingGestureDataSF fixes
 * these to string and float and adds loading from JSON, cloning and a visit over every gesture.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Common.Extensions;

namespace Garrovio
{
    #region BlockingLevelData
    
    [Serializable]
    public class BlockingLevelData {
        
        /// <summary>
        /// These keys are written by ToJsonString and read by Create(Dictionary), so renaming one
        /// stops previously saved JSON from loading.
        /// </summary>
        public const string LEVEL_NAME = "Name";
        public const string LEVEL_DIFFICULTY = "Difficulty";
        public const string LEVEL_ACTIONS = "Actions";
        
        public string Name;
        public Difficulty Difficulty;
        public List<BlockingActionData> Actions;
        
        [HideInInspector]
        public bool Loaded = true;
        
        /// <summary>
        /// Gives an empty name, Difficulty.Invalid and an empty action list; every Create overload
        /// starts from this state and fills it.
        /// </summary>
        public BlockingLevelData() {
            
            Name = string.Empty;
            Difficulty = Difficulty.Invalid;
            Actions = new List<BlockingActionData>();
            
        }
        
        /// <summary>
        /// With no actions passed, the list starts empty; the list is built from the params array,
        /// so later changes to that array do not reach it.
        /// </summary>
        public BlockingLevelData(string name, Difficulty difficulty, params BlockingActionData[] actions) {
            
            Name = name;
            Difficulty = difficulty;
            Actions = new List<BlockingActionData>(actions);
            
        }
        
        public void AddAction(BlockingActionData actionData) {
            
            Actions.Add(actionData);
            
        }
        
        public override string ToString() {
            
            return ToJsonString();
            
        }
        
        /// <summary>
        /// Each action is turned into its own dictionary so that MiniJSON writes Actions as an
        /// array of objects, which is the shape Create(Dictionary) expects back.
        /// </summary>
        public string ToJsonString() {
            
            var actions = new List<Dictionary<string, object>>();
            Actions.ForEach( a => actions.Add(a.ToDictionary()) );
            
            var dictionary = new Dictionary<string, object>();
            dictionary.Add(LEVEL_NAME, Name);
            dictionary.Add(LEVEL_DIFFICULTY, Difficulty);
            dictionary.Add(LEVEL_ACTIONS, actions);
            return MiniJSON.Json.Serialize(dictionary);
            
        }
        
        public BlockingLevelData Clone() {
            
            return Create(this);
            
        }
        
        #region Static Methods
        
        /// <summary>
        /// The clone gets its own list, so adding or removing actions on either level leaves the
        /// other alone; the elements are copied as they stand rather than rebuilt.
        /// </summary>
        public static BlockingLevelData Create(BlockingLevelData source) {
         
            var clone = new BlockingLevelData();
            clone.Name = source.Name;
            clone.Difficulty = source.Difficulty;
            clone.Actions.AddRange(source.Actions.ToList());
            return clone;
            
        }
        
        /// <summary>
        /// When the JSON is not an object, the as-cast yields null and the overload below fails
        /// with NullReferenceException on its first ContainsKey.
        /// </summary>
        public static BlockingLevelData Create(string jsonData) {
           
            var dictionary = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
            return Create(dictionary);
            
        }
        
        public static BlockingLevelData Create(Dictionary<string, object> nodeData) {
            
            // Each key is asserted before the indexers below read it; a missing key that reaches
            // an indexer throws KeyNotFoundException.
            Assertion.Assert( nodeData.ContainsKey(LEVEL_NAME) );
            Assertion.Assert( nodeData.ContainsKey(LEVEL_DIFFICULTY) );
            Assertion.Assert( nodeData.ContainsKey(LEVEL_ACTIONS) );
            
            var name = nodeData[LEVEL_NAME].ToString();
            var difficulty = nodeData[LEVEL_DIFFICULTY].ToString().ToEnum<Difficulty>();
            // MiniJSON gives arrays back as List<object>; if Actions holds anything else, list is
            // null and list.Count throws.
            var list = nodeData[LEVEL_ACTIONS] as List<object>;
            
            var actions = new BlockingActionData[list.Count];
            
            for (var i = 0; i < list.Count; i++) {
                
                // Elements that are not JSON objects reach BlockingActionData.Create as null.
                actions[i] = BlockingActionData.Create(list[i] as Dictionary<string, object>);
                
            }
            
            var levelData = new BlockingLevelData();
            levelData.Name = name;
            levelData.Difficulty = difficulty;
            levelData.Actions.AddRange(new List<BlockingActionData>(actions));
            return levelData;
            
        }
        
        #endregion
        
    }
    
    #endregion
    
    #region DribblingLevelData
    
    [Serializable]
    public class DribblingLevelData {
        
        // Used to determine flags
        public const int ROW_NODES = 6;
        /// <summary>
        /// A row holds five 3-bit fields, 15 bits in all: column 0 sits in bits 12 to 14 and column
        /// 4 in bits 0 to 2, which is the offset order used by NodeRows and PrintNode.
        /// </summary>
        public const int COL_NODES = 5;
        public const int BITS = 3;
        
        //Default row duration
        public const float ROW_DURATION = 2f;
        
        /// <summary>
        /// Per-node defaults that fill every column of every row in the parameterless constructor.
        /// </summary>
        public const float COL_DELAY = 0f;
        public const float COL_DURATION = 2f;
        
        /// <summary>
        /// JSON keys read by Create(Dictionary); PATTERN_NAME is also the default Name.
        /// </summary>
        public const string PATTERN_NAME = "PatternName";
        public const string PATTERN_DIFFICULTY = "PatternDifficulty";
        public const string PATTERN_ROWS = "Rows";
        public const string PATTERN_ROW_DURATIONS = "Durations";
        public const string PATTERN_COL_DELAY = "ColDelays";
        public const string PATTERN_COL_DURATIONS = "ColDurations";
        
        public string Name;
        public Difficulty Difficulty;
        
        /// <summary>
        /// One packed int per row, decoded by GetFlag at offsets 12, 9, 6, 3 and 0.
        /// </summary>
        public List<int> RowNodes;
        /// <summary>
        /// Indexed by rowIndex through RowDuration; IncrementIndex can reach index 5, so fewer than
        /// six entries throws once play gets that far.
        /// </summary>
        public List<float> RowDurations;
        
        /// <summary>
        /// One float array per row, with one value per column.
        /// </summary>
        public List<float[]> NodeDelays;
        public List<float[]> NodeDurations;
        
        /// <summary>
        /// -1 means no row has started yet; IncrementIndex moves it to 0 and then up to ROW_NODES -
        /// 1.
        /// </summary>
        [SerializeField]
        private int rowIndex = -1;
        
        [SerializeField]
        private bool isActive;
        
        [SerializeField]
        private float currentDuration;
        
        public bool Load = true;
        
        /// <summary>
        /// The inner float arrays from start and end are stored as given, not copied, which is why
        /// Clone passes copies of them.
        /// </summary>
        public DribblingLevelData(string name, Difficulty difficulty, int[] rows, float[] durations, float[][] start, float[][] end) {
            
            Name = name;
            Difficulty = difficulty;
            RowNodes = new List<int>(rows);
            RowDurations = new List<float>(durations);
            NodeDelays = new List<float[]>(start.Length);
            NodeDurations = new List<float[]>(end.Length);
            
            // Capacity still equals start.Length here because the list was just created with it,
            // so the loop copies every entry; the second loop does the same for end.
            for (int i = 0, c1 = NodeDelays.Capacity; i < c1; i++) {
                NodeDelays.Add(start[i]);
            }
            
            for (int i = 0, c1 = NodeDurations.Capacity; i < c1; i++) {
                NodeDurations.Add(end[i]);
            }
            
        }
        
        /// <summary>
        /// Builds the default six-row pattern: every field holds 1, every row lasts ROW_DURATION,
        /// and every node gets COL_DELAY and COL_DURATION.
        /// </summary>
        public DribblingLevelData() {
            
            Difficulty = Difficulty.Easy;
            Name = PATTERN_NAME;
            RowNodes = new List<int>(ROW_NODES);
            RowDurations = new List<float>(ROW_NODES);
            NodeDelays = new List<float[]>(ROW_NODES);
            NodeDurations = new List<float[]>(ROW_NODES);
            
            // Trace: 1, then 1*8+1 = 9, 73, 585 and 4681, which is binary 001 001 001 001 001, so
            // each of the five 3-bit fields holds 1.
            var value = 0x0;
            value |= 0x1;
            value = (value << BITS) | 0x1;
            value = (value << BITS) | 0x1;
            value = (value << BITS) | 0x1;
            value = (value << BITS) | 0x1;
            
            RowNodes.Add(value);
            RowNodes.Add(value);
            RowNodes.Add(value);
            RowNodes.Add(value);
            RowNodes.Add(value);
            RowNodes.Add(value);
            
            RowDurations.Add(ROW_DURATION);
            RowDurations.Add(ROW_DURATION);
            RowDurations.Add(ROW_DURATION);
            RowDurations.Add(ROW_DURATION);
            RowDurations.Add(ROW_DURATION);
            RowDurations.Add(ROW_DURATION);
            
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            NodeDelays.Add(new float[COL_NODES] { COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY, COL_DELAY });
            
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            NodeDurations.Add(new float[COL_NODES] { COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION, COL_DURATION });
            
        }
        
        /// <summary>
        /// Existing lists are cleared and refilled rather than replaced, so anything holding these
        /// list references sees the new content. The inner float arrays end up shared with copy,
        /// and the run-time row state is not copied.
        /// </summary>
        public void Copy(DribblingLevelData copy) {
            
            Name = copy.Name;
            Difficulty = copy.Difficulty;
            RowNodes.Clear();
            RowNodes.AddRange(copy.RowNodes);
            RowDurations.Clear();
            RowDurations.AddRange(copy.RowDurations);
            NodeDelays.Clear();
            NodeDelays.AddRange(copy.NodeDelays);
            NodeDurations.Clear();
            NodeDurations.AddRange(copy.NodeDurations);
        
        }
        
        /// <summary>
        /// Returns the row's columns from left to right, starting with the highest field; an index
        /// outside RowNodes throws ArgumentOutOfRangeException.
        /// </summary>
        public NodePositionType[] NodeRows(int index) {
            
            var nodeRow = new NodePositionType[COL_NODES];
            nodeRow[0] = GetFlag(RowNodes[index], 12);
            nodeRow[1] = GetFlag(RowNodes[index], 9);
            nodeRow[2] = GetFlag(RowNodes[index], 6);
            nodeRow[3] = GetFlag(RowNodes[index], 3);
            nodeRow[4] = GetFlag(RowNodes[index], 0);
            return nodeRow;
            
        }
        
        /// <summary>
        /// Reads rows 0 to 5, so RowNodes must hold at least six entries.
        /// </summary>
        public void PrintNodes() {
            
            PrintNode(RowNodes[0]);
            PrintNode(RowNodes[1]);
            PrintNode(RowNodes[2]);
            PrintNode(RowNodes[3]);
            PrintNode(RowNodes[4]);
            PrintNode(RowNodes[5]);
            
        }
        
        public override string ToString() {
            
            return ToJsonString();
            
        }
        
        /// <summary>
        /// Only the pattern is written; rowIndex, isActive and currentDuration are left out, so a
        /// reloaded instance starts with fresh run-time state.
        /// </summary>
        public string ToJsonString() {
            
            var dictionary = new Dictionary<string, object>();
            dictionary.Add(PATTERN_NAME, Name);
            dictionary.Add(PATTERN_DIFFICULTY, Difficulty);
            dictionary.Add(PATTERN_ROWS, RowNodes);
            dictionary.Add(PATTERN_ROW_DURATIONS, RowDurations);
            dictionary.Add(PATTERN_COL_DELAY, NodeDelays);
            dictionary.Add(PATTERN_COL_DURATIONS, NodeDurations);
            return MiniJSON.Json.Serialize(dictionary);
            
        }
        
        #region Static Methods
        
        public static DribblingLevelData Create(string jsonData) {
            
            var dictionary = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
            return Create(dictionary);
            
        }
        
        /// <summary>
        /// Create(string) arrives here with null if the JSON is not an object.
        /// </summary>
        public static DribblingLevelData Create(Dictionary<string, object> nodeData) {

            var name = ((string)nodeData[PATTERN_NAME]);
            var difficulty = nodeData[PATTERN_DIFFICULTY].ToString().ToEnum<Difficulty>();
            
            var nodes = nodeData[PATTERN_ROWS] as List<object>;
            var rowDuration = nodeData[PATTERN_ROW_DURATIONS] as List<object>;
            var displacements = nodeData[PATTERN_COL_DELAY] as List<object>;
            var durations = nodeData[PATTERN_COL_DURATIONS] as List<object>;

            var nodeList = new List<int>(nodes.Count);
            var rowDurations = new List<float>(rowDuration.Count);
            var startList = new List<float[]>(displacements.Count);
            var endList = new List<float[]>(durations.Count);

            // The bound is nodes.Count, and Durations is read at the same index, so it needs at
            // least as many entries as Rows. Values go through ToString because MiniJSON returns
            // whole numbers as long and fractions as double.
            for (int cX = 0; cX < nodeList.Capacity; cX++) {
                nodeList.Add(int.Parse(nodes[cX].ToString()));
                rowDurations.Add(float.Parse(rowDuration[cX].ToString()));
            }
            
            // Each inner array keeps its own length from the JSON; nothing checks it against
            // COL_NODES.
            displacements.ForEach(s => {
                var col = s as List<object>;
                startList.Add(new float[col.Count]);
                
                for ( int j = 0; j < col.Count; j++ ) {
                    startList[startList.Count-1][j] = float.Parse(col[j].ToString());
                }
            });
            
            durations.ForEach(e => {
                var row = e as List<object>;
                endList.Add(new float[row.Count]);
                
                for ( int j = 0; j < row.Count; j++ ) {
                    endList[endList.Count-1][j] = float.Parse(row[j].ToString());
                }
            });
            
            // Building through the constructor leaves the run-time state at its field defaults,
            // with rowIndex at -1.
            return new DribblingLevelData(name, difficulty, nodeList.ToArray(), rowDurations.ToArray(), startList.ToArray(), endList.ToArray());
            
        }
        
        /// <summary>
        /// The shift happens before the bitwise AND, so this tests whether every bit of the flag is
        /// set in the field at offset. For fields 4681 and offset 3, fields &gt;&gt; 3 is 585,
        /// ending in binary 001, so a flag with value 1 tests true and one with value 2 tests
        /// false.
        /// </summary>
        public static bool HasBitSet(NodePositionType bit, int fields, int offset) {
            return ( ((byte)bit & fields >> offset) == (int)bit );
        }
        
        /// <summary>
        /// Flags are tested in the order NORMAL, DEATH, BONUS, and the first whose bits are all
        /// present wins, so reordering these checks can change the result for the same field.
        /// NORMAL is returned when none match.
        /// </summary>
        public static NodePositionType GetFlag(int fields, int offset) {
            if ( HasBitSet(NodePositionType.NORMAL, fields, offset) ) {
                return NodePositionType.NORMAL;
            }
            if ( HasBitSet(NodePositionType.DEATH, fields, offset) ) {
                return NodePositionType.DEATH;
            }
            if ( HasBitSet(NodePositionType.BONUS, fields, offset) ) {
                return NodePositionType.BONUS;
            }
            return NodePositionType.NORMAL;
        }
        
        /// <summary>
        /// DEATH is logged in red and BONUS in green; every other type is logged as its plain name.
        /// </summary>
        public static string ColorPrinter(NodePositionType nodeType) {
            if ( nodeType.Equals(NodePositionType.DEATH) ) {
                return Common.Extensions.ColorExtension.LogHeader(Common.Extensions.ColorNames.red, nodeType.ToString());
            }
            if ( nodeType.Equals(NodePositionType.BONUS) ) {
                return Common.Extensions.ColorExtension.LogHeader(Common.Extensions.ColorNames.green, nodeType.ToString());
            }
            return nodeType.ToString();
        }
        
        /// <summary>
        /// Logs one row in the same column order as NodeRows, with the field at offset 12 first.
        /// </summary>
        public static void PrintNode(int fields) {
            
            var r1c5 = GetFlag(fields, 12);
            var r1c4 = GetFlag(fields, 9);
            var r1c3 = GetFlag(fields, 6);
            var r1c2 = GetFlag(fields, 3);
            var r1c1 = GetFlag(fields, 0);
            
            Debug.LogFormat("{0}|{1}|{2}|{3}|{4}\n", 
                            ColorPrinter(r1c5),
                            ColorPrinter(r1c4),
                            ColorPrinter(r1c3),
                            ColorPrinter(r1c2),
                            ColorPrinter(r1c1)
            );
        }
        
        /// <summary>
        /// Unlike Copy, this clones every inner array, so the two patterns share no mutable data;
        /// the clone's run-time state starts fresh.
        /// </summary>
        public DribblingLevelData Clone() {
            
            return new DribblingLevelData(Name, Difficulty, RowNodes.ToArray(), RowDurations.ToArray(), NodeDelays.Select(d => (float[])d.Clone()).ToArray(), NodeDurations.Select(d => (float[])d.Clone()).ToArray());
            
        }
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// If row has been triggered
        /// </summary>
        public bool IsActive {
            get { return isActive; }
        }
        
        /// <summary>
        /// Row index, offset by one
        /// </summary>
        public int RowIndex { 
            get { return rowIndex; }
        }
        
        /// <summary>
        /// Row duration
        /// </summary>
        public float CurrentDuration {
            get { return currentDuration; }
        }
        
        /// <summary>
        /// Returns -1 before the first IncrementIndex and after Reset.
        /// </summary>
        public float RowDuration {
            get {
                if ( rowIndex < 0 ) {
                    return -1f;
                }
                return RowDurations[rowIndex];
            }
        }
        
        /// <summary>
        /// This is the constant six, not RowNodes.Count.
        /// </summary>
        public int TotalWaves {
            get { return ROW_NODES; }
        }
        
        /// <summary>
        /// DecrementDuration clamps at 0, so this turns true exactly when a row's time runs out.
        /// </summary>
        public bool HasLapsed {
            get { return currentDuration <= 0f; }
        }
        
        /// <summary>
        /// Once rowIndex reaches 5 it stays true, because IncrementIndex clamps there.
        /// </summary>
        public bool HasReachedMaxWaves {
            get { return RowIndex == TotalWaves - 1; }
        }
        
        #endregion
        
        #region Row Related Methods
        
        /// <summary>
        /// From -1 this goes to row 0. At row 5 the index stays put but the countdown restarts with
        /// RowDurations[5].
        /// </summary>
        public void IncrementIndex() {
            rowIndex = Mathf.Clamp(rowIndex + 1, 0, ROW_NODES - 1);
            currentDuration = RowDuration;
        }
        
        /// <summary>
        /// With a row duration of 2 and a deltaTime of 0.5, four calls bring the countdown to 0 and
        /// HasLapsed becomes true.
        /// </summary>
        public void DecrementDuration(float deltaTime) {
            currentDuration -= deltaTime;
            currentDuration = Mathf.Clamp(currentDuration, 0f, RowDuration);
        }
        
        /// <summary>
        /// rowIndex is set before currentDuration is read, so the countdown becomes -1 and
        /// HasLapsed stays true until IncrementIndex loads row 0. Reset is the only method here
        /// that writes isActive.
        /// </summary>
        public void Reset() {
            rowIndex = -1;
            currentDuration = RowDuration;
            isActive = true;
        }
        
        #endregion
    }
    
    #endregion

    #region DunkingGestureData

    /// <summary>
    /// Index 0 of both lists is the current gesture and its duration; every method that adds or
    /// removes touches both lists together so their indexes stay aligned.
    /// </summary>
    [Serializable]
    public class DunkingGestureData<K, V> {
        
        // Used for conversions
        public const string PATTERN_NAME = "PatternName";
        public const string PATTERN_DIFFICULTY = "PatternDifficulty";
        public const string PATTERN_GESTURES = "Gestures";
        public const string PATTERN_DURATIONS = "Durations";
        public const string DEFAULT_NAME = "Empty";
        
        public string Name;
        public Difficulty Difficulty;
        
        [SerializeField]
        protected List<K> gestures;
        
        [SerializeField]
        protected List<V> gestureDurations;

        /// <summary>
        /// Passes count 0 and no pairs, giving empty lists and the name "Empty".
        /// </summary>
        public DunkingGestureData() : this(DEFAULT_NAME, Difficulty.Invalid, 0) { }
        
        public DunkingGestureData(string name, Difficulty difficulty, int count, params object[] keyValue) {
            
            // keyValues must be in pairs of key and value,
            // such as {"drag up", 1f, "tap", .5f }
            Assertion.Assert( count == (keyValue.Length / 2) );
            // For count 2 and pairs {"tap", .5f, "hold", 1f}, this checks tap and hold against K
            // and .5 and 1 against V, and the lists come out as [tap, hold] and [0.5, 1].
            for ( int i = 0, c1 = count * 2; i < c1; i += 2 ) {
                Assertion.Assert(keyValue[i] is K);
                Assertion.Assert(keyValue[i+1] is V);
            }
            
            Name = name;
            Difficulty = difficulty;
            gestures = gestures ?? new List<K>(count);
            gestureDurations = gestureDurations ?? new List<V>(count);
            
            // ParseKeyValue assigns fresh lists through ref, so whatever the two lines above
            // assigned is replaced.
            ParseKeyValue(ref gestures, ref gestureDurations, count, keyValue);
            
        }
        
        public string PatternName {
            get { return Name; }
        }
        
        public Difficulty PatternDifficulty {
            get { return Difficulty; }
        }
        
        public K[] Gestures {
            get { return gestures.ToArray(); }
        }
        
        public V[] Durations {
            get { return gestureDurations.ToArray(); }
        }
        
        /// <summary>
        /// Both Current properties throw ArgumentOutOfRangeException on an empty list, so callers
        /// check HasGestures first.
        /// </summary>
        public K CurrentGesture {
            get { return gestures[0]; }
        }
        
        public V CurrentDuration {
            get { return gestureDurations[0]; }
        }
        
        public bool HasGestures {
            get { return gestures.Count > 0; }
        }
        
        public int GestureCount {
            get { return gestures.Count; }
        }
        
        public void Add(K gesture, V duration) {
            
            gestures.Add(gesture);
            gestureDurations.Add(duration);
            
        }
        
        /// <summary>
        /// Returns false when the list is empty, and otherwise true only when the front gesture
        /// equals the given string.
        /// </summary>
        public bool IsCurrentGesture(string gesture) {
            if ( !HasGestures ) {
                return false;
            }
            if ( !HasGesture(gesture) ) {
                return false;
            }
            return gestures[0].Equals(gesture);
        }
        
        public bool HasGesture(string gesture) {
            return gestures.Exists( g => g.Equals(gesture) );
        }
        
        /// <summary>
        /// Pop by index
        /// </summary>
        /// <param name="index">Index.</param>
        public void Pop(int index = 0) {
            Assertion.Assert(index >= 0);
            Assertion.Assert(index < gestures.Count);
            gestures.RemoveAt(index);
            gestureDurations.RemoveAt(index);
        }
        
        /// <summary>
        /// Name is kept; only the difficulty and both lists are reset.
        /// </summary>
        public void Clear() {
            
            Difficulty = Difficulty.Invalid;
            gestures.Clear();
            gestureDurations.Clear();
            
        }
        
        public override string ToString() {
            
            return ToJsonString();
            
        }
        
        /// <summary>
        /// The two lists are written as JSON arrays under the keys that DunkingGestureDataSF.Create
        /// reads back.
        /// </summary>
        public string ToJsonString() {

            var dictionary = new Dictionary<string, object>();
            dictionary.Add(PATTERN_NAME, Name);
            dictionary.Add(PATTERN_DIFFICULTY, Difficulty);
            dictionary.Add(PATTERN_GESTURES, gestures);
            dictionary.Add(PATTERN_DURATIONS, gestureDurations);
            return MiniJSON.Json.Serialize(dictionary);
            
        }
        
        #region Static Methods
        
        /// <summary>
        /// The casts throw InvalidCastException on a wrong type, and a keyValues array shorter than
        /// count * 2 throws IndexOutOfRangeException.
        /// </summary>
        public static void ParseKeyValue(ref List<K> gestures, ref List<V> durations, int count, object[] keyValues) {
            
            gestures = new List<K>(count);
            durations = new List<V>(count);
            
            for ( int i = 0, c1 = count * 2; i < c1; i += 2 ) {
                gestures.Add((K)keyValues[i]);
                durations.Add((V)keyValues[i + 1]);
            }
            
        }
        
        #endregion

    }
    
    
    [Serializable]
    public class DunkingGestureDataSF : DunkingGestureData<string, float> {
        
        [HideInInspector]
        public bool Loaded = true;

        /// <summary>
        /// Runs the base parameterless constructor, so the result is named "Empty" with
        /// Difficulty.Invalid.
        /// </summary>
        public DunkingGestureDataSF()
        {
        }

        public DunkingGestureDataSF(string name, Difficulty difficulty, int count, params object[] keyValue) 
            : base(name, difficulty, count, keyValue) {
            
        }
        
        /// <summary>
        /// Create an instance from Json
        /// </summary>
        /// <returns>An instance of this class</returns>
        public static DunkingGestureDataSF Create(string jsonData)
        {
            var dictionary = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
            return Create(dictionary);
        }
        
        /// <summary>
        /// Create an instance from Json-loaded dictionary
        /// </summary>
        /// <returns>An instance of this class</returns>
        /// <param name="nodeData">Node data.</param>
        public static DunkingGestureDataSF Create(Dictionary<string, object> nodeData)
        {
            var name = ((string)nodeData[PATTERN_NAME]);
            var difficulty = nodeData[PATTERN_DIFFICULTY].ToString().ToEnum<Difficulty>();

            var gestureList = new List<string>();
            var durationList = new List<float>();

            (nodeData[PATTERN_GESTURES] as List<object>).ForEach(g => 
            {
                gestureList.Add(((string)g));
            });

            (nodeData[PATTERN_DURATIONS] as List<object>).ForEach(d => 
            {
                // MiniJSON gives numbers back as long or double, so each one goes through its
                // string form to become a float.
                durationList.Add(float.Parse(d.ToString()));
            });

            var red = Common.Extensions.ColorNames.red;
            // The loop below reads durationList at every gesture index, so a Durations array
            // shorter than Gestures would throw there.
            Assertion.Assert(gestureList.Count == durationList.Count, 
                             string.Format("{0} DunkingGestureDataSF::Create Invalid gesture! Gesture:{1} GestureCount:{2} DurationCount:{3}",
                                           Common.Extensions.ColorExtension.LogHeader(red, "[ERROR]"), name, gestureList.Count, durationList.Count));

            // The instance starts empty with count 0 and is filled through Add, so the pair-type
            // checks in the constructor are not needed here.
            var data = new DunkingGestureDataSF(name, difficulty, 0);

            for(int X = gestureList.Count, cX = 0; cX < X; cX ++)
            {
                data.Add(gestureList[cX], durationList[cX]);
            }

            return data;
        }
        
        /// <summary>
        /// Gestures and durations are copied in order into a new instance, so popping from the
        /// clone leaves this one intact; Loaded is not copied and starts true.
        /// </summary>
        public DunkingGestureDataSF Clone() {
            
            var c1 = this.GestureCount;
            var data = new DunkingGestureDataSF(Name, Difficulty, 0);
            
            for (int cX = 0; cX < c1; cX++) {
                var gestureName = this.Gestures[cX];
                var duration = this.Durations[cX];
                data.Add(gestureName, duration);
            }
            
            return data;
        }
        
        /// <summary>
        /// Visit every gesture for validation
        /// </summary>
        public void ValidateGestures(ValidateGestureHandler visit) {
            
            // The visit runs over a snapshot array, so the visitor may Pop or Add on this instance
            // without the enumeration failing, as a foreach over the live list would.
            string[] gestures = new string[this.gestures.Count];
            this.gestures.CopyTo(gestures);
            
            
            foreach ( string current in gestures ) {
                visit(current);
            }
            
        }
        
    }
    
    #endregion
}
