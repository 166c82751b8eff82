namespace NordeTia
{
    /// <summary>
    /// Declared without a modifier, so it is internal to this assembly.
    /// </summary>
    interface IRTDParametersDialog
    {
        string GetParameterString(string i_paramName);
        void SetDefaultParameterString(string i_paramName, string i_value);
        bool Show();
    }
}
