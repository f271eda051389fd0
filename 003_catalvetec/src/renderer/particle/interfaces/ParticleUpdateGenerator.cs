/*
 * Declares the per-particle update step that generators implement for an elapsed time.
 */
namespace ca.talvetec.renderer.particle.interfaces
{
    public abstract class ParticleUpdateGenerator : ParticleGenerator
    {
        public abstract void Generate( Particle particle, double time );
    }
}
