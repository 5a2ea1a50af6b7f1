/*
 * Builds a flat ribbon mesh that follows a BezierCurve, up to the fraction of its length held in
 * lengthScale. The curve length is cut into `size` equal steps; at each step two vertices sit on
 * either side of the curve point, pushed sideways by bezierWidth, and each new pair is joined to
 * the previous pair by two triangles. A segment between two anchors whose handle1 are both zero is
 * spanned in one quad from anchor to anchor, and the steps it covers are skipped. Draw rebuilds
 * the shared vertex, normal and triangle lists from scratch. UpdateDraw overwrites them in place
 * and trims the rest; Animate raises lengthScale over frames and calls UpdateDraw.
 */
using System;
using Garneto;
using UnityEngine;
using System.Collections.Generic;

namespace Garrovio
{
    [RequireComponent (typeof(MeshFilter))]
    [RequireComponent (typeof(MeshRenderer))]
    public class LevelTrail : MonoBehaviour
    {
        /// <summary>
        /// Number of equal distance steps the curve length is divided into: a curve 20 long with
        /// size 40 gives steps of 0.5.
        /// </summary>
        [Range (10, 1000)]
        [SerializeField] private int size = 40;

        /// <summary>
        /// Sideways offset applied to each side of the curve, so the ribbon is 2 * bezierWidth
        /// wide.
        /// </summary>
        [SerializeField, Range (1f, 10f)]
        private float bezierWidth = 1f;
        /// <summary>
        /// Fraction of the curve length to cover, from 0 (start) to 1 (whole curve); set by
        /// Draw(scale) and Animate.
        /// </summary>
        [Range (0f, 1f)]
        [SerializeField]
        private float lengthScale = 1f;

        [SerializeField]
        BezierCurve Bezier;
        [SerializeField]
        Mesh               mesh;
        [SerializeField]
        MeshFilter         meshFilter;

        /// <summary>
        /// Reused on every rebuild: two vertices and two normals per sample, six triangle indices
        /// per quad.
        /// </summary>
        List<Vector3> vertices  = new List<Vector3>();
        List<int>     triangles = new List<int>();
        List<Vector3> normals   = new List<Vector3>();
        [SerializeField] private bool isDirty = true;
        /// <summary>
        /// Animate sets this to false once lengthScale reaches 1.
        /// </summary>
        [SerializeField] private bool animate = true;

        private Vector3 resetPosition = new Vector3(0f, 0f, -10f);

        public Mesh Mesh { get { return mesh; } }

        private float timer;
        /// <summary>
        /// Checks that the serialized curve, mesh and filter are assigned, and names the mesh after
        /// the game object.
        /// </summary>
        private void Awake()
        {
            Assertion.AssertNotNull(Bezier);
            Assertion.AssertNotNull(mesh);
            Assertion.AssertNotNull(meshFilter);
            mesh.name = gameObject.name;
        }

        /// <summary>
        /// A non-positive scale first empties the mesh shown by the filter, then still runs a full
        /// rebuild with that scale.
        /// </summary>
        public void Draw(float scale)
        {
            if (scale <= 0)
            {
                Clear();
                vertices.Clear();
                triangles.Clear();
                normals.Clear();
            }

            lengthScale = scale;
            Draw();
        }

