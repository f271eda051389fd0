/*
 * The particle that SilverlightParticleEmitter and its sample generators create: a Particle that
 * carries a BaseViewObject as its on-screen Content. The update generators only move Position,
 * Rotation and Scale, so the particle copies them into its Content itself. While the Content is
 * on a loaded Canvas (from its Loaded event until its Unloaded event, i.e. between the emitter's
 * OnParticleAdded and OnParticleRemoved) it does this on every rendered frame
 * (CompositionTarget.Rendering).
 */
using System;
using System.Windows;
using System.Windows.Media;
using ca.talvetec.renderer.particle;
using ca.talvetec.view.controls;

namespace ca.talvetec.view.particle
{
    public class SilverlightParticle : Particle
    {
        /// <summary>
        /// The element shown for this particle; the generators put the visual (an Ellipse, an
        /// ImageEx) in Content.Content.
        /// </summary>
        public BaseViewObject Content;

        private void OnContentLoaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering += OnRendering;
            Update();
        }

        private void OnContentUnloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Puts the Content's centre on Position (x, y; z is not drawn), turns it about that centre
        /// by Rotation.z (radians, as in the rest of the library) and scales it by Scale.x and
        /// Scale.y. Scale goes straight into the ScaleTransform rather than through the Size
        /// property, since a Size cannot hold a negative (mirrored) scale.
        /// </summary>
        public void Update()
        {
            Content.Rotate.CenterX = Content.ActualWidth * 0.5;
            Content.Rotate.CenterY = Content.ActualHeight * 0.5;
            Content.Angle = Rotation.z * 180.0 / Math.PI;

            Content.Scale.ScaleX = Scale.x;
            Content.Scale.ScaleY = Scale.y;

            // CentrePosition uses the scale set above.
            Content.CentrePosition = Position;
        }

        public SilverlightParticle()
            : base()
        {
            Content = new BaseViewObject();
            Content.Loaded += OnContentLoaded;
            Content.Unloaded += OnContentUnloaded;
        }
    }
}
