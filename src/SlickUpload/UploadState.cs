namespace Common.SlickUpload
{
    /// <summary>
    /// Identifies the state of a client upload operation.
    /// </summary>
    public enum UploadState
    {
        /// <summary>
        /// Upload is receiving data
        /// </summary>
        ReceivingData = 0,
        /// <summary>
        /// Upload has completed successfully.
        /// </summary>
        Complete = 1,
        /// <summary>
        /// Upload has halted with an error.
        /// </summary>
        Error = 2
    }
}
