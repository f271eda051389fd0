/*
 * Produces a greyscale colour for a sample point from its distances to randomly placed cells. Init
 * seeds a generator and refills the cell set with NumCell points whose coordinates come from
 * rand.Probability (). Process then asks FindCell for CellOrder cells and combines their distances
 * according to CellFunction, scaled by CellDistance. Init must run before Process. CellOrder must
 * be 1 to 3, and at least that many cells must exist, since entries are indexed directly.
 */
using System;

using System.Collections.Generic;

using ca.talvetec.math;
using ca.talvetec.math.random;
using ca.talvetec.math.noise;

namespace ca.talvetec.renderer.shader.software.shaders
{   
    public class ShaderCellNoise : ShaderTreeItem
    {   
        private CellNoise              CellNoise;

        public int                     NumCell;
        public int                     CellOrder;
        public int                     CellFunction;
        public double                  CellDistance;

        public ShaderCellNoise ()
        {   
            CellNoise = new CellNoise ();
        }   

        public void Init (uint seed, int numCell)
        {   
            NumCell = numCell;

            Rand                rand = new Rand ();

            rand.Seed (seed);
            // Clearing first means a second Init replaces the earlier cell layout instead of
            // adding to it.
            CellNoise.Clear ();

            for (int i = 0; i < NumCell; i++)
                CellNoise.AddCell (new Point (rand.Probability (), rand.Probability ()));
        }   

        public override Point Process (double x, double y, List<Point> input)
        {
            Point               col = new Point ();
            // Later branches read cell [0] to cell [2] directly, so this list must hold at least
            // CellOrder entries.
            List<Cell>          cell = CellNoise.FindCell (new Point (x, y), CellOrder);

            if (CellOrder == 1)
            {
                // Here CellDistance is a divisor, unlike the other orders where it multiplies.
                // With CellDistance 0.2, a distance of 0.05 gives 0.25, and any distance beyond
                // 0.2 gives 1.
                col.x = cell [0].Distance > CellDistance ? 1 : cell [0].Distance / CellDistance;
            }
            else if (CellOrder == 2)
            {   
                // An unmatched CellFunction leaves col.x as new Point () set it.
                if (CellFunction == 0)
                    col.x = Math.Abs (cell [0].Distance - cell [1].Distance) * CellDistance;
                else if (CellFunction == 1)
                    col.x = (cell [0].Distance * cell [1].Distance) * CellDistance;
                else if (CellFunction == 2)
                    col.x = Math.Sqrt (cell [0].Distance * cell [0].Distance + cell [1].Distance * cell [1].Distance) * CellDistance;
            }   
            else if (CellOrder == 3)
            {   
                // These are separate ifs, not else-ifs, and function 0 divides by the third
                // distance.
                if (CellFunction == 0)
                    col.x = (cell [0].Distance * cell [1].Distance) / (cell [2].Distance) * CellDistance;

                if (CellFunction == 1)
                    col.x = ((cell [0].Distance + cell [1].Distance) * (cell [2].Distance)) * CellDistance;
            }   

            // Clamp to the range 0 to 1, so 1.7 becomes 1 and -0.2 becomes 0. The value is then
            // copied to y and z for grey, with w fixed at 1.
            col.x = col.x < 0 ? 0 : col.x > 1 ? 1 : col.x;
            col.y = col.x;
            col.z = col.x;
            col.w = 1;

            return col;
        }   
    }
}
