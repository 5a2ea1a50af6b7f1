/*
 * Runs a two-pass timing test for a crosshair. After BeginMovement, the horizontal node sweeps
 * back and forth until the first mouse press. The vertical node then sweeps until the second
 * press. The callback then reports whether both nodes stopped near the centre. Restart recentres
 * both nodes so the test can run again.
 */
using UnityEngine;

public class CrossControl : MonoBehaviour 
{
	/// <summary>
	/// A node moves 130 units every 0.25 seconds, so it takes 0.25 s from the centre to an edge and
	/// 0.5 s from edge to edge.
	/// </summary>
	private const float NODE_DISTANCE = 130.0f;
	private const float NODE_MOVEMENT_TIME = 0.25f;
	/// <summary>
	/// A hit needs both offsets strictly between -20 and 20, so stopping at exactly 20 counts as a
	/// miss.
	/// </summary>
	private const float NODE_ALLOWANCE = 20.0f;

	public delegate void ReturnResult(bool success);

	private enum State
	{
		INACTIVE,
		FIRST_PASS,
		SECOND_PASS,
		RESULT_DONE
	}

	private enum NodeMovementState
	{
		STOPPED,
		POSITIVE,
		NEGATIVE
	}

	#region Serialized Variables
	[SerializeField] private Transform verticalNode;
	[SerializeField] private Transform horizontalNode;
	#endregion

	private ReturnResult returnResult;
	private State currentState;
	private NodeMovementState currentNodeState;

	private void Awake()
	{
		currentState = State.INACTIVE;
	}

	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			OnPress();
		}
	}

	private void FixedUpdate()
	{
		switch(currentState)
		{
		case State.FIRST_PASS:
			// Time.deltaTime inside FixedUpdate returns the fixed step, so each step moves step /
			// 0.25 * 130 units; at a 0.02 s step that is 10.4 units.
			MoveHorizontal( Time.deltaTime );
			break;

		case State.SECOND_PASS:
			MoveVertical( Time.deltaTime );
			break;
		}
	}

	#region Public Functions
	public void BeginMovement(ReturnResult function)
	{
		returnResult = function;
		SetState(State.FIRST_PASS);
	}

	public void Restart()
	{
		// Only the positions are reset here; FIRST_PASS sets the direction back to positive when
		// the next run begins.
		SetState(State.INACTIVE);
	}
	#endregion

	#region State Control
	private void SetState(State newState)
	{
		switch(newState)
		{
		case State.INACTIVE:
			verticalNode.localPosition = Vector3.zero;
			horizontalNode.localPosition = Vector3.zero;
			break;

		case State.FIRST_PASS:
			currentNodeState = NodeMovementState.POSITIVE;
			break;

		case State.SECOND_PASS:
			currentNodeState = NodeMovementState.POSITIVE;
			break;

		case State.RESULT_DONE:
			currentNodeState = NodeMovementState.STOPPED;

			// The horizontal node keeps the position it stopped at in the first pass, so both
			// presses count toward the result.
			if( horizontalNode.localPosition.x > -NODE_ALLOWANCE &&
				horizontalNode.localPosition.x < NODE_ALLOWANCE &&
				verticalNode.localPosition.y > -NODE_ALLOWANCE &&
				verticalNode.localPosition.y < NODE_ALLOWANCE)
			{
				returnResult(true);
			}
			else
			{
				returnResult(false);
			}
			break;
		}

		currentState = newState;
	}
	#endregion

	#region Local Functions
	private void MoveHorizontal(float deltaTime)
	{
		Vector3 pos = horizontalNode.localPosition;
		pos.x = GetNodeValue(pos.x, deltaTime);

		horizontalNode.localPosition = pos;
	}

	private void MoveVertical(float deltaTime)
	{
		Vector3 pos = verticalNode.localPosition;
		pos.y = GetNodeValue(pos.y, deltaTime);

		verticalNode.localPosition = pos;
	}

	private float GetNodeValue(float currentValue, float deltaTime)
	{
		float newValue = currentValue;
		switch(currentNodeState)
		{
		case NodeMovementState.POSITIVE:
			newValue += (deltaTime / NODE_MOVEMENT_TIME) * NODE_DISTANCE;
			// The node can pass 130 by up to one step before turning: 124.8 + 10.4 gives 135.2,
			// and the next step moves it back to 124.8.
			if(newValue >= NODE_DISTANCE)
			{
				currentNodeState = NodeMovementState.NEGATIVE;
			}
			break;

		case NodeMovementState.NEGATIVE:
			newValue -= (deltaTime / NODE_MOVEMENT_TIME) * NODE_DISTANCE;
			if(newValue <= -NODE_DISTANCE)
			{
				currentNodeState = NodeMovementState.POSITIVE;
			}
			break;
		}

		return newValue;
	}

	/// <summary>
	/// Presses during INACTIVE or RESULT_DONE are ignored, so after a result nothing happens until
	/// BeginMovement is called again.
	/// </summary>
	private void OnPress()
	{
		switch(currentState)
		{
		case State.FIRST_PASS:
			SetState(State.SECOND_PASS);
			break;

		case State.SECOND_PASS:
			SetState(State.RESULT_DONE);
			break;
		}
	}
	#endregion
}
