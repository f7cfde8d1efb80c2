// Stand-in for the Vectrosity line-drawing plug-in: a VectorLine keeps its points, colour, width, type and active flag; drawing shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>Continuous joins every point to the next; Discrete draws each pair of points as its own segment.</summary>
    public enum LineType { Continuous, Discrete }

    public class VectorLine
    {
        public string name;
        public List<Vector3> points3;
        public Texture texture;
        public float lineWidth;
        public LineType lineType;
        public Color color = Color.white;
        /// <summary>Whether the line is shown.</summary>
        public bool active = true;

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            points3 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
        }

        /// <summary>Colours every segment of the line.</summary>
        public void SetColor(Color color) { this.color = color; }

        /// <summary>Draws the line with its current points (nothing to draw here).</summary>
        public void Draw() { }

        /// <summary>Removes the line and clears the caller's reference.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line != null) line.active = false;
            line = null;
        }
    }
}
