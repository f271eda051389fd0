/*
 * Moves a particle with the base update, then keeps it inside a box. When the particle crosses an
 * edge, its position is clamped to that edge and its force is reflected off it and scaled by
 * Bounce.
 */
using ca.talvetec.math;
using ca.talvetec.renderer.particle.generator;

namespace ca.talvetec.renderer.particle.sample {
	public class ParticleCollisionUpdateGenerator : ParticleUpdateGenerator {
		public double X, Y, Width, Height;
		public double Bounce;

		public ParticleCollisionUpdateGenerator() : base() {
			Bounce = 1;
		}

		public override void Generate(Particle particle, double time) {
			base.Generate(particle, time);
			double _x = particle.Position.x;
			double _y = particle.Position.y;
			double _width = particle.Scale.x;
			double _height = particle.Scale.y;
			// The low edges compare against X and Y, the far edges compare the particle's extent
			// against X + Width and Y + Height. X and y are checked separately, so a corner hit
			// reflects the force on both axes.
			if(_x < X) {
				particle.Position.x = X;
				particle.Force = particle.Force.Reflect(new Point(1, 0)) * Bounce;
			}
			else if(_x + _width > X + Width) {
				particle.Position.x = X + Width-_width;
				particle.Force = particle.Force.Reflect(new Point(-1, 0)) * Bounce;
			}
			if(_y < Y) {
				particle.Position.y = Y;
				particle.Force = particle.Force.Reflect(new Point(0, 1)) * Bounce;
			}
			else if(_y + _height > Y + Height) {
				particle.Position.y = Y + Height-_height;
				particle.Force = particle.Force.Reflect(new Point(0, -1)) * Bounce;
			}
		}
	}
}
