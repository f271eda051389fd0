/*
 * Tests a particle emitter through a subclass that records its add and remove callbacks, driving
 * it with one-second Simulate steps. The first test wires a creation generator with fixed life, an
 * initial constant force, a per-step force and a collision box. It then follows one particle's
 * position and force, and the emitter's counts, through expiry and Reset. The second test calls
 * the collision box directly on single particles placed away from the origin.
 */
namespace ca.talvetec.tests.renderer
{
    using System.Collections.Generic;
    using ca.talvetec.math;
    using ca.talvetec.renderer.particle;
    using ca.talvetec.renderer.particle.generator;
    using ca.talvetec.renderer.particle.sample;
    using Xunit;

    public class ParticleEmitterTest
    {
        /// <summary>
        /// Logs each particle passed to the protected add and remove hooks. Alive exposes the count
        /// of the emitter's own protected list.
        /// </summary>
        private class RecordingEmitter : ParticleEmitter
        {
            public List<Particle> Added = new List<Particle>();
            public List<Particle> Removed = new List<Particle>();

            public int Alive
            {
                get { return mParticle.Count; }
            }

            protected override void OnParticleAdded(Particle particle)
            {
                Added.Add(particle);
            }

            protected override void OnParticleRemoved(Particle particle)
            {
                Removed.Add(particle);
            }
        }

        [Fact]
        public void EmitsMovesBouncesAndResetsParticles()
        {
            RecordingEmitter emitter = new RecordingEmitter();
            // Ten per second could add ten in one step, but the cap of 5 limits the total added
            // over all three steps to 5.
            emitter.MaxParticles = 5;
            emitter.ParticlesPerSecond = 10;
            ParticleCreationGenerator creation = new ParticleCreationGenerator();
            // Equal minimum and maximum life, so every particle lives exactly 3.5 seconds.
            creation.MinLife = 3.5;
            creation.MaxLife = 3.5;
            emitter.ParticleCreationGenerator = creation;
            // A constant force of 1 on x drives the x trace checked below.
            emitter.InitialUpdateGenerator.AddLast(new ParticleConstantForceGenerator(new Point(1, 0, 0), new Point(0, 0, 0.5)));
            // Adds 0.5 to the y force each step, which gives the running sum checked on y.
            emitter.ParticleUpdateGenerator.AddLast(new ParticleForceGenerator(new Point(0, 0.5, 0, 0), new Point(0, 0.5, 0, 0), new Point(), new Point()));
            ParticleCollisionUpdateGenerator box = new ParticleCollisionUpdateGenerator();
            box.Width = 3;
            // A height of 100 keeps y well inside the box, so only x bounces.
            box.Height = 100;
            emitter.ParticleUpdateGenerator.AddLast(box);

            emitter.Simulate(1);
            emitter.Simulate(1);
            emitter.Simulate(1);

            Assert.Equal(5, emitter.Added.Count);
            Particle p = emitter.Added[0];
            Assert.Equal(3.5, p.Life);
            // x: 1, 2, then 3 would leave the box (3 wide, particle 1 wide): held at 2, force turned round.
            Assert.Equal(2.0, p.Position.x, 6);
            Assert.Equal(-1.0, p.Force.x, 6);
            // y gains 0.5 force a second: 0.5 + 1.0 + 1.5.
            Assert.Equal(3.0, p.Position.y, 6);

            // The fourth second passes the 3.5-second life, so all five are removed and none are
            // left.
            emitter.Simulate(1);

            Assert.Equal(5, emitter.Removed.Count);
            Assert.Equal(0, emitter.GetNumParticle());

            // Reset drops the live particles too, so the emitter refills to MaxParticles and no more.
            emitter.Simulate(1);
            // Reset comes between two steps, after one step has refilled the emitter.
            emitter.Reset();
            emitter.Simulate(1);
            Assert.Equal(5, emitter.Alive);
        }

        [Fact]
        public void BoxAwayFromTheOriginBouncesAtItsFarEdges()
        {
            ParticleCollisionUpdateGenerator box = new ParticleCollisionUpdateGenerator();
            box.X = 10;
            box.Y = 20;
            box.Width = 5;
            box.Height = 5;

            // inside, 1 by 1, moving right: stays where it moved
            Particle inside = new Particle();
            // Inside the box from 10 to 15 and 20 to 25, one step of force 1 moves the particle
            // from 11,21 to 12,22. It stays inside, so its force is kept.
            inside.Position.SetPoint(11, 21, 0);
            inside.Force.SetPoint(1, 1, 0);
            box.Generate(inside, 1);
            Assert.Equal(12.0, inside.Position.x, 6);
            Assert.Equal(22.0, inside.Position.y, 6);
            Assert.Equal(1.0, inside.Force.x, 6);

            // past the far corner: held at 15 - 1 and 25 - 1, force turned round
            Particle outside = new Particle();
            // 13.5 + 1 gives 14.5, whose far side at 15.5 passes 15. Both axes are clamped to 14
            // and 24, and the force becomes -1.
            outside.Position.SetPoint(13.5, 23.5, 0);
            outside.Force.SetPoint(1, 1, 0);
            box.Generate(outside, 1);
            Assert.Equal(14.0, outside.Position.x, 6);
            Assert.Equal(24.0, outside.Position.y, 6);
            Assert.Equal(-1.0, outside.Force.y, 6);
        }
    }
}
