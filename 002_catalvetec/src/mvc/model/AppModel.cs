using ca.talvetec.data;
using ca.talvetec.utility;
using ca.talvetec.scene;

namespace ca.talvetec.mvc.model
{	
	/// <summary>
	/// App-wide model.
	/// There is only one instance of this class which the application can have access to.
	/// </summary>
	public class AppModel : DataObject
	{
		/// <summary>Config object.  This is an abstraction which, on the app level, doesn't know what it
		/// needs to hold, so it can be a config specific to the app.</summary>
		public DataObject Config { get; protected set; }
		
		/// <summary>Locale object to store locale information.</summary>
		public Locale Locale { get; protected set; }
        /// <summary>List of supported locale.</summary>
		public Collection<SupportedLocaleModel> SupportedLocale { get; protected set; }

        /// <summary>Interface model to store user interface specific settings.</summary>
		public InterfaceModel Interface { get; protected set; }
		
		/// <summary>App user data model, where we will store rich data objects' configurations.</summary>
		public UserDataModel UserData
		{
            get { return ((UserDataModel)GetValue("UserData")); }
			set { SetValue("UserData", value); }
		}
		
		/// <summary>App specific resource.</summary>
		public DataObject Resource;

        /// <summary>Scene to load.</summary>
        public XnaScene LoadScene;

        /// <summary>Determine whether the app is on Trial or not.</summary>
        public bool IsTrial { get; set; }

        /// <summary>Automatically stop/resume background music when the app loses focus.</summary>
        public bool CanControlMedia { get; set; }
		
		/// <summary>Create an instance of AppModel.</summary>
		public AppModel()
		{
			Config = new DataObject();
			Locale = new Locale();
            SupportedLocale = new Collection<SupportedLocaleModel>();
			Interface = new InterfaceModel();
			UserData = new UserDataModel();
			Resource = new DataObject();
            IsTrial = false;
            CanControlMedia = true;
		}
		
		/// <summary>Singleton access to the AppModel.</summary>
		public static AppModel Instance
		{
			get { return Singleton<AppModel>.Instance; }
		}
	}
}
