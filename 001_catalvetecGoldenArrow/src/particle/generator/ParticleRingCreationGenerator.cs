/*
 * Places each particle on a ring around the emitter. The base generator builds the particle, then
 * this class moves x and y along the sine and cosine of a running angle. Each offset is scaled by
 * an mRandom.Probability value between the inner and outer extents, and z stays at the emitter's.
 */
using System;
using ca.talvetec.renderer.particle.generator;
using ca.talvetec.math;
using ca.talvetec.renderer.particle;

namespace ca.talvetec.GoldenArrow.particle.generator
{
    public class ParticleRingCreationGenerator : ParticleCreationGenerator
    {
        /// <summary>
        /// Angle in radians, raised by 1 for each particle, so particles in a row land about 57
        /// degrees apart.
        /// </summary>
        private double mAngle;
        public Point InnerExtents;
        public Point OuterExtents;

        public ParticleRingCreationGenerator()
        {
            this.InnerExtents = new Point();
            this.OuterExtents = new Point();

            mAngle = 0;
        }

        public override Particle Generate(double currentTime, Point position, Point volume)
        {
            Particle p = base.Generate(currentTime, position, volume);

            // Each axis gets its own random scale, so unequal x and y extents give an elliptical
            // band.
            p.Position.x = position.x + (Math.Sin( mAngle) * mRandom.Probability( InnerExtents.x, OuterExtents.x));
            p.Position.y = position.y + (Math.Cos( mAngle) * mRandom.Probability( InnerExtents.y, OuterExtents.y));
            p.Position.z = position.z;

            mAngle += 1;

            return p;
        }
    }
}
