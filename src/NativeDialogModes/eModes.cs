/*
 * Native dialog display modes: web-view dialog or fast app switch sharing.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
	
		WEBVIEW_DIALOG_MODE,// WenViewダイアログ表示タイプ
		FAST_APP_SWITCH_SHARE_DIALOG,// FastAppSwitchシェアダイアログ
	}
}
