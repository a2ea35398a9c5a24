// Stand-in for pumpkin.swf.vm.ops.PlaySoundOP (UI library not available): the timeline sound op's hook; no timeline art plays here.
namespace pumpkin.swf.vm.ops
{
	public class PlaySoundOP
	{
		public delegate void SoundCallback(string uri, float volume);

		public static SoundCallback customSoundCallback;
	}
}
