/*
 * Options for dialog windows that DialogVM builds. They set which buttons appear, an optional
 * message above the content, and window behaviour: topmost, resizing, taskbar, sizing to content,
 * centring on the owner, and letting Escape press Cancel.
 */
namespace TACResources
{
	public enum DialogButton
	{
		OK,
		/// <summary>
		/// OKCancel adds a Cancel button after OK; OK shows only the OK button.
		/// </summary>
		OKCancel
	}

	public class DialogWindowOptions
	{
		public DialogButton Button { get; private set; }
		public string Message { get; private set; }
		public bool Topmost { get; private set; }
		public bool Resizable { get; private set; }
		public bool ShowInTaskbar { get; private set; }
		public bool SizeToContent { get; private set; }
		public bool CenterOwner { get; private set; }
		public bool CloseOnEscape { get; private set; }
		public string OKButtonText { get; set; }

		/// <summary>
		/// Every option except the OK button's caption is fixed here; the caption starts as "OK"
		/// and can be changed afterwards.
		/// </summary>
		public DialogWindowOptions(DialogButton button, string message, bool topmost, bool resizable, bool showInTaskbar, bool sizeToContent, bool centerOwner, bool closeOnEscape)
		{
			this.Button = button;
			this.Message = message;
			this.Topmost = topmost;
			this.Resizable = resizable;
			this.ShowInTaskbar = showInTaskbar;
			this.SizeToContent = sizeToContent;
			this.CenterOwner = centerOwner;
			this.CloseOnEscape = closeOnEscape;
			this.OKButtonText = "OK";
		}
	}
}
