// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): nothing is mixed; SetFloat accepts any named
// exposed parameter.
namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public AudioMixer()
		{
		}

		public bool SetFloat(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			return true;
		}
	}
}
