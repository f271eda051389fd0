/*
 * Loads a small BVH skeleton with two frames of motion and checks its bone hierarchy, offsets and
 * keyframes. The same checks then run on a copy and on a write and re-read, and further cases
 * cover odd spacing and text cut short.
 */
namespace ca.talvetec.tests.renderer
{
    using System.IO;
    using System.Text;
    using ca.talvetec.animation;
    using ca.talvetec.animation.skeleton;
    using ca.talvetec.resource.files;
    using Xunit;

    public class BvhTest
    {
        /// <summary>
        /// Each frame has twelve values: six for Hips and three each for Leg and Arm. The End Sites
        /// carry no channels.
        /// </summary>
        private const string Walk =
            "HIERARCHY\n" +
            "ROOT Hips\n{\n\tOFFSET 0 10 0\n\tCHANNELS 6 Xposition Yposition Zposition Zrotation Xrotation Yrotation\n" +
            "\tJOINT Leg\n\t{\n\t\tOFFSET 1 -4 0\n\t\tCHANNELS 3 Zrotation Xrotation Yrotation\n" +
            "\t\tEnd Site\n\t\t{\n\t\t\tOFFSET 0 -4 0\n\t\t}\n\t}\n" +
            "\tJOINT Arm\n\t{\n\t\tOFFSET -1 3 0.5\n\t\tCHANNELS 3 Zrotation Xrotation Yrotation\n" +
            "\t\tEnd Site\n\t\t{\n\t\t\tOFFSET 0 2 0\n\t\t}\n\t}\n}\n" +
            "MOTION\nFrames: 2\nFrame Time: 0.5\n" +
            "1 2 3 10 20 30 40 50 60 70 80 90\n" +
            "4 5 6 11 21 31 41 51 61 71 81 91\n";

        private static Skeleton Read(Stream stream)
        {
            return BVH.Load(stream);
        }

        private static void AssertWalk(Skeleton skeleton)
        {
            Assert.Equal("Hips", skeleton.RootBone.Item.Name);
            Assert.Equal(2, skeleton.RootBone.NumChildren);
            // Offsets are kept added to the parent's.
            Bone leg = skeleton.GetBone("Leg");
            Assert.Equal(1.0, leg.Offset.x, 9);
            // Leg's own offset is (1, −4, 0), and adding the root's (0, 10, 0) gives (1, 6, 0).
            Assert.Equal(6.0, leg.Offset.y, 9);
            Assert.Equal(0.5, skeleton.GetBone("Arm").Offset.z, 9);

            Storyboard motion = skeleton.Animation.GetStoryboard(null);
            // There is one animation track for each bone with channels, in file order: Hips, Leg,
            // Arm.
            Assert.Equal(3, motion.Animation.Count);
            KeyframeBone hips = (KeyframeBone)motion.Animation[0].Frames[1];
            Assert.Same(skeleton.RootBone.Item, hips.BoneObject);
            // The second frame's time is its index times the 0.5 s frame time.
            Assert.Equal(0.5, hips.Time, 9);
            Assert.Equal(5.0, hips.Translation.y, 9);
            // Hips' second frame reads Z 11, X 21, Y 31. X is kept as it is, while Y and Z come
            // back negated.
            Assert.Equal(21.0, hips.Rotation.x, 9);
            Assert.Equal(-31.0, hips.Rotation.y, 9);
            Assert.Equal(-11.0, hips.Rotation.z, 9);
            KeyframeBone arm = (KeyframeBone)motion.Animation[2].Frames[0];
            Assert.Same(skeleton.GetBone("Arm"), arm.BoneObject);
            Assert.Equal(80.0, arm.Rotation.x, 9);
            Assert.Equal(-70.0, arm.Rotation.z, 9);
        }

        [Fact]
        public void ReadsASkeletonWithItsMotionAndWritesItBack()
        {
            Skeleton skeleton = Read(new MemoryStream(Encoding.ASCII.GetBytes(Walk)));
            AssertWalk(skeleton);
            // A copy holds the same bones, and so plays the same motion.
            AssertWalk(new Skeleton(skeleton));

            MemoryStream written = new MemoryStream();
            BVH.Write(written, skeleton);

            // If Write stored the summed offsets, the re-read would add the parent's offset again
            // and Leg's y would come out as 16. Passing here therefore needs each offset written
            // relative to its parent.
            AssertWalk(Read(new MemoryStream(written.ToArray())));
        }

        [Fact]
        public void ReadsSpacedOffsetsAndFilesCutShort()
        {
            string text = Walk.Replace("OFFSET 1 -4 0", "OFFSET 2.0  -1.0  0.0");
            Assert.Equal(2.0, Read(new MemoryStream(Encoding.ASCII.GetBytes(text))).GetBone("Leg").Offset.x, 9);

            // Cut inside the end site of the first joint: the bones read so far stay.
            Skeleton cut = Read(new MemoryStream(Encoding.ASCII.GetBytes(text.Substring(0, text.IndexOf("\t\t}")))));
            // The cut keeps Leg's own offset line, so its y is 10 + (−1.0) = 9.
            Assert.Equal(9.0, cut.GetBone("Leg").Offset.y, 9);
        }
    }
}
