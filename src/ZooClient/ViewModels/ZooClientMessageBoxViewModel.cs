/*
 * Backs a message box with up to three buttons, whose caption, message, button labels and hidden
 * flags are bindable properties. The button set given to the constructor decides how a click on
 * button 1, 2 or 3 maps to a ZooMessageBoxResult and a dialog result. Each ButtonNClicked method
 * passes its number to ButtonClicked, which stores the result, sets Window.DialogResult and closes
 * Window.
 */
using System;
using Rhino.ViewModels;
using ZooCommon;

namespace ZooClient.ViewModels
{
	internal class ZooClientMessageBoxViewModel : ViewModelBase
	{
		public ZooClientMessageBoxViewModel(ZooMessageBoxButtons buttons)
		{
			// The button set stays fixed for the life of the instance, while labels and hidden
			// flags are set separately and are not derived from it.
			_buttons = buttons;
		}

		private string _windowCaption = String.Empty;
		public string WindowCaption
		{
			get { return _windowCaption; }
			set { SetProperty(() => WindowCaption, value, ref _windowCaption); }
		}

		private string _messageText = String.Empty;
		public string MessageText
		{
			get { return _messageText; }
			set { SetProperty(() => MessageText, value, ref _messageText); }
		}

		private string _button1Text = String.Empty;
		public string Button1Text
		{
			get { return _button1Text; }
			set {SetProperty(() => Button1Text, value, ref _button1Text); }
		}

		private bool _button1IsHidden = false;
		public bool Button1IsHidden
		{
			get { return _button1IsHidden; }
			set { SetProperty(() => Button1IsHidden, value, ref _button1IsHidden); }
		}

		private string _button2Text = String.Empty;
		public string Button2Text
		{
			get { return _button2Text; }
			set { SetProperty(() => Button2Text, value, ref _button2Text); }
		}

		private bool _button2IsHidden = false;
		public bool Button2IsHidden
		{
			get { return _button2IsHidden; }
			set { SetProperty(() => Button2IsHidden, value, ref _button2IsHidden); }
		}

		private string _button3Text = String.Empty;
		public string Button3Text
		{
			get { return _button3Text; }
			set { SetProperty(() => Button3Text, value, ref _button3Text); }
		}

		private bool _button3IsHidden = false;
		public bool Button3IsHidden
		{
			get { return _button3IsHidden; }
			set { SetProperty(() => Button3IsHidden, value, ref _button3IsHidden); }
		}

		private readonly ZooMessageBoxButtons _buttons;

		/// <summary>
		/// Stays Cancel unless a click or the setter changes it.
		/// </summary>
		private ZooMessageBoxResult _messageResult = ZooMessageBoxResult.Cancel;
		public ZooMessageBoxResult MessageResult { 
			get { return _messageResult; } 
			set {
				// An equal value returns early, so no change notice is raised.
				if (value == _messageResult)
				{
					return;
				}
				_messageResult = value; 
				RaisePropertyChanged(() => MessageResult);
			} 
		}

		private void ButtonClicked(int button)
		{
			// If _buttons matches no case, these defaults stay: a null dialog result and Cancel.
			bool? dialogResult = null;
			ZooMessageBoxResult result = ZooMessageBoxResult.Cancel;

			switch (_buttons) 
			{
				case ZooMessageBoxButtons.YesNoCancel:
					// Only button 3 gives false, so button 2, for example, gives true with No.
					dialogResult = button != 3;
					if (button == 1)
						result = ZooMessageBoxResult.Yes;
					else if (button == 2)
						result = ZooMessageBoxResult.No;
					else
						result = ZooMessageBoxResult.Cancel;
					break;
				case ZooMessageBoxButtons.YesNo:
					dialogResult = true;
					// Button 2 maps to Yes, and any other number maps to No.
					result = button == 2 ? ZooMessageBoxResult.Yes : ZooMessageBoxResult.No;
					break;
				case ZooMessageBoxButtons.AbortRetryIgnore:
					dialogResult = true;
					// Any number other than 1 or 2 gives Ignore, and the dialog result is true for
					// all of them.
					if (button == 1)
						result = ZooMessageBoxResult.Abort;
					else if (button == 2)
						result = ZooMessageBoxResult.Retry;
					else
						result = ZooMessageBoxResult.Ignore;
					break;
				case ZooMessageBoxButtons.RetryCancel:
					// Only button 2 gives true, so button 1 gives false with Cancel.
					dialogResult = 2 == button;
					result = button == 2 ? ZooMessageBoxResult.Retry : ZooMessageBoxResult.Cancel;
					break;
				case ZooMessageBoxButtons.OKCancel:
					dialogResult = 2 == button;
					result = button == 2 ? ZooMessageBoxResult.OK : ZooMessageBoxResult.Cancel;
					break;
				case ZooMessageBoxButtons.OK:
					dialogResult = true;
					result = ZooMessageBoxResult.OK;
					break;
			}

			Window.DialogResult = dialogResult;
			// Writes the field directly, so no MessageResult change notice is raised.
			_messageResult = result;
			Window.Close();
		}

		public void Button1Clicked()
		{
			ButtonClicked(1);
		}

		public void Button2Clicked()
		{
			ButtonClicked(2);
		}

		public void Button3Clicked()
		{
			ButtonClicked(3);
		}
	}
}
