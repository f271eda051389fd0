namespace ca.talvetec.math.noise
{
    /// <summary>
    /// One cell found by CellNoise.FindCell
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// distance from the searched point to the cell's feature point
        /// </summary>
        public double Distance;
    }
}
