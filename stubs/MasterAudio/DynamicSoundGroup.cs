// Stand-in for DarkTonic.MasterAudio.DynamicSoundGroup (Master Audio plug-in): a component whose object's
// name is the sound group name the game passes to MasterAudio; it holds no audio.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class DynamicSoundGroup : MonoBehaviour
	{
	}
}
