// Stands in for Android's native dialogs: keeps each shown dialog (newest on top) and the loader text for the host to read and answer.
using System.Collections.Generic;
using UnityEngine;

namespace Beltalix
{
	public class AndroidPopupManager : PopupManager
	{
		public class Dialog
		{
			public string title, message;
			public string[] buttons;
			public string[] fields;
			internal System.Action<int, string[]> respond;
		}

		private List<Dialog> _dialogs = new List<Dialog>();

		// Host side: the dialog on top (null when none) and the loader text (null when hidden).
		public Dialog Current { get { return _dialogs.Count > 0 ? _dialogs[_dialogs.Count - 1] : null; } }
		public string LoaderText { get; private set; }

		// Host side: presses button pButton of the top dialog; a prompt also takes its fields' texts (OK is button 0).
		public void Answer(int pButton, params string[] pTexts)
		{
			Dialog d = Current;
			_dialogs.Remove(d);
			Debug.Log("Dialog \"" + d.title + "\": " + d.buttons[pButton]);
			if (d.respond != null) d.respond(pButton, pTexts);
		}

		private void Show(string pTitle, string pMsg, string[] pButtons, string[] pFields, System.Action<int, string[]> pRespond)
		{
			Dialog d = new Dialog();
			d.title = pTitle;
			d.message = pMsg;
			d.buttons = pButtons;
			d.fields = pFields;
			d.respond = pRespond;
			_dialogs.Add(d);
			Debug.Log("Dialog \"" + pTitle + "\": " + pMsg + " [" + string.Join("] [", pButtons) + "]");
		}

		private static string Field(string[] pTexts, int pIndex)
		{
			return pTexts.Length > pIndex ? pTexts[pIndex] : string.Empty;
		}

		public override void ShowMessageWithButton(string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse)
		{
			Show(pTitle, pMsg, new string[] { pBtn }, new string[0], pOnResponse == null ? null : (b, t) => pOnResponse(b));
		}

		public override void ShowMessageWithButtons(string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse)
		{
			Show(pTitle, pMsg, new string[] { pBtn1, pBtn2 }, new string[0], pOnResponse == null ? null : (b, t) => pOnResponse(b));
		}

		public override void ShowPrompt(string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback)
		{
			Show(pTitle, pMsg, new string[] { "OK", "Cancel" }, new string[] { pPlaceholder }, (b, t) => pCallback(b == 0, Field(t, 0)));
		}

		public override void ShowPromptWithTwoFields(string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback)
		{
			Show(pTitle, pMsg, new string[] { "OK", "Cancel" }, new string[] { pPlaceholder1, pPlaceholder2 }, (b, t) => pCallback(b == 0, Field(t, 0), Field(t, 1)));
		}

		public override void ShowPasswordPrompt(string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback)
		{
			Show(pTitle, pMsg, new string[] { "OK", "Cancel" }, new string[] { pPlaceholder }, (b, t) => pCallback(b == 0, Field(t, 0), Field(t, 1)));
		}

		public override void ShowLoader(string pText)
		{
			LoaderText = pText;
			Debug.Log("Loader: " + pText);
		}

		public override void HideLoader()
		{
			LoaderText = null;
		}
	}
}
