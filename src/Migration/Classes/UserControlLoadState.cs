namespace Migration.Classes
{
    /// <summary>
    /// The result of loading a user control
    /// </summary>
    public enum UserControlLoadState
    {
        /// <summary>
        /// Zero means the control loaded without any error.
        /// </summary>
        NoErrors = 0,
        CodeBehindError = 1,
        AscxError = 2
    }
}
