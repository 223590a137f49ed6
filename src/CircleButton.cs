/*
 * A UI button whose clickable area is a circle around its first child, and whose interactable
 * state follows the game and tutorial managers. Hits count only within a radius of the child's
 * screen position. In tutorial mode, Start tags the button by its object name and hides the reset,
 * screenshot and hint buttons, and Update lets the tutorial manager decide which tagged button is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleButton : Button, ICanvasRaycastFilter
{
    private Vector2? _Pos = null;
    private TutorialCommand.Button _Button;
    private float _Radius = 90f;

    private bool _IsBonus;

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (_Pos == null)
        {
            Transform tr = transform.GetChild(0);
            if (tr != null)
            {
                // The point comes from Camera.main once and is cached, so later hit tests reuse it
                // even if the button moves.
                Vector3 pos = Camera.main.WorldToScreenPoint(tr.transform.position);
                _Pos = new Vector2(pos.x, pos.y);
                RectTransform rect = tr.GetComponent<RectTransform>();
                if (rect != null)
                {
                    // タブレットだと数値があってないので設定後に書き換え
                    _Radius *= Screen.width / Define.BASE_SCREEN_WIDTH;
                }
            }
        }
        
        // During the tutorial only the button tagged Start can pass the hit test.
        if (Singleton<TutorialManager>.Instance.IsTutorial &&
            _Button != TutorialCommand.Button.Start)
        {
            return false;
        }

        return (Vector2.Distance(sp, _Pos.Value) < _Radius);
    }

    protected override void Start()
    {
        base.Start();
        // 初期は全てOK
        this.interactable = true;

        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            if (this.gameObject.name.IndexOf("reset") >= 0)
            {
                _Button = TutorialCommand.Button.Reset;
                this.gameObject.SetActive(false);
            }
            else if (this.gameObject.name.IndexOf("screenshot") >= 0)
            {
                _Button = TutorialCommand.Button.ScreenShot;
                this.gameObject.SetActive(false);
            }
            else if (this.gameObject.name.IndexOf("hint") >= 0)
            {
                _Button = TutorialCommand.Button.Hint;
                this.gameObject.SetActive(false);
            }
            else if (this.gameObject.name.IndexOf("start") >= 0)
            {
                _Button = TutorialCommand.Button.Start;
            }
        }
        else
        {
            // ボーナスステージならヒントオフ
            if (this.gameObject.name.IndexOf("hint") >= 0 && 
                Singleton<GameManager>.Instance.IsBonusStage)
            {
                // A hint button on a bonus stage is marked here so that Update never turns it back
                // on.
                _IsBonus = true;
                this.interactable = false;
            }
        }
    }

    void Update()
    {
        bool enable = this.interactable;
        enable = Singleton<GameManager>.Instance.IsEnableButton;

        if (Singleton<TutorialManager>.Instance.IsTutorial)
        {
            enable = Singleton<TutorialManager>.Instance.IsActiveButton(_Button);
        }
        
        // The _IsBonus check keeps a disabled bonus-stage hint button off whatever the managers
        // report.
        if (enable != this.interactable && !_IsBonus)
        {
            this.interactable = enable;
        }
    }
}