        /// <summary>
        /// Walks the curve in steps of dt, adding one vertex pair per step, and stops at the curve
        /// end, at lengthScale, or after a straight segment reaches the limit.
        /// </summary>
        private void Draw()
        {
            Clear();

            vertices.Clear();
            triangles.Clear();
            normals.Clear();

            // t is the full curve length, dt one step, and d the distance of the first step past
            // the start.
            float t = Bezier.length;
            float dt = t / size;
            float d = dt;

            // The first pair of vertices sits at distance 0; the point at dt only supplies the
            // direction for the first cross-section.
            Vector3 p0 = Bezier.GetPointAtDistance(d - dt);
            Vector3 p1 = Bezier.GetPointAtDistance(d);

            Vector3 delta = (p1 - p0).normalized;
            Vector3 up = Vector3.forward.normalized;
            // The first normal is oriented from p0's position vector, while later normals use the
            // direction p1 - p0.
            Quaternion rot = Quaternion.LookRotation(p0);

            // Crossing the travel direction with world Z gives the sideways direction in the XY
            // plane; if the tangent runs along Z, the cross product is zero and both vertices
            // coincide.
            Vector3 offsetA = -Vector3.Cross(delta, up).normalized * bezierWidth;
            Vector3 offsetB = Vector3.Cross(delta, up).normalized * bezierWidth;
            Vector3 normal = rot * -Vector3.forward;
            vertices.Add(VectorUtils.ToWorld(p0 + offsetB, transform));
            vertices.Add(VectorUtils.ToWorld(p0 + offsetA, transform));
            normals.Add(normal);
            normals.Add(normal);
            // Index of the first vertex of the previous pair; it grows by 2 per quad.
            int amountQuads = 0;

            // Distance reached by the last straight segment. Steps at or below it are skipped, and
            // it also drives the final stop test.
            float currLength = 0f;

            Vector3 initialPos = Bezier.GetPointAtDistance(0);
            Vector3 lastPoint = Bezier.GetPointAtDistance(t);

            // True when two points are closer than 0.01, since their squared distance is below
            // 0.0001.
            Func<Vector3, Vector3, bool> hasEnded = (a, b) => Vector3.SqrMagnitude(a - b) < 0.0001;

            var anks = Bezier.GetAnchorPoints();

            // These logs print the whole length and per-anchor-pair lengths; they do not change
            // the mesh.
            Debug.LogFormat("CurveLen:{0}\n", Bezier.length);
            for (int i = 0; i < anks.Length - 1; i++)
            {
                Debug.LogFormat("UnityCurveLength({1}-{2}) = {0}\n", BezierCurve.ApproximateLength(Bezier.GetAnchorPoints()[i], Bezier.GetAnchorPoints()[i + 1], Bezier.resolution), i, i + 1);
            }
            for (int i = 0; i < anks.Length - 1; i++)
            {

                Debug.LogFormat("UnityCurveLengthFrom01({1}-{2}) = {0}\n", BezierCurve.ApproximateLengthWithPreviousCounted(Bezier, Bezier.GetAnchorPoints()[i], Bezier.GetAnchorPoints()[i + 1], Bezier.resolution), i, i + 1);
            }
            // The test runs before d is advanced, so the last pass can reach t + dt; with t 20 and
            // dt 0.5, d goes 1.0, 1.5, ... 20.5.
            while (d <= t)
            {
                d += dt;

                float nextD = d;
                float currD = d - dt;


                // Steps already covered by a straight segment add no vertices.
                if (currLength >= nextD)
                    continue;
                // in anchorpoints

                if (nextD / t >= lengthScale)
                {
                    // Clamps the head to the drawn limit: with t 20 and lengthScale 0.5, a nextD
                    // of 10.5 becomes 10.
                    nextD = t * lengthScale;
                }

                var helper = Bezier.GetInBetweenAnchors(nextD / t);
                // There should always be two anchors points in between

                if (helper.Length == 2)
                {
                    // Without both anchors, the segment is sampled at the step's two distances.
                    if (helper[0] == null || helper[1] == null)
                    {
                        p1 = Bezier.GetPointAtDistance(nextD);
                        p0 = Bezier.GetPointAtDistance(currD);
                    }
                    else if (helper[0].handle1 == Vector3.zero
                        && helper[1].handle1 == Vector3.zero)
                    {
                        // is Straight curve
                        currLength = BezierCurve.ApproximateLengthWithPreviousCounted(Bezier, helper[0], helper[1],
                            Bezier.resolution);
                        Debug.LogFormat("LPos0:{0} LPos1:{1} Head:{2} Perc:{3}\n", helper[0].position,
                            helper[1].position, nextD, currLength);


                        // A straight segment that passes the limit is cut at distance t *
                        // lengthScale; the break at the bottom of the loop then ends the walk.
                        if (currLength / t >= lengthScale)
                        {
                            currLength = t * lengthScale;
                            p1 = Bezier.GetPointAtDistance(currLength);
                            p0 = helper[0].position;
                        }
                        else
                        {
                            // Otherwise the whole straight segment becomes one quad from anchor to
                            // anchor.
                            p1 = helper[1].position;
                            p0 = helper[0].position;
                        }
                    }
                    else
                    {

                        // Curved segments are sampled at the step's start and end distances.
                        p1 = Bezier.GetPointAtDistance(nextD);
                        p0 = Bezier.GetPointAtDistance(currD);

                    }
                }
                else
                {
                    p1 = Bezier.GetPointAtDistance(nextD);
                    p0 = Bezier.GetPointAtDistance(currD);
                }

                delta = (p1 - p0).normalized;
                up = Vector3.forward.normalized;
                rot = Quaternion.LookRotation(p1 - p0);

                Debug.LogFormat("Head:{0} Tail:{1} LastPoint:{2} InitialPos:{3}\n", p1,
                    p0, lastPoint, initialPos);

                offsetA = -Vector3.Cross(delta, up).normalized * bezierWidth;
                offsetB = Vector3.Cross(delta, up).normalized * bezierWidth;
                normal = rot * -Vector3.forward;
                // Only the head's pair is added; the tail is the pair added on the previous pass.
                vertices.Add(VectorUtils.ToWorld(p1 + offsetB, transform));
                vertices.Add(VectorUtils.ToWorld(p1 + offsetA, transform));
                normals.Add(normal);
                normals.Add(normal);

                // save triangles D:
                triangles.Add(amountQuads);
                triangles.Add(amountQuads + 1);
                triangles.Add(amountQuads + 2);
                triangles.Add(amountQuads + 2);
                triangles.Add(amountQuads + 1);
                triangles.Add(amountQuads + 3);
                // With n = amountQuads, the six indices form triangles (n, n+1, n+2) and (n+2,
                // n+1, n+3); n = 0 gives 0,1,2 and 2,1,3, joining pair 0-1 to pair 2-3.
                amountQuads += 2;

                if (hasEnded(p1, lastPoint))
                {
                    break;
                }

                // currLength only changes in the straight branch, so only a straight segment can
                // end the walk here.
                if (currLength / t >= lengthScale)
                {
                    break;
                }
            }

            // create mesh
            if (mesh == null)
            {
                mesh = new Mesh();
                mesh.name = gameObject.name;
            }
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetTriangles(triangles, 0);

            meshFilter.sharedMesh = mesh;
            // Bounds are recalculated after the vertices change so culling matches the new ribbon.
            meshFilter.sharedMesh.RecalculateBounds();
        }

