// Stand-in for the UI library's sprite-sheet animation record (UI library not available): a run of sheet frames.
public class AnimSpriteSheetAnim
{
	public int[] frameIDs = new int[0];
}
