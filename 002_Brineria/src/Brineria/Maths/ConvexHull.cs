/*
 * Computes a convex hull with a monotone chain. Points are sorted by x then y, one pass goes
 * forward and a second goes backward. In each pass, whenever the last three hull points make a
 * positive cross product, the middle point is dropped. Subclasses supply the sort comparer and the
 * cross product for PointObject2D and Vector2.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Maths {

    public abstract class ConvexHull<T> {
        
        /// <summary>
        /// Results are appended to `convex`; the list is not cleared first.
        /// </summary>
        public abstract void Calculate(DynamicArray<T> points, DynamicArray<T> convex);
        
        public DynamicArray<T> Calculate(DynamicArray<T> points) {
            DynamicArray<T> convex = new DynamicArray<T>();
            Calculate(points, convex);
            return convex;
        }

        protected void Compute(DynamicArray<T> points, DynamicArray<T> convex, IComparer<T> comparer) {
            // A null input leaves `convex` unchanged.
            if ( points == null ) return;
            // With fewer than three points, every point, including duplicates, is copied through
            // as the hull.
            if ( points.size < 3 ) {
                // Already done
                convex.AddRange(points);
                return;
            }
            
            // Sorts the caller's `points` in place, so their order changes after this call.
            points.Sort(comparer);
            convex.Add(points.array[0]);
            convex.Add(points.array[1]);
            
            for (int i = 2; i < points.size; i++) {
                convex.Add(points.array[i]);
                // A positive cross product means a counter-clockwise turn at the middle point,
                // which is removed. Zero, meaning collinear, is kept.
                while (convex.size > 2 && CrossProduct(convex.array[convex.size - 3], convex.array[convex.size - 2],
                                                       convex.array[convex.size - 1]) > 0) {
                    convex.RemoveAt(convex.size - 2);
                }
            }
         
            // Everything before `bookmark` is the forward chain.
            int bookmark = convex.size;
            // Starts at size-1 so the last point is doubled at the bookmark, which is removed below.
            for (int i = points.size - 1; i >= 0; i--) {
                convex.Add(points.array[i]);
                while (convex.size > 2 && CrossProduct(convex.array[convex.size - 3], convex.array[convex.size - 2],
                                                        convex.array[convex.size - 1]) > 0) {
                    convex.RemoveAt(convex.size - 2);
                }
            }
            
            // The doubled point at `bookmark` survives the loop, because the cross product of (a,
            // b, b) is 0. For a unit square, the result after both removals is (0,0), (0,1),
            // (1,1), (1,0).
            convex.RemoveAt(bookmark);
            // The backward pass ends by adding points[0] again, which duplicates the first hull
            // point.
            convex.RemoveAt(convex.size - 1);

        }

        /// <summary>
        /// Must return twice the signed area of triangle abc; the sign is what the hull passes
        /// test.
        /// </summary>
        protected abstract float CrossProduct(T a, T b, T c);
        
    }

    public class ConvexHullPoint2D : ConvexHull<PointObject2D> {

        private static readonly IComparer<PointObject2D> xThenY = new PointObject2DComparer();

        public static readonly ConvexHullPoint2D Default = new ConvexHullPoint2D();

        public override void Calculate(DynamicArray<PointObject2D> points, DynamicArray<PointObject2D> convex) {
            Compute(points, convex, xThenY);
        }

        protected override float CrossProduct(PointObject2D a, PointObject2D b, PointObject2D c) {
            // For a=(0,0), b=(1,0), c=(1,1): 1·1 − 1·0 = 1, a left turn, so b would be removed.
            return (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
        }

        private sealed class PointObject2DComparer : IComparer<PointObject2D> {
            public int Compare(PointObject2D a, PointObject2D b) {
                // Orders by x, then breaks ties by y.
                var result = a.x.CompareTo(b.x);
                if ( result != 0 ) return result;
                return a.y.CompareTo(b.y);
            }
        }

    }
    
    public class ConvexHullVector2 : ConvexHull<Vector2> {

        private static readonly IComparer<Vector2> xThenY = new Vector2Comparer();

        public static readonly ConvexHullVector2 Default = new ConvexHullVector2();

        public override void Calculate(DynamicArray<Vector2> points, DynamicArray<Vector2> convex) {
            Compute(points, convex, xThenY);
        }

        protected override float CrossProduct(UnityEngine.Vector2 a, UnityEngine.Vector2 b, UnityEngine.Vector2 c) {
            return (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
        }
        
        private sealed class Vector2Comparer : IComparer<Vector2> {
            public int Compare(Vector2 a, Vector2 b) {
                var result = a.x.CompareTo(b.x);
                if ( result != 0 ) return result;
                return a.y.CompareTo(b.y);
            }
        }
    }
    
    public class PointObject2D {
        public float x;
        public float y;
    }
}
