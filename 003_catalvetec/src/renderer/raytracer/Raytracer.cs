/*
 * Renders a RayScene into an Image by spreading scanlines over ShaderTreeWorker threads run by the
 * ThreadManager base. Workers pull rows from a shared counter through GetScanline until it returns
 * -1. The base class's finished event is relayed as OnRaytracerFinished with this raytracer as
 * sender. Init must run before Start so that the workers exist and point back here.
 */
namespace ca.talvetec.renderer.raytracer
{
    using System;
    using System.Threading;
    using ca.talvetec.common;
    using ca.talvetec.math;
    using ca.talvetec.resource;

    public class Raytracer : ThreadManager
    {
        public delegate void OnRaytracerFinishedDelegate(object sender);
        public event OnRaytracerFinishedDelegate OnRaytracerFinished;

        public int Depth = 1;
        public double FOV = 1.0;
        public int AntiAlias = 0;
        public double Gamma = 1.0;
        public Image Image;
        public RayScene Scene;

        private int mScanline = 0;

        #region Thread methods

        private void OnThreadsFinished(object sender)
        {
            if (this.OnRaytracerFinished != null)
                this.OnRaytracerFinished(this);
        }

        #endregion Thread methods

        public Raytracer()
            : base()
        {
            this.OnFinished += new ThreadManager.OnFinishedDelegate(this.OnThreadsFinished);
        }

        public void Init(int numThread)
        {
            this.Clear();
            this.Create<ShaderTreeWorker>(numThread);
            foreach (ShaderTreeWorker worker in this.WorkerThread)
            {
                worker.Raytracer = this;
            }
        }

        public void Start(int antiAlias, RayScene scene, Image image)
        {
            // The counter is reset before the threads start; otherwise a second render would begin
            // past the last row.
            this.mScanline = 0;
            this.AntiAlias = antiAlias;
            this.Image = image;
            this.Scene = scene;
            base.Start();
        }

        public void Start(int width, int height, int antiAlias, RayScene scene)
        {
            this.Image = new Image();
            this.Image.Create(width, height);
            this.Start(antiAlias, scene, this.Image);
        }

        public int GetScanline()
        {
            // Interlocked.Increment returns the new value, so subtracting one gives each caller a
            // distinct row, starting at 0, without a lock. Calls after the last row still
            // increment, so with Height 100 the counter passes 100.
            int scanline = Interlocked.Increment(ref this.mScanline) - 1;
            if (scanline < this.Image.Height)
                return scanline;
            else
                return -1;
        }

        public double GetProgress()
        {
            // The clamp is needed because finished workers push the counter above Height.
            double progress = this.mScanline / Convert.ToDouble(this.Image.Height);
            if (progress > 1.0)
                progress = 1.0;
            return progress;
        }
    }
}
