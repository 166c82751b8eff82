using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using System.Diagnostics;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
	/// <summary>
	/// A class to represent the a command note as specified by XEP-0050, when a user sends a command response, this command can be appended to the command. They are used to provide additional info 
	/// </summary>
	public class CommandNote
	{

		/// <summary>
		/// Both values are fixed at construction, and the class exposes getters only.
		/// </summary>
		private CommandNoteTypeAttributeEnum _noteType;
		private string _noteDescription = String.Empty;

		/// <summary>
		/// Create a new instance of the CommandNote.
		/// </summary>
		/// <param name="noteType">The note type of the command</param>
		/// <param name="noteDescription">The note description of the command</param>
		public CommandNote( CommandNoteTypeAttributeEnum noteType, string noteDescription)
		{
			this._noteType = noteType;
			this._noteDescription = noteDescription;
		}

		/// <summary>
		/// Gets the note description of the command note
		/// </summary>
		public string NoteDescription 
		{ 
			// The debugger steps over this trivial getter.
			[DebuggerStepThrough]
			get 
			{ 
				return _noteDescription; 
			} 
		}

		/// <summary>
		/// Gets the note type of the command note.
		/// </summary>
		public CommandNoteTypeAttributeEnum NoteType 
		{ 
			[DebuggerStepThrough]
			get 
			{ 
				return _noteType; 
			} 
		}
	}
}
