using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using ca.talvetec.xna.view;
using ca.talvetec.data;

namespace ca.talvetec.mvc.model
{	
	/// <summary>
	/// Interface model for user interface specific settings.  There is no interface specific functions here,
	/// but the extending class could implement some.
	/// </summary>
	public class InterfaceModel : DataObject
	{
		/// <summary>Graphics management object.</summary>
		public GraphicsDeviceManager Graphics;
		/// <summary>Scene manager.</summary>
		public SceneManager Manager
		{
			get { return ((SceneManager)GetValue("Manager")); }
			set { SetValue("Manager", value); }
		}
        
        /// <summary>Scene's whom have been visited.</summary>
		public Collection<string> SceneHistory
		{
            get { return ((Collection<string>)GetValue("SceneHistory")); }
			set { SetValue("SceneHistory", value); }
		}
		
		/// <summary>Create an instance of InterfaceModel.</summary>
		public InterfaceModel()
		{
            SceneHistory = new Collection<string>();
		}
	}
}
