using UnityEngine;

/// <summary>
/// Fades a camera's view in from black: fadeIn draws a full-screen black texture whose alpha falls
/// to nothing over fadeTime seconds.
/// </summary>
public class cameraFade : MonoBehaviour
{
	public Texture2D fadeTexture;
	public float fadeTime = 1.0f;
	private float alpha;

	public void fadeIn()
	{
		alpha = 1;
	}

	void Update()
	{
		alpha = Mathf.Clamp01(alpha - Time.deltaTime / fadeTime);
	}

	void OnGUI()
	{
		if (alpha <= 0)
		{
			return;
		}
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.depth = -10;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
		GUI.color = Color.white;
	}
}
