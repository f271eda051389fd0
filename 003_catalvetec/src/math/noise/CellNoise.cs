using System.Collections.Generic;

namespace ca.talvetec.math.noise
{
    /// <summary>
    /// Cellular (Worley) noise over a set of feature points
    /// </summary>
    public class CellNoise
    {
        private List<Point> mCell;

        public CellNoise()
        {
            this.mCell = new List<Point>();
        }

        public void Clear()
        {
            this.mCell.Clear();
        }

        public void AddCell(Point point)
        {
            this.mCell.Add(point);
        }

        /// <summary>
        /// The cells nearest to a point
        /// </summary>
        /// <param name="point">point to search from</param>
        /// <param name="order">how many cells to return (fewer when there are fewer cells)</param>
        /// <returns>the nearest cells, nearest first</returns>
        public List<Cell> FindCell(Point point, int order)
        {
            List<Cell> cell = new List<Cell>();

            for (int i = 0; i < this.mCell.Count; i++)
            {
                cell.Add(new Cell() { Distance = this.mCell[i].Distance(point) });
            }

            cell.Sort((a, b) => a.Distance.CompareTo(b.Distance));

            if (cell.Count > order)
            {
                cell.RemoveRange(order, cell.Count - order);
            }

            return cell;
        }
    }
}
