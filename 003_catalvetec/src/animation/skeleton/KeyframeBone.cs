using ca.talvetec.math;

namespace ca.talvetec.animation.skeleton
{
    /**
     * @brief KeyframeBone is a reference keyframe for Bone object.
     */
    public class KeyframeBone : Keyframe
    {
        /** Reference Bone object. */
        public Bone BoneObject;
        /** Bone translation. */
        public Point Translation;
        /** Bone rotation. */
        public Point Rotation;
        /** Bone scale. */
        public Point Scale;

        /**
         * @brief Constructor.
         */
        public KeyframeBone() : base()
        {
            Translation = new Point();
            Rotation = new Point();
            Scale = new Point( 1, 1, 1 );
        }

        /**
         * @brief Constructor.
         */
        public KeyframeBone( double time ) : base( time )
        {
            Translation = new Point();
            Rotation = new Point();
            Scale = new Point( 1, 1, 1 );
        }

        /**
         * @brief Constructor.
         *
         * @param time Keyframe time.
         * @param bone The reference Bone object.
         * @param translation The Bone translation.
         * @param rotation The Bone rotation.
         * @param scale The Bone scale.
         */
        public KeyframeBone( double time, Bone bone, Point translation, Point rotation, Point scale )
            : base( time )
        {
            this.BoneObject = bone;
            Translation = new Point( translation );
            Rotation = new Point( rotation );
            Scale = new Point( scale );
        }

        public override Keyframe Interpolate( Keyframe keyframe, double delta )
        {
            KeyframeBone keyframeBone = new KeyframeBone();

            KeyframeBone bone = (KeyframeBone)keyframe;
            keyframeBone.BoneObject = BoneObject;
            keyframeBone.Translation.x = Translation.x + ( bone.Translation.x - Translation.x ) * delta;
            keyframeBone.Translation.y = Translation.y + ( bone.Translation.y - Translation.y ) * delta;
            keyframeBone.Translation.z = Translation.z + ( bone.Translation.z - Translation.z ) * delta;
            keyframeBone.Rotation.x = Rotation.x + ( bone.Rotation.x - Rotation.x ) * delta;
            keyframeBone.Rotation.y = Rotation.y + ( bone.Rotation.y - Rotation.y ) * delta;
            keyframeBone.Rotation.z = Rotation.z + ( bone.Rotation.z - Rotation.z ) * delta;
            keyframeBone.Scale.x = Scale.x + ( bone.Scale.x - Scale.x ) * delta;
            keyframeBone.Scale.y = Scale.y + ( bone.Scale.y - Scale.y ) * delta;
            keyframeBone.Scale.z = Scale.z + ( bone.Scale.z - Scale.z ) * delta;

            return keyframeBone;
        }
    }
}
