/*
 * Drives three banner slots (through ADGUnitySDK_Header, ADGUnitySDK_Footer and ADGUnitySDK_Rect)
 * and an icon-plus-interstitial setup (through IMobileSdkAdsUnityPlugin), all from static methods
 * that share static state. Each Show method configures and initializes its slot on the first call;
 * later calls only re-show it, reset its margin and resume it. SetupIMobile must run before
 * SetVisibleIMobile, because it stores the view id that SetVisibleIMobile passes on.
 */
using UnityEngine;

public class Advertising {

	/// <summary>
	/// Stays -1 until SetupIMobile stores the id returned by show, and SetupIMobile also uses it to
	/// test whether setup has run.
	/// </summary>
	private static int IMobileViewId = -1;
	/// <summary>
	/// Counts ShowIMobileInst calls since the last interstitial was shown.
	/// </summary>
	private static int IMobileViewCount = 0;
	
	// ADG
	private static bool _InitAdGenHeader = false;
	private static bool _InitAdGenFooter = false;
	private static bool _InitAdGenRect = false;
	
	// ADG Header
	public static void ShowAdGenHeader() {
		// The flag is set before initADG, so a later call never initializes again; DestroyAdGen
		// leaves it set, so the call after a destroy also takes this branch.
		if( _InitAdGenHeader ) {
			ADGUnitySDK_Header.showADG();
			ADGUnitySDK_Header.changeMarginADG( new int[]{0,0,0,0} );
			ADGUnitySDK_Header.resumeADG();
		}
		else {
			_InitAdGenHeader = true;
			ADGUnitySDK_Header.AndroidLocationID = Define.ADGEN_HEADER;
			ADGUnitySDK_Header.AdType = "SP";
			ADGUnitySDK_Header.Horizontal = "CENTER";
			ADGUnitySDK_Header.Vertical = "TOP";
			ADGUnitySDK_Header.Margin = new int[]{0,0,0,0};
			ADGUnitySDK_Header.MessageObjName = string.Empty;
			ADGUnitySDK_Header.initADG();
			ADGUnitySDK_Header.showADG();
		}
	}
	
	public static void HideAdGenHeader() {
		ADGUnitySDK_Header.hideADG();
	}
	
	// ADG Footer
	public static void ShowAdGenFooter() {
		if( _InitAdGenFooter ) {
			ADGUnitySDK_Footer.showADG();
			ADGUnitySDK_Footer.changeMarginADG(new int[]{0,0,0,0});
			ADGUnitySDK_Footer.resumeADG();
		}
		else {
			_InitAdGenFooter = true;
			ADGUnitySDK_Footer.AndroidLocationID = Define.ADGEN_FOOTER;
			ADGUnitySDK_Footer.AdType = "SP";
			ADGUnitySDK_Footer.Horizontal = "CENTER";
			ADGUnitySDK_Footer.Vertical = "BOTTOM";
			ADGUnitySDK_Footer.Margin = new int[]{0,0,0,0};
			ADGUnitySDK_Footer.MessageObjName = string.Empty;
			ADGUnitySDK_Footer.initADG();
			ADGUnitySDK_Footer.showADG();
		}
	}
	
	public static void HideAdGenFooter() {
		ADGUnitySDK_Footer.hideADG();
	}

	// ADG Rect
	public static void ShowAdGenRect() {
		if( _InitAdGenRect ) {
			ADGUnitySDK_Rect.showADG();
			// The second margin entry is 650 units on the 1920-high reference layout, scaled to
			// the real screen height.
			ADGUnitySDK_Rect.changeMarginADG(new int[]{0,ScalingMargin( 650 ),0,0});
			ADGUnitySDK_Rect.resumeADG();
		}
		else {
			_InitAdGenRect = true;
			ADGUnitySDK_Rect.AndroidLocationID = Define.ADGEN_RECT;
			ADGUnitySDK_Rect.AdType = "RECT";
			ADGUnitySDK_Rect.Horizontal = "CENTER";
			ADGUnitySDK_Rect.Vertical = "TOP";
			ADGUnitySDK_Rect.Margin = new int[]{0,ScalingMargin( 650 ),0,0};
			ADGUnitySDK_Rect.MessageObjName = string.Empty;
			ADGUnitySDK_Rect.initADG();
			ADGUnitySDK_Rect.showADG();
		}
	}
	public static void ChangePosAdGenRect( int y ) {
		ADGUnitySDK_Rect.changeMarginADG( new int[]{0,ScalingMargin( y ),0,0} );
	}

	/// <summary>
	/// y * Screen.height is integer math, dividing by the float base height is floating point, and
	/// the cast truncates: for y=650 on a 1280-pixel screen, 832000 / 1920 = 433.33, giving 433.
	/// </summary>
	private static int ScalingMargin( int y ) {
		return (int)((y * Screen.height) / Define.BASE_SCREEN_HEIGHT);
	}

	public static void HideAdGenRect() {
		ADGUnitySDK_Rect.hideADG();
	}
	
	// ADG between scene changes
	public static void DestroyAdGen() {
		ADGUnitySDK_Header.finishADG();
		ADGUnitySDK_Footer.finishADG();
		ADGUnitySDK_Rect.finishADG();
	}
	
	// IMobile
	public static void SetupIMobile() {
		if( IMobileViewId == -1 ) {
			IMobileSdkAdsUnityPlugin.registerInline( Define.IMOBILE_PID, Define.IMOBILE_MID, Define.IMOBILE_SID );
			IMobileSdkAdsUnityPlugin.addObserver("Advertising");
			IMobileSdkAdsUnityPlugin.start( Define.IMOBILE_SID );

			IMobileIconParams param = new IMobileIconParams();
			param.iconNumber = 3;
			param.iconSize = 65;
			param.iconTitleEnable = false;

			IMobileViewId = IMobileSdkAdsUnityPlugin.show( Define.IMOBILE_SID, IMobileSdkAdsUnityPlugin.AdType.ICON, 20, 5, param );
		
			IMobileSdkAdsUnityPlugin.registerFullScreen( Define.IMOBILE_INST_PID, Define.IMOBILE_INST_MID, Define.IMOBILE_INST_SID );
			IMobileSdkAdsUnityPlugin.start( Define.IMOBILE_INST_SID );
		}
	}
	
	public static void SetVisibleIMobile( bool visible ) {
		IMobileSdkAdsUnityPlugin.setVisibility(IMobileViewId, visible);
	}
	
	/// <summary>
	/// With IMOBILE_VIEW_INTERVAL at 3, the interstitial appears on the 3rd, 6th and 9th call, and
	/// so on, and the counter returns to 0 each time.
	/// </summary>
	public static void ShowIMobileInst() {
		IMobileViewCount++;
		if( IMobileViewCount >= Define.IMOBILE_VIEW_INTERVAL ) {
			IMobileViewCount = 0;
			IMobileSdkAdsUnityPlugin.show( Define.IMOBILE_INST_SID );
		}
	}
}
