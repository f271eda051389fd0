/*
 * Builds a collision manager from an XML node whose "object" children name models already held in
 * the resource dictionary. Each named model gets a collider chosen by its "volume" attribute, or
 * by the unknown-node callback for other values. The collider is then seeded with the model's
 * extents, its model matrix and that matrix's translation. Children naming a missing or non-model
 * resource are skipped.
 */
using System;

using ca.talvetec.xml;
using ca.talvetec.xna.collision;
using ca.talvetec.xna.collision.colliders;
using ca.talvetec.xna;
using ca.talvetec.data;

namespace ca.talvetec.resource
{	
	/// <summary>
	/// A helper class to load collision data.
	/// </summary>
	public static class CollisionLoader
	{
		/// <summary>Load Collision manager from a provided XNB collision data and corresponding model.</summary>
		/// <param name="node">The XML node.</param>
		/// <param name="resource">Data object that have access to models.</param>
		/// <param name="OnUnknown">Delegate to user defined collider.</param>
		/// <returns>An initialized XnaCollisionManager.</returns>
		public static CollisionManager Load(XmlNode node, DataObject resource, ResourceLoaderWorker.OnUnknownDelegate OnUnknown)
		{
			CollisionManager collisionManager = new CollisionManager();
			for (int i = 0; i < node.NumChildren; i++)
			{
				XmlNode child = node.GetChild(i);
				if (child.Name == "object")
				{
					// The model must already be in the resource dictionary under this name;
					// otherwise the child is skipped.
					object resObj = resource.GetValue(child.GetAttributeValue("name"));
					if (resObj != null && resObj is XnaModel)
					{
						XnaModel model = (XnaModel)resObj;
						ICollider collider = null;
                        switch (child.GetAttributeValue("volume"))
                        {
                            case "sphere":
                                collider = new SphereCollider();
                                break;
                            case "box":
                                collider = new BoxCollider();
                                break;
                            case "circle":
                                collider = new PointCircleCollider();
                                break;
                            case "plane":
                                collider = new PointPlaneCollider();
                                break;
                            case "heightmap":
                                collider = new HeightmapCollider();
                                break;
                            case "object":
                                collider = new ObjectCollider();
                                break;
                            // Unrecognised volumes go to the callback; a result that is not an
                            // ICollider leaves collider null and the model gets no collider.
                            default:
                                if (OnUnknown != null)
                                {
                                    object custom = OnUnknown(child, null);
                                    if (custom is ICollider)
                                    {
                                        collider = (ICollider)custom;
                                    }
                                }
                                break;
                        }
						
						if (collider != null)
						{
							collider.Model = model;
							collider.Extents = model.Bounding.Extents;
							collider.Transform = model.ModelMatrix.GetMatrix();
							// The starting point is the translation part of the transform, i.e.
							// where the model is placed.
							collider.CurrentPoint = collider.Transform.Translation;
					
							collisionManager.CollidableObject.Add(collider);
						}
					}
				}
			}

			// A node that yields no colliders returns null rather than an empty manager, so the
			// resource worker stores nothing under its name.
			if (collisionManager.CollidableObject.Count > 0)
			{
				return collisionManager;
			}
			
			return null;
		}
	}
}
