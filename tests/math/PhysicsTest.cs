namespace ca.talvetec.tests.math
{
    using System;
    using ca.talvetec.math;
    using Xunit;

    public class PhysicsTest
    {
        [Fact]
        public void MotionAndGravityFormulas()
        {
            // a ball thrown up at 10 m/s: back down after 2 v0 / g, at its start height
            double t = 2.0 * 10.0 / Physics.g;
            Assert.Equal(0.0, Physics.ff_calcY2(0, 10, Physics.g, t), 9);
            Assert.Equal(-10.0, Physics.ff_calcV1(10, Physics.g, t), 9);
            Assert.Equal(Physics.kin_calcX2(0, 10, -Physics.g, t / 2), Physics.kin_calcX1(0, 10, 0, t / 2), 9);

            // the speeds are square roots: it comes back down at 10 m/s
            Assert.Equal(5.0, Physics.kin_calcV2(0, 4, 3, 2), 9);
            Assert.Equal(10.0, Physics.ff_calcV2(0, 0, 10, Physics.g), 9);
            Assert.Equal(10.0, Physics.pm_calcVy2(0, 0, 10, Physics.g), 9);

            // the angle is in degrees: 45 gives the longest throw, v0^2 / g
            Assert.Equal(100.0 / Physics.g, Physics.pm_calcR(10, Physics.g, 45), 9);
            Assert.Equal(0.0, Physics.pm_calcR(10, 0, 45));
            Assert.Equal(2.0 * 20 * 0.5 / 9.8, Physics.pm_calcT(20, 9.8, 30), 9);

            // the Moon: about 1.02 km/s at 384400 km from the Earth
            Assert.Equal(1018.3, Physics.g_OrbitalSpeed(5.972e24, 3.844e8), 0.1);
            // and round the Earth in 27.45 days
            Assert.Equal(27.45, Physics.g_Kepler(3.844e8, 5.972e24) / 86400, 0.01);
            Assert.Equal(Physics.ca_Accel(3, 2) * 5, Physics.ca_Force(5, 3, 2), 9);
        }

        [Fact]
        public void ConstantsHaveTheirSiMagnitudes()
        {
            // the pull between the electron and the proton of a hydrogen atom (Bohr radius)
            double bohr = 5.29177e-11;
            Assert.Equal(1.0, Physics.e_Force(Physics.e, -Physics.e, bohr) / -8.2387e-8, 0.001);
            Assert.Equal(1.0, Physics.g_Force(Physics.me, Physics.mp, bohr) / 3.6315e-47, 0.001);

            // ke = 1 / (4 pi e0) and c = 1 / sqrt(e0 u0)
            Assert.Equal(1.0, Physics.ke * 4.0 * Math.PI * Physics.e0, 0.000001);
            Assert.Equal(1.0, Physics.c * Math.Sqrt(Physics.e0 * Physics.u0), 0.000001);
        }
    }
}
