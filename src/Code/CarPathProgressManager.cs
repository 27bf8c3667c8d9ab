  /*
   * Locates a 2D point along a polyline path and reports the nearest segment index with a
   * parameter along that segment. Input is checked once through ValidatedInput, so a manager
   * always holds at least one segment. getClosestSegmentIdx scans every segment with
   * pointSegmentDistance and keeps the nearest. getClosestSegmentEnd builds on that result to
   * return the segment's far vertex. PositionOnPath orders results by segment and then by
   * position, so progress along the path can be compared with ordinary operators.
   */
  using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using static com.beltelor.LORVARELLib.Functional.F;
using Vector2 = UnityEngine.Vector2;

namespace Assets.Code {
    public sealed class CarPathProgressManager {
        /// <summary>
        /// A shared tolerance: segments shorter than this are treated as a single point, and
        /// distances this close count as ties.
        /// </summary>
        private const float EPS = 0.00001f;
        
        public struct ValidatedInput {
            public readonly ImmutableArray<Vector2> pathVertices;
            
            private ValidatedInput(ImmutableArray<Vector2> pathVertices) {
                this.pathVertices = pathVertices;
            }
            
            /// <summary>
            /// Rejects paths with fewer than two vertices, because a path needs at least one
            /// segment; the message becomes the string side of the result.
            /// </summary>
            public static Either<string, ValidatedInput> create(ImmutableArray<Vector2> pathVertices) {
                if (pathVertices.Length < 2) return "Could not create {0}.{1},".format(nameof(CarPathProgressManager), nameof(ValidatedInput)) +
                                                    " vertex count < 2";
                return new ValidatedInput(pathVertices);
            }
        }

        public struct PositionOnPath : IEquatable<PositionOnPath>, IComparable<PositionOnPath>, IComparable {
            public readonly int segmentIndex;
            /// <summary>
            /// Projection parameter along the segment, 0 at its start vertex and 1 at its end;
            /// values above 1 may instead hold 1 plus an angle, as set in getClosestSegmentIdx.
            /// </summary>
            public readonly float positionOnSegment;
            
            public PositionOnPath(int segmentIndex, float positionOnSegment) {
                this.segmentIndex = segmentIndex;
                this.positionOnSegment = positionOnSegment;
            }

            public bool Equals(PositionOnPath other) {
                // This is an exact float comparison, so positions that differ only by rounding are
                // unequal.
                return segmentIndex == other.segmentIndex && positionOnSegment.Equals(other.positionOnSegment);
            }

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is PositionOnPath && Equals((PositionOnPath) obj);
            }

            public override int GetHashCode() {
                unchecked {
                    return (segmentIndex * 397) ^ positionOnSegment.GetHashCode();
                }
            }

            public static bool operator ==(PositionOnPath left, PositionOnPath right) {
                return left.Equals(right);
            }

            public static bool operator !=(PositionOnPath left, PositionOnPath right) {
                return !left.Equals(right);
            }


            /// <summary>
            /// The comparison is lexicographic: any position on a later segment ranks above every
            /// position on an earlier one.
            /// </summary>
            public int CompareTo(PositionOnPath other) {
                var x = segmentIndex.CompareTo(other.segmentIndex);
                if (x != 0) return x;
                return positionOnSegment.CompareTo(other.positionOnSegment);
            }

            public int CompareTo(object obj) {
                // Null ranks below any position.
                if (ReferenceEquals(null, obj)) return 1;
                if (!(obj is PositionOnPath)) throw new ArgumentException($"Object must be of type {nameof(PositionOnPath)}");
                return CompareTo((PositionOnPath) obj);
            }

            public static bool operator <(PositionOnPath left, PositionOnPath right) {
                return left.CompareTo(right) < 0;
            }

            public static bool operator >(PositionOnPath left, PositionOnPath right) {
                return left.CompareTo(right) > 0;
            }

            public static bool operator <=(PositionOnPath left, PositionOnPath right) {
                return left.CompareTo(right) <= 0;
            }

            public static bool operator >=(PositionOnPath left, PositionOnPath right) {
                return left.CompareTo(right) >= 0;
            }

