/*
 * Abstract collider that describes its own shape through the inherited input fields.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna.collision
{
    public abstract class ICollider : CollisionInput
    {
        public XnaModel Model;

        public abstract CollisionOutput Check(CollisionInput input);
    }
}
