/*
 * Renders the base emitter's particles as quads in the XY plane with XNA. Create must run first:
 * it sizes the vertex and index arrays for MaxParticles and fills the parts that never change, the
 * texture corners and two triangles per quad. Simulate runs the base update, rewrites only the
 * corner positions of live particles and sets the triangle count. Draw then submits that many
 * triangles once per effect pass.
 */
using ca.talvetec.renderer.particle;

namespace ca.talvetec.xna.particle
{
	public class XnaParticleEmitter : ParticleEmitter
	{
		Microsoft.Xna.Framework.Graphics.GraphicsDevice mGraphicsDevice;
		Microsoft.Xna.Framework.Graphics.Effect mShaderEffect;
		Microsoft.Xna.Framework.Graphics.VertexPositionTexture[] mVertex;
		short[] mIndex;
		int mNumVertices;
		int mNumPrimitives;
		
		public XnaMatrix ModelMatrix;
		
		public XnaParticleEmitter()
		{
			ModelMatrix = new XnaMatrix();
		}
		
		public void Create(int maxParticles, Microsoft.Xna.Framework.Graphics.Effect effect, Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice)
		{
			MaxParticles = maxParticles;
			mShaderEffect = effect;
			mGraphicsDevice = graphicsDevice;
			
			// Indices are shorts, so vertex numbers must stay within 32767, which allows at most
			// 8192 particles.
			mVertex = new Microsoft.Xna.Framework.Graphics.VertexPositionTexture[MaxParticles*4];
			mIndex = new short[MaxParticles*6];
			mNumVertices = MaxParticles*4;
			mNumPrimitives = 0;
			
			// The texture corners go 0,0, 1,0, 1,1, 0,1 in the same order that Simulate places the
			// positions.
			for (int i = 0; i < mVertex.Length; i += 4)
			{
				mVertex[i].TextureCoordinate.X = 0.0f;
				mVertex[i].TextureCoordinate.Y = 0.0f;
				
				mVertex[i+1].TextureCoordinate.X = 1.0f;
				mVertex[i+1].TextureCoordinate.Y = 0.0f;
				
				mVertex[i+2].TextureCoordinate.X = 1.0f;
				mVertex[i+2].TextureCoordinate.Y = 1.0f;
				
				mVertex[i+3].TextureCoordinate.X = 0.0f;
				mVertex[i+3].TextureCoordinate.Y = 1.0f;
			}
			
			short index = 0;
			for (int i = 0, j = mIndex.Length; i < j; i += 6)
			{
				// Quad n uses triangles (4n, 4n+1, 4n+2) and (4n+2, 4n+3, 4n); for n = 1 that is
				// 4,5,6 and 6,7,4.
				mIndex[i] = index;
				mIndex[i+1] = (short)(index+1);
				mIndex[i+2] = (short)(index+2);
				
				mIndex[i+3] = (short)(index+2);
				mIndex[i+4] = (short)(index+3);
				mIndex[i+5] = index;
				
				index += 4;
			}
		}
		
		public override void Reset ()
		{
			base.Reset ();
		}
		
		public override void Simulate (double time)
		{
			base.Simulate (time);
			
			int i = 0;
			var pNode = mParticle.First;
			while (pNode != null)
			{
				var p = pNode.Value;
				
				// Corners sit at the position plus or minus the scale in x and y, all at the
				// particle's z.
				mVertex[i].Position.X = (float)(p.Position.x-p.Scale.x);
				mVertex[i].Position.Y = (float)(p.Position.y-p.Scale.y);
				mVertex[i].Position.Z = (float)p.Position.z;
				
				mVertex[i+1].Position.X = (float)(p.Position.x+p.Scale.x);
				mVertex[i+1].Position.Y = (float)(p.Position.y-p.Scale.y);
				mVertex[i+1].Position.Z = (float)p.Position.z;
				
				mVertex[i+2].Position.X = (float)(p.Position.x+p.Scale.x);
				mVertex[i+2].Position.Y = (float)(p.Position.y+p.Scale.y);
				mVertex[i+2].Position.Z = (float)p.Position.z;
				
				mVertex[i+3].Position.X = (float)(p.Position.x-p.Scale.x);
				mVertex[i+3].Position.Y = (float)(p.Position.y+p.Scale.y);
				mVertex[i+3].Position.Z = (float)p.Position.z;
				
				pNode = pNode.Next;
				i += 4;
			}
			
			// Only the first Count quads are drawn, so corners left from earlier, larger frames
			// are ignored.
			mNumPrimitives = mParticle.Count*2;
		}
		
		public void Draw(Microsoft.Xna.Framework.Matrix projectionMatrix, Microsoft.Xna.Framework.Matrix viewMatrix)
		{
			if (mNumPrimitives > 0 && mShaderEffect != null)
			{
				// Matrices are set only on effects that expose IEffectMatrices; any other effect
				// must already hold its own.
				if (mShaderEffect is Microsoft.Xna.Framework.Graphics.IEffectMatrices)
				{
					((Microsoft.Xna.Framework.Graphics.IEffectMatrices)mShaderEffect).Projection = projectionMatrix;
					((Microsoft.Xna.Framework.Graphics.IEffectMatrices)mShaderEffect).View = viewMatrix;
					((Microsoft.Xna.Framework.Graphics.IEffectMatrices)mShaderEffect).World = ModelMatrix.XMatrix;
				}
				var passes = mShaderEffect.CurrentTechnique.Passes;
				int j = passes.Count;
				for (int i = 0; i < j; i++)
				{
					passes[i].Apply();
					
					// The full vertex count is passed, but only mNumPrimitives triangles from the
					// start of the index array are drawn.
					mGraphicsDevice.DrawUserIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList,
																mVertex,
																0,
																mNumVertices,
																mIndex,
																0,
																mNumPrimitives);
				}
			}
		}
	}
}
