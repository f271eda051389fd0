/*
 * Base classes for particle generators: each instance holds its own random generator, seeded from
 * the clock ticks truncated to 32 bits, and creation generators implement Generate.
 */
using ca.talvetec.math;
using ca.talvetec.math.random;
using System;

namespace ca.talvetec.renderer.particle.interfaces
{
    public class ParticleGenerator
    {
        protected RandomGenerator mRandom;

        public ParticleGenerator()
        {
            mRandom = new Rand();
            mRandom.Seed((uint)DateTime.Now.Ticks);
        }
    }

    public abstract class ParticleCreationGenerator : ParticleGenerator
    {
        public abstract Particle Generate(double currentTime, Point position, Point volume);
    }    
}
