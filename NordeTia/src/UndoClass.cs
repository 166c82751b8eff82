/*
 * Wraps an UndoAction delegate in a COM-visible object whose OnUndo runs it; UNDO_METHOD_NAME
 * supplies that method's name as text.
 */
using System.Runtime.InteropServices;

namespace NordeTia
{
    /// <summary>
    /// Handles undo events
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class UndoClass : IUndo
    {
        private UndoAction m_undoAction;
        public const string UNDO_METHOD_NAME = nameof(OnUndo);
        public UndoClass(UndoAction undoAction)
        {
            m_undoAction = undoAction;
        }
        public void OnUndo()
        {
            m_undoAction();
        }
    }
}
