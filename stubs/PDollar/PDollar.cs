// Stand-in for the PDollar gesture recognizer asset ($P point-cloud recognizer): only the members the
// game calls. The algorithm follows the description in the published $P paper (point-cloud
// recognition: resample, scale, translate to the centroid, then greedy cloud matching).
using System;
using System.Collections.Generic;

namespace PDollarGestureRecognizer
{
    /// <summary>One sampled point of a gesture; StrokeID groups points drawn without lifting the pointer.</summary>
    public class Point
    {
        public float X;
        public float Y;
        public int StrokeID;

        public Point(float x, float y, int strokeId)
        {
            X = x;
            Y = y;
            StrokeID = strokeId;
        }
    }

    /// <summary>
    /// A named gesture. Points holds the normalized point cloud: resampled to SamplingResolution points
    /// spread evenly along the strokes, scaled uniformly so the larger side of the bounding box is 1,
    /// and translated so the centroid is at the origin.
    /// </summary>
    public class Gesture
    {
        /// <summary>Number of points every gesture is resampled to (the value the $P paper uses).</summary>
        public const int SamplingResolution = 32;

        public string Name;
        public Point[] Points;

        /// <summary>Whether the gesture takes part in recognition; the game keeps only those where it is true.</summary>
        public bool Load { get; set; } = true;

        public Gesture(Point[] points, string gestureName = "")
        {
            Name = gestureName;
            Points = Normalize(points ?? new Point[0]);
        }

        private static Point[] Normalize(Point[] points)
        {
            if (points.Length == 0) return new Point[0];
            Point[] resampled = Resample(points, SamplingResolution);
            Scale(resampled);
            TranslateToCentroid(resampled);
            return resampled;
        }

        /// <summary>
        /// Places n points at equal path-length intervals along the strokes. Path length is measured
        /// only between consecutive points of the same stroke, so no distance is counted across a gap
        /// between strokes.
        /// </summary>
        private static Point[] Resample(Point[] points, int n)
        {
            var result = new List<Point>(n);
            Point first = points[0];
            result.Add(new Point(first.X, first.Y, first.StrokeID));
            float interval = PathLength(points) / (n - 1);
            if (interval > 0f)
            {
                float accumulated = 0f;
                Point previous = first;
                int i = 1;
                while (i < points.Length && result.Count < n)
                {
                    Point current = points[i];
                    if (current.StrokeID != previous.StrokeID)
                    {
                        previous = current;
                        i++;
                        continue;
                    }
                    float d = Distance(previous, current);
                    if (accumulated + d >= interval && d > 0f)
                    {
                        float t = (interval - accumulated) / d;
                        var q = new Point(
                            previous.X + t * (current.X - previous.X),
                            previous.Y + t * (current.Y - previous.Y),
                            current.StrokeID);
                        result.Add(q);
                        accumulated = 0f;
                        // The new point starts the next segment towards the same current point.
                        previous = q;
                    }
                    else
                    {
                        accumulated += d;
                        previous = current;
                        i++;
                    }
                }
            }
            // Rounding can leave the last point(s) out; they belong at the end of the path.
            Point last = points[points.Length - 1];
            while (result.Count < n)
            {
                result.Add(new Point(last.X, last.Y, last.StrokeID));
            }
            return result.ToArray();
        }

        private static float PathLength(Point[] points)
        {
            float length = 0f;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].StrokeID == points[i - 1].StrokeID)
                {
                    length += Distance(points[i - 1], points[i]);
                }
            }
            return length;
        }

        /// <summary>Uniform scaling keeps the shape's proportions. A cloud with no extent is left unscaled.</summary>
        private static void Scale(Point[] points)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Point p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            float size = Math.Max(maxX - minX, maxY - minY);
            if (!(size > 0f)) return;
            foreach (Point p in points)
            {
                p.X = (p.X - minX) / size;
                p.Y = (p.Y - minY) / size;
            }
        }

        private static void TranslateToCentroid(Point[] points)
        {
            float cx = 0f, cy = 0f;
            foreach (Point p in points)
            {
                cx += p.X;
                cy += p.Y;
            }
            cx /= points.Length;
            cy /= points.Length;
            foreach (Point p in points)
            {
                p.X -= cx;
                p.Y -= cy;
            }
        }

        internal static float Distance(Point a, Point b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    /// <summary>Outcome of a recognition: the matched gesture's name and a score in 0..1 (1 = identical).</summary>
    public class Result
    {
        public string GestureClass;
        public float Score;
    }

    /// <summary>
    /// Greedy point-cloud matching. The distance between two normalized clouds is the minimum, over a
    /// set of starting points and both matching directions, of the weighted sum of distances from each
    /// point to its nearest not-yet-matched point in the other cloud (earlier matches weigh more).
    /// Score = max(0, (2 - distance) / 2): 1 for a perfect match, falling linearly to 0 at distance 2.
    /// </summary>
    public static class PointCloudRecognizer
    {
        /// <summary>
        /// The gesture of the set nearest to the candidate. An empty set gives an empty class name and
        /// score 0.
        /// </summary>
        public static Result Classify(Gesture candidate, Gesture[] trainingSet)
        {
            float best = float.PositiveInfinity;
            string bestClass = string.Empty;
            if (trainingSet != null)
            {
                foreach (Gesture template in trainingSet)
                {
                    if (template == null) continue;
                    float d = GreedyCloudMatch(candidate.Points, template.Points);
                    if (d < best)
                    {
                        best = d;
                        bestClass = template.Name;
                    }
                }
            }
            return new Result { GestureClass = bestClass, Score = ToScore(best) };
        }

        /// <summary>Matches the candidate against one gesture; the class is that gesture's name.</summary>
        public static Result Compare(Gesture candidate, Gesture template)
        {
            float d = GreedyCloudMatch(candidate.Points, template.Points);
            return new Result { GestureClass = template.Name, Score = ToScore(d) };
        }

        private static float ToScore(float distance)
        {
            if (float.IsNaN(distance) || float.IsPositiveInfinity(distance)) return 0f;
            return Math.Max(0f, (2f - distance) / 2f);
        }

        /// <summary>Tries about sqrt(n) evenly spaced starting points, in both directions.</summary>
        private static float GreedyCloudMatch(Point[] points, Point[] template)
        {
            int n = Math.Min(points.Length, template.Length);
            if (n == 0) return float.PositiveInfinity;
            int step = Math.Max(1, (int)Math.Floor(Math.Sqrt(n)));
            float min = float.PositiveInfinity;
            for (int start = 0; start < n; start += step)
            {
                min = Math.Min(min, CloudDistance(points, template, n, start));
                min = Math.Min(min, CloudDistance(template, points, n, start));
            }
            return min;
        }

        /// <summary>
        /// Starting at index start, each point of the first cloud takes the nearest unmatched point of
        /// the second; the k-th match (k = 0..n-1) is weighted 1 - k/n.
        /// </summary>
        private static float CloudDistance(Point[] points, Point[] template, int n, int start)
        {
            var matched = new bool[n];
            float sum = 0f;
            int i = start;
            int k = 0;
            do
            {
                float nearest = float.PositiveInfinity;
                int index = -1;
                for (int j = 0; j < n; j++)
                {
                    if (matched[j]) continue;
                    float d = Gesture.Distance(points[i], template[j]);
                    if (index < 0 || d < nearest)
                    {
                        nearest = d;
                        index = j;
                    }
                }
                matched[index] = true;
                float weight = 1f - (float)k / n;
                sum += weight * nearest;
                i = (i + 1) % n;
                k++;
            } while (i != start);
            return sum;
        }
    }
}
