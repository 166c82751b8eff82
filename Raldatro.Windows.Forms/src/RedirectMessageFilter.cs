/*
 * Reposts chosen window messages with PostMessage while the application message loop filters them.
 * A filter matches one message code or an array of codes. It can accept them from any window, from
 * one source window, or from an array of source windows. It posts them to one target window or to
 * each window in an array. Each constructor fills one message field and one or two window fields
 * and leaves the others zero or null, and PreFilterMessage picks its branch from which fields are
 * set. A matched message is consumed unless forceUnhandled was passed as true; in that case it
 * also goes on to its own window.
 */
namespace Raldatro.Windows.Forms {
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Windows.Forms;

	[System.Security.SuppressUnmanagedCodeSecurity]
	[SecurityPermissionAttribute(SecurityAction.LinkDemand)]
	public class RedirectMessageFilter : IMessageFilter {
		/// <summary>
		/// PostMessage queues a copy for the target and returns at once, so the target handles it
		/// later than the original; every caller here ignores its return value.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
		
		/// <summary>
		/// Forwards one message code from any window to one target; passing true lets the original
		/// message go on after the post.
		/// </summary>
		public RedirectMessageFilter(int message, IntPtr hWndTo, bool forceUnHandled) : this(message, hWndTo) {
			_forceUnhandled = forceUnHandled;
		}
		
		/// <summary>
		/// Fields that the arguments do not name are set to zero or null, and PreFilterMessage
		/// reads those values as unused.
		/// </summary>
		public RedirectMessageFilter(int message, IntPtr hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = hWndTo;
			_hWndToArray = null;
			_hWndFrom = IntPtr.Zero;
			_hWndFromArray = null;
		}

		public RedirectMessageFilter(int message, IntPtr[] hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = IntPtr.Zero;
			_hWndToArray = hWndTo;
			_hWndFrom = IntPtr.Zero;
			_hWndFromArray = null;
		}

		public RedirectMessageFilter(int message, IntPtr hWndFrom, IntPtr hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = hWndTo;
			_hWndToArray = null;
			_hWndFrom = hWndFrom;
			_hWndFromArray = null;
		}

		public RedirectMessageFilter(int message, IntPtr[] hWndFrom, IntPtr hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = hWndTo;
			_hWndToArray = null;
			_hWndFrom = IntPtr.Zero;
			_hWndFromArray = hWndFrom;
		}

		/// <summary>
		/// Only messages whose code is in the list and whose window is hWndFrom are forwarded.
		/// </summary>
		public RedirectMessageFilter(int[] messages, IntPtr hWndFrom, IntPtr hWndTo) {
			_message = 0;
			_messageArray = messages;
			_hWndTo = hWndTo;
			_hWndToArray = null;
			_hWndFrom = hWndFrom;
			_hWndFromArray = null;
		}

		/// <summary>
		/// Chains to the constructor that takes a code array and a source array, then sets whether
		/// matched messages still go on to their own window.
		/// </summary>
		public RedirectMessageFilter(int[] messages, IntPtr[] hWndFrom, IntPtr hWndTo, bool forceUnhandled) : this(messages, hWndFrom, hWndTo) {
			_forceUnhandled = forceUnhandled;
		}

		public RedirectMessageFilter(int[] messages, IntPtr[] hWndFrom, IntPtr hWndTo) {
			_message = 0;
			_messageArray = messages;
			_hWndTo = hWndTo;
			_hWndToArray = null;
			_hWndFrom = IntPtr.Zero;
			_hWndFromArray = hWndFrom;
		}

		public RedirectMessageFilter(int message, IntPtr hWndFrom, IntPtr[] hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = IntPtr.Zero;
			_hWndToArray = hWndTo;
			_hWndFrom = hWndFrom;
			_hWndFromArray = null;
		}

