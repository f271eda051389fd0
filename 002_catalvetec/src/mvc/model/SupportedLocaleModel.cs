namespace ca.talvetec.mvc.model
{	
	/// <summary>
	/// SupportedLocale model, where we keep track of all the locales this app supports.
	/// </summary>
	public class SupportedLocaleModel
	{
		/// <summary>Locale path of this locale.</summary>
		public string Path { get; protected set; }

		/// <summary>Locale of this locale.</summary>
		public string LocaleCode { get; protected set; }

		/// <summary>Create an instance of SupportedLocale.</summary>
		/// <param name="path">Locale path of this locale.</param>
		/// <param name="localeCode">Locale code of this locale.</param>
		public SupportedLocaleModel(string path, string localeCode)
		{
			Path = path;
			LocaleCode = localeCode;
		}
	}
}
