/*
 * Adds a random push to a particle's force and angular force on each update, scaled by the elapsed
 * time. Each of the four components of each vector is drawn separately by mRandom.Probability from
 * the matching pair of min and max bounds, and the result is added to what the particle already
 * holds.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer.particle.generator
{
	public class ParticleForceGenerator : interfaces.ParticleUpdateGenerator
    {
        public Point MinForce;
        public Point MaxForce;
		public Point MinAngularForce;
		public Point MaxAngularForce;

		public ParticleForceGenerator()
		{
			MinForce = new Point();
			// With the parameterless constructor, each component's upper bound is one.
			MaxForce = new Point(1,1,1,1);
			MinAngularForce = new Point();
			MaxAngularForce = new Point(1,1,1,1);
		}
        public ParticleForceGenerator(Point minForce, Point maxForce, Point minAngularForce, Point maxAngularForce)
        {
            MinForce = new Point(minForce);
            MaxForce = new Point(maxForce);
            MinAngularForce = new Point(minAngularForce);
            MaxAngularForce = new Point(maxAngularForce);
        }
        public override void Generate(Particle particle, double time)
        {
            // The draw is multiplied by time so the added force grows with the length of the step:
            // a draw of 0.5 over a time of 0.2 adds 0.1. The += adds to the particle's existing
            // force.
            particle.Force += new Point(
				mRandom.Probability(MinForce.x, MaxForce.x) * time,
				mRandom.Probability(MinForce.y, MaxForce.y) * time,
				mRandom.Probability(MinForce.z, MaxForce.z) * time,
				mRandom.Probability(MinForce.w, MaxForce.w) * time);
			particle.AngularForce += new Point(
				mRandom.Probability(MinAngularForce.x, MaxAngularForce.x) * time,
				mRandom.Probability(MinAngularForce.y, MaxAngularForce.y) * time,
				mRandom.Probability(MinAngularForce.z, MaxAngularForce.z) * time,
				mRandom.Probability(MinAngularForce.w, MaxAngularForce.w) * time);
		}
	}
}
