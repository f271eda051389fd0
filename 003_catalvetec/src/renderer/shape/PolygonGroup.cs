namespace ca.talvetec.renderer.shape
{
	public class PolygonGroup
	{
		public string Name;
		public int StartIndex;	// starting index into the mesh ( i.e Index index ) every 3 is a face
		public int Count;	// NumIndexes = numFaces * 3
	}
}
