/*
 * Maps a 2D coordinate to a colour by interpolating colour stops held as point keyframes, where
 * each stop's index is its keyframe time. A linear gradient uses x directly as the index. A radial
 * one derives the index from both coordinates, so it grows from the centre outward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ca.talvetec.animation;

namespace ca.talvetec.math.image
{
    public class Gradient
    {
        public enum GradientType
        {
            Linear,
            Radial
        }

        private GradientType mType;
        private double mGradientRotation;
        private KeyframeAnimation mGradient;

        public GradientType GradType
        {
            get { return this.mType; }
            set { this.mType = value; }
        }

        public double GradientRotation
        {
            get { return this.mGradientRotation; }
            set { this.mGradientRotation = value; }
        }

        public Gradient()
        {
            this.mType = GradientType.Linear;
            this.mGradient = new KeyframeAnimation();
            this.mGradientRotation = 0;
        }

        public void AddStop(double index, Point colour)
        {
            this.mGradient.Add(new KeyframePoint(index, colour));
        }

        public void RemoveStop(int index)
        {
            this.mGradient.Remove(index);
        }

        public int GetNumStops()
        {
            return this.mGradient.Frames.Count;
        }

        public Point GetColour(Point coordinate)
        {
            // Linear gradient: use x-axis, or
            // Radial gradient: use distance from the centre
            double index = 0;

            if (this.mType == GradientType.Linear)
            {
                index = coordinate.x;
            }
            else if (this.mType == GradientType.Radial)
            {
                // Centre (0.5, 0.5) gives 1 - cos(0)·sin(π/2) = 0. The left edge (0, 0.5) gives 1
                // - cos(-π/2)·1 = 1, as does any point with y = 0.
                index = 1 - Math.Cos((coordinate.x - 0.5) * Math.PI) * Math.Sin(coordinate.y * Math.PI);
            }

            return ((KeyframePoint)this.mGradient.Interpolate(index)).Point;
        }
    }
}
