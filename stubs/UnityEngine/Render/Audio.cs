// Stand-in for UnityEngine.AudioClip (Unity engine): no sound is made; a clip is a blank placeholder of length 0.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip()
		{
		}

		/// <summary>Seconds: 0 for a blank placeholder.</summary>
		public float length
		{
			get { return 0f; }
		}
	}
}
