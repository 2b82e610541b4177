/*
 * Plays a clip once through the main camera's AudioSource and returns quietly if the clip, the
 * camera or the source is missing.
 */
using UnityEngine;

namespace Brineria
{
	public class AudioTools
	{
		public static void Play ( AudioClip audioClip )
		{
			if ( audioClip == null )
				return;

			Camera camera = Camera.main;
			if ( camera == null )
				return;
			AudioSource audioSource = camera.GetComponent<AudioSource>();
			if ( audioSource == null )
				return;

			audioSource.PlayOneShot ( audioClip );
		}
	}
}
