/*
 * Watches the application message loop for key releases and raises KeyUp only for the key given at
 * construction, consuming that message; every other message passes on.
 */
namespace Raldatro.Windows.Forms {
	using System.Windows.Forms;

	public class KeyUpMessageFilter : IMessageFilter {
		public event KeyEventHandler KeyUp;
		
		public KeyUpMessageFilter(Keys filterKey) {
			_filterKey = filterKey;
		}
		
		public bool PreFilterMessage(ref Message m) {
			// 0x101 is WM_KEYUP, whose WParam carries the virtual-key code, cast here to Keys.
			if (m.Msg == 0x101) {
				_lastChar = m.WParam.ToInt32();
				_lastKey = (Keys) _lastChar;
				if (_lastKey == _filterKey) {
					OnKeyUp(Control.FromHandle(m.HWnd), new KeyEventArgs(_lastKey));
					return (true);
				}
			}
			return (false);
		}

		protected virtual void OnKeyUp(object sender, KeyEventArgs e) {
			if (KeyUp != null) {
				KeyUp(sender,e);
			}	
		}
		private int 	_lastChar;
		private Keys	_lastKey;
		private Keys	_filterKey;
	}
}