        /// <summary>
        /// Same walk as Draw, but it writes into existing list slots instead of clearing them and
        /// converts curve points with VectorUtils.ToLocal before the offsets are added.
        /// </summary>
        private void UpdateDraw()
        {
            float t = Bezier.length;
            float dt = t / size;
            float d = dt;

            int amountQuads = 0;
            // The counters start at -1 and are pre-incremented, so the first write lands in slot 0
            // and each ends on the last slot written.
            int triangleIndex = -1;
            int vertIndex = -1;
            int normalIndex = -1;
            Func<Vector3, Vector3> toLocal = (world) => transform.TransformPoint(world);
            // Each index is exactly one past the previous, so a slot is either overwritten or
            // appended at Count; none are skipped.
            Action<int, Vector3> add_vert = (index, vert) =>
            {
                if (vertices.Count == index)
                    vertices.Add(vert);
                else
                    vertices[index] = vert;
            };
            Action<int, Vector3> add_norm = (index, norm) =>
            {
                if (normals.Count == index)
                    normals.Add(norm);
                else
                    normals[index] = norm;
            };
            Action<int, int> add_tri = (index, tri) =>
            {
                if (triangles.Count == index)
                    triangles.Add(tri);
                else
                    triangles[index] = tri;
            };

            Vector3 p0 = Bezier.GetPointAtDistance(d - dt);
            Vector3 p1 = Bezier.GetPointAtDistance(d);

            Vector3 delta = (p1 - p0).normalized;
            Vector3 up = Vector3.forward.normalized;
            Quaternion rot = Quaternion.LookRotation(p0);

            Vector3 offsetA = -Vector3.Cross(delta, up).normalized * bezierWidth;
            Vector3 offsetB = Vector3.Cross(delta, up).normalized * bezierWidth;
            Vector3 normal = rot * -Vector3.forward;

            add_vert(++vertIndex, VectorUtils.ToLocal(p0 + offsetB, transform));
            add_vert(++vertIndex, VectorUtils.ToLocal(p0 + offsetA, transform));

            add_norm(++normalIndex, normal);
            add_norm(++normalIndex, normal);

            float currLength = 0f;

            Vector3 initialPos = Bezier.GetPointAtDistance(0);
            // The end point goes through the same conversion as the heads, so hasEnded compares
            // points in one space.
            Vector3 lastPoint = VectorUtils.ToLocal(Bezier.GetPointAtDistance(t), transform);

            Func<Vector3, Vector3, bool> hasEnded = (a, b) => Vector3.SqrMagnitude(a - b) < 0.0001;
            var anks = Bezier.GetAnchorPoints();

            Debug.LogFormat("CurveLen:{0}\n", Bezier.length);
            for (int i = 0; i < anks.Length - 1; i++)
            {
                Debug.LogFormat("UnityCurveLength({1}-{2}) = {0}\n", BezierCurve.ApproximateLength(Bezier.GetAnchorPoints()[i], Bezier.GetAnchorPoints()[i + 1], Bezier.resolution), i, i + 1);
            }
            for (int i = 0; i < anks.Length - 1; i++)
            {

                Debug.LogFormat("UnityCurveLengthFrom01({1}-{2}) = {0}\n", BezierCurve.ApproximateLengthWithPreviousCounted(Bezier, Bezier.GetAnchorPoints()[i], Bezier.GetAnchorPoints()[i + 1], Bezier.resolution), i, i + 1);
            }
            while (d <= t)
            {
                d += dt;

                float nextD = d;
                float currD = d - dt;


                if (currLength >= nextD)
                    continue;
                // in anchorpoints

                if (nextD / t >= lengthScale)
                {
                    nextD = t * lengthScale;
                }

                var helper = Bezier.GetInBetweenAnchors(nextD / t);
                // There should always be two anchors points in between

                if (helper.Length == 2)
                {
                    if (helper[0] == null || helper[1] == null)
                    {
                        p1 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(nextD), transform);
                        p0 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(currD), transform);
                    }
                    else if (helper[0].handle1 == Vector3.zero
                        && helper[1].handle1 == Vector3.zero)
                    {
                        currLength = BezierCurve.ApproximateLengthWithPreviousCounted(Bezier, helper[0], helper[1],
                            Bezier.resolution);
                        Debug.LogFormat("LPos0:{0} LPos1:{1} Head:{2} Perc:{3}\n", helper[0].position,
                            helper[1].position, nextD, currLength);


                        if (currLength / t >= lengthScale)
                        {
                            currLength = t * lengthScale;
                            p1 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(currLength), transform);
                            p0 = VectorUtils.ToLocal(helper[0].position, transform);
                        }
                        else
                        {
                            p1 = VectorUtils.ToLocal(helper[1].position, transform);
                            p0 = VectorUtils.ToLocal(helper[0].position, transform);
                        }
                    }
                    else
                    {

                        p1 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(nextD), transform);
                        p0 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(currD), transform);

                    }
                }
                else
                {
                    p1 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(nextD), transform);
                    p0 = VectorUtils.ToLocal(Bezier.GetPointAtDistance(currD), transform);
                }

                delta = (p1 - p0).normalized;
                up = Vector3.forward.normalized;
                rot = Quaternion.LookRotation(p1 - p0);

                Debug.LogFormat("Head:{0} Tail:{1} LastPoint:{2} InitialPos:{3}\n", p1,
                    p0, lastPoint, initialPos);

                offsetA = -Vector3.Cross(delta, up).normalized * bezierWidth;
                offsetB = Vector3.Cross(delta, up).normalized * bezierWidth;
                normal = rot * -Vector3.forward;

                // p1 is already converted here, so the vertex needs no further conversion, unlike
                // in Draw.
                add_vert(++vertIndex, p1 + offsetB);
                add_vert(++vertIndex, p1 + offsetA);

                add_norm(++normalIndex, normal);
                add_norm(++normalIndex, normal);

                // save triangles D:
                add_tri(++triangleIndex, amountQuads);
                add_tri(++triangleIndex, amountQuads + 1);
                add_tri(++triangleIndex, amountQuads + 2);
                add_tri(++triangleIndex, amountQuads + 2);
                add_tri(++triangleIndex, amountQuads + 1);
                add_tri(++triangleIndex, amountQuads + 3);
                amountQuads += 2;

                if (hasEnded(p1, lastPoint))
                {
                    break;
                }

                if (currLength / t >= lengthScale)
                {
                    break;
                }
            }

            // Drops entries left from a longer earlier ribbon: 80 old vertices with vertIndex 49
            // removes 30 from slot 50.
            vertices.RemoveRange(vertIndex + 1, vertices.Count - vertIndex - 1);
            normals.RemoveRange(normalIndex + 1, normals.Count - normalIndex - 1);
            triangles.RemoveRange(triangleIndex + 1, triangles.Count - triangleIndex - 1);

            // create mesh
            if (mesh == null)
            {
                mesh = new Mesh();
                mesh.name = gameObject.name;
            }
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetTriangles(triangles, 0);

            meshFilter.sharedMesh = mesh;
            meshFilter.sharedMesh.RecalculateBounds();
        }

        /// <summary>
        /// Integer division: with size 40, StraightNodes 4 and CurveNodes 3 this gives 12; it gives
        /// 0 when CurveNodes is 0.
        /// </summary>
        public int CurveMeshCount
        {
            get
            {
                var curveNodes = CurveNodes;
                return curveNodes > 0 ? (size - StraightNodes) / curveNodes : 0;
            }
        }

        /// <summary>
        /// Counts anchor pairs whose handle1 are both zero, the pairs Draw spans in one quad; mixed
        /// pairs count here and in StraightNodes neither.
        /// </summary>
        public int CurveNodes
        {
            get
            {
                var count = 0;
                var ankers = Bezier.GetAnchorPoints();
                for (int i = 0; i < ankers.Length - 1; i++)
                {

                    if (ankers[i].handle1 == Vector3.zero
                        && ankers[i + 1].handle1 == Vector3.zero)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Counts anchor pairs whose handle1 are both nonzero.
        /// </summary>
        public int StraightNodes
        {
            get
            {
                var count = 0;
                var ankers = Bezier.GetAnchorPoints();
                for (int i = 0; i < ankers.Length - 1; i++)
                {

                    if (ankers[i].handle1 != Vector3.zero
                        && ankers[i + 1].handle1 != Vector3.zero)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        private void FixPositions()
        {
            isDirty = true;
        }

        /// <summary>
        /// Rebuilds the whole mesh at the current lengthScale.
        /// </summary>
        public void Redraw()
        {
            isDirty = true;
            FixPositions();
            Draw();
        }

        /// <summary>
        /// Empties the lists and the mesh held by the filter; the mesh object itself stays
        /// assigned.
        /// </summary>
        public void Clear()
        {
            FixPositions();
            vertices.Clear();
            triangles.Clear();
            normals.Clear();
            isDirty = true;

            if (meshFilter.sharedMesh != null)
            {
                meshFilter.sharedMesh.Clear();
                meshFilter.sharedMesh.RecalculateBounds();
            }
        }

        /// <summary>
        /// Once full, the ribbon restarts at 0.1 with the timer reset. Otherwise the accumulated
        /// timer / 5 is added each frame, so growth speeds up: at about 0.0167 s per frame it
        /// reaches 1 after roughly 23 frames.
        /// </summary>
        private void Animate()
        {
            if (lengthScale >= 1f)
            {
                lengthScale = 0.1f;
                timer = Time.deltaTime;
                UpdateDraw();
                return;
            }

            timer += Time.deltaTime;
            lengthScale += timer / 5;
            lengthScale = Mathf.Clamp01(lengthScale);

            UpdateDraw();

            if (lengthScale >= 1f)
            {
                animate = false;
            }
        }
    }
}
