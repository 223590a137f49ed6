/*
 * Holds tutorial scripts as ordered lists of Data. Each entry pairs a Cmd with an untyped Param
 * whose expected type depends on the command, and the Button values those params refer to are
 * defined here too. Tutorial1 and Tutorial2 are static lists built once. The consumer reads the
 * current entry's Command and Param. CheckPartsBase casts a PutParts Param with as int[] and reads
 * it as x, y, h, so the type written in each entry must match what its command's reader expects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チュートリアル制御クラス
/// </summary>
public class TutorialCommand {
	/// <summary>
	/// UIボタンの識別
	/// </summary>
	public enum Button {
		Reset,        // リセットボタン
		ScreenShot,   // スクリーンショットボタン
		/// <summary>
		/// In both scripts the Start button is enabled with ButtonOn, awaited with TapButton,
		/// disabled with ButtonOff and followed by StartBall.
		/// </summary>
		Start,        // スタートボタン
		Hint,         // ヒントボタン
		Decide,       // 決定ボタン
		Move,         // 移動ボタン
		Delete,       // 削除ボタン
		Close,        // 閉じるボタン
		NextWorld,    // 次の世界に進むボタン
		Back,         // 戻るボタン
		Next,         // 次へボタン

		Stick,        // スティック
		None,         // なし
	}
	
	/// <summary>
	/// コマンド識別データ
	/// </summary>
	public class Data {
		/// <summary>
		/// When left unset it takes the enum's zero value, Cmd.Text, as in Tutorial1's entry for
		/// T1_22.
		/// </summary>
		public Cmd Command;     // コマンド
		/// <summary>
		/// Its type varies with the command: a TutorialMessage.Def, a Button, a float, an int, an
		/// int[] or float[], or a Define.Direction. Entries such as TextHide, ButtonOff and
		/// WaitClear leave it null.
		/// </summary>
		public object Param;    // 引数
	}
	
	/// <summary>
	/// コマンドタイプ
	/// </summary>
	public enum Cmd {
		Text,		         // テキスト
		/// <summary>
		/// Param is a TutorialMessage.Def.
		/// </summary>
		TextTap,	         // タップ付きテキスト
		TextTapOnly,         // テキストタップコマンドのみ（レイヤー修正）
		TextHide,	         // テキスト非表示
		/// <summary>
		/// Takes no Param; in both scripts it follows a tap on Start and comes before WaitFailed or
		/// WaitClear.
		/// </summary>
		StartBall,	         // ボール動作
		/// <summary>
		/// Param is a plain int in Tutorial1 (0, then 1). In Tutorial2 it is an int[] of three
		/// values matching the cell of the following PutParts, for example {1, 5, 0}.
		/// </summary>
		OnViewFloor,	     // 床の表示
		/// <summary>
		/// Takes no Param; in both scripts each OnViewFloor is later closed by one.
		/// </summary>
		OffViewFloor,	     // 床の非表示
		/// <summary>
		/// Param is the Button to enable.
		/// </summary>
		ButtonOn,	         // ボタン有効化
		/// <summary>
		/// Takes no Param in every entry of both scripts.
		/// </summary>
		ButtonOff,	         // ボタン無効化
		/// <summary>
		/// Param is a two-element float[]; in the scripts it always comes just before a PutParts
		/// step.
		/// </summary>
		TapNaviOn,           // オブジェクトにナビ表示
		/// <summary>
		/// Param is the Button whose tap is awaited. The scripts use Start, NextWorld, Back and
		/// Next, each enabled by an earlier ButtonOn.
		/// </summary>
		TapButton,           // 指定したボタンをタップ
		/// <summary>
		/// Param is an int, 0 or 1 in the scripts.
		/// </summary>
		TapPanel,            // 指定したパネルをタップ
		/// <summary>
		/// Param is a Define.Direction, Left in Tutorial1.
		/// </summary>
		TapArrow,            // 指定した矢印をタップ
		/// <summary>
		/// Takes no Param. In Tutorial2, each placement is followed by ButtonOn Decide, this step,
		/// ButtonOff and ActClosePanel.
		/// </summary>
		DecideParts,         // 部品選択決定
		/// <summary>
		/// Param is an int[] read by CheckPartsBase as x, y, h. For example, {1, 5, 1} sits one
		/// level above {1, 5, 0}, which is the cell CheckPartsArrow's Check would inspect.
		/// </summary>
		PutParts,	         // 部品設置
		/// <summary>
		/// Takes no Param; in each script the last StartBall is followed by this step and then a
		/// Wait of 2.0f.
		/// </summary>
		WaitClear,	         // クリア待ち
		/// <summary>
		/// Param is a float, .5f in Tutorial1.
		/// </summary>
		WaitFailed,	         // 失敗待ち
		ActClosePanel,       // パネルを閉じるアクション
		/// <summary>
		/// Param is a float: 1.5f, 1.0f, .5f or 2.0f in the scripts.
		/// </summary>
		Wait,
		DemoCamera, 
		/// <summary>
		/// Param is an int; Tutorial2 sets 100 just before its last TextTap message.
		/// </summary>
		FontSize ,
	}
	
	/// <summary>
	/// チュートリアル１のデータ定義
	/// </summary>
	public static List<Data> Tutorial1 = new List<Data> {
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_0 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_1 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_2 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_3 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_4 },
		new Data { Command = Cmd.TextHide },

		new Data { Command = Cmd.ButtonOn, Param = Button.Start },
		new Data { Command = Cmd.TapButton, Param = Button.Start },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.StartBall },
		new Data { Command = Cmd.WaitFailed, Param = .5f },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_5 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_6 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_7 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_8 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_9 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_10 },
		new Data { Command = Cmd.TextHide },

		new Data { Command = Cmd.TapPanel, Param = 0 },
		new Data { Command = Cmd.OnViewFloor, Param = 0 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_11 },
		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.Wait, Param = 1.5f },
		new Data { Command = Cmd.OffViewFloor },
		new Data { Command = Cmd.OnViewFloor, Param = 1 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_12 },
		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.TapNaviOn, Param = new float[]{ 256, 0 } },
		new Data { Command = Cmd.PutParts, Param = new int[]{ 5, 2, 0 } },
		new Data { Command = Cmd.OffViewFloor },
		new Data { Command = Cmd.Wait, Param = .5f },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_13 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_14 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_15 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_16 },
		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.TapArrow, Param = Define.Direction.Left },
		new Data { Command = Cmd.Wait, Param = 1.0f },
		new Data { Command = Cmd.ActClosePanel },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_17 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_18 },
		new Data { Command = Cmd.TextHide },
		
		new Data { Command = Cmd.ButtonOn, Param = Button.Start },
		new Data { Command = Cmd.TapButton, Param = Button.Start },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.StartBall },
		new Data { Command = Cmd.WaitClear },
		new Data { Command = Cmd.Wait, Param = 2.0f },
		
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_19 },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_20 },
		new Data { Command = Cmd.ButtonOn, Param = Button.Close },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T1_21 },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.ButtonOn, Param = Button.NextWorld },

		new Data { Param = TutorialMessage.Def.T1_22 },
		
		new Data { Command = Cmd.TapButton, Param = Button.NextWorld },
		new Data { Command = Cmd.ButtonOff },
	};
	
	/// <summary>
	/// チュートリアル２のデータ定義
	/// </summary>
	public static List<Data> Tutorial2 = new List<Data> {
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_0 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_1 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_2 }, 
		new Data { Command = Cmd.TextHide },

		new Data { Command = Cmd.TapPanel, Param = 1 },
		new Data { Command = Cmd.OnViewFloor, Param = new int[]{ 1, 5, 0 } },
		new Data { Command = Cmd.TapNaviOn, Param = new float[]{ -340, -65 } },
		new Data { Command = Cmd.PutParts, Param = new int[]{ 1, 5, 0 } },
		new Data { Command = Cmd.OffViewFloor },
		
		new Data { Command = Cmd.ButtonOn, Param = Button.Decide },
		new Data { Command = Cmd.DecideParts },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.ActClosePanel },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_3 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_4 }, 
		new Data { Command = Cmd.TextHide },

		new Data { Command = Cmd.TapPanel, Param = 0 },
		new Data { Command = Cmd.OnViewFloor, Param = new int[]{ 1, 5, 1 } },
		new Data { Command = Cmd.TapNaviOn, Param = new float[]{ -340, -25 } },
		new Data { Command = Cmd.PutParts, Param = new int[]{ 1, 5, 1 } },
		new Data { Command = Cmd.OffViewFloor },
		
		new Data { Command = Cmd.ButtonOn, Param = Button.Decide },
		new Data { Command = Cmd.DecideParts },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.ActClosePanel },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_5 }, 
		new Data { Command = Cmd.TextHide },

		new Data { Command = Cmd.TapPanel, Param = 0 },
		new Data { Command = Cmd.OnViewFloor, Param = new int[]{ 1, 4, 0 } },
		new Data { Command = Cmd.TapNaviOn, Param = new float[]{ -250, -120 } },
		new Data { Command = Cmd.PutParts, Param = new int[]{ 1, 4, 0 } },
		new Data { Command = Cmd.OffViewFloor },
		
		new Data { Command = Cmd.ButtonOn, Param = Button.Decide },
		new Data { Command = Cmd.DecideParts },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.ActClosePanel },

		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_6 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_7 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_8 }, 
		new Data { Command = Cmd.ButtonOn, Param = Button.Back },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_9 }, 
		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.TapButton, Param = Button.Back },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.Wait, Param = 1.0f },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_10 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_11 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_12 }, 
		new Data { Command = Cmd.ButtonOn, Param = Button.Next },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_13 }, 
		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.TapButton, Param = Button.Next },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.Wait, Param = 1.0f },
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_14 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_15 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_16 }, 
		new Data { Command = Cmd.TextHide },


		new Data { Command = Cmd.ButtonOn, Param = Button.Start },
		new Data { Command = Cmd.TapButton, Param = Button.Start },
		new Data { Command = Cmd.ButtonOff },
		new Data { Command = Cmd.StartBall },
		new Data { Command = Cmd.WaitClear },
		new Data { Command = Cmd.Wait, Param = 2.0f },
		
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_17 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_18 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_19 }, 

		new Data { Command = Cmd.FontSize, Param = 100 }, 
		new Data { Command = Cmd.TextTap, Param = TutorialMessage.Def.T2_20 }, 

		new Data { Command = Cmd.TextHide },
		new Data { Command = Cmd.ButtonOn, Param = Button.NextWorld },
		new Data { Command = Cmd.TapButton, Param = Button.NextWorld },
		new Data { Command = Cmd.ButtonOff },
	}; 
}
