/*
 * Captures the screen below the ad header into a PNG under the persistent data path, shows it in a
 * preview panel, and hands the file to save and share actions. OnOpen or OnOpenEx activate the
 * panel, set the game's IsGUI flag and start StartScreenShot, which captures after the frame is
 * rendered and then reveals the controls. OnClose hides the panel and deletes the files.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;


public class ScreenShot : MonoBehaviour
{
    public Image Image;
    public RectTransform AdHeader;

    private ShareMenu _Share;

    string _Path;

    void Awake()
    {
        _Path = Application.persistentDataPath + "/" + Define.PATH_NAME_SCREENSHOT;
    }

    void Start()
    {
        _Share = GetComponent<ShareMenu>();
    }

    void Update()
    {
    }

    public void OnDestroy()
    {
        File.Delete(_Path);
    }

    private static int _TwitterIndex = 0;

    public void OnOpen()
    {
        // Unlike OnOpenEx, this entry point does nothing while the game manager disables buttons.
        if (!Singleton<GameManager>.Instance.IsEnableButton)
        {
            return;
        }
        if (this.gameObject.activeSelf)
        {
            return;
        }

        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);

        this.gameObject.SetActive(true);
        Singleton<GameManager>.Instance.IsGUI = true;
        this.EnableChild(false);

        base.StartCoroutine(this.StartScreenShot());
    }

    public void OnOpenEx()
    {
        if (this.gameObject.activeSelf)
        {
            return;
        }

        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Decide);

        this.gameObject.SetActive(true);
        Singleton<GameManager>.Instance.IsGUI = true;
        this.EnableChild(false);

        base.StartCoroutine(this.StartScreenShot());
    }

    public void OnClose()
    {
        this.gameObject.SetActive(false);
        File.Delete(_Path);
        // Removes every numbered Twitter copy made so far. _TwitterIndex is static and is not
        // reset here, so later copies keep counting up.
        for (int i = 0; i < _TwitterIndex; ++i)
        {
            File.Delete(_Path + "_" + i);
        }
        Singleton<GameManager>.Instance.IsGUI = false;
        Singleton<SoundManager>.Instance.PlaySe(SoundManager.Se.Cancel);
    }

	void EnableChild(bool enable)
	{
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform tr = transform.GetChild(i);
            if (tr.gameObject.name.Equals("share"))
            {
                tr.gameObject.SetActive(false);
            }
            else
            {
                tr.gameObject.SetActive(enable);
            }
        }
    }

    void EnableShare(bool enable)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform tr = transform.GetChild(i);
            if (tr.gameObject.name.Equals("share"))
            {
                tr.gameObject.SetActive(enable);
                break;
            }
        }
    }

    public IEnumerator StartScreenShot()
    {
        File.Delete(_Path);
        while (File.Exists(_Path))
        {
            yield return new WaitForEndOfFrame();
        }

        EnableShare(true);

        // ReadPixels has to run after rendering finishes, so the capture waits for the end of the
        // frame, with the share child shown.
        yield return new WaitForEndOfFrame();

        // The header height is scaled from base units to real pixels; for example, a 100-unit
        // header on a screen twice the base height removes 200 pixels.
        float ad_h = this.AdHeader.rect.height * Screen.height / Define.BASE_SCREEN_HEIGHT;
        int h = (int)(Screen.height - ad_h);

        Texture2D texSS = new Texture2D(Screen.width, h, TextureFormat.RGB24, false);

        // ReadPixels counts rows from the bottom, so this rectangle of height h leaves out the top
        // ad_h pixels.
        texSS.ReadPixels(new Rect(0, 0, Screen.width, h), 0, 0);
        texSS.Apply();

        File.WriteAllBytes(_Path, texSS.EncodeToPNG());

        this.Image.sprite = Sprite.Create(
            texSS, new Rect(0, 0, Screen.width, h), new Vector2(0.5f, 0.5f));

        EnableShare(false);

        while (!File.Exists(_Path))
        {
            yield return new WaitForEndOfFrame();
        }

        this.EnableChild(true);

        try
        {
            var rect = Image.GetComponent<RectTransform>();
            if (rect != null)
            {
                var size = rect.sizeDelta;
                // The preview is sized to 742 by 1200 times this rate; for example, a rate of 1.5
                // gives 1113 by 1800. Any exception here is ignored.
                float rate = (Screen.height / Define.BASE_SCREEN_HEIGHT);
                size.x = 742f * rate;
                size.y = 1200f * rate;
                rect.sizeDelta = size;
            }
        }
        catch (System.Exception)
        {
        }
    }

    public void OnSave()
    {
        // コピーを作成した後は削除する
        string cp = _Path + "_copy";
        File.Copy(_Path, cp, true);
        try
        {
            // The plugin gets a temporary copy, which the finally block removes even if SaveImage
            // throws.
            Plugins.SaveImage(cp);
        }
        finally
        {
            File.Delete(cp);
        }
    }

    public void OnTwitter()
    {
        StartCoroutine(this.StartTwitter());
    }

    private IEnumerator StartTwitter()
    {
        // 一つ前は消しておく
        if (_TwitterIndex > 0)
        {
            File.Delete(_Path + "_" + (_TwitterIndex - 1));
        }

        // Each Twitter share gets a new file name; for example, the third share writes _Path_2
        // after deleting _Path_1.
        string cp = _Path + "_" + _TwitterIndex;
        _TwitterIndex++;
        File.Copy(_Path, cp, true);
        while (!File.Exists(cp))
        {
            yield return new WaitForEndOfFrame();
        }

        _Share.ImagePath = cp;   
        _Share.Twitter();
    }

    public void OnLine()
    {
        _Share.ImagePath = _Path;   
        _Share.Line();
    }

    public void OnFacebook()
    {
        _Share.ImagePath = _Path;   
        _Share.Facebook();
    }

    public void OnInstagram()
    {
        _Share.ImagePath = _Path;   
        _Share.Instagram();
    }
}
