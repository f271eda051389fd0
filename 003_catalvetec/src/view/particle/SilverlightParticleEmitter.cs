/*
 * Keeps a Canvas in step with the base emitter by adding each particle's visual when it is created
 * and removing it when it expires.
 */
using System.Windows.Controls;
using ca.talvetec.renderer.particle;

namespace ca.talvetec.view.particle
{
    public class SilverlightParticleEmitter : ParticleEmitter
    {
        public Canvas Content;

        protected override void OnParticleAdded(Particle particle)
        {
            // Every particle from the creation generator must be a SilverlightParticle, or the
            // cast throws.
            Content.Children.Add(((SilverlightParticle)particle).Content);
        }

        protected override void OnParticleRemoved(Particle particle)
        {
            Content.Children.Remove(((SilverlightParticle)particle).Content);
        }

        public SilverlightParticleEmitter()
        {
            Content = new Canvas();
        }

        public override void Reset()
        {
            base.Reset();
            // Needed because base Reset clears particles without calling OnParticleRemoved.
            Content.Children.Clear();
        }
    }
}
