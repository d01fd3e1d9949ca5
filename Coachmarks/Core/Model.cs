/*
 * Data model for a coachmark sequence: a Sequence holds ordered scenes, each a list of elements,
 * plus a frame whose origin offsets every element. ElementPosition anchors an element to one side
 * or to the center of a rectangle, then shifts it by pixel offsets. Point, Size and Rectangle use
 * floats, and Rectangle computes its corner, edge-midpoint and center points from its current
 * values on each call.
 */
using Coachmarks.Core.Abstract;
using System.Collections.Generic;

namespace Coachmarks.Core
{
    /// <summary>
    /// The offsets are added after the anchor point is computed, so a TopOffset of 10 moves an
    /// element placed Below a rectangle 10 pixels further down.
    /// </summary>
    public class ElementPosition
    {
        public Rectangle RelativeParent { get; set; }
        public RelativeLocation RelativeLocation { get; set; }
        public int TopOffset { get; set; }
        public int LeftOffset { get; set; }

    }

    public class Point
    {
        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Size
    {
        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }
        public float Height { get; set; }
    }
    public class Rectangle
    {
        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            // _center is computed once from the constructor values and does not follow later
            // changes to the properties; the Get methods always use the current values.
            _center = GetCenter();
        }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        private Point _center;

        public Point GetTopLeft()
        {
            return new Point(X, Y);
        }

        public Point GetBottomLeft()
        {
            return new Point(X, Y + Height);
        }

        public Point GetTopRight()
        {
            return new Point(X + Width, Y);
        }
        public Point GetBottomRight()
        {
            return new Point(X + Width, Y + Height);
        }

        public Point GetCenter()
        {

            // Example: Rectangle(100, 200, 50, 40) gives a center of (125, 220).
            return new Point(X + Width / 2, Y + Height / 2);
        }
        public Point GetCenterTop()
        {
            return new Point(X + Width / 2, Y);
        }
        public Point GetCenterBottom()
        {
            return new Point(X + Width / 2, Y + Height);
        }

        public Point GetCenterLeft()
        {
            return new Point(X, Y + Height / 2);
        }

        public Point GetCenterRight()
        {
            return new Point(X + Width, Y + Height / 2);
        }

    }
    public class Scene
    {
        public List<IElement> Elements { get; set; }
    }

    public class Sequence
    {
        public Sequence()
        {
            // Starts as an empty list; the factory's Create rejects a sequence whose list is null
            // or empty.
            Scences = new List<Scene>();
        }
        public List<Scene> Scences { get; set; }

        /// <summary>
        /// The frame's X and Y are added to every element's margins, and 80 percent of its Width
        /// caps the width of text elements.
        /// </summary>
        public Rectangle Frame { get; set; }

        public ElementPosition PagingPosition { get; set;
        }
    }
}
