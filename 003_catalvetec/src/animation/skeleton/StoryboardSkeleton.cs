/*
 * A storyboard whose update handler applies each keyframe's rotation, then translation, then scale
 * to its bone's matrix; every keyframe it receives must be a KeyframeBone, or the cast throws.
 */
using System.Collections.Generic;

namespace ca.talvetec.animation.skeleton
{
	public class StoryboardSkeleton : Storyboard
	{
		void OnStoryUpdate(object sender, List<Keyframe> keyframe)
		{
			for (int i = 0; i < keyframe.Count; i++)
			{
				KeyframeBone k = (KeyframeBone)keyframe[i];
				k.BoneObject.BoneMatrix.Rotate(k.Rotation);
				k.BoneObject.BoneMatrix.Translate(k.Translation);
				k.BoneObject.BoneMatrix.Scale(k.Scale);
			}
		}
		
		public StoryboardSkeleton()
		{
			OnUpdate += OnStoryUpdate;
		}
	}
}
