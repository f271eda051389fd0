using ca.talvetec.common;
using ca.talvetec.resource;

namespace ca.talvetec.renderer.shader.software
{
    /// <summary>
    /// A worker of ShaderTreeManager: it takes rows from the manager until none are left and
    /// renders each through the manager's tree into the manager's Image.
    /// </summary>
    public class ShaderTreeWorker : ThreadWorker
    {
        public ShaderTreeManager Manager;

        protected override void Run()
        {
            int line = 0;
            Image image = Manager.Image;

            while(IsRunning && line != -1)
            {
                line = Manager.GetScanline();

                if(line != -1)
                {
                    // SetImage takes end coordinates, so this is the one row at line.
                    Manager.Tree.SetImage(0, line, image.Width, line + 1, image, Manager.AntiAlias);
                }
            }

            if(line == -1)
            {
                base.Run();
            }
        }
    }
}
