/*
 * Holds the tutorial's message table and a typewriter-style box that shows one message at a time.
 * TutorialMessage.Def names each of the 44 positions in Text, with Max one past the last.
 * TutorialText reveals the message passed to Show at 25 characters per second. A tap finishes the
 * reveal, and a later tap sets IsTap. After the reveal it shows Arrow when asked; callers poll
 * IsFinishMessage and IsTap and call Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage
    {
    public static readonly string[] Text =
        {
        "欢迎来到黑洞的世界",
        "本游戏<color=#ff0000>基于</color>物理法则\n让球落进洞里",
        "球很脆弱\n<color=#ff0000>如人类的心一般</color>易碎",
        "稍有<color=#ff0000>落差</color><color=#ff0000>或冲击</color>\n就碎了",
        "那么先来试一次\n让球落进洞里吧",

        "是吧？碎了吧？",
        "你可长点心吧，别让它再碎啦",

        "本游戏只有1条规则",
        "只要不让球<color=#ff0000>受到一点</color>冲击\n安全落进洞里即可",
        "然后便可通关\n进入下一个世界",

        "请选择零件",
        "零件<color=#0000ff>闪烁着</color>青色的光\n可配置到你喜欢的地方",

        "这次<color=#ff0000>先把零件</color>放在\n红色的地方吧",
        "把零件配置到盘面上时\n会出现方向选择的画面",
        "按下箭头按钮\n点击<color=#ff0000>你想选择的箭头方向</color>于是\n零件也会改变方向",
        "接下来在下面的零件选择画面里\n<color=#ff0000>把斜坡的</color>朝向<color=#ff0000>改为</color>左下",
        "让零件<color=#ff0000>朝左下</color>吗\n<color=#ff0000>用左下的箭头</color>来\n改变方向把",
        "差不多准备好了",

        "然后点击开始按钮让球滚下去吧！",

        "怎么样？\n简单吧？",

        "想看通关画面的话",
        "请点击这里",
        "然后新世界的大门就打开了\n让我们勇往直前吧！",

        "欢迎来到新世界",
        "难度有所上升",
        "不过，是你的话\n肯定能妥妥得通关的\n那么前进吧少年！",

        "在平坦的<color=#ff0000>零件</color>上\n可以放其他零件",

        "来试试放放吧",
        "很简单吧！\n最后\n把剩下的零件放好",
        "这样准备就齐全了",
        "在这之前・・・",

        "最后介绍一下便利的功能",
        "这是<color=#ff0000>返回到上一步</color>的按钮\n试试后退一步吧",
        "后退了吧！",
        "后退按钮可以连续按多次\n即可返回",

        "接下来",
        "这是<color=#ff0000>返回到下一步</color>按钮\n试试前进一步吧",
        "在你返回到上一步时，又后悔了的话，\n就按这个前进按钮吧\n怎么样很便利吧",

        "教程结束",
        "那么按下开始按钮让球滚动起来吧",

        "接下来\n<color=#ff0000>就要靠你自己</color>前进了",
        "越深入新世界\n越会发觉更多意想不到的困难\n在等着你",
        "你能称霸\n这个世界吗？",

        "Good Luck!!!",
        };

    /// <summary>
    /// The index must lie within Text; any Def value below Max does.
    /// </summary>
    public static string Message(int index)
    {
        return Text[index];
    }

    public enum Def
    {
        T1_0 = 0,
        T1_1,
        T1_2,
        T1_3,
        T1_4,

        T1_5,
        T1_6,

        T1_7,
        T1_8,
        T1_9,

        T1_10,
        T1_11,

        T1_12,
        T1_13,
        T1_14,
        T1_15,
        T1_16,
        T1_17,

        T1_18,

        T1_19,
        T1_20,

        T1_21,
        T1_22,

        T2_0,
        T2_1,
        T2_2,
        T2_3,

        T2_4,
        T2_5,
        T2_6,
        T2_7,
        T2_8,

        T2_9,
        T2_10,
        T2_11,

        T2_12,
        T2_13,
        T2_14,

        T2_15,

        T2_16,
        T2_17,
        T2_18,
        T2_19,
        T2_20,

        Max
    }
}

public class TutorialText : MonoBehaviour
{
    public GameObject Arrow;

    private Text _Text;
    private bool _IsEnableTap = false;
    private bool _IsTap = false;

    private string _Message;
    private float _Timer = 0;
    private bool _FinishedDisplay = false;
    private bool _IsArrow = false;

    public bool IsTap
    {
        get
        {
            return _IsTap;
        }
        set
        {
            _IsTap = value;
        }
    }

    public bool IsFinishMessage
    {
        get
        {
            return _FinishedDisplay;
        }
    }

	void Start ()
    {
        // Show, Hide and SetFontSize use this Text, so Start has to have run first.
        _Text = transform.GetChild(0).GetComponent<Text>();
    }

    void Update()
    {
        if (_IsEnableTap && Input.GetMouseButtonUp(0))
        {
            if (_FinishedDisplay)
            {
                _IsTap = true;
            }
            else
            {
                // A tap during the reveal jumps the timer to the full length, so this frame's pass
                // below finishes the message.
                _Timer = _Message.Length;
            }
        }

        if (!_FinishedDisplay && _Message != null)
        {
            // The timer counts characters; for example, after 0.2 seconds it reaches 5 and five
            // characters show.
            _Timer += (Time.deltaTime * 25);
            int shownLength = (int)_Timer;
            if (shownLength >= _Message.Length)
            {
                shownLength = _Message.Length;
                _FinishedDisplay = true;
                if (_IsArrow)
                {
                    this.Arrow.SetActive(true);
                }
            }
            string display = _Message.Substring(0, shownLength);

            // When the visible text ends on a tag's opening '<', the reveal jumps to the '>' of
            // the next closing tag, so a coloured span appears whole instead of as raw markup. For
            // "A<color=#ff0000>B</color>", showing "A<" jumps straight to the full string.
            int pos = display.LastIndexOf("<");
            if (pos >= 0 && pos == display.Length - 1)
            {
                pos = _Message.IndexOf("</", pos + 1);
                pos = _Message.IndexOf(">", pos + 1);
                _Timer = pos + 1;
                display = _Message.Substring(0, (int)_Timer);
            }
            _Text.text = display;
        }
    }

	public void Show(string text, bool arrow = false)
    {
        gameObject.SetActive(true);
        Arrow.SetActive(false);

        _Message = text;
        // Show restarts the reveal from empty and re-enables taps; Arrow stays hidden until the
        // reveal ends, and then appears only if arrow was true.
        _Text.text = string.Empty;
        _Timer = 0;

        _IsEnableTap = true;
        _IsTap = false;

        _FinishedDisplay = false;

        _IsArrow = arrow;
    }

    public void Hide()
    {
        // Clearing IsTap along with tapping means a stale tap is not carried to the next message.
        _Text.text = null;

        _IsEnableTap = false;
        _IsTap = false;

        gameObject.SetActive(false);
        Arrow.SetActive(false);
        _IsArrow = false;
    }

    public void SetArrow()
    {
        this.Arrow.SetActive(true);
    }

    public void SetFontSize(int size)
    {
        // The text is cleared along with the size change; Update redraws it only while a message
        // is still being revealed.
        _Text.text = string.Empty;
        _Text.fontSize = size; 
    }
}
