/*
 * Describes a named animation as a list of frame numbers; new instances start empty, at 30 and
 * looping.
 */
using System;
using System.Collections.Generic;

namespace ca.talvetec.resource
{
    public class SpriteAnimation
    {
        public string Name;
        public List<Int32> Frame;
        public Int32 FrameRate;
        public Boolean Loop;

        public SpriteAnimation()
        {
            Frame = new List<int>();
            FrameRate = 30;
            Loop = true;
        }
    }
}
