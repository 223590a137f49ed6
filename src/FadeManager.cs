/*
 * A persistent singleton that fades the screen to and from black. OnGUI draws a 1x1 white texture
 * over the whole screen, tinted black at the current alpha. BlackOut and BlackIn start a timed
 * fade, Update advances the alpha each frame, and the given callback runs once when time is up.
 */
using UnityEngine;

public class FadeManager : Singleton<FadeManager>
{
	public enum Fade
	{
		None,
		FadeIn,
		FadeOut,
		Max,
	}
	
	Texture2D Texture;
	float FadeAlpha;
	bool IsFading;
	Fade FadeState = Fade.None;
	float FadeSecMax;
	float FadeSec;
	System.Action OnFinished;

	public bool IsTransition { get; set; }

	public void Awake()
	{
		//２つ以上モノがあったら破棄
		if(this != Singleton<FadeManager>.Instance) {
			Destroy(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this.gameObject);

		this.Texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		this.Texture.SetPixel(0, 0, Color.white);
		this.Texture.Apply();

		// IsTransition is true at start and after a fade-in finishes; BlackOut clears it.
		this.IsTransition = true;
	}

	public void OnGUI ()
	{
		if (this.FadeState == Fade.None) { return; }
		GUI.color = new Color(0, 0, 0, this.FadeAlpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture);
	}

	public void Update()
	{
		switch(this.FadeState)
		{
		case Fade.FadeIn:
		{
			this.FadeSec += Time.deltaTime;
			// Mathf.Lerp clamps its factor, so after the fade ends alpha stays at its end value.
			// For example, 0.25 s into a 0.5 s BlackOut, alpha is 0.5.
			this.FadeAlpha = Mathf.Lerp(1.0f, 0.0f, this.FadeSec / this.FadeSecMax);			
			break;
		}
		case Fade.FadeOut:
		{
			this.FadeSec += Time.deltaTime;
			this.FadeAlpha = Mathf.Lerp(0.0f, 1.0f, this.FadeSec / this.FadeSecMax);
			break;
		}
		}

		if (this.FadeSec >= this.FadeSecMax) {
			this.IsFading = false;

			if (this.FadeState == Fade.FadeIn) {
				this.IsTransition = true;
			}

			if (this.OnFinished != null)
			{
				this.OnFinished();
				// Cleared after the call so the callback runs only once, even though the state
				// stays FadeIn or FadeOut and the overlay keeps drawing at its final alpha.
				this.OnFinished = null;
			}
		}
	}

	public bool IsFade()
	{
		return this.IsFading;
	}

	public Fade GetFade()
	{
		return this.FadeState;
	}

	public void BlackIn(float sec, System.Action func)
	{
		this.FadeState = Fade.FadeIn;
		this.FadeSec = 0;
		this.FadeSecMax = sec;
		this.OnFinished = func;
		this.IsFading = true;
	}
	
	public void BlackOut(float sec, System.Action func)
	{
		this.FadeState = Fade.FadeOut;
		this.FadeSec = 0;
		this.FadeSecMax = sec;
		this.OnFinished = func;
		this.IsFading = true;
		this.IsTransition = false;
	}
}
