using ca.talvetec.math;

namespace ca.talvetec.renderer.particle
{
    /// <summary>
    /// One particle of a ParticleEmitter. The update generators add to Force and AngularForce and
    /// move Position and Rotation by them; the emitter adds the elapsed time to LifeTime and
    /// removes the particle once LifeTime reaches Life.
    /// </summary>
    public class Particle
    {
        public Point Position;
        public Point Rotation;
        public Point Scale;
        public Point Force;
        public Point AngularForce;

        public double Mass;
        public double Life;
        public double LifeTime;

        public Particle()
        {
            Position = new Point();
            Rotation = new Point();
            Scale = new Point(1, 1, 1);
            Force = new Point();
            AngularForce = new Point();

            Mass = 1;
            Life = 0;
            LifeTime = 0;
        }
    }
}
