using System.Collections.Generic;

namespace ca.talvetec.renderer.shape
{
    /// <summary>
    /// The paths read from one vector drawing, in the order they appear.
    /// </summary>
    public class PathGroup
    {
        public List<Path> Path;

        public PathGroup()
        {
            Path = new List<Path>();
        }
    }
}
