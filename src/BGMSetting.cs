/*
 * Shows and toggles the background-music setting. Start loads the saved config to pick the icon,
 * and OnClick flips the setting, saves it and sets the sound manager's BGM volume to 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGMSetting : MonoBehaviour {
    public RawImage Image;
    public Texture BgmOn;
    public Texture BgmOff;

    private bool _IsOn = true;

    void Start () {
        Singleton<SaveManager>.Instance.Load();
        _IsOn = Singleton<SaveManager>.Instance.Config.IsBgm;
        Image.texture = _IsOn ? BgmOn : BgmOff;
    }
	
	void Update () {
	
	}

    public void OnClick()
    {
        // The toggle goes ahead only while FadeManager reports IsTransition as true; any other
        // click is ignored.
        if (!Singleton<FadeManager>.Instance.IsTransition)
        {
            return;
        }
        _IsOn = !_IsOn;
        Image.texture = _IsOn ? BgmOn : BgmOff;
        Singleton<SaveManager>.Instance.Config.IsBgm = _IsOn;
        Singleton<SaveManager>.Instance.Save();
        Singleton<SoundManager>.Instance.BgmConfigVolume = _IsOn ? 1 : 0;
    }
}
