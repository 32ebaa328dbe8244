// Stands in for the Standard Assets Vignetting image effect and CombineChildren script: rendering work, so they only keep their settings.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float chromaticAberration = 0.2f;
}

public class CombineChildren : MonoBehaviour
{
}