            public override string ToString() =>
                "{0}[".format(nameof(PositionOnPath)) +
                "{0}: {1}, ".format(nameof(segmentIndex), segmentIndex) +
                "{0}: {1}".format(nameof(positionOnSegment), positionOnSegment) +
                "]";
        }

        private readonly ImmutableArray<Vector2> pathVertices;

        public CarPathProgressManager(ValidatedInput input) {
            this.pathVertices = input.pathVertices;
        }

        /// <summary>
        /// Returns the vertex that ends the closest segment; segmentIndex never exceeds Length-2,
        /// so index+1 stays in range.
        /// </summary>
        public Vector2 getClosestSegmentEnd(Vector2 pos) => pathVertices[getClosestSegmentIdx(pos).segmentIndex + 1];

        public PositionOnPath getClosestSegmentIdx(Vector2 pos) {
            var closestSegment = 0;
            var closestDist = float.MaxValue;
            var closestPos = 0f;
            
            for (var pathSegmentIdx = 0; pathSegmentIdx < pathVertices.Length-1; pathSegmentIdx++) {
                var p1 = pathVertices[pathSegmentIdx];
                var p2 = pathVertices[pathSegmentIdx + 1];

                var distAndPos = pointSegmentDistance(p1, p2, pos);
                var dist = distAndPos._1;
                var pos_ = distAndPos._2;

                // Ignore previous segments if we are too close to segment end.
                if (pos_ < 0 && pathSegmentIdx > 0) continue;
                
                // The + EPS lets a later segment replace an equally near earlier one, so at a
                // shared vertex the following segment wins.
                if (dist <= closestDist + EPS) {
                    // Segments overlap
                    if (pos_ > 1 && pathSegmentIdx < pathVertices.Length - 1 - 1) {
                        // When the point lies past this segment's end and a next segment exists,
                        // the raw parameter is replaced by an angle measured at the shared vertex
                        // p2. The angle is taken against a perpendicular of the edge, on the side
                        // given by the sign of the cross product with p3 - p2.
                        var p3 = pathVertices[pathSegmentIdx + 2];
                        var edge = p1-p2;
                        var line = edge.cross(p3 - p2) > 0 ? edge.rotate90() : edge.rotate270();
                        var lineAngle = Vector2.Angle(line, pos-p2);
                        // Vector2.Angle gives unsigned degrees from 0 to 180, so pos_ lands in
                        // 1..181: it stays past the segment end and ranks positions around the
                        // corner.
                        pos_ = 1 + lineAngle;
                    }
                    
                    closestSegment = pathSegmentIdx;
                    closestDist = dist;
                    closestPos = pos_;
                }
            }

            return new PositionOnPath(closestSegment, closestPos);
        }

        /// <summary>
        /// Returns the distance from pos to segment p1-p2 together with the unclamped projection
        /// parameter; outside 0..1 the distance is to the endpoint on that side.
        /// </summary>
        private static Tpl<float, float> pointSegmentDistance(Vector2 p1, Vector2 p2, Vector2 pos)
        {
            // Return minimum distance between line segment vw and point p
            var d1 = Vector2.Distance(p1, pos);
            var d2 = Vector2.Distance(p2, pos);
            var l2 = Vector2.Distance(p1, p2);
            if (l2 < EPS) return t(d1, 0f);   // p1 == p2, so return distance to p1

            // Consider the line extending the segment, parameterized as v + t (w - v).
            // We find projection of the point p onto the line.
            // It falls where t = [(p-v) . (w-v)] / |w-v|^2
            // We clamp t from [0,1] to handle points outside the segment vw.
            var normal = p2 - p1;
            // Example: p1=(0,0), p2=(2,0), pos=(3,0) gives tParam=6/4=1.5, so the result is (1,
            // 1.5); pos=(1,1) gives 0.5 and a distance of 1 to the projection (1,0).
            var tParam = Vector2.Dot(pos-p1, normal) / normal.sqrMagnitude;
            if (tParam < 0)      return t(d1, tParam);        // Beyond the 'v' end of the segment
            if (tParam > 1)      return t(d2, tParam);  // Beyond the 'w' end of the segment
            var projection = p1 + tParam * normal;
            return t((projection-pos).magnitude, tParam);
        }
    }
}
