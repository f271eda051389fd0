/*
 * Moves a particle on each update by adding its force to its position and its z angular force to
 * its z rotation.
 */
namespace ca.talvetec.renderer.particle.generator {
	public class ParticleUpdateGenerator : ca.talvetec.renderer.particle.interfaces.ParticleUpdateGenerator {
		public double LifeFalloff;

		public ParticleUpdateGenerator() : base() {
		}

		public override void Generate(Particle particle, double time) {
			particle.Rotation.z += particle.AngularForce.z;
			particle.Position.x += particle.Force.x;
			particle.Position.y += particle.Force.y;
			particle.Position.z += particle.Force.z;
		}
	}
}
