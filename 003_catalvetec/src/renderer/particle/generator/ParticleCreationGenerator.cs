/*
 * Creates a particle whose mass, life, scale and start position are each drawn from
 * mRandom.Probability between a configurable minimum and maximum. The position is drawn per axis
 * inside the box that starts at position and spans volume.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer.particle.generator
{    
    public class ParticleCreationGenerator :  renderer.particle.interfaces.ParticleCreationGenerator
    {
        public double MinMass;
        public double MaxMass;
        public double MinLife;
        public double MaxLife;
        public Point MinScale;
        public Point MaxScale;
        /// <summary>
        /// When true, one scale draw is used for all three axes, so the y and z parts of MinScale
        /// and MaxScale are not read.
        /// </summary>
        public bool LockScale;

        public ParticleCreationGenerator()
        {
            MinMass = 1;
            MaxMass = 10;
            MinLife = 1;
            MaxLife = 10;
            MinScale = new Point(1, 1, 1);
            MaxScale = new Point(1, 1, 1);
            LockScale = true;
        }

        public override ca.talvetec.renderer.particle.Particle Generate(double currentTime, Point position, Point volume)
        {
            Particle p = new Particle();

            p.Scale.x = mRandom.Probability(MinScale.x, MaxScale.x);
            if (LockScale == true)
            {
                p.Scale.y = p.Scale.x;
                p.Scale.z = p.Scale.x;
            }
            else
            {
                p.Scale.y = mRandom.Probability(MinScale.y, MaxScale.y);
                p.Scale.z = mRandom.Probability(MinScale.z, MaxScale.z);
            }

            p.Mass = mRandom.Probability(MinMass, MaxMass);
            p.Life = mRandom.Probability(MinLife, MaxLife);

            // E.g. position (0, 5, 0) and volume (10, 0, 2) draws x between 0 and 10, y between 5
            // and 5, and z between 0 and 2.
            p.Position.x = mRandom.Probability(position.x, position.x + volume.x);
            p.Position.y = mRandom.Probability(position.y, position.y + volume.y);
            p.Position.z = mRandom.Probability(position.z, position.z + volume.z);

            return p;
        }     
    }
}
