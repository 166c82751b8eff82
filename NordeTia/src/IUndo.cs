using System.Runtime.InteropServices;

namespace NordeTia
{
    public delegate void UndoAction();

    /// <summary>
    /// Exposed to COM through IDispatch only, so callers bind OnUndo late by name.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUndo
    {
        void OnUndo();
    }
}