		public RedirectMessageFilter(int message, IntPtr[] hWndFrom, IntPtr[] hWndTo) {
			_message = message;
			_messageArray = null;
			_hWndTo = IntPtr.Zero;
			_hWndToArray = hWndTo;
			_hWndFrom = IntPtr.Zero;
			_hWndFromArray = hWndFrom;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public bool PreFilterMessage(ref Message m) {
			// Filters built from a code array leave _message at 0, so this branch serves only
			// single-code filters.
			if (_message != 0 && m.Msg == _message) {
				if (_hWndTo != IntPtr.Zero) {
					// With no source set, every instance of the code is posted and the first check
					// below is never reached.
					if (_hWndFrom == IntPtr.Zero && _hWndFromArray == null) {
						PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
						return (!_forceUnhandled);
					}
					if (_hWndFrom != IntPtr.Zero && m.HWnd == _hWndFrom) {
						PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
						return (!_forceUnhandled);
					}
					// Sources are compared in array order, and the first match posts once and
					// returns.
					if (_hWndFromArray != null) {
						foreach (IntPtr hWnd in _hWndFromArray) {
							if (hWnd == m.HWnd) {
								PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
								return (!_forceUnhandled);
							}
						}
					}
					// A matching code from any other window is left for normal dispatch.
					return (false);
				} else if (_hWndToArray != null) {
					if (_hWndFrom == IntPtr.Zero && _hWndFromArray == null) {
						foreach (IntPtr hWnd in _hWndToArray) {
							PostMessage(hWnd, m.Msg, m.WParam, m.LParam);
						}
						return (!_forceUnhandled);
					}
					if (_hWndFrom != IntPtr.Zero && m.HWnd == _hWndFrom) {
						foreach (IntPtr hWnd in _hWndToArray) {
							PostMessage(hWnd, m.Msg, m.WParam, m.LParam);
						}
						return (!_forceUnhandled);
					}
					if (_hWndFromArray != null) {
						foreach (IntPtr hWndFrom in _hWndFromArray) {
							if (hWndFrom == m.HWnd) {
								foreach (IntPtr hWndTo in _hWndToArray) {
									PostMessage(hWndTo, m.Msg, m.WParam, m.LParam);
								}
								return (!_forceUnhandled);
							}
						}
					}
					return (false);
				}
			} else if (_messageArray != null) {
				// Once a listed code matches, the target and source checks below return from
				// inside the loop. A repeated code in the list therefore never posts twice. The
				// loop only runs on when neither a single target nor a target array was set.
				foreach (int msg in _messageArray) {
					if (msg == m.Msg) {
						if (_hWndTo != IntPtr.Zero) {
							if (_hWndFrom == IntPtr.Zero && _hWndFromArray == null) {
								PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
								return (!_forceUnhandled);
							}
							if (_hWndFrom != IntPtr.Zero && m.HWnd == _hWndFrom) {
								PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
								return (!_forceUnhandled);
							}
							if (_hWndFromArray != null) {
								foreach (IntPtr hWnd in _hWndFromArray) {
									if (hWnd == m.HWnd) {
										PostMessage(_hWndTo, m.Msg, m.WParam, m.LParam);
										return (!_forceUnhandled);
									}
								}
							}
							return (false);
						} else if (_hWndToArray != null) {
							if (_hWndFrom == IntPtr.Zero && _hWndFromArray == null) {
								foreach (IntPtr hWnd in _hWndToArray) {
									PostMessage(hWnd, m.Msg, m.WParam, m.LParam);
								}
								return (!_forceUnhandled);
							}
							if (_hWndFrom != IntPtr.Zero && m.HWnd == _hWndFrom) {
								foreach (IntPtr hWnd in _hWndToArray) {
									PostMessage(hWnd, m.Msg, m.WParam, m.LParam);
								}
								return (!_forceUnhandled);
							}
							if (_hWndFromArray != null) {
								foreach (IntPtr hWndFrom in _hWndFromArray) {
									if (hWndFrom == m.HWnd) {
										foreach (IntPtr hWndTo in _hWndToArray) {
											PostMessage(hWndTo, m.Msg, m.WParam, m.LParam);
										}
										return (!_forceUnhandled);
									}
								}
							}
							return (false);
						}
					}
				}
			}
			// Reached when no code matches or no target was set; the message is not consumed.
			return (false);
		}
		
		/// <summary>
		/// Stays false unless one of the two constructors that take it is used, so matched messages
		/// are consumed by default.
		/// </summary>
		private bool _forceUnhandled;
		private int _message;
		private int[] _messageArray;
		private IntPtr _hWndFrom;
		private IntPtr[] _hWndFromArray;
		private IntPtr _hWndTo;
		private IntPtr[] _hWndToArray;
	}
}
