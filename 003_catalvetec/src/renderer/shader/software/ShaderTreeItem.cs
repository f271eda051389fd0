using System.Collections.Generic;
using ca.talvetec.math;
using ca.talvetec.resource;

namespace ca.talvetec.renderer.shader.software
{
    /// <summary>
    /// A node of a shader tree. ShaderTree calls Init on every node, children first, before a
    /// render, then Process once per sample with the colours its children returned for the same
    /// x and y (0 to 1 across the image).
    /// </summary>
    public abstract class ShaderTreeItem
    {
        /// <summary>
        /// Prepares the node for a render into image. Nodes that need no preparation keep this
        /// empty body.
        /// </summary>
        public virtual void Init(Image image)
        {
        }

        public abstract Point Process(double x, double y, List<Point> input);
    }
}
