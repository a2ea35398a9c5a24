/*
 * Static entry point for localization, holding the resource path settings and id prefix that
 * DefaulLocalization reads. It also holds a shared ILocalization, created on first use, to which t
 * forwards.
 */
using System;
using System.Collections.Generic;
using pumpkin.core.net;
namespace pumpkin.core.text
{
	public class Localization
	{
		private const string Default_resourcePrefix = "localization/lang_";
		private const string Default_resourceFileExt = ".json";

		public static string resourcePrefix = Default_resourcePrefix;
		public static string resourceFileExt = Default_resourceFileExt;
		public static string prefix 	  = "ID_";
		public static string defaultLocale = "en";

		private static ILocalization _instance;

		public static ILocalization instance {			
			get {
				if (_instance == null) {
						_instance = new DefaulLocalization ();
				}
				return _instance;
			}
			set {
				_instance = value;
			}
		}
		
		/// <summary>
		/// Resets the instance and path settings; prefix and defaultLocale keep any changed values.
		/// </summary>
		public static void resetDefaults ()
		{
			_instance = new DefaulLocalization ();
			resourcePrefix = Default_resourcePrefix;
			resourceFileExt = Default_resourceFileExt;
		}
		
		/// <summary>
		/// Creating the instance with a null locale skips loading the system language before lang
		/// is loaded.
		/// </summary>
		public static bool setLocal (string lang)
		{
			if (_instance == null)		{
				_instance = new DefaulLocalization (null);
			}
			
			return _instance.setLocale(lang);	
		}
		
		public static string t(string stringId, Dictionary<string,object> formatValues = null)
		{
			return instance.translate(stringId,formatValues);
		}
		
		public static string t(string stringId, ValueObject formatValues)
		{
			return instance.translate (stringId,formatValues);
		}
		
		/// <summary>
		/// Returns CoreApplication.Hash's dictionary for use as t's formatValues.
		/// </summary>
		public static Dictionary<string, object> Hash(params System.Object[] args)
		{
			return CoreApplication.Hash(args);
		}
		
	}
}
