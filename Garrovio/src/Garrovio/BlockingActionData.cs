/*
 * Holds one blocking move: a command type, a gesture type and a duration. ToDictionary writes
 * these under three fixed keys. Create rebuilds a move from a JSON string or an already-parsed
 * dictionary with the same keys, reading each value through its string form. All three keys are
 * asserted present before parsing.
 */
using System;
using System.Collections.Generic;
using Garrovio.Gameplay;
using Common.Extensions;
using UnityEngine;
using MiniJSON;

namespace Garrovio
{
	/// <summary>
	/// Blocking action data.
	/// </summary>
	[Serializable]
	public class BlockingActionData
	{
		public const string COMMAND_TYPE = "CommandType";
		public const string GESTURE_TYPE = "GestureType";
		public const string DURATION = "Duration";

		public GameCommandType Type;
		public ActionGestureType ActionGestureType;
		public int Duration = 2000;

		/// <summary>
		/// This constructor passes a duration of 0, which overrides the field's 2000 default;
		/// Create then overwrites all three fields.
		/// </summary>
		public BlockingActionData() : this(GameCommandType.Invalid, ActionGestureType.Normal, 0) {}
		public BlockingActionData(GameCommandType type, ActionGestureType gesture, int duration = 2000)
		{
			Type = type;
			ActionGestureType = gesture;
			Duration = duration;
		}	

		public Dictionary<string, object> ToDictionary() {
			Dictionary<string, object> nodeData = new Dictionary<string, object>();
			nodeData.Add(COMMAND_TYPE, Type);
			nodeData.Add(GESTURE_TYPE, ActionGestureType);
			nodeData.Add(DURATION, this.Duration);
			return nodeData;
		}

		/// <summary>
		/// Creates a new BlockingActionData object.
		/// </summary>
		/// <param name="jsonData">JSON data.</param>
		public static BlockingActionData Create(string jsonData) {
			// The cast needs the top-level JSON value to be an object. An array makes the cast
			// throw, and a null result fails at the first ContainsKey.
			Dictionary<string, object> nodeData = (Dictionary<string, object>)Json.Deserialize(jsonData);
			return Create(nodeData);
		}

		/// <summary>
		/// Creates a new BlockingActionData object.
		/// </summary>
		/// <param name="nodeData">Node data.</param>
		public static BlockingActionData Create(Dictionary<string, object> nodeData) {
			
			Assertion.Assert(nodeData.ContainsKey(COMMAND_TYPE));
			Assertion.Assert(nodeData.ContainsKey(GESTURE_TYPE));
			Assertion.Assert(nodeData.ContainsKey(DURATION));

			BlockingActionData data = new BlockingActionData();
			data.Type = nodeData[COMMAND_TYPE].ToString().ToEnum<GameCommandType>();
			data.ActionGestureType = nodeData[GESTURE_TYPE].ToString().ToEnum<ActionGestureType>();;
			// A JSON number such as 1500 parses through ToString, but a fractional value such as
			// 1500.5 makes int.Parse throw.
			data.Duration = int.Parse(nodeData[DURATION].ToString());
			return data;
		}


	}
}
