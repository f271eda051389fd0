/*
 * Creates particles whose mass, life and x and y position each come from mRandom.Probability,
 * called with the configured minimum and maximum. The position range spans from position to
 * position plus volume.
 */
using ca.talvetec.renderer.particle;
using ca.talvetec.renderer.particle.generator;
using ca.talvetec.math;
using ca.talvetec.view.controls;

namespace ca.talvetec.view.particle.sample
{
    public class ParticleImageCreationGenerator : ParticleCreationGenerator
    {
        public ImageEx ParticleResource;

        public override Particle Generate( double currentTime, Point position, Point volume )
        {
            SilverlightParticle particle = new SilverlightParticle();

            particle.Mass = mRandom.Probability( MinMass, MaxMass );
            particle.Life = mRandom.Probability( MinLife, MaxLife );
            particle.Position.x = mRandom.Probability( position.x, position.x + volume.x );
            particle.Position.y = mRandom.Probability( position.y, position.y + volume.y );
            // Each particle gets its own ImageEx built from ParticleResource.
            particle.Content.Content = new ImageEx( ParticleResource );

            return particle;
        }
    }
}
