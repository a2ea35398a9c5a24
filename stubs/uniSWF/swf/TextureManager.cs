// Stand-in for pumpkin.swf.TextureManager (UI library not available): nothing is drawn, so it holds no textures or materials.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf
{
	public class TextureManager : ITextureManager
	{
		public static readonly TextureManager instance = new TextureManager();

		public static bool allowEditorUnload;
		public static bool isD3D;
		public static bool isD3D10;
		public static bool isOpenGL;
		public static string baseBitmapShaderName = "swf/bitmap";
		public static string baseColorShaderName = "swf/color";
		public static string baseBitmapAdditiveMaterial = "swf/bitmapAdditive";
		public static string baseBitmapMaskMaterial = "swf/bitmapMask";
		public static Shader baseBitmapShader;
		public static Shader baseBitmapAddShader;
		public static Shader baseBitmapMaskShader;
		public static Shader baseColorShader;

		public Dictionary<string, Material> materials = new Dictionary<string, Material>();
		public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public void purgeDynamicMaterials(int a, bool b)
		{
			materials.Clear();
		}
	}
}
