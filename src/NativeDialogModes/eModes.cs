namespace NativeDialogModes
{
	//these modes are used in native dialog mode
	public enum eModes{
		/// <summary>
		/// Chooses between showing the dialog in a web view and switching to another app to share.
		/// </summary>
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	};
}
