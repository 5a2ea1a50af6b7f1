/*
 * Waypoints placed in the scene. Node marks a typed position drawn as a colored gizmo, and
 * OffensiveNodeGroup bundles a name with an array of nodes. WaypointManager hands out nodes from
 * its serialized fields by index, at random or as fixed dunk targets, and its WaypointType decides
 * whether dribbling lookups use the index.
 */
using System;
using UnityEngine;

namespace Garrovio.Environment
{

    // This type can act as a manager or associated with a manager of <see cref="Node"/>
    public class WaypointManager : MonoBehaviour
    {
        [SerializeField]
        Node[] nodes;

        [SerializeField]
        OffensiveNodeGroup dribblingNode;

        [SerializeField]
        Node dunkingNode;

        [SerializeField]
        Node dunkingEnemyNode;

        [SerializeField]
        WaypointType type;

        /// <summary>
        /// Returns -1 when the group has no points.
        /// </summary>
        public int MaxDribblingNodeIndex { get { return dribblingNode.Points.Length - 1; } }

        public Node GetDribblingNode(int index)
        {
            switch (type)
            {
                case WaypointType.DEFAULT:
                    // With DEFAULT, an index that is too large falls back to the last point with a
                    // warning; for example, index 7 with 5 points returns Points[4]. A negative
                    // index passes this check and throws on the array access.
                    if (index < dribblingNode.Points.Length)
                        return dribblingNode.Points[index];
                    Debug.LogWarning("Dribbling index [" + index + "] is bigger than the dribbling node array index [" + dribblingNode.Points.Length + "]");
                    return dribblingNode.Points[dribblingNode.Points.Length - 1];

                case WaypointType.DRIBBLING:
                // DRIBBLING, and any other value, ignores the index and returns the first point.
                default:
                    return dribblingNode.Points[0];
            }
        }

        public Node GetMain3PointNode()
        {
            // Always returns the third point, so the group needs at least three points.
            return dribblingNode.Points[2];
        }

        public Node GetRandomNode()
        {
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Length-1 can be chosen. An empty array throws here.
            return nodes[UnityEngine.Random.Range(0, nodes.Length)];
        }

        public Node GetDunkingNode()
        {
            return dunkingNode;
        }

        public Node GetDunkingEnemyNode()
        {
            return dunkingEnemyNode;
        }

        enum WaypointType
        {
            DEFAULT,
            DRIBBLING,
        }

    }

    // A kind of a <see cref="MonoBehaviour"/> used for aiming directions or desired objectives
    public class Node : MonoBehaviour
    {
        public enum Type
        {
            DRIBBLE_POINT,
            SHOOT_POINT,
            DUNK_POINT,
            TURNOVER_POINT,
        }

        [SerializeField]
        Type type;

        public Type NodeType { get { return type; } }

        void OnDrawGizmos()
        {
            switch (type)
            {
                case Type.DRIBBLE_POINT:
                    Gizmos.color = Color.green;
                    break;

                case Type.SHOOT_POINT:
                    Gizmos.color = Color.blue;
                    break;

                case Type.DUNK_POINT:
                    Gizmos.color = Color.red;
                    break;

                case Type.TURNOVER_POINT:
                    Gizmos.color = Color.white;
                    break;
            }
            // Draws a sphere of radius 0.1 whose color depends on the node type.
            Gizmos.DrawSphere(this.transform.position, 0.1f);
        }

    }

    // A type to group <see cref="Node"/>s
    [System.Serializable]
    public struct OffensiveNodeGroup
    {
        [SerializeField]
        string _name;

        [SerializeField]
        Node[] _points;

        public string Name { get { return _name; } }

        public Node[] Points { get { return _points; } }

    }


}
