// Stand-in for pumpkin.swf.MovieClipPlayer (UI library not available): a timeline clip, plus the swf cache; nothing is loaded, preloads are recorded.
using System;
using System.Collections.Generic;
using pumpkin.display;

namespace pumpkin.swf
{
	public class MovieClipPlayer : MovieClip
	{
		public static bool enableTrueTypeTextfield;
		public static ISwfResourceLoader rootResourceLoader = new BuiltinResourceLoader();

		static readonly Dictionary<string, SwfAssetContext> contexts = new Dictionary<string, SwfAssetContext>();

		/// <summary>Class names registered for symbols, with the type a clip of that symbol is made as.</summary>
		internal static readonly Dictionary<string, Type> globalLinkages = new Dictionary<string, Type>();

		public static Dictionary<string, SwfAssetContext> getGlobalContextCache()
		{
			return contexts;
		}

		public static void preloadSWF(string uri)
		{
			recordLoaded(uri);
		}

		public static void preloadSWF(string uri, bool b)
		{
			recordLoaded(uri);
		}

		public static void unloadSwf(string uri)
		{
			if (uri != null) contexts.Remove(uri);
		}

		public static void registerGlobalLinkage(Type type)
		{
			registerGlobalLinkage(type.Name, type);
		}

		public static void registerGlobalLinkage(string className, Type type)
		{
			globalLinkages[className] = type;
		}

		internal static void recordLoaded(string uri)
		{
			if (uri != null && !contexts.ContainsKey(uri)) contexts[uri] = new SwfAssetContext(uri);
		}
	}
}
