/*
 * Keeps a 16:9 view visible on narrower screens by enlarging a camera's orthographic size, and
 * exposes the same ratio so other code can scale screen-space distances.
 */
using UnityEngine;

public class AspectRatioFitter : MonoBehaviour
{
	public static float targetAspectRatioWidth = 16.0f;
	public static float targetAspectRatioHeight = 9.0f;

	void Start()
	{
        float windowAspect = (float)Screen.width / (float)Screen.height;
		// A 4:3 screen gives 1.333 / 1.778 = 0.75, so the size grows by 1 / 0.75; screens at 16:9
		// or wider give 1 or more and leave the camera unchanged.
		float scaleHeight = windowAspect / (targetAspectRatioWidth / targetAspectRatioHeight);

		Camera cam = GetComponent<Camera>();

		if (scaleHeight < 1.0f)
		{
			cam.orthographicSize = cam.orthographicSize / scaleHeight;
		}
	}

	public static float GetScaleHeight()
	{
        float windowAspect = (float)Screen.width / (float)Screen.height;
        float scaleHeight = windowAspect / (targetAspectRatioWidth / targetAspectRatioHeight);

        if (scaleHeight < 1.0f)
        {
            return scaleHeight;
        }
        else
        {
            return 1;
        }
	} 
}
