/*
 * Holds triangle-list geometry in CPU arrays and matching GPU buffers, and draws it with an
 * Effect. Create sizes the float Vertex array and short Index array from a vertex declaration and
 * builds the buffers. The PolygonMesh overload then fills them from the mesh, uploads them and
 * builds one XnaModelGroup per mesh group, all sharing the same arrays. After Vertex or Index is
 * edited, UpdateVertexBuffer and UpdateIndexBuffer copy the arrays to the GPU. Draw binds the
 * buffers and either draws every triangle with ShaderEffect or lets each group draw itself with
 * the model matrix.
 */
namespace ca.talvetec.xna {
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ca.talvetec.renderer.shape;
using ca.talvetec.resource;
using ca.talvetec.xna.collision;

	/// <summary>
	/// A class designed to store and render geometry.
	/// </summary>
    public class XnaModel {	
		/// <summary>
		/// Chooses the buffer type Create builds: a plain VertexBuffer for Static and a
		/// DynamicVertexBuffer for Dynamic.
		/// </summary>
		public enum DrawType {
			Static, // the vertex data will not change and the graphics card may optimize memory allocation
			Dynamic, // the vertex data will change, so the graphics card should not optimize memory in a static way		
			Triangles = Static // a triangle list loaded once, as the shape loader builds it
		}
		
		/// <summary>
		/// Device captured by Create and used for every upload and draw, so Draw and the update
		/// methods need Create to have run first.
		/// </summary>
		protected GraphicsDevice mGraphicsDevice;
		
		protected int mNumVertices;
		protected int mNumIndices;		
		/// <summary>
		/// Number of triangles to draw; Create derives it and SetNumPrimitives can override it.
		/// </summary>
		protected int mNumPrimitives;
		
		protected VertexBuffer mVertexBuffer;
		protected IndexBuffer mIndexBuffer;
		/// <summary>
		/// Its offsets locate the position, normal and texture coordinates inside each vertex,
		/// counted in floats, with -1 for a component that is absent.
		/// </summary>
		protected XnaVertexDeclaration mVertexDeclaration;
		DrawType mDrawType;
		
		/// <summary>
		/// The identifier of the model.
		/// </summary>
		public string Name;
		
		/// <summary>
		/// The local transformation matrix of the model.
		/// </summary>
		public XnaMatrix ModelMatrix;
		
		/// <summary>
		/// The effect to use rendering the model.
		/// </summary>
		public Effect ShaderEffect;
		
		/// <summary>
		/// The amount of translation to apply to the texture coordinates.
		/// </summary>
		public ca.talvetec.math.Point UVTranslate;
		
		/// <summary>
		/// The amount of scaling with which to apply to the texture coordinates.
		/// </summary>
		public ca.talvetec.math.Point UVScale;
		
		/// <summary>
		/// A array of floats containing the vertex information for the model.
		/// </summary>
		public float[] Vertex;
		
		/// <summary>
		/// A array of shorts containing the indexing information for the model.
		/// </summary>
		public short[] Index;

		/// <summary>
        /// A list of XnaModel objects which share a common vertex list. This allows group-level information to be accessed for independent drawing.
		/// </summary>
		public List<XnaModelGroup> Group;
		
		/// <summary>
		/// A bounding volume containing the ouput bounds of the model.
		/// </summary>
		public BoundingVolume Bounding;
		
