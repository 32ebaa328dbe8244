/*
 * Component whose public field marks its GameObject's audio as sound or music.
 */
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	public TYPE type;

	public enum TYPE
	{
		SOUND = 0,
		MUSIC = 1
	}
}
