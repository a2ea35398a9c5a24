// Stand-in for the UI library's sprite-sheet clip component (UI library not available): plays an AnimSpriteSheet; nothing is drawn.
using UnityEngine;

public class SpriteSheetMovieClipBehaviour : MonoBehaviour
{
	// The sheet's art is not here: a blank animation of this many frames stands in for it.
	const int PLACEHOLDER_FRAMES = 4;

	public AnimSpriteSheet spriteSheet { get; set; }

	public void Awake()
	{
		spriteSheet = new AnimSpriteSheet();
		spriteSheet.initialize();
		int anim = spriteSheet.addAnim(gameObject.name);
		int[] ids = new int[PLACEHOLDER_FRAMES];
		for (int i = 0; i < ids.Length; i++) {
			ids[i] = spriteSheet.frames.Count;
			spriteSheet.frames.Add(gameObject.name + ":" + (i + 1));
		}
		spriteSheet.anims[anim].frameIDs = ids;
		spriteSheet.maxIndexMap[anim] = ids.Length - 1;
		spriteSheet.generateMesh();
		spriteSheet.playAnim(anim);
	}

	/// <summary>Advances the sheet's animation one frame.</summary>
	public void Update()
	{
		if (spriteSheet != null) spriteSheet.frameUpdate();
	}
}