		/// <summary>
		/// The number of floats which make up one vertex.
		/// </summary>
		public int StrideSize;
		
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public XnaModel() {
			ModelMatrix = new XnaMatrix();
			UVTranslate = new ca.talvetec.math.Point();
			// UV scale starts at one and translation at zero, so texture coordinates are copied
			// unchanged unless these are set before Create(mesh).
			UVScale = new ca.talvetec.math.Point(1.0d, 1.0d);

			Group = new List<XnaModelGroup>();
			Bounding = new BoundingVolume();
			StrideSize = 0;
		}
				
		
		/// <summary>
		/// Initializes a model by allocating space for the vertex information only.
		/// </summary>
		/// <param name="numPoints">Number of points to allocate.</param>
		/// <param name="numIndices">Number of indices used for the vertex buffer.</param>
		/// <param name="drawType">The type of draw call to use.</param>
		/// <param name="vertexDeclaration">The layout of the vertexing.</param>
		/// <param name="graphicsDevice">The GraphicsDevice for the game.</param>		
		/// <remarks>The VertexDeclaration is the format that the vertex information is organized into.</remarks>
		public virtual void Create(int numPoints, int numIndices, DrawType drawType, VertexDeclaration vertexDeclaration, GraphicsDevice graphicsDevice) {
			mGraphicsDevice = graphicsDevice;
			mNumVertices = numPoints;
			mNumIndices = numIndices;
			
			// A triangle list uses three indices, or three vertices, per triangle: 36 indices give
			// 12 triangles, and integer division drops any remainder.
			mNumPrimitives = (mNumIndices > 0 ? mNumIndices : mNumVertices) / 3;
			
			mDrawType = drawType;
			
			mVertexDeclaration = new XnaVertexDeclaration(vertexDeclaration);
			
			// Bytes per vertex divided by four. A 32-byte layout of position, normal and texture
			// coordinates gives 8 floats per vertex, so Vertex holds 8 × numPoints floats.
			StrideSize = vertexDeclaration.VertexStride / sizeof(float);
			Vertex = new float[StrideSize * numPoints];
			if(mDrawType == DrawType.Static)
				mVertexBuffer = new VertexBuffer(graphicsDevice, vertexDeclaration, mNumVertices, BufferUsage.None);
			else if(mDrawType == DrawType.Dynamic)
				mVertexBuffer = new DynamicVertexBuffer(graphicsDevice, vertexDeclaration, mNumVertices, BufferUsage.None);
			else
				mVertexBuffer = null;
			
			// Without indices, Index and the index buffer stay null and Draw uses non-indexed
			// drawing.
			if(mNumIndices > 0) {
				Index = new short[mNumIndices];
				mIndexBuffer = new IndexBuffer(graphicsDevice, typeof(short), mNumIndices, BufferUsage.None);
			}
			else {
				Index = null;
				mIndexBuffer = null;
			}			
			
			// Groups from an earlier Create are dropped so none of them point at the old arrays.
			Group.Clear();
		}
		
		
		/// <summary>
		/// Initializes a model based on a PolygonMesh object.
		/// </summary>
		/// <param name="mesh">PolygonMesh object to initialize the model from.</param>
		/// <param name="drawType">The type of draw call to use.</param>
		/// <param name="vertexDeclaration">The layout of the vertexing.</param>
		/// <param name="graphicsDevice">The GraphicsDevice for the game.</param>	
		/// <remarks>The VertexDeclaration is the format that the vertex information is organized into.</remarks>
		public virtual void Create(PolygonMesh mesh, DrawType drawType, VertexDeclaration vertexDeclaration, GraphicsDevice graphicsDevice) {
			// Sizes everything from the mesh first; the loops below take three values per vertex
			// from Point and Normal and two from UV.
			Create(mesh.NumPoints, mesh.NumIndices, drawType, vertexDeclaration, graphicsDevice);
			
			
			// The model's bounds come from the whole mesh; each group gets its own bounds below.
			mesh.GetBoundingBox(out Bounding.Centre, out Bounding.Extents);
			int offset = 0;
			int objOffset = 0;
			int pointOffset = 0;
			for(int i = 0; i < mNumVertices; i++) {
				// Start of vertex i in Vertex; with 8 floats per vertex, vertex 2 starts at 16.
				objOffset = i * mVertexDeclaration.StrideSize;
				pointOffset = i * 3;

				
				// Set position			
				offset = mVertexDeclaration.PositionOffset;
				// An offset of -1 marks a component the declaration lacks, which is then skipped.
				if(offset != -1) {	
					Vertex[objOffset + offset] = (float)mesh.Point[pointOffset];
					Vertex[objOffset + offset + 1] = (float)mesh.Point[pointOffset + 1];
					Vertex[objOffset + offset + 2] = (float)mesh.Point[pointOffset + 2];
				}
				
				// Set normal	
				offset = mVertexDeclaration.NormalOffset;
				if(offset != -1) {
					Vertex[objOffset + offset] = (float)mesh.Normal[pointOffset];
					Vertex[objOffset + offset + 1] = (float)mesh.Normal[pointOffset + 1];
					Vertex[objOffset + offset + 2] = (float)mesh.Normal[pointOffset + 2];
				}
				
				// Set texture coordinates 1
				offset = mVertexDeclaration.Texture1Offset;
				if(offset != -1) {
					// Only the first UV set is transformed: with a UV of 0.5, a scale of 2 and a
					// translation of 0.1, the stored value is 1.1.
					Vertex[objOffset + offset] = (float)(UVTranslate.x + (mesh.UV[i * 2] * UVScale.x));
					Vertex[objOffset + offset + 1] = (float)(UVTranslate.y + (mesh.UV[(i * 2) + 1] * UVScale.y));
				}
				
				// Set texture coordinates 2
				offset = mVertexDeclaration.Texture2Offset;
				if(offset != -1) {
					// The second UV set copies the raw mesh UVs.
					Vertex[objOffset + offset] = (float)(mesh.UV[i * 2]);
					Vertex[objOffset + offset + 1] = (float)(mesh.UV[(i * 2) + 1]);
				}
			}
			
			// Update vertex buffer
			if(mVertexBuffer != null)			
				mVertexBuffer.SetData(Vertex);
			
			// Set index data, if there is any
			if(mNumIndices > 0) {
				for(int i = 0; i < mNumIndices; i++) {
					// Each index is cast to 16 bits to match the short index buffer.
					Index[i] = (short)mesh.Index[i];
				}
				
				// Update index buffer
				if(mIndexBuffer != null)					
					mIndexBuffer.SetData(Index);
			}

			
			// Populate the group table
			for(int i = 0; i < mesh.Group.Count; i++) {
				XnaModelGroup grouping = new XnaModelGroup();
				grouping.Name = mesh.Group[i].Name;
				grouping.StartIndex = mesh.Group[i].StartIndex;
				// Mesh groups count indices, so dividing by three stores a triangle count.
				grouping.Count = mesh.Group[i].Count / 3;
				
				grouping.mNumVertices = mNumVertices;
				grouping.mNumIndices = mNumIndices;
				grouping.mNumPrimitives = mNumPrimitives;
				grouping.mGraphicsDevice = graphicsDevice;
				grouping.mVertexDeclaration = mVertexDeclaration;
				
				// Groups reference the parent's arrays, so edits made through a group change the
				// model too.
				grouping.Vertex = Vertex;
				
				grouping.Index = Index;

				// A clone gives each group its own effect parameters; an effect assigned after
				// Create is not passed on to the groups.
				if(ShaderEffect != null)
					grouping.ShaderEffect = ShaderEffect.Clone();
				
				mesh.GetBoundingBox(out grouping.Bounding.Centre, out grouping.Bounding.Extents, mesh.Group[i].StartIndex, mesh.Group[i].Count);
				Group.Add(grouping);
			}
		}

		
		/// <summary>
		/// Updates the vertex buffer of the model with new position, normal, and texture coordinate information.
		/// </summary>	
		/// <remarks>Always call this method before drawing a model if the eometry has changed, or nothing will change visually.</remarks>
		public virtual void UpdateVertexBuffer() {
			if(mVertexBuffer != null) {
				// XNA rejects SetData on a buffer that is bound to the device, so the buffer is
				// unbound first; Draw binds it again.
				mGraphicsDevice.SetVertexBuffer(null);
				mVertexBuffer.SetData(Vertex);
			}
		}
		
		
		/// <summary>
		/// Updates the index buffer of the model with new indexing information.
		/// </summary>	
		/// <remarks>Always call this method before drawing a model if the eometry has changed, or nothing will change visually.</remarks>
		public virtual void UpdateIndexBuffer() {
			if(mIndexBuffer != null) {
				// The same unbinding rule applies to the index buffer.
				mGraphicsDevice.Indices = null;				
				mIndexBuffer.SetData(Index);
			}
		}
		
		
		/// <summary>
		/// Defines a method that gets the model by name.
		/// </summary>
		/// 
		/// <param name="name">The identifier of the model.</param>
		public XnaModel GetGroupObject(string name) {
			// Returns the first group whose name matches, or null.
			for(int i = 0; i < Group.Count; i++) {
				if(Group[i].Name == name)
					return Group[i];
			}
			return null;
		}

		
		/// <summary>
		/// Draw the model.
		/// </summary>	
		/// <param name="projectionMatrix">The overall projection matrix.</param>
		/// <param name="viewMatrix">The camera's view matrix.</param>
		public virtual void Draw(Matrix projectionMatrix, Matrix viewMatrix) {
			mGraphicsDevice.SetVertexBuffer(mVertexBuffer, 0);
			mGraphicsDevice.Indices = mIndexBuffer;
			// Without groups the whole model is drawn at once, and nothing is drawn when
			// ShaderEffect is null.
			if(Group.Count == 0) {
				if(ShaderEffect != null) {
					// Effects that take matrices get the projection, the view and the model's
					// world matrix; for other effects the caller must set them.
					if(ShaderEffect is IEffectMatrices) {
						((IEffectMatrices)ShaderEffect).Projection = projectionMatrix;
						((IEffectMatrices)ShaderEffect).View = viewMatrix;
						((IEffectMatrices)ShaderEffect).World = ModelMatrix.XMatrix;						
					}
								
					EffectPassCollection passes = ShaderEffect.CurrentTechnique.Passes;
					int numPasses = passes.Count;
					// Each pass of the current technique draws the full geometry once.
					for(int j = 0; j < numPasses; j++) {
						passes[j].Apply();
						if(mNumIndices > 0) {
							mGraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mNumVertices, 0, mNumPrimitives);
						}
						else {
							mGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, mNumPrimitives);
						}
					}
				}
			}
			else {
				// Each group draws itself with the parent's model matrix.
				for(int i = 0; i < Group.Count; i++) {
					Group[i].Draw(projectionMatrix, viewMatrix, ModelMatrix);
				}
			}
		}
		
		
		/// <summary>
		/// Sets the number of primitives to draw.
		/// </summary>
		/// <param name="numPrimitives">Value to set the number of primtives to draw.</param>
		public void SetNumPrimitives(int numPrimitives) {
			// Lets a caller draw fewer triangles than Create counted, so 6 of 12 draws the first
			// half; the next Create resets it.
			mNumPrimitives = numPrimitives;
		}
	}
}
