/*
 * Adds a constant linear and angular force to a particle in proportion to elapsed time. Both
 * vectors are public fields read on every Generate call, so a change takes effect from the next
 * call.
 */
using ca.talvetec.renderer.particle.interfaces;
using ca.talvetec.math;

namespace ca.talvetec.renderer.particle.generator
{
    public class ParticleConstantForceGenerator : ParticleUpdateGenerator
    {
        #region Variables

        public Point Force;
        public Point AngularForce;

        #endregion

        #region Constructors

        public ParticleConstantForceGenerator( )
        {
            Force = new Point( );
            AngularForce = new Point( );
        }

        public ParticleConstantForceGenerator( Point force, Point angularForce )
        {
            Force = new Point( force );
            AngularForce = new Point( angularForce );
        }

        #endregion

        #region Methods

        public override void Generate( Particle particle, double time )
        {
            // The scaled products are added to the particle's existing values rather than
            // replacing them.
            particle.Force += Force * time;
            particle.AngularForce += AngularForce * time;
        }

        #endregion
    }
}
