/*
 * Creates particles that carry an Ellipse element as their visual. Mass, life and a two-axis start
 * position are drawn as in the base generator, and the ellipse size is drawn between MinSize and
 * MaxSize; the base scale settings are not used here.
 */
using ca.talvetec.math;
using ca.talvetec.renderer.particle;
using ca.talvetec.renderer.particle.generator;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ca.talvetec.view.particle.sample
{   
    public class ParticleEllipseCreationGenerator : ParticleCreationGenerator
    {       
        public bool EnableCache;
        public Size MinSize;
        public Size MaxSize;        
        public bool LockSize;
        /// <summary>
        /// The same brush instance is given to every ellipse created.
        /// </summary>
        public Brush Fill;

        /// <summary>
        /// MinSize and MaxSize start as zero sizes, so sizes are drawn between zero and zero until
        /// they are set.
        /// </summary>
        public ParticleEllipseCreationGenerator()
        {
            LockSize = false;
            EnableCache = true;
        }

        public override ca.talvetec.renderer.particle.Particle Generate(double currentTime, ca.talvetec.math.Point position, ca.talvetec.math.Point volume)
        {
            SilverlightParticle p = new SilverlightParticle();

            p.Mass = mRandom.Probability(MinMass, MaxMass);
            p.Life = mRandom.Probability(MinLife, MaxLife);

            p.Position.x = mRandom.Probability(position.x, position.x + volume.x);
            p.Position.y = mRandom.Probability(position.y, position.y + volume.y);

            Ellipse e = new Ellipse();
            e.Fill = Fill;
            if (EnableCache == true)
            {
                // BitmapCache has the element rendered to a bitmap and reused, instead of
                // redrawing the vector shape each frame.
                e.CacheMode = new BitmapCache();
            }

            e.Width = mRandom.Probability(MinSize.Width, MaxSize.Width);            
            if (LockSize == true)
            {
                e.Height = e.Width;
            }
            else
            {
                e.Height = mRandom.Probability(MinSize.Height, MaxSize.Height);
            }
            // The particle's content host is sized to the ellipse so its layout matches the drawn
            // shape.
            p.Content.Content = e;
            p.Content.Width = e.Width;
            p.Content.Height = e.Height;

            return p;
        }
    }
}
