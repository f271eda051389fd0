/*
 * Emits and ages particles. Each Simulate call advances the clock and turns a fractional
 * per-second rate into whole particles from ParticleCreationGenerator, running the initial update
 * generators once on each new one. It then ages every live particle, removing those past their
 * Life and running the per-frame update generators on the rest. Subclasses see each insertion and
 * removal through OnParticleAdded and OnParticleRemoved. mNumParticle counts against MaxParticles
 * and drops on expiry only while Loop is set, so with Loop off and a nonzero cap at most
 * MaxParticles particles are emitted until Reset.
 */
using System.Collections.Generic;

using ca.talvetec.math;
using ca.talvetec.renderer.particle.interfaces;

namespace ca.talvetec.renderer.particle
{
    public class ParticleEmitter
    {
        public ParticleCreationGenerator ParticleCreationGenerator;
        /// <summary>
        /// Applied in list order to each newly created particle with a fixed time of 1, whereas
        /// ParticleUpdateGenerator runs on every live particle in each Simulate call with the
        /// frame's elapsed time.
        /// </summary>
        public LinkedList<ParticleUpdateGenerator> InitialUpdateGenerator;
        public LinkedList<ParticleUpdateGenerator> ParticleUpdateGenerator;

        public Point Position;
        public Point Volume;
        public double SimulationTime;

        /// <summary>
        /// Zero removes the cap; otherwise emission stops once mNumParticle reaches it.
        /// </summary>
        public int MaxParticles;
        public double ParticlesPerSecond;
        public bool Loop;

        //----------

        protected LinkedList<Particle> mParticle;

        // Calculate the number of particles required to be generated.
        // Accumulate the particle count each frame.
        private double mParticleCount;
        /// <summary>
        /// Particles charged against MaxParticles; it rises on creation and falls on expiry only
        /// when Loop is true.
        /// </summary>
        private int mNumParticle;

        protected virtual void OnParticleAdded(Particle particle)
        {
        }

        protected virtual void OnParticleRemoved(Particle particle)
        {
        }

        public ParticleEmitter()
        {
            Position = new Point();
            Volume = new Point();
            mParticle = new LinkedList<Particle>();

            mParticleCount = 0;
            mNumParticle = 0;
            SimulationTime = 0;

            MaxParticles = 100;
            ParticlesPerSecond = 10;
            Loop = true;

            InitialUpdateGenerator = new LinkedList<ParticleUpdateGenerator>();
            ParticleUpdateGenerator = new LinkedList<ParticleUpdateGenerator>();
        }

        public virtual void Reset()
        {
            SimulationTime = 0;
            mNumParticle = 0;
            mParticle.Clear();
        }

        public virtual void Simulate(double time)
        {
            SimulationTime += time;

            if (MaxParticles == 0 || mNumParticle < MaxParticles)
            {
                if (ParticleCreationGenerator != null)
                {
                    // Fractional particles carry over between frames: at 10 per second and 0.016 s
                    // frames the accumulator gains 0.16 per call, so the seventh call reaches
                    // 1.12, emits one particle and keeps 0.12.
                    mParticleCount += ParticlesPerSecond * time;
                    int count = (int)mParticleCount;

                    if (count > 0)
                    {
                        // Clamp to the remaining allowance and drop the leftover fraction, e.g.
                        // MaxParticles 100, mNumParticle 98 and count 5 give count 2 and an empty
                        // accumulator.
                        if (MaxParticles != 0 && mNumParticle + count >= MaxParticles)
                        {
                            count = MaxParticles - mNumParticle;
                            mParticleCount = 0;
                        }
                        else
                        {
                            mParticleCount -= count;
                        }

                        mNumParticle += count;

                        for (int i = 0; i < count; i++)
                        {
                            Particle particle = ParticleCreationGenerator.Generate(SimulationTime, Position, Volume);
                            mParticle.AddLast(particle);
                            OnParticleAdded(particle);

                            // Apply initial day one update queue.
                            for (var initialIterator = InitialUpdateGenerator.First;
                                initialIterator != null; 
                                initialIterator = initialIterator.Next)
                            {
                                initialIterator.Value.Generate(particle, 1);
                            }
                        }
                    }
                }
            }

            // Apply day two update queue.
            LinkedListNode<Particle> iterator = mParticle.First;
            // Particles created above are aged in this same call, so a new particle gets both the
            // initial generators and one round of frame updates.
            while (iterator != null)
            {
                Particle particle = iterator.Value;

                particle.LifeTime += time;
                if (particle.LifeTime >= particle.Life)
                {
                    // Take the successor before Remove, because removing a node detaches it and
                    // its Next becomes null.
                    LinkedListNode<Particle> node = iterator.Next;
                    mParticle.Remove(iterator);
                    OnParticleRemoved(iterator.Value);
                    // Without Loop the freed slot is not returned, so the emitter does not refill
                    // after reaching MaxParticles.
                    if (Loop)
                    {
                        mNumParticle--;
                    }
                    iterator = node;
                }
                else
                {
                    for (var updateIterator = ParticleUpdateGenerator.First;
                        updateIterator != null;
                        updateIterator = updateIterator.Next)
                    {
                        updateIterator.Value.Generate(particle, time);
                    }

                    iterator = iterator.Next;
                }
            }
        }

        public int GetNumParticle()
        {
            return mNumParticle;
        }
    }
}
