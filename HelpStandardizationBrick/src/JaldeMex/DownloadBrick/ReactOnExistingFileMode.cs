namespace JaldeMex.DownloadBrick
{
    /// <summary>
    /// What the download channel does when the destination file is already there.
    /// </summary>
    public enum ReactOnExistingFileMode
    {
        /// <summary>Download again and replace the file.</summary>
        Overwrite,
        /// <summary>Keep the file when it has the size of the source, else download and replace it.</summary>
        ReuseExistingFileOrOverwrite
    }
}
